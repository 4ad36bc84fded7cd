using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Runtime;
using SYDALIXShared;
using SYDALIXShared.Models;
using SYDALIXShared.Services;
using Newtonsoft.Json;
using Android.Net;
using Android.Content.PM;
using Android.Content;
using Android.Provider;
using Java.IO;
using Android.Support.V4.Content;
using Xamarin.Essentials;
using Android.Locations;
using Android.Graphics;
using Android.Media;
using Android.Graphics.Drawables;
using Color = Android.Graphics.Color;
using Location = LocationViewCell.Location;
using LocationsDetailAPI = SYDALIXShared.Models.LocationsDetailAPI;
using Android.Support.V7.Widget;
using System.IO;
using Syncfusion.SfImageEditor.Android;
using LocationViewCell;
using Plugin.Connectivity;
using System.Threading.Tasks;

namespace SYDALIX
{
    [Activity(Label = "Incidentcs", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Incidentcs : BaseActivity, Android.Locations.ILocationListener, EventImageActionListener
    {
        /// <summary>
        /// Looks up language strings by key, such as "MobileApp:Description", for labels, hints,
        /// alerts and the placeholder comparison.
        /// </summary>
        UIStyles uIStyles = new UIStyles();

        /// <summary>
        /// pplname is the entry box for one person's name, datetime shows the picked date and
        /// displaytime shows the picked time; the date and time boxes are also checked for
        /// emptiness before submitting.
        /// </summary>
        EditText description, pplname, datetime, displaytime;

        /// <summary>
        /// Raw location array returned by the server in LoadOnCreate; it stays null when offline or
        /// when the access token is invalid, which makes LocationTableView fall back to the cached
        /// copy.
        /// </summary>
        LocationsDetailAPI[] locations;
        /// <summary>
        /// Content URIs gathered from a multi-image pick.
        /// </summary>
        List<Android.Net.Uri> clipdataList = new List<Android.Net.Uri>();
        CustomMedia customMedia = new CustomMedia();
        /// <summary>
        /// Flattened location list behind the spinner; spinner positions index straight into it, so
        /// it must be the same list the adapter was built over.
        /// </summary>
        public List<Location> Hierarchylocations = new List<Location>();
        /// <summary>
        /// Result of the last text search over Hierarchylocations, built by FilteredLocations.
        /// </summary>
        public List<Location> HierarchylocationsFilter = new List<Location>();

        ImageView addpeople, pictures, locationdropdown;

        /// <summary>
        /// Static so the people adapter and PeopleViewHolder can share it; the constructor replaces
        /// it with an empty list, and Addpeople_Click caps it at ten names.
        /// </summary>
        public static List<string> peopleinvolvednames;

        /// <summary>
        /// Request codes for StartActivityForResult: PickImageId marks the gallery chooser and
        /// CaptureImage marks the camera app, and OnActivityResult branches on these two values.
        /// </summary>
        public static readonly int PickImageId = 1;
        public static readonly int CaptureImage = 0;
        public static readonly int CAPTURE_IMAGE_FULLSIZE_ACTIVITY_REQUEST_CODE = 1777;
        public static readonly int VIDEO_CAPTURE = 101;

        ImageView submitincidentdonebtn;
        /// <summary>
        /// Strings filled by the date and time pickers; IncidentData joins them as "Date Time" to
        /// build the occurrence date.
        /// </summary>
        private string Date, Time;
        /// <summary>
        /// Coordinates from the first location fix, or from Currentlocation; if no fix ever arrives
        /// it stays null and is sent as null GeoData.
        /// </summary>
        public GeoDataModel geo;
        LocationManager locationManager;
        string datetimetext;

        /// <summary>
        /// One view model both fetches the location list and carries the incident fields that
        /// IncidentData fills, which are then posted online or serialised whole for the offline
        /// row.
        /// </summary>
        SubmitIncidentViewModel submitIncident = new SubmitIncidentViewModel();
        /// <summary>
        /// Static list of displayed bitmaps, kept index-aligned with dataArray; new images are
        /// added only while it holds fewer than fileLimit entries, while edits replace an entry in
        /// place.
        /// </summary>
        public static List<Android.Graphics.Bitmap> ImagesList = new List<Android.Graphics.Bitmap>();
        /// <summary>
        /// Upload queue: the head item is fetched and sent, and it is removed only after the server
        /// accepts it, so the queue is worked through strictly in order.
        /// </summary>
        private List<CustomMedia> queuedUploadMediaList;
        /// <summary>
        /// Rebuilt from ImagesList through photoAlbum.getPhotos after each change; its Count drives
        /// the limit check on submit, the offline "has images" check, and the completion count in
        /// FetchMediaDataSync.
        /// </summary>
        public static List<Android.Graphics.Bitmap> photoList = new List<Android.Graphics.Bitmap>();


        /// <summary>
        /// Copy of dataArray with duplicates removed, built just before an online upload.
        /// </summary>
        public static List<ImageData> editimages = new List<ImageData>();
        /// <summary>
        /// JPEG bytes and metadata for each attached image, at the same positions as ImagesList:
        /// appended on add, replaced at the position on edit, and removed at the position on
        /// delete.
        /// </summary>
        public static List<ImageData> dataArray = new List<ImageData>();


        private Dictionary<string, string> selectedImagePath = new Dictionary<string, string>();

        Android.Support.V7.Widget.RecyclerView.LayoutManager recyclerview_layoutmanger;
        private static RecyclerAdapter recyclerview_adapter;
        /// <summary>
        /// Turns each ImageData into CustomMedia items whose FetchData callbacks feed both the
        /// online upload queue and the offline save.
        /// </summary>
        SelectedMediaCollectionViewSource objSelectedMedia = new SelectedMediaCollectionViewSource();


        public PeopleInvolvedCollectionViewSource<Peopleinvolvedlist> Peopleinvolvedlistitems;

        private LocationViewSource locationViewSource;
        private SubmitIncidenceMediaViewModel submitIncidenceMediaViewModel = new SubmitIncidenceMediaViewModel();

        private List<OutOrgStructureModel> outOrgStructures;
        private PeopleInvolvedModel peopleInvolvedModel;
        private OutOrgStructureModel outOrgStructure;
        private LocationsDetailAPI locationsModel;

        /// <summary>
        /// Static, and set to the application context when the type loads, so the `common` field
        /// initializer below has a context before OnCreate runs.
        /// </summary>
        public static Context mContext = Android.App.Application.Context;
        IncidentResponseModel incidentResponse;
        /// <summary>
        /// Incident key used for uploads: the server's incident id when online, or the local
        /// SubmitIncident row id when offline.
        /// </summary>
        private int incidentId;
        ResponseModel responseModel = new ResponseModel();

        IncidentFile incidentFile;
        SubmitIncident subIncident;
        LocationData locationData;
        SQLiteHelper sQLiteHelper;

        /// <summary>
        /// getstring is set only by the one-argument constructor and is read in AddDefaultStrings
        /// as the category name passed with the location and date labels.
        /// </summary>
        public static string location = null;
        public static string getstring = string.Empty;
        readonly SettingsViewModel settings = new SettingsViewModel();
        /// <summary>
        /// Largest number of images that may be attached.
        /// </summary>
        int fileLimit = 10;

        CommonFunctionality common = new CommonFunctionality(mContext);
        /// <summary>
        /// Last bitmap decoded from a picked or captured image.
        /// </summary>
        public static Bitmap mBitmap = null;




        /// <summary>
        /// Horizontal strip of attached images; it stays hidden behind dummytextview until the
        /// first image is picked or captured.
        /// </summary>
        public static RecyclerView mRecycleView;
        RecyclerView.LayoutManager mLayoutManager;
        PhotoAlbumAdapter mAdapter;
        public static PhotoAlbum photoAlbum = new PhotoAlbum();
        PhotoAlbumAdapter gallerypicAdapter;
        RecyclerView peopleinvolvedlist;
        /// <summary>
        /// Localised "Type Description" hint; submit logic compares the description against it to
        /// treat untouched text as empty.
        /// </summary>
        public static string Descriptionplaceholder;

        /// <summary>
        /// Progress spinner, replaced by a new instance at several points; every branch that ends a
        /// submit attempt dismisses whichever instance is current.
        /// </summary>
        Android.App.ProgressDialog pd;
        /// <summary>
        /// File path of the image in flight: set by createImageFile for a camera shot, or by
        /// GetPathToImage for a gallery pick or edit, and passed to CameraEdit as "imagePath".
        /// </summary>
        string currentPhotoPath;
        SfImageEditor editor;
        Stream str = new MemoryStream();

        Spinner locspinner;
        TextView locationofanevent, timezoneregtxt, peopleinvolvedregtxt, descriptionregtxt, attachfilesregtxt, locationspinnertv, dummytextview;
        ImageView camera, gallery, incidentbackbutton;
        public ImageView imgViewRemoveIcon;
        public Bitmap editedimageb, imageBitmap, editedimage;
        public Android.Net.Uri uri;
        private Bitmap bitmapedited;
        public string imc_met;

        private List<Bitmap> Imagetodisplay;

        internal static string Path { get; set; }
        public object IntPtr { get; private set; }

        /// <summary>
        /// Because peopleinvolvednames and ImagesList are static, this constructor empties them so
        /// each new screen starts without names or images from an earlier one; dataArray and
        /// photoList are cleared elsewhere, on back and after a submit.
        /// </summary>
        public Incidentcs()
        {
            Descriptionplaceholder = uIStyles.AddLangStringsMessage("MobileApp:Type") + " " + uIStyles.AddLangStringsMessage("MobileApp:Description");
            peopleinvolvednames = new List<string>();
            ImagesList = new List<Bitmap>();
        }

        /// <summary>
        /// Only records the text in the static getstring; none of the per-screen resets done by the
        /// parameterless constructor happen here.
        /// </summary>
        public Incidentcs(string txtstring)
        {
            getstring = txtstring;
        }

        /// <summary>
        /// Starts a one-shot location request: it returns quietly when neither fine nor coarse
        /// location is granted. It otherwise asks for the best provider for coarse accuracy at
        /// medium power, with enabled-only set to false, and requests updates every 2000 ms or 1 m;
        /// OnLocationChanged stops the updates after the first fix. If no provider matches, nothing
        /// is requested and geo stays as it was.
        /// </summary>
        private void FetchLocation()
        {
            if (CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted && CheckSelfPermission(Android.Manifest.Permission.AccessCoarseLocation) != Android.Content.PM.Permission.Granted)
            {
                return;
            }
            locationManager = (LocationManager)GetSystemService(LocationService);
            Criteria criteria = new Criteria();
            criteria.Accuracy = Accuracy.Coarse;
            criteria.PowerRequirement = Power.Medium;
            string bestProvider = locationManager.GetBestProvider(criteria, false);
            if (bestProvider != null)
            {
                locationManager.RequestLocationUpdates(bestProvider, 2000, 1, this);
            }
        }

        /// <summary>
        /// The order matters: the layout must be set before Initialize looks up views, Initialize
        /// must run before AddDefaultStrings touches those views, and the default location lookup
        /// needs Hierarchylocations, which Initialize fills through LocationTableView.
        /// CameraEdit.addListener(this) is registered first so edited images can come back to this
        /// activity.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            CameraEdit.addListener(this);

            // Create your application here
            SetContentView(Resource.Layout.activity_incidentview);
            sQLiteHelper = SQLiteHelper.getObject;
            Initialize();

            AddDefaultStrings();

            /* Displaying default Location */
            try
            {
                // Selects the user's saved default location by name in both the spinner and
                // locationsModel; a name with no match leaves selectedLocation null, and the
                // exception that follows is absorbed by the catch below.
                UserDefaultLocation userDefaultLocation = settings.GetUserDefault(Constants.UserName, Constants.CustomerLicenseId);
                if (!string.IsNullOrEmpty(userDefaultLocation.Name))
                {
                    var selectedLocation = Hierarchylocations.Find(location => location.Name == userDefaultLocation.Name);
                    locspinner.SetSelection(Hierarchylocations.IndexOf(selectedLocation));
                    LocationViewSource_SelectedLocation(selectedLocation);
                }
            }
            catch (Exception)
            {
                System.Console.WriteLine("MobileApp:Error", "MobileApp:GeneralError");
            }
        }



        /// <summary>
        /// Applies localised text only after language strings have been loaded; otherwise labels
        /// keep their layout text and the description hint is left unset. Only the location and
        /// date labels are passed the extra flag and the category name held in getstring.
        /// </summary>
        public void AddDefaultStrings()
        {
            String Category_same_Name = getstring;
            var Langstrings = Constants.LangStrings;
            if (Langstrings != null && Langstrings.Count > 0)
            {
                uIStyles.AddLangStringsToLabel("MobileApp:Location", locationofanevent, true, Category_same_Name);
                uIStyles.AddLangStringsToLabel("MobileApp:Date:and:Time", timezoneregtxt, true, Category_same_Name);
                uIStyles.AddLangStringsToLabel("MobileApp:People:Involved", peopleinvolvedregtxt);
                uIStyles.AddLangStringsToLabel("MobileApp:Description", descriptionregtxt);
                uIStyles.AddLangStringsToLabel("MobileApp:Attach:Files", attachfilesregtxt);
                uIStyles.AddLangStringsToText("MobileApp:Type", pplname);
                uIStyles.AddLangStringsToText("MobileApp:Select", datetime);
                uIStyles.AddLangStringsToText("MobileApp:Select", displaytime);
                description.Hint = Descriptionplaceholder;
            }
        }

        /// <summary>
        /// Finds every view, wires the click handlers, prepares the date picker and the gallery
        /// intent, and then loads location data. It reads CurrentLoggedInUserDetails[0], so a
        /// logged-in user record must already exist.
        /// </summary>
        public void Initialize()
        {

            locationofanevent = FindViewById<TextView>(Resource.Id.locationofanevent);
            timezoneregtxt = FindViewById<TextView>(Resource.Id.timezoneregtxt);
            peopleinvolvedregtxt = FindViewById<TextView>(Resource.Id.peopleinvolvedregtxt);
            attachfilesregtxt = FindViewById<TextView>(Resource.Id.attachfilesregtxt);
            descriptionregtxt = FindViewById<TextView>(Resource.Id.descriptionregtxt);

            submitincidentdonebtn = FindViewById<ImageView>(Resource.Id.submitincidentdonebtn);
            submitincidentdonebtn.Click += DoneButton_TouchUpInside;
            incidentbackbutton = FindViewById<ImageView>(Resource.Id.incidentbackbutton);
            incidentbackbutton.Click += IncidentBackPressed;
            gallery = FindViewById<Android.Widget.ImageView>(Resource.Id.galleryorlibrary);
            camera = FindViewById<ImageView>(Resource.Id.camera);
            dummytextview = FindViewById<TextView>(Resource.Id.dummytext);

            datetime = FindViewById<EditText>(Resource.Id.Dateinput);
            description = FindViewById<EditText>(Resource.Id.descriptiontext);
            locspinner = FindViewById<Spinner>(Resource.Id.locationdropdown);
            locationdropdown = FindViewById<Android.Widget.ImageView>(Resource.Id.Locationinput);

            pictures = FindViewById<ImageView>(Resource.Id.addpicture);

            peopleinvolvedlist = FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.recyclerviewpeopleinvolved);
            pplname = FindViewById<EditText>(Resource.Id.pplname);

            locationspinnertv = FindViewById<TextView>(Resource.Id.locationspinnertv);
            locationspinnertv.Click += locationdropdownclicked;

            displaytime = FindViewById<EditText>(Resource.Id.displaytime);
            displaytime.Click += StartTimeInput_Click;
            addpeople = FindViewById<ImageView>(Resource.Id.addbutton);
            addpeople.Click += Addpeople_Click;

            var now = DateTime.Today;

            // DatePickerDialog months count from zero, so the current month is passed as Month -
            // 1.
            DatePickerDialog dateDialog = new DatePickerDialog(this, OnDateSet, now.Year, now.Month - 1, now.Day);
            dateDialog.DatePicker.MinDate = now.Millisecond;

            // The same dialog instance is shown on each tap, so it reopens on the last date
            // picked.
            datetime.Click += delegate {
                dateDialog.Show();
            };


            mRecycleView = FindViewById<RecyclerView>(Resource.Id.ImageViewData);
            // The hidden location text starts as the instance name and is replaced by the selected
            // location's name later; as long as this name is non-empty, the location check in
            // DoneButton_TouchUpInside passes even before a spinner choice.
            string countrytxt = Constants.CurrentLoggedInUserDetails[0].EntropyInstanceName;
            locationspinnertv.Text = countrytxt;
            locationspinnertv.Visibility = ViewStates.Gone;
            locspinner.Visibility = ViewStates.Visible;



            // Opens a chooser for images with multiple selection allowed; OnActivityResult then
            // receives either ClipData for several images or Data for a single one.
            gallery.Click += delegate (object sender, EventArgs eventArgs)
            {

                Intent intent = new Intent();
                intent.SetType("image/*");
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
                intent.SetAction(Intent.ActionGetContent);

                StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), PickImageId);
            };

