/*
 * Lets the signed-in user pick a default location from a hierarchy list and stores the choice
 * locally. LoadLocation checks the access token and fetches the locations on a background task
 * when online. LoadLocationTableView then flattens them into Hierarchylocations and caches that
 * list as JSON per user and license. When offline, or when the server returns nothing, it reads
 * that cache instead. Typing in the search box rebinds the list to the matching entries, and
 * tapping a row saves it as the user's default location and closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Auth;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using SYDALIXShared;
using SYDALIXShared.Models;
using LocationsDetailAPI = SYDALIXShared.Models.LocationsDetailAPI;
using SYDALIXShared.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System.Threading.Tasks;

namespace SYDALIX
{
    [Activity(Label = "MyDefaultLocations")]
    public class MyDefaultLocations : BaseActivity
    {
        private LocationsDetailAPI locationsModel;
        public List<LocationsDetailAPI> locationsModels;
        /// <summary>
        /// Raw server result, written by GetLocations on the background task and read by
        /// LoadLocationTableView after the await.
        /// </summary>
        private LocationsDetailAPI[] locations;
        private LocationData locationData;
        private LocationViewSource locationViewSource;
        private ProgressDialog pd;
        private ListView locationlist;
        private EditText searchlocation;
        private TextView LocationTextField;
        private ImageView defaultlocation_backbutton;
        /// <summary>
        /// Full flattened hierarchy that is bound to the list and searched by LocationSearch; it
        /// starts empty, so if neither the server nor the cache supplies data the list has no rows.
        /// </summary>
        public List<LocationViewCell.Location> Hierarchylocations = new List<LocationViewCell.Location>();
        /// <summary>
        /// Result of the latest non-empty search, replaced rather than appended on each keystroke.
        /// </summary>
        public List<LocationViewCell.Location> HierarchylocationsFilter = new List<LocationViewCell.Location>();
        private UIStyles uIStyles = new UIStyles();
        private SubmitIncidentViewModel submitIncidentViewModel = new SubmitIncidentViewModel();
        private RegisterUserViewModel register = new RegisterUserViewModel();
        private SettingsViewModel settings = new SettingsViewModel();
        /// <summary>
        /// Static, so it is set before any instance field initializer runs and common below can be
        /// built from it.
        /// </summary>
        public static Context mContext = global::Android.App.Application.Context;
        private CommonFunctionality common = new CommonFunctionality(mContext);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The layout must be set before the FindViewById calls below, which search it.
            SetContentView(Resource.Layout.MyDefaultLocations);
            defaultlocation_backbutton = FindViewById<ImageView>(Resource.Id.defaultlocation_backbutton);
            defaultlocation_backbutton.Click += defaultlocation_backbuttonClick;
            locationlist = FindViewById<ListView>(Resource.Id.locationlist);
            searchlocation = FindViewById<EditText>(Resource.Id.searchlocation);
            searchlocation.TextChanged += Changed_Location;
            LocationTextField = FindViewById<TextView>(Resource.Id.LocationTextField);
            // LoadLocation is async void, so OnCreate returns before the server call finishes; the
            // list is bound once it completes.
            LoadLocation();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        private void defaultlocation_backbuttonClick(object sender, EventArgs e)
        {
            // Finish closes the activity before the back navigation runs.
            Finish();
            OnBackButtonPressed();
        }

        /// <summary>
        /// Loads the locations from the server when online, off the UI thread, and shows them
        /// </summary>
        public async void LoadLocation()
        {
            try
            {
                // Offline, the fetch is skipped and LoadLocationTableView falls back to the cached
                // JSON.
                if (CrossConnectivity.Current.IsConnected)
                {
                    // With an invalid token the temporary user data is cleared and the method
                    // returns before any list is bound.
                    if (!common.IsValidAccessToken(Constants.UserName, Constants.CustomerLicenseId))
                    {
                        common.ClearTemporaryUserData();
                        return;
                    }
                    pd = new ProgressDialog(this, Resource.Style.UserDefineLoading);
                    pd.SetCancelable(true);
                    pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                    pd.Show();
                    // The network call runs on a thread-pool task so the UI thread is not blocked;
                    // the await resumes on the UI thread, where the dialog is dismissed and the
                    // list is built.
                    await Task.Factory.StartNew(() => { locations = GetLocations(Constants.UserName); });
                    pd.Dismiss();
                }
                LoadLocationTableView();
            }
            catch (Exception ex)
            {
                // pd is still null if the failure came before it was created; this catch also
                // covers exceptions thrown by LoadLocationTableView.
                pd?.Dismiss();
                common.alertDialogShow(this, "MobileApp:Error", "MobileApp:GeneralError");
            }
        }

        public LocationsDetailAPI[] GetLocations(string username)
        {
            // Keeps the Locations array of the view model's response; LoadLocation also assigns
            // the returned value to this same field.
            locations = submitIncidentViewModel.GetLocations(username).Locations;
            return locations;
        }

        public void Changed_Location(object sender, EventArgs e)
        {
            // Runs on every change to the search text, and each search starts again from the full
            // Hierarchylocations, not from the previous result.
            string searchedText = (sender as EditText).Text;
            FilteredLocations(searchedText);
        }

        /// <summary>
        /// Fills the list with the location hierarchy, from the server or from the local cache
        /// </summary>
        public void LoadLocationTableView()
        {
            // Without a user name nothing is bound and no item-click handler is attached.
            if (!string.IsNullOrEmpty(Constants.UserName))
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (locations != null && locations.Any())
                    {
                        // The server array is turned into the hierarchy list, which is then stored
                        // as JSON together with the current time.
                        Hierarchylocations = common.CombineHierarchyItems(locations);
                        locationData = new LocationData
                        {
                            UserName = Constants.UserName,
                            CustomerLicenseId = Constants.CustomerLicenseId,
                            LocationJsonData = JsonConvert.SerializeObject(Hierarchylocations),
                            DateTime = DateTime.Now
                        };
                        // Deleting first keeps a single cache row per user name and license id, so
                        // later offline loads read the newest list.
                        locationData.DeleteData(Constants.UserName, Constants.CustomerLicenseId);
                        locationData.InsertData(locationData);
                    }
                    else if (!string.IsNullOrEmpty(Constants.UserName) && !string.IsNullOrEmpty(Constants.CustomerLicenseId))
                    {
                        // Online but with no locations returned, the last cached hierarchy is
                        // used; a null LocationJsonData leaves Hierarchylocations unchanged.
                        locationData = new LocationData();
                        LocationData savedData = locationData.QueryData(Constants.UserName, Constants.CustomerLicenseId);
                        if (savedData.LocationJsonData != null)
                        {
                            Hierarchylocations = JsonConvert.DeserializeObject<List<LocationViewCell.Location>>(savedData.LocationJsonData);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(Constants.UserName) && !string.IsNullOrEmpty(Constants.CustomerLicenseId))
                {
                    // Offline path, using the same cache read as above.
                    locationData = new LocationData();
                    LocationData savedData = locationData.QueryData(Constants.UserName, Constants.CustomerLicenseId);
                    if (savedData.LocationJsonData != null)
                    {
                        Hierarchylocations = JsonConvert.DeserializeObject<List<LocationViewCell.Location>>(savedData.LocationJsonData);
                    }
                }
                locationViewSource = new LocationViewSource(this, Hierarchylocations);
                locationlist.Adapter = locationViewSource;
                // Clicks read the item from whichever adapter is set at the time, so a tap on a
                // filtered list still gets the tapped entry.
                locationlist.ItemClick += OnListItemClicked;
            }
        }

        private void OnListItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            int id = Convert.ToInt32(e.Id);
            // GetItemAtPosition returns a Java object, and CastJavaObject unwraps the managed
            // Location from it.
            LocationViewCell.Location selectedLocation = CastJavaObject.Cast<LocationViewCell.Location>(e.Parent.GetItemAtPosition(e.Position));
            string name = selectedLocation.Name;
            LocationTextField.Text = name;
            // The default is saved before Finish, so it is stored even though the activity closes
            // right after.
            LocationViewSource_SelectedLocation(selectedLocation);
            Finish();
            OnBackButtonPressed();
        }

        /// <summary>
        /// Each word is matched on its own, case-insensitively, and the results are appended. For
        /// example, "north gate" returns every name with "north", then every name with "gate"; a
        /// name containing both appears once.
        /// </summary>
        private List<LocationViewCell.Location> LocationSearch(string searchString)
        {
            // Trim and RemoveEmptyEntries make extra spaces harmless: "  a   b " gives the words
            // "a" and "b", and a blank string gives no words and an empty result.
            searchString = searchString.Trim();
            string[] words = string.IsNullOrEmpty(searchString) ? new string[0] : searchString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<LocationViewCell.Location> foundLocations = new List<LocationViewCell.Location>();
            // Null-named entries are removed from Hierarchylocations itself, so they also drop out
            // of the full list shown when the search is cleared; this keeps IndexOf below from
            // running on a null Name.
            Hierarchylocations.RemoveAll(item => item.Name == null);
            foreach (string word in words)
            {
                IEnumerable<LocationViewCell.Location> matches = Hierarchylocations.Where(p => p.Name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);
                foundLocations.AddRange(matches);
            }
            return foundLocations.Distinct().ToList();
        }

        public void FilteredLocations(string searchedText)
        {
            // An empty box shows the full Hierarchylocations again; a whitespace-only box goes to
            // LocationSearch, finds no words and shows an empty list.
            if (!string.IsNullOrEmpty(searchedText))
            {
                List<LocationViewCell.Location> filtered = LocationSearch(searchedText);
                HierarchylocationsFilter = filtered;
                // A new adapter is built on each keystroke instead of updating the existing one.
                LocationViewSource filterSource = new LocationViewSource(this, HierarchylocationsFilter);
                locationlist.Adapter = filterSource;
                locationlist.ClearTextFilter();
                filterSource.NotifyDataSetChanged();
                return;
            }
            LocationViewSource allSource = new LocationViewSource(this, Hierarchylocations);
            locationlist.Adapter = allSource;
            locationlist.ClearTextFilter();
            allSource.NotifyDataSetChanged();
        }

        /// <summary>
        /// Saves the selected location as the user's default location
        /// </summary>
        private void LocationViewSource_SelectedLocation(LocationViewCell.Location loc)
        {
            locationsModel = new LocationsDetailAPI();
            locationsModel.Name = loc.Name;
            locationsModel.Id = loc.Id;
            locationsModel.ParentId = loc.ParentId;
            locationsModel.Type = loc.Type;
            // Nothing is saved unless the user name, license id and access token are all
            // non-empty.
            if (!string.IsNullOrEmpty(Constants.UserName) && !string.IsNullOrEmpty(Constants.CustomerLicenseId) && !string.IsNullOrEmpty(Constants.AccessToken))
            {
                // One default per user and license: an existing one is deleted first, and if that
                // delete reports failure no new row is inserted.
                bool exists = settings.UserDefaultLocationExists(Constants.UserName, Constants.CustomerLicenseId);
                if (exists)
                {
                    bool deleted = settings.DeleteDefaultLocation(Constants.UserName, Constants.CustomerLicenseId);
                    if (deleted)
                    {
                        UserDefaultLocation userDefaultLocation = new UserDefaultLocation
                        {
                            UserName = Constants.UserName,
                            CustomerLicenseId = Constants.CustomerLicenseId,
                            Name = loc.Name,
                            LocId = loc.Id,
                            ParentId = loc.ParentId,
                            Type = loc.Type,
                            DateTime = DateTime.Now
                        };
                        register.InsertUserDefaultLocation(userDefaultLocation);
                    }
                }
                else
                {
                    UserDefaultLocation userDefaultLocation = new UserDefaultLocation
                    {
                        UserName = Constants.UserName,
                        CustomerLicenseId = Constants.CustomerLicenseId,
                        Name = loc.Name,
                        LocId = loc.Id,
                        ParentId = loc.ParentId,
                        Type = loc.Type,
                        DateTime = DateTime.Now
                    };
                    register.InsertUserDefaultLocation(userDefaultLocation);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Finish();
        }

        /// <summary>
        /// The hardware back button does nothing on this screen; the back arrow and a row tap are
        /// the ways out.
        /// </summary>
        public override void OnBackPressed()
        {
        }
    }

    /// <summary>
    /// Gets the managed object behind a Java wrapper by reading its public Instance property
    /// through reflection. It returns null when the wrapper has no such property or the value is
    /// not a T.
    /// </summary>
    public class CastJavaObject
    {
        public static T Cast<T>(Java.Lang.Object obj) where T : LocationViewCell.Location
        {
            var propertyInfo = obj.GetType().GetProperty("Instance");
            if (propertyInfo != null)
            {
                return propertyInfo.GetValue(obj, null) as T;
            }
            return default(T);
        }
    }
}