            // The camera tap only asks for permissions; the answer to request code 0 then calls
            // FetchImage.
            camera.Click += CameraBtnClick;

            /* Lode on create Function... */
            LoadOnCreate();
            LocationTableView();

        }

        /// <summary>
        /// Hides both the location text and the spinner, then reloads the location data and rebinds
        /// the spinner adapter.
        /// </summary>
        void locationdropdownclicked(object sender, EventArgs e)
        {
            locationspinnertv.Visibility = ViewStates.Gone;
            locspinner.Visibility = ViewStates.Gone;

            LocationTableView();

        }

        /// <summary>
        /// Shows a time picker; TimeSpan.ToString gives hh:mm:ss, so picking 14:05 shows
        /// "14:05:00". Time is stored separately, and IncidentData joins it with Date at submit
        /// time, so the date and the time can be picked in either order.
        /// </summary>
        void StartTimeInput_Click(object sender, EventArgs e)
        {

            TimePickerFragment frag = TimePickerFragment.NewInstance(
                delegate (TimeSpan time)
                {
                    displaytime.Text = time.ToString();
                    Time = displaytime.Text;
                });

            frag.Show(FragmentManager, TimePickerFragment.TAG);
        }

        /// <summary>
        /// Clears the shared static image lists so that none carry over into the next screen, then
        /// navigates back; the hardware back key is ignored because OnBackPressed is empty.
        /// </summary>
        public void IncidentBackPressed(object sender, EventArgs e)
        {
            OnDestroy();
            dataArray.Clear();
            photoList.Clear();
            OnBackButtonPressed();

        }

        private void MAdapter_ItemClick(object sender, int e)
        {
        }

        /// <summary>
        /// Blank input is ignored. Below ten names, the name is appended, the box is cleared and
        /// the horizontal adapter is rebuilt over the shared list. At ten names, the eleventh stays
        /// in the box and is not added, but PeopleViewHolder is still given the list and the
        /// existing adapter is refreshed.
        /// </summary>
        private void Addpeople_Click(object sender, EventArgs e)
        {
            var value = pplname.Text;
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }
            if (peopleinvolvednames.Count < 10)
            {
                peopleinvolvednames.Add(value);
                pplname.Text = "";

                recyclerview_layoutmanger = new LinearLayoutManager(this, Android.Support.V7.Widget.LinearLayoutManager.Horizontal, false);
                peopleinvolvedlist.SetLayoutManager(recyclerview_layoutmanger);
                recyclerview_adapter = new RecyclerAdapter(peopleinvolvednames);
                peopleinvolvedlist.SetAdapter(recyclerview_adapter);
            }
            PeopleViewHolder.mcont(mContext, peopleinvolvednames);
            recyclerview_adapter.NotifyDataSetChanged();

        }
        /// <summary>
        /// Removes the name at val through the static adapter; the adapter exists only after at
        /// least one name has been added on this screen.
        /// </summary>
        public static void deleteadaptor(int val = 0)
        {

            recyclerview_adapter.delete(val);

        }

        /// <summary>
        /// When online with a valid token, fetches the location list synchronously into
        /// `locations`. An invalid token clears temporary user data and leaves `locations` null;
        /// offline leaves it null too, and in both cases LocationTableView falls back to the local
        /// cache.
        /// </summary>
        public async void LoadOnCreate()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (!common.IsValidAccessToken(Constants.UserName, Constants.CustomerLicenseId))
                    {
                        common.ClearTemporaryUserData();
                        return;
                    }

                    locations = GetLocations(Constants.UserName);

                    await Task.Factory.StartNew(() => { });
                }


            }
            catch (Exception)
            {
                System.Console.WriteLine("MobileApp:Error", "MobileApp:GeneralError");
            }


        }


        /// <summary>
        /// Asks for coarse and fine location on every start; the answer to request code 9 triggers
        /// FetchLocation.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            RequestPermissions(new[] { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation }, 9);
        }

        /// <summary>
        /// Calls the server synchronously, on the calling thread, and stores the result in the
        /// field as well as returning it.
        /// </summary>
        public LocationsDetailAPI[] GetLocations(String userName)
        {
            locations = submitIncident.GetLocations(userName).Locations;
            return locations;
        }

        /// <summary>
        /// Shows the date in the current culture's short format and keeps that same string in Date
        /// for building the occurrence date.
        /// </summary>
        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            datetime.Text = e.Date.ToShortDateString();
            Date = datetime.Text;
            datetimetext = Date + " " + Time;
        }
        public void Location_ValueChanged()
        {
            FilteredLocations();
        }

        public void LocationChanged()
        {
            FilteredLocations();
        }

        /// <summary>
        /// Builds a new location source over the matches for the current location text, or over the
        /// full list when that text is empty, and subscribes the selection handler to it.
        /// </summary>
        protected void FilteredLocations()
        {
            if (!string.IsNullOrEmpty(locationspinnertv.Text))
            {
                List<Location> locationListsfiltered = LocationSearch(locationspinnertv.Text);
                HierarchylocationsFilter = locationListsfiltered;

                locationViewSource = new LocationViewSource(HierarchylocationsFilter);

                locationViewSource.SelectedLocation += LocationViewSource_SelectedLocation;
            }
            else
            {
                locationViewSource = new LocationViewSource(Hierarchylocations);

                locationViewSource.SelectedLocation += LocationViewSource_SelectedLocation;
            }
        }


        /// <summary>
        /// Splits the text on spaces and collects every location whose name contains any word,
        /// ignoring case. A location matching two words is added twice: "North Yard" searched as
        /// "north yard" appears twice. Entries with null names are first removed from
        /// Hierarchylocations itself, which also shifts the positions that the spinner maps to.
        /// </summary>
        List<Location> LocationSearch(string searchString)
        {
            searchString = searchString.Trim();
            string[] searchWords = string.IsNullOrEmpty(searchString) ? new string[] { } : searchString.Split(new[] { ' ' },
                    StringSplitOptions.RemoveEmptyEntries);

            List<Location> results = new List<Location>();
            Hierarchylocations.RemoveAll(item => item.Name == null);

            foreach (string item in searchWords)
            {
                var queryItem = Hierarchylocations.Where(p => p.Name.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
                results.AddRange(queryItem);
            }
            return results.ToList();
        }


        /// <summary>
        /// Chooses the location source: fresh server data is flattened with CombineHierarchyItems
        /// and replaces the cached JSON for this user and licence (delete first, then insert, so
        /// one row remains). With no server data, or when offline, the cached JSON is read back
        /// instead. The spinner is then rebound to whichever list resulted, and nothing happens
        /// when no user name is set.
        /// </summary>
        public void LocationTableView()
        {
            if (!string.IsNullOrEmpty(Constants.UserName))
            {
                if (CrossConnectivity.Current.IsConnected)
                {

                    #region DELETE_LOCATION_SECTION
                    if (locations != null && locations.Any())
                    {
                        Hierarchylocations = common.CombineHierarchyItems(locations);
                        //store json of location in local DB
                        locationData = new LocationData()
                        {
                            UserName = Constants.UserName,
                            CustomerLicenseId = Constants.CustomerLicenseId,
                            LocationJsonData = JsonConvert.SerializeObject(Hierarchylocations),
                            DateTime = DateTime.Now
                        };
                        locationData.DeleteData(Constants.UserName, Constants.CustomerLicenseId);
                        locationData.InsertData(locationData);
                    }
                    else if ((!string.IsNullOrEmpty(Constants.UserName) && !string.IsNullOrEmpty(Constants.CustomerLicenseId)))
                    {
                        locationData = new LocationData();
                        // The cached row is queried by user name and licence id; when its JSON is
                        // null, Hierarchylocations keeps its previous contents.
                        LocationData customerconfigitems = locationData.QueryData(Constants.UserName, Constants.CustomerLicenseId);
                        if (customerconfigitems.LocationJsonData != null)
                        {
                            Hierarchylocations = JsonConvert.DeserializeObject<List<Location>>(customerconfigitems.LocationJsonData);
                        }

                    }
                    #endregion
                }
                else if ((!string.IsNullOrEmpty(Constants.UserName) && !string.IsNullOrEmpty(Constants.CustomerLicenseId)))
                {
                    locationData = new LocationData();
                    LocationData customerconfigitems = locationData.QueryData(Constants.UserName, Constants.CustomerLicenseId);
                    if (customerconfigitems.LocationJsonData != null)
                    {
                        Hierarchylocations = JsonConvert.DeserializeObject<List<Location>>(customerconfigitems.LocationJsonData);
                    }
                }
                locationViewSource = new LocationViewSource(this, Hierarchylocations);
                locspinner.Adapter = locationViewSource;
                locspinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(locspinner_ItemSelected);
            }
        }

        /// <summary>
        /// The spinner position is used as an index into Hierarchylocations, which is correct only
        /// while the spinner adapter was built over that same list; the selected row also gets a
        /// 10-pixel left padding.
        /// </summary>
        void locspinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            LocationViewSource_SelectedLocation(Hierarchylocations[e.Position]);
            e.View.SetPadding(10, 0, 0, 0);
        }

        /// <summary>
        /// Copies the chosen entry into a new LocationsDetailAPI, which IncidentData later sends as
        /// the incident's only location, and shows its name in the hidden location text.
        /// </summary>
        void LocationViewSource_SelectedLocation(Location loc)
        {
            locationsModel = new LocationsDetailAPI();
            locationsModel.Name = loc.Name;
            locationsModel.Id = loc.Id;
            locationsModel.ParentId = loc.ParentId;
            locationsModel.Type = loc.Type;

            locationspinnertv.Text = loc.Name;

            locationdropdown.SetImageResource(Resource.Drawable.DownArrow);
            locspinner.Selected = true;

        }
        /// <summary>
        /// Creates an empty temporary "IMG_…jpg" file in the app's external Pictures folder. Its
        /// path is kept in currentPhotoPath because the camera writes to the file and returns no
        /// image data once ExtraOutput is set.
        /// </summary>
        Java.IO.File createImageFile()
        {
            // Create an image file name
            String imageFileName = "IMG_";
            var file = GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
            Java.IO.File image = Java.IO.File.CreateTempFile(imageFileName, ".jpg", file);
            currentPhotoPath = image.AbsolutePath;
            return image;
        }

        /// <summary>
        /// Stores the bitmap in the MediaStore under the title "Edit Image" and returns the content
        /// URI string parsed as a Uri, so each edit adds an entry to the device's media collection.
        /// </summary>
        public Android.Net.Uri getImageUri(Bitmap inImage)
        {
            MemoryStream bytes = new MemoryStream();
            inImage.Compress(Bitmap.CompressFormat.Jpeg, 100, bytes);
            string path = MediaStore.Images.Media.InsertImage(this.ApplicationContext.ContentResolver, inImage, "Edit Image", null);
            return Android.Net.Uri.Parse(path);
        }

        /// <summary>
        /// Callback from the image strip adapter. Delete removes only the dataArray entry here and
        /// shows the empty placeholder once ImagesList has no items. Any other action sends the
        /// bitmap at that position through the MediaStore for editing.
        /// </summary>
        internal void EnableImagePlaceholder(int position, EventImage eventImage)
        {
            if (eventImage == EventImage.Delete)
            {
                dataArray.RemoveAt(position);
                if (ImagesList.Count == 0)
                {
                    dummytextview.Visibility = ViewStates.Visible;
                    mRecycleView.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                var edituri = getImageUri(ImagesList[position]);
                EditImage(edituri, position);
            }
        }

        /// <summary>
        /// Camera and storage read permissions are requested together under code 0.
        /// </summary>
        private void CameraBtnClick(object sender, EventArgs e)
        {
            RequestPermissions(new[] { Android.Manifest.Permission.Camera, Android.Manifest.Permission.ReadExternalStorage }, 0);
        }

        /// <summary>
        /// Runs only when the camera permission is granted. It checks that a camera app can handle
        /// the intent, then points the capture at a new file through the FileProvider authority
        /// PackageName + ".provider", which has to match a provider declared in the app manifest.
        /// </summary>
        private void FetchImage()
        {
            if (CheckSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
            {
                try
                {
                    Intent takePictureIntent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
                    if (takePictureIntent.ResolveActivity(this.PackageManager) != null)
                    {

                        
                        Java.IO.File photoFile = null;
                        try
                        {
                            photoFile = createImageFile();
                        }
                        catch (System.IO.IOException ex)
                        {
                            throw ex;
                        }
                        // Continue only if the File was successfully created
                        if (photoFile != null)
                        {
                            var tempuri = Android.Support.V4.Content.FileProvider.GetUriForFile(this.ApplicationContext, PackageName + ".provider", photoFile);
                            takePictureIntent.PutExtra(MediaStore.ExtraOutput, tempuri);
                        }
                    }
                    StartActivityForResult(takePictureIntent, CaptureImage);

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }



        /// <summary>
        /// The gallery branch handles a multi-pick and a single pick differently. Multi-pick
        /// decodes each image at full size and adds it to both image lists until fileLimit is
        /// reached, rebuilding the strip each time. Single pick goes to CameraEdit as a new image,
        /// which comes back through Edited_img_to_save. Camera results open CameraEdit on the
        /// captured file, and the CamaraPicked flag makes the edited image get saved to disk as
        /// well.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Android.Content.Intent data)
        {
            try
            {
                if (requestCode == PickImageId)
                {

                    // The strip is shown as soon as the gallery result arrives, even when the pick
                    // was cancelled.
                    dummytextview.Visibility = ViewStates.Gone;
                    mRecycleView.Visibility = ViewStates.Visible;
                    if ((requestCode == PickImageId) && (resultCode == Result.Ok) && (data != null))
                    {
                        List<string> PathsList = new List<string>();
                        Android.Net.Uri uri = data.Data;
                        ClipData clipData = data.ClipData;
                        if (clipData != null)
                        {
                            for (int i = 0; i < clipData.ItemCount; i++)
                            {
                                ClipData.Item item = clipData.GetItemAt(i);
                                uri = item.Uri;
                                mBitmap = MediaStore.Images.Media.GetBitmap(ContentResolver, uri);

                                if (mBitmap != null)
                                {
                                    // At most fileLimit (10) images are kept; the toast below fires once the
                                    // limit is reached.
                                    if (ImagesList.Count < fileLimit)
                                    {
                                        ImagesList.Add(mBitmap);
                                        addtodata_array(mBitmap);
                                    }
                                }

                                // The toast check runs on every iteration: with 8 images attached
                                // and 5 picked, the 9th and 10th are added and the toast shows
                                // from the second picked image onward, once per remaining
                                // iteration.
                                photoList = photoAlbum.getPhotos(ImagesList);
                                mLayoutManager = new Android.Support.V7.Widget.LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);

                                mRecycleView.SetLayoutManager(mLayoutManager);
                                gallerypicAdapter = new PhotoAlbumAdapter(ImagesList, EnableImagePlaceholder);
                                mRecycleView.SetAdapter(gallerypicAdapter);
                                if (ImagesList.Count >= fileLimit)
                                {
                                    Toast.MakeText(this, "only 10 images allowed", ToastLength.Short).Show();
                                }
                            }
                        }
                        else if (uri != null)
                        {
                            currentPhotoPath = GetPathToImage(uri);
                            mBitmap = decodeSampledBitmapFromFile(currentPhotoPath, 1000, 700);
                            Intent camedit = new Intent(this, typeof(CameraEdit));
                            camedit.PutExtra("imagePath", currentPhotoPath);
                            camedit.PutExtra("NewImage", true);
                            StartActivity(camedit);
                        }
                    }
                }

                else if (requestCode == CaptureImage)
                { 
                    // Camera results count only on Result.Ok; the image is then read from
                    // currentPhotoPath, which createImageFile set before the capture.
                    if (requestCode == CaptureImage & resultCode == Result.Ok)
                    {
                        dummytextview.Visibility = ViewStates.Gone;
                        mRecycleView.Visibility = ViewStates.Visible;
                        Intent camedit = new Intent(this, typeof(CameraEdit));
                        camedit.PutExtra("imagePath", currentPhotoPath);
                        camedit.PutExtra("NewImage", true);
                        camedit.PutExtra("CamaraPicked", true);
                        StartActivity(camedit);
                    }

                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Sends an existing image to CameraEdit with its position and without the NewImage flag,
        /// so the edited result replaces that position instead of being appended.
        /// </summary>
        void EditImage(Android.Net.Uri uri, int position)
        {
            currentPhotoPath = GetPathToImage(uri);
            mBitmap = decodeSampledBitmapFromFile(currentPhotoPath, 1000, 700);
            Intent intent = new Intent(this, typeof(CameraEdit));
            intent.PutExtra("imagePath", currentPhotoPath);
            intent.PutExtra("Position", position);
            StartActivity(intent);
        }

        /// <summary>
        /// Resolves a content URI to a file path in two queries. The first reads the first column
        /// of the URI's row and keeps the text after the last ':', so a value of the form type:id
        /// yields id. The second looks that id up among external MediaStore images and returns its
        /// data column. It returns null when the second query gives no cursor.
        /// </summary>
        private string GetPathToImage(Android.Net.Uri uri)
        {
            string doc_id = "";
            using (var c1 = ContentResolver.Query(uri, null, null, null, null))
            {
                c1.MoveToFirst();
                String document_id = c1.GetString(0);
                doc_id = document_id.Substring(document_id.LastIndexOf(":") + 1);
            }

            string path = null;

            string selection = MediaStore.Images.Media.InterfaceConsts.Id + " =? ";
            using (var cursor = ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, null, selection, new string[] { doc_id }, null))
            {
                if (cursor == null) return path;
                var columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
                cursor.MoveToFirst();
                path = cursor.GetString(columnIndex);
            }
            return path;
        }

   
/*
 * Edited Image will be saved and dispayed on the scrollview
 * Checking whether is from camera or Gallery
 */
        public void Edited_img_to_save(System.IO.Stream stream, int position, bool isNewImage, bool isCamaraPicked)
        {
            Displayeditedimg(stream, position, isNewImage, isCamaraPicked);
            /* Edited Image displayed */
        }
        /// <summary>
        /// Turns an edited image stream into a bitmap and stores it. A new image is accepted only
        /// below fileLimit: it is appended to both lists, and camera shots are also written to a
        /// file. An edit is always accepted and replaces the entry at `position` in both lists, so
        /// they stay aligned. With 10 images attached, a new image only raises the toast, while
        /// editing image 3 still succeeds. The strip is rebuilt even when the stream is null.
        /// </summary>
        public void Displayeditedimg(System.IO.Stream stream, int position, bool isEditNewImage, bool isCamaraPicked)
        {
            if (stream != null)
            {
                bitmapedited = decodeBitmapFromStream(stream, 1000, 700);
                // A new image is added only below fileLimit; an edit replaces one already there.
                if (ImagesList.Count < fileLimit || !isEditNewImage)
                {
                    if (isEditNewImage)
                    {
                        if (isCamaraPicked)
                        {
                            filesave(bitmapedited);
                        }
                        addtodata_array(bitmapedited);
                        ImagesList.Add(bitmapedited);
                    }
                    else
                    {
                        var name = new System.Random();
                        var editimg = ConvertBitMapToByteArray(bitmapedited);
                        ImageData editImageData = new ImageData() { Name = name.ToString(), Stream = editimg, Byte = System.Runtime.InteropServices.Marshal.AllocHGlobal(editimg.Length), Extension = ".Jpeg", Length = editimg.Length, Mime = "images/jpeg" };
                        dataArray.RemoveAt(position);
                        dataArray.Insert(position, editImageData);
                        ImagesList.RemoveAt(position);
                        ImagesList.Insert(position, bitmapedited);
                    }
                }
                else
                {
                    Toast.MakeText(this, "only 10 images allowed", ToastLength.Short).Show();
                }
            }
            photoList = photoAlbum.getPhotos(ImagesList);
            mLayoutManager = new Android.Support.V7.Widget.LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
            mRecycleView.SetLayoutManager(mLayoutManager);
            mAdapter = new PhotoAlbumAdapter(ImagesList, EnableImagePlaceholder);
            mRecycleView.SetAdapter(mAdapter);
            mAdapter.ItemClick += MAdapter_ItemClick;
        }

        /// <summary>
        /// Decodes the stream into a bitmap, then rotates it according to the EXIF orientation read
        /// from the same stream.
        /// </summary>
        private static Bitmap decodeBitmapFromStream(System.IO.Stream stream, int requestedWidth, int requestedHeight)
        {
            var options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            options = resizeBitmapImage(options, requestedWidth, requestedWidth);
            var bitmap = BitmapFactory.DecodeStream(stream);
            var exif = new ExifInterface(stream);
            bitmap = BitmapOrientation(bitmap, exif);
            return bitmap;
        }

        /// <summary>
        /// Applies the EXIF orientation: Rotate90, Rotate180 and Rotate270 produce a rotated copy,
        /// and the named flip, transpose, normal and undefined values leave the bitmap unchanged.
        /// Any value outside the listed cases is rotated 90 degrees.
        /// </summary>
        static Bitmap BitmapOrientation(Bitmap resizedBitmap, ExifInterface exif)
        {
            Matrix matrix = new Matrix();
            var orientation = (Android.Media.Orientation) exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Undefined);
            switch (orientation)
            {
                case Android.Media.Orientation.Rotate180:
                    matrix.PreRotate(180);
                    resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                    matrix.Dispose();
                    break;

                case Android.Media.Orientation.Rotate90:
                    matrix.PreRotate(90);
                    resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                    matrix.Dispose();
                    break;

                case Android.Media.Orientation.Rotate270:
                    matrix.PreRotate(270);
                    resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                    matrix.Dispose();
                    break;

                case Android.Media.Orientation.FlipHorizontal:
                    break;
                case Android.Media.Orientation.FlipVertical:
                    break;
                case Android.Media.Orientation.Normal:
                    break;
                case Android.Media.Orientation.Transpose:
                    break;
                case Android.Media.Orientation.Transverse:
                    break;
                case Android.Media.Orientation.Undefined:
                    break;

                default:
                    matrix.PreRotate(90);
                    resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                    matrix.Dispose();
                    break;
            }
            matrix = null;
            return resizedBitmap;
        }

        /// <summary>
        /// Computes InSampleSize from bounds that were read earlier, first by height, then by width
        /// if the result is still too wide. For 4000x3000 with a 1000x700 target, 3000/700 rounds
        /// to 4, and 4000/4 = 1000 is not over 1000, so 4 is kept. With no bounds read (both zero),
        /// the size stays 1. The platform may round the value down to a power of two. Rgb565 uses 2
        /// bytes per pixel.
        /// </summary>
        private static BitmapFactory.Options resizeBitmapImage(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Calculate inSampleSize
            int height = options.OutHeight;
            int width = options.OutWidth;
            options.InPreferredConfig = Bitmap.Config.Rgb565;

            var inSampleSize = 1;
            // The ratio is computed only when height exceeds the target, so it rounds to at least
            // 1 and the division by inSampleSize below never divides by zero.
            if (height > reqHeight)
            {
                inSampleSize = (int)Math.Round((float)height / (float)reqHeight);
            }
            int expectedWidth = width / inSampleSize;
            if (expectedWidth > reqWidth)
            {
                inSampleSize = (int)Math.Round((float)width / (float)reqWidth);
            }
            options.InSampleSize = inSampleSize;
            // Turning bounds-only mode off makes the next decode with these options return pixels.
            options.InJustDecodeBounds = false;

            return options;
        }

        /// <summary>
        /// Two-pass decode: the first pass reads only dimensions into options, the second decodes
        /// scaled down by the computed sample size, and the EXIF data read from the same path then
        /// fixes the rotation.
        /// </summary>
        public static Bitmap decodeSampledBitmapFromFile(string path, int reqWidth, int reqHeight)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            var options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeFile(path, options);
            options = resizeBitmapImage(options, reqWidth, reqHeight);
            // Decode bitmap with inSampleSize set
            var bitmap = BitmapFactory.DecodeFile(path, options);
            var exif = new ExifInterface(path);
            bitmap = BitmapOrientation(bitmap, exif);
            return bitmap;
        }

        /// <summary>
        /// Appends the image's JPEG bytes (quality 100) to the end of dataArray, so callers must
        /// add the bitmap to the end of ImagesList as well to keep the two lists aligned.
        /// </summary>
        public void addtodata_array(Bitmap img)
        {
            var name = new System.Random();
            var newimg = ConvertBitMapToByteArray(img);
            ImageData giveImageData = new ImageData() { Name = name.ToString(), Stream = newimg, Byte = System.Runtime.InteropServices.Marshal.AllocHGlobal(newimg.Length), Extension = ".Jpeg", Length = newimg.Length, Mime = "images/jpeg" };
            dataArray.Add(giveImageData);
        }

        /// <summary>
        /// Writes the bitmap as a quality-100 JPEG to a freshly created temporary file in the app's
        /// Pictures folder, so successive photos never overwrite each other.
        /// </summary>
        public void filesave(Bitmap bitmap)
        {
            // Each photo gets a file of its own in the Pictures directory.
            string dir_path = Java.IO.File.CreateTempFile("IMG_", ".jpeg", GetExternalFilesDir(Android.OS.Environment.DirectoryPictures)).AbsolutePath;
            using (System.IO.FileStream filestream = new System.IO.FileStream(dir_path, System.IO.FileMode.Create))
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, filestream);
                filestream.Close();
            }
        }

        /// <summary>
        /// Encodes the bitmap as a quality-100 JPEG and returns the bytes; the stream is disposed
        /// when the using block ends.
        /// </summary>
        public byte[] ConvertBitMapToByteArray(Bitmap bitmap)
        {
            byte[] bitmapData;
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, stream);
                bitmapData = stream.ToArray();
            }
            return bitmapData;
        }


        /// <summary>
        /// Uses only the last known location; when there is none, geo keeps its earlier value,
        /// which may be null.
        /// </summary>
        public async Task<GeoDataModel> Currentlocation()
        {
            var request = new GeolocationRequest(GeolocationAccuracy.Medium);
            var location =
                await Geolocation.GetLastKnownLocationAsync();

            if (location != null)
            {
                geo = new GeoDataModel()
                {
                    Latitude = Convert.ToDecimal(location.Latitude),
                    Longitude = Convert.ToDecimal(location.Longitude)
                };
            }
            return geo;
        }

        /// <summary>
        /// Fills submitIncident from the form. Names become OutOrgStructure entries, or
        /// PeopleInvolved is null when there are none. Untouched placeholder text is cleared from
        /// the box itself before it is read. The event type comes from the static selection on
        /// HomeIncidenceTableView. Locations is set only when a location was selected; otherwise it
        /// keeps whatever it held before.
        /// </summary>
        public void IncidentData()
        {

            if (peopleinvolvednames != null && peopleinvolvednames.Any())
            {
                outOrgStructures = new List<OutOrgStructureModel>();
                foreach (string name in peopleinvolvednames)
                {
                    outOrgStructure = new OutOrgStructureModel()
                    {
                        FullName = name,
                    };
                    outOrgStructures.Add(outOrgStructure);
                }
                peopleInvolvedModel = new PeopleInvolvedModel()
                {

                    OutOrgStructure = outOrgStructures
                };
            }
            else
            {
                peopleInvolvedModel = null;
            }

            if (description.Text == (uIStyles.AddLangStringsMessage("MobileApp:Type") + " " + uIStyles.AddLangStringsMessage("MobileApp:Description")))
            {
                description.Text = "";
            }

            var selectedEventType = HomeIncidenceTableView.selectedEventType;
            submitIncident.EventTypeKey = selectedEventType.Key;
            submitIncident.Description = description.Text;
            submitIncident.CreatedDate = common.FormatDateTime(DateTime.Now);
            submitIncident.CreatedBy = Constants.UserName;
            submitIncident.GeoData = geo;
            // The occurrence string is Date + " " + Time, both picker strings, converted by
            // FormatDateTimeToEntropy.
            submitIncident.OccurrenceDateTime = common.FormatDateTimeToEntropy(Date + " " + Time);
            submitIncident.PeopleInvolved = peopleInvolvedModel;
            if (locationsModel != null)
            {
                var locations = new List<LocationsDetailAPI>();
                locations.Add(locationsModel);
                submitIncident.Locations = locations;
            }
        }

        /// <summary>
        /// Validates the form before submitting. Location, date and time are required, and each
        /// missing combination gets its own alert. With all three present, more than fileLimit
        /// photos clears the image data and shows an alert. A real description and at least one
        /// name submit straight away; otherwise the user is asked to confirm, and Yes starts a new
        /// spinner and submits.
        /// </summary>
        public void DoneButton_TouchUpInside(object sender, EventArgs e)
        {
            pd = new Android.App.ProgressDialog(this, Resource.Style.StatusBarTheme);
            pd.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            pd.SetCancelable(false);
            pd.SetProgressStyle(ProgressDialogStyle.Spinner);
            pd.Show();

            var selectedEventType = HomeIncidenceTableView.selectedEventType;
            if (!string.IsNullOrEmpty(locationspinnertv.Text.Trim()) && !string.IsNullOrEmpty(datetime.Text.Trim()) && !string.IsNullOrEmpty(displaytime.Text.Trim()))
            {
                if (photoList != null && photoList.Count > fileLimit)
                {
                    photoList.Clear();
                    dataArray.Clear();
                    pd.Dismiss();
                    common.alertDialogShow(this, "", "Mobile:EventSubmit:Files:Limit");
                    return;
                }
                if (!string.IsNullOrEmpty(description.Text.Trim()) && description.Text.Trim() != Descriptionplaceholder && peopleinvolvednames != null && peopleinvolvednames.Count() > 0)
                {
                    pd.Dismiss();
                    SubmitIncidentWithFile();
                }
                else
                {
                    // The default message names both the description and the people; the branches
                    // below narrow it when only one of them is missing.
                    var message = uIStyles.AddLangStringsMessage("MobileApp:Not:Entered") + " " + uIStyles.AddLangStringsMessage("MobileApp:Description") + ", " + uIStyles.AddLangStringsMessage("MobileApp:People:Involved") + ". " + uIStyles.AddLangStringsMessage("MobileApp:Do:Proceed");
                    if ((peopleinvolvednames != null && peopleinvolvednames.Count() > 0))
                    {
                        pd.Dismiss();
                        message = uIStyles.AddLangStringsMessage("MobileApp:Not:Entered") + " " + uIStyles.AddLangStringsMessage("MobileApp:Description") + ". " + uIStyles.AddLangStringsMessage("MobileApp:Do:Proceed");
                    }
                    else if (!string.IsNullOrEmpty(description.Text.Trim()) && description.Text.Trim() != Descriptionplaceholder)
                    {
                        pd.Dismiss();
                        message = uIStyles.AddLangStringsMessage("MobileApp:Not:Entered") + " " + uIStyles.AddLangStringsMessage("MobileApp:People:Involved") + ". " + uIStyles.AddLangStringsMessage("MobileApp:Do:Proceed");
                        
                    }
                    Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
                    builder.SetMessage(message);
                    builder.SetPositiveButton(uIStyles.AddLangStringsMessage("MobileApp:Yes"), (senderAlert, args) =>
                    {
                        pd.Dismiss();
                        pd = new Android.App.ProgressDialog(this, Resource.Style.StatusBarTheme);
                        pd.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                        pd.SetCancelable(false);
                        pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                        pd.Show();
                        ProceedSubmitIncident();
                    });
                    builder.SetNegativeButton(uIStyles.AddLangStringsMessage("MobileApp:Cancel"), (senderAlert, args) =>
                    {
                        pd.Dismiss();
                    });

                    builder.Show();

                }

            }
            else if (!string.IsNullOrEmpty(locationspinnertv.Text.Trim()))
            {
                // Reached when the location is set, so here the date, the time or both are
                // missing.
                var message = string.Format("{0} {1} {2} {3}", uIStyles.AddLangStringsMessage("MobileApp:Please:complete"), uIStyles.AddLangStringsMessage("MobileApp:Date:and:Time"), selectedEventType.Name, uIStyles.AddLangStringsMessage("MobileApp:To:proceed"));
                pd.Dismiss();
                common.alertDialogShow(this, "", message);
            }
            else if (!string.IsNullOrEmpty(datetime.Text.Trim()) && !string.IsNullOrEmpty(displaytime.Text.Trim()))
            {
                var message = string.Format("{0} {1} {2} {3}", uIStyles.AddLangStringsMessage("MobileApp:Please:complete"), uIStyles.AddLangStringsMessage("MobileApp:Location"), selectedEventType.Name, uIStyles.AddLangStringsMessage("MobileApp:To:proceed"));
                pd.Dismiss();
                common.alertDialogShow(this, "", message);
            }
            else
            {
                var message = string.Format("{0} {1} {2}, {3} {4} {5}", uIStyles.AddLangStringsMessage("MobileApp:Please:complete"), uIStyles.AddLangStringsMessage("MobileApp:Location"), selectedEventType.Name, uIStyles.AddLangStringsMessage("MobileApp:Date:and:Time"), selectedEventType.Name, uIStyles.AddLangStringsMessage("MobileApp:To:proceed"));
                pd.Dismiss();
                common.alertDialogShow(this, "", message);
            }

        }


        /// <summary>
        /// Online, the form data is gathered on the UI thread, the post runs on a background task,
        /// and the code after the await runs back on the UI thread. A returned incident id starts
        /// the image uploads, and a missing one shows the server's message as a failure. Offline,
        /// the incident is stored as JSON in a local row. Each image is then stored under that
        /// row's id, and the user is told it will be sent when online.
        /// </summary>
        public async void SubmitIncidentWithFile()
        {
            pd = new ProgressDialog(this, Resource.Style.StatusBarTheme);
            pd.SetCancelable(false);
            pd.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            pd.SetProgressStyle(ProgressDialogStyle.Spinner);
            pd.Show();

            var default_isUserLoggeInOffline = common.AddBooltoUserDefaults("isUserLoggeInOffline", true);

            if (CrossConnectivity.Current.IsConnected)
            {

                IncidentData();

                await Task.Factory.StartNew(() =>
                {
                    incidentResponse = submitIncident.SubmitIncident(Constants.AccessToken, Constants.CustomerLicenseId);
                });

                if (incidentResponse.IncidentDetails != null)
                {
                    incidentId = incidentResponse.IncidentDetails.Id;
                    UploadImages();
                }
                else
                {
                    pd.Dismiss();
                    Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(this);
                    alertDialog.SetCancelable(false);
                    alertDialog.SetTitle(uIStyles.AddLangStringsMessage("MobileApp:Fail"));
                    alertDialog.SetMessage(uIStyles.AddLangStringsMessage(incidentResponse.Message));
                    alertDialog.SetPositiveButton("OK", (senderAlert, args) =>
                    {
                        pd.Dismiss();
                        alertDialog.Dispose();
                    });
                    Dialog dialog = alertDialog.Create();
                    dialog.Show();
                }

            }

            else
            {
                IncidentData();
                subIncident = new SubmitIncident()
                {
                    UserName = Constants.UserName,
                    CustomerLicenseId = Constants.CustomerLicenseId,
                    IncidentData = JsonConvert.SerializeObject(submitIncident),
                    IsUploaded = false,
                    CreatedOn = DateTime.Now,
                    ModifiedOn = DateTime.Now,
                    EntropyIncidentId = 0
                };
                // A positive id means the local row was inserted; that id links each IncidentFile
                // row to this incident.
                incidentId = subIncident.InsertData(subIncident);
                if (incidentId > 0)
                {
                    if (photoList != null && photoList.Count >= 1)
                    {
                        pd.Dismiss();
                        pd = new ProgressDialog(this, Resource.Style.StatusBarTheme);
                        pd.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                        pd.SetCancelable(false);
                        pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                        pd.Show();

                        // The callback parameter is the list FetchMediaDataSync passes back, which
                        // is the dataArray field itself.
                        FetchMediaDataSync((dataArray) =>
                        {
                            if (dataArray != null && dataArray.Any())
                            {
                                 // The rows are inserted on a background task, so the UI work
                                 // after it goes through RunOnUiThread. Success requires every
                                 // image row to be inserted: with 3 images and 2 inserts, the
                                 // failure alert shows.
                                 Task.Factory.StartNew(()=> {
                                    int count=0, succeded=0;
                                    count = dataArray.Count;
                                    for (int i = 0; i < dataArray.Count; i++)
                                    {
                                        incidentFile = new IncidentFile()
                                        {
                                            IncidentID = incidentId,
                                            Stream = dataArray[i].Stream,
                                            Name = dataArray[i].Name,
                                            Mime = dataArray[i].Mime,
                                            Extension = dataArray[i].Extension,

                                            IsUploaded = false,
                                            CreatedOn = DateTime.Now,
                                            ModifiedOn = DateTime.Now,

                                        };
                                        int id = incidentFile.InsertData(incidentFile);
                                        if (id > 0)
                                        {
                                            succeded++;
                                        }

                                    }
                                    if (count == succeded)
                                    {
                                        new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                                        {
                                            this.RunOnUiThread(() =>
                                            {
                                                pd.Dismiss();
                                                displayUploadAlertofflineSuccess(uIStyles.AddLangStringsMessage("MobileApp:Submit:When:Online"));
                                            });
                                        })).Start();
                                        AnalyticsManager.TrackEvents("SubmitIncidentOffline", "Succuess");
                                    }
                                    else
                                    {
                                        this.RunOnUiThread(() =>
                                        {
                                            pd.Dismiss();
                                            common.alertDialogShow(this, "", "Mobile:UnabletoUploadFiles");
                                        });
                                        AnalyticsManager.TrackEvents("SubmitIncidentOffline", "Fail");
                                    }
                                });                               
                            }
                            else
                            {
                                pd.Dismiss();
                                common.alertDialogShow(this, "MobileApp: Error", "MobileApp:GeneralError");
                            }
                        });
                    }
                    else {
                        pd.Dismiss();
                        displayUploadAlertofflineSuccess(uIStyles.AddLangStringsMessage("MobileApp:Submit:When:Online"));
                    }
                }
            }
        }

        /// <summary>
        /// Removes duplicate entries from dataArray, adds each to the media collection, makes its
        /// items the upload queue and starts the sequential upload.
        /// </summary>
        public void UploadImages()
        {
            editimages = dataArray.Distinct().ToList();
            foreach (ImageData item in editimages)
            {
                objSelectedMedia.AddImage(item);
            }
            queuedUploadMediaList = objSelectedMedia.items;
            UploadQueuedImages();
        }


        /// <summary>
        /// Sends the queue head only; SendDataToAPI removes it after a successful upload and calls
        /// back here, so exactly one upload is in flight at a time. An empty queue (an incident
        /// with no images) goes straight to clearing the lists and showing success.
        /// </summary>
        public void UploadQueuedImages()
        {
            if (queuedUploadMediaList != null && queuedUploadMediaList.Count > 0)
            {
                var item = queuedUploadMediaList[0];

                item.FetchData((data) =>
                {
                    SendDataToAPI(data);
                });
            }
            else
            {
                this.RunOnUiThread(() =>
                {
                    pd.Dismiss();
                    editimages.Clear();
                    dataArray.Clear();
                    photoList.Clear();
                    displayUploadAlertonlineSuccess(uIStyles.AddLangStringsMessage("MobileApp:Submissions:Successful"));
                });
                AnalyticsManager.TrackEvents("SubmitIncidentOnline", "Succuess");
            }
        }

        /// <summary>
        /// The dialog always shows the localised success text; its OK button clears the static
        /// image lists and closes the screen.
        /// </summary>
        public void displayUploadAlertonlineSuccess(string message)
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
            builder.SetTitle(uIStyles.AddLangStringsMessage("MobileApp:Success"));
            builder.SetMessage(uIStyles.AddLangStringsMessage("MobileApp:Submissions:Successful"));
            builder.SetPositiveButton(uIStyles.AddLangStringsMessage("MobileApp:OK"), (senderAlert, args) =>
            {
                editimages.Clear();
                photoList.Clear();
                dataArray.Clear();
                builder.Dispose();
                OnDestroy();
                OnBackButtonPressed();
            });
            builder.Show();
        }

        /// <summary>
        /// OK clears the static image lists, closes this activity and opens Home.
        /// </summary>
        public void displayUploadAlertofflineSuccess(string message)
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
            builder.SetTitle(uIStyles.AddLangStringsMessage("MobileApp:Success"));
            builder.SetMessage(uIStyles.AddLangStringsMessage("MobileApp:Submit:When:Online"));
            builder.SetPositiveButton(uIStyles.AddLangStringsMessage("MobileApp:OK"), (senderAlert, args) =>
            {
                dataArray.Clear();  
                editimages.Clear();
                photoList.Clear();

                builder.Dispose();
                this.OnDestroy();
                /* Intent to Home */
                Intent home = new Intent(this, typeof(Home));
                StartActivity(home);

            });
            builder.Show();
        }



        /// <summary>
        /// Empties the location, date, time, name and description fields.
        /// </summary>
        public void ClearValues()
        {
            locationspinnertv.Text = "";
            datetime.Text = "";
            displaytime.Text = "";
            pplname.Text = "";
            description.Text = "";

        }

        /// <summary>
        /// Dismisses the spinner shown by the confirmation dialog before SubmitIncidentWithFile
        /// shows its own.
        /// </summary>
        public void ProceedSubmitIncident()
        {
            pd.Dismiss();
            SubmitIncidentWithFile();
        }

        public delegate void MediaDataFetchCompletion(List<ImageData> dataArray);
        /// <summary>
        /// Adds each dataArray entry to the media collection and fetches every item's data. The
        /// handler fires once the number of finished fetches equals photoList.Count: with 3 photos,
        /// the third callback calls it, passing the dataArray field. When there are no items, the
        /// handler is never called.
        /// </summary>
        public void FetchMediaDataSync(MediaDataFetchCompletion completionHandler)
        {
            foreach (ImageData item in dataArray)
            {
                objSelectedMedia.AddImage(item);
            }

            if (objSelectedMedia.items != null && objSelectedMedia.items.Count > 0)
            {
                int cachedImageCount = 0;
                foreach (CustomMedia item in objSelectedMedia.items)
                {
                    item.FetchData((data) =>
                    {
                        cachedImageCount += 1;
                        if (photoList.Count == cachedImageCount)
                        {
                            completionHandler(dataArray);
                        }
                    });

                }
            }
        }

        /// <summary>
        /// Uploads one image per call for the current incidentId. Missing data or a thrown
        /// exception stops the chain with an error alert, leaving the rest of the queue unsent.
        /// </summary>
        public async void SendDataToAPI(ImageData objImageData)
        {

            if (objImageData == null || objImageData.Stream == null)
            {
                this.RunOnUiThread(() =>
                {
                    pd.Dismiss();
                    common.alertDialogShow(this, "", "Mobile:UnabletoUploadFiles");
                });
                AnalyticsManager.TrackEvents("SubmitIncidentViewController", "SubmitIncidentOnline");
                return;
            }

            submitIncidenceMediaViewModel.Images = new List<ImageData>() { objImageData };

            try
            {
                responseModel = await submitIncidenceMediaViewModel.UploadMedia(incidentId, Constants.UserName, Constants.CustomerLicenseId, Constants.AccessToken);
            }
            catch (Exception)
            {
                pd.Dismiss();
                common.alertDialogShow(this, "MobileApp: Error", "MobileApp:GeneralError");
                return;
            }

            // An item counts as uploaded only when a response came back with an empty error list.
            // Any other reply leaves the queue as it is, closes the progress and shows the first
            // error message, or a general error when no reply came.
            if ((responseModel != null) && (responseModel.Errors.Length == 0))
            {
                if (queuedUploadMediaList != null && queuedUploadMediaList.Count > 0)
                {
                    queuedUploadMediaList.RemoveAt(0);
                    if (queuedUploadMediaList.Count > 0)
                    {
                        UploadQueuedImages();
                    }
                    else
                    {
                        this.RunOnUiThread(() =>
                        {
                            pd.Dismiss();
                            displayUploadAlertonlineSuccess(uIStyles.AddLangStringsMessage("MobileApp:Submissions:Successful"));
                        });
                        AnalyticsManager.TrackEvents("Success", "SubmitIncidentOnline");
                    }

                }
            } 
            else {
                pd.Dismiss();
                common.alertDialogShow(this, "MobileApp:Fail", responseModel == null ? "MobileApp:GeneralError" : responseModel.Errors[0].Message);
                AnalyticsManager.TrackEvents("Fail", "SubmitIncidentOnline");
            }
        }

        /// <summary>
        /// The hardware back key does nothing on this screen, and the base method is not called.
        /// </summary>
        public override void OnBackPressed()
        { }
        /// <summary>
        /// Stops location updates before the base teardown. The back and success handlers in this
        /// class also call it directly, and in those cases the Finish call is what closes the
        /// activity.
        /// </summary>
        protected override void OnDestroy()
        {
            if (locationManager != null)
            {
                locationManager.RemoveUpdates(this);
            }
            base.OnDestroy();
            Finish();
        }

        /// <summary>
        /// Routes by request code without looking at grantResults: code 0 goes to FetchImage and
        /// code 9 to FetchLocation, and each of them checks its own permission before acting.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            switch (requestCode)
            {
                case 0:
                    FetchImage();
                    break;
                case 9:
                    FetchLocation();
                    break;
            }
        }

        /// <summary>
        /// Keeps only the first fix and then unsubscribes; locationManager is set, because
        /// FetchLocation assigns it before it requests updates.
        /// </summary>
        public void OnLocationChanged(Android.Locations.Location location)
        {
            geo = new GeoDataModel()
            {
                Latitude = Convert.ToDecimal(location.Latitude),
                Longitude = Convert.ToDecimal(location.Longitude)
            };
            locationManager.RemoveUpdates(this);
        }

        /// <summary>
        /// Provider and status callbacks are needed by ILocationListener and take no action here.
        /// </summary>
        public void OnProviderDisabled(string provider)
        { }

        public void OnProviderEnabled(string provider)
        { }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        { }

    }



}
