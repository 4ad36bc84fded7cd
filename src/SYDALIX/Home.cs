/*
 * Activity that lists the event types a user can report. It also offers logout, settings and a
 * toggle that shows or hides the list. OnCreate looks up the views in Initialize, which starts
 * LoadEventData, and then applies language strings and fetches app config. Online, event types
 * come from the server after an access-token check and are stored with InsertData; offline, they
 * are read from local storage and copied into Constants.EventsType. Either way the shared
 * Constants.EventsType list is what gets displayed. Tapping a row opens Incidentcs, and logout,
 * whether from the button or Back, always asks for confirmation first.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using SYDALIXShared;
using SYDALIXShared.ViewModel;
using System.Collections.Generic;
using SYDALIXShared.Models;
using Newtonsoft.Json;
using SYDALIXShared.Services;
using System.Linq;
using Plugin.Connectivity;
using System.Threading.Tasks;

namespace SYDALIX
{
    [Activity(Label = "Home")]
    public class Home : BaseActivity
    {
        SQLiteHelper sQLiteHelper;
        /// <summary>
        /// Static, so the last offline fetch stays shared across Home instances.
        /// </summary>
        public static List<EventTypes> eventData;
        EventTypes eventType;
        ProgressDialog pd;
        /// <summary>
        /// Static and replaced by each server fetch, so other code can read the latest event
        /// response after this activity is gone.
        /// </summary>
        public static HomeIncidenceResponseModel homeIncidenceResponseModel = new HomeIncidenceResponseModel();
        HomeIncidenceTableView homeIncidenceTableView;
        UIStyles uIStyles = new UIStyles();
        HomeIncidenceViewModel homeIncidenceViewModel = new HomeIncidenceViewModel();
        TextView DeptLabel;
        TextView Reportanevent;
        ImageView SettingsButton;
        ImageView logoutbtn;
        ConfigViewModel configFecther = new ConfigViewModel();
        /// <summary>
        /// Application context captured once when the type loads. common is built from it, so
        /// preference reads do not depend on this activity instance.
        /// </summary>
        public static Context mContext = Android.App.Application.Context;
        ImageView dropdownbtn;
        ImageView dropdownbtnclose;
        ListView eventlist;
        /// <summary>
        /// Starts at the app default and is replaced only when GetAppConfig receives a
        /// SessionExpire section.
        /// </summary>
        long sessionExpireTime = AppSettings.DefaultSessionExpiryTimeMinutes;
        /// <summary>
        /// Cleared in OnDetachedFromWindow. Initialize loads events only while it is still true.
        /// </summary>
        bool isViewDidLoad = true;
        CommonFunctionality common = new CommonFunctionality(mContext);

        /// <summary>
        /// Each new Home starts with an empty shared event list, dropping types left by an earlier
        /// instance.
        /// </summary>
        public Home()
        {
            Constants.EventsType = new List<EventTypes>();
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            sQLiteHelper = SQLiteHelper.getObject;
            SetContentView(Resource.Layout.Home);
            // Initialize must come first because AddDefaultStrings writes to Reportanevent, which
            // Initialize looks up. GetAppConfig is async void, so OnCreate does not wait for it.
            Initialize();
            try
            {
                AddDefaultStrings();
                GetAppConfig();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("MobileApp:Error");
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Runs each time the activity becomes visible. It keeps the layout's text when no user
            // is loaded or the first user has no instance name.
            if (Constants.CurrentLoggedInUserDetails != null && Constants.CurrentLoggedInUserDetails.Count > 0)
            {
                if (Constants.CurrentLoggedInUserDetails[0].EntropyInstanceName != null)
                {
                    DeptLabel.Text = Constants.CurrentLoggedInUserDetails[0].EntropyInstanceName;
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
        /// <summary>
        /// LoadEventData is async void and returns at its first await, so errors after that point
        /// are handled inside it rather than by the catch below.
        /// </summary>
        public void Initialize()
        {
            SettingsButton = (ImageView)FindViewById(Resource.Id.settingsbutton);
            SettingsButton.Click += SettingsButton_TouchUpInside; 
            Reportanevent = (TextView)FindViewById(Resource.Id.fragmentlabel);
            DeptLabel = (TextView)FindViewById(Resource.Id.tasklistdept);
            eventlist = FindViewById<ListView>(Resource.Id.incidentlist);
            dropdownbtn = FindViewById<ImageView>(Resource.Id.homedropdownbtn);
            dropdownbtn.Click += openlistview;
            dropdownbtnclose = FindViewById<ImageView>(Resource.Id.homedropdownbtnclose);
            dropdownbtnclose.Click += closelistview;
            logoutbtn = FindViewById<ImageView>(Resource.Id.logoutbtn);
            logoutbtn.Click += logoutbtnclick;

            try
            {
                if (isViewDidLoad)
                {
                    LoadEventData();
                }
            }
            catch (Exception edx)
            {
                System.Console.WriteLine("MobileApp:GeneralError");
            }
        }
        public void Homelistforward_Click(object sender, EventArgs e)
        {
            Intent loadhomepage = new Intent(this, typeof(Incidentcs));
            StartActivity(loadhomepage);
        }

        /// <summary>
        /// Makes the event list visible and swaps the close button back to the dropdown button.
        /// </summary>
        public void closelistview(object sender, EventArgs e)
        {
            dropdownbtn.Visibility = Android.Views.ViewStates.Visible;
            dropdownbtnclose.Visibility = Android.Views.ViewStates.Gone;
            eventlist.Visibility = Android.Views.ViewStates.Visible;
        }

        /// <summary>
        /// Hides the event list and shows the close button in place of the dropdown button.
        /// </summary>
        public void openlistview(object sender, EventArgs e)
        {
            dropdownbtn.Visibility = Android.Views.ViewStates.Gone;
            dropdownbtnclose.Visibility = Android.Views.ViewStates.Visible;
            eventlist.Visibility = Android.Views.ViewStates.Gone;
        }

        private void logoutbtnclick(object sender, EventArgs e)
        {
           
            // The dialog cannot be dismissed by tapping outside it. OK logs out and finishes the
            // activity, and Cancel only disposes the builder.
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetMessage(uIStyles.AddLangStringsMessage("MobileApp:Confirm:Logout"));
            builder.SetCancelable(false);
            builder.SetPositiveButton(uIStyles.AddLangStringsMessage("MobileApp:OK"), delegate {
                Logout();
                this.Finish();
                });
            builder.SetNegativeButton(uIStyles.AddLangStringsMessage("MobileApp:Cancel"), delegate { builder.Dispose(); });
            AlertDialog alert = builder.Create();
            alert.Show();   

        }

        public override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // Marks the view as gone, so a later Initialize call on this instance would skip
            // loading events.
            isViewDidLoad = false;
        }

        async void LoadEventData()
        {
            try
            {
                // Falls back to the license id saved in shared preferences when the in-memory
                // value is empty.
                if (string.IsNullOrEmpty(Constants.CustomerLicenseId))
                {
                    Constants.CustomerLicenseId = common.GetStringFromSharedPreference("CustomerLicenseId");
                }

                if (CrossConnectivity.Current.IsConnected)
                {
                    // A non-cancelable spinner with a transparent background blocks the screen.
                    // Every online path dismisses it: the token failure, the end of the fetch, and
                    // the catch.
                    pd = new ProgressDialog(this, Resource.Style.CustomProgressDialog);
                    pd.SetCancelable(false);
                    pd.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                    pd.SetProgressStyle(ProgressDialogStyle.Spinner);

                  
                    pd.Show();

                    // An invalid token clears temporary user data, shows a toast and stops before
                    // any server call, leaving the list unchanged.
                    if (!common.IsValidAccessToken(Constants.UserName, Constants.CustomerLicenseId))
                    {
                        common.ClearTemporaryUserData();
                        Toast.MakeText(this, uIStyles.AddLangStringsMessage("Mobile:TokenExpire:Message"), ToastLength.Long).Show();
                        pd.Dismiss();
                        return;
                    }

                    // GetEvents runs on a worker thread. The await resumes on the UI thread, where
                    // InsertData and the adapter update run.
                    await Task.Factory.StartNew(() =>
                    {
                        homeIncidenceResponseModel = homeIncidenceViewModel.GetEvents();
                    });
                    // Only a response with at least one event type is stored and shown. The list
                    // itself is drawn from Constants.EventsType, not from the response object.
                    if (homeIncidenceResponseModel != null && homeIncidenceResponseModel.EventTypes.Count > 0)
                    {
                        homeIncidenceViewModel.InsertData(homeIncidenceResponseModel);
                        DisplayEvents(Constants.EventsType);
                    }
                    pd.Dismiss();
                }
                else
                {
                    // Offline, the shared list is cleared before refilling, so repeated loads do
                    // not duplicate entries. For example, three stored rows yield exactly three
                    // Key/Name copies in Constants.EventsType.
                    if (Constants.EventsType != null)
                    {
                        Constants.EventsType.Clear();
                    }
                    // The empty list is immediately replaced by whatever FetchEventsData returns,
                    // which may be null.
                    eventData = new List<EventTypes>();
                    eventData = homeIncidenceViewModel.FetchEventsData();
                    if (eventData != null && eventData.Count > 0)
                    {
                        foreach (EventTypes item in eventData)
                        {
                            eventType = new EventTypes
                            {
                                Key = item.Key,
                                Name = item.Name
                            };
                            Constants.EventsType.Add(eventType);
                        }
                    }

                    if ((Constants.EventsType != null) && (Constants.EventsType.Count > 0) )
                    {
                        DisplayEvents(Constants.EventsType);
                    }
                }

               
            

        }
            catch (Exception ex)
            {
                 // pd is still null when an error occurs before the spinner is created, for
                 // example on the offline path, hence the null-conditional dismiss.
                 pd?.Dismiss();
            }
    }

        /// <summary>
        /// Its only button logs the user out, whatever the message says.
        /// </summary>
        public void DisplaySessionAlert(string message)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            AlertDialog finalalert = alert.Create();
            finalalert.SetTitle("Title");
            finalalert.SetMessage(message);
            finalalert.SetButton("OK", ((c, ev) =>
            {
                Logout();
            }));
            finalalert.Show();
        }

        /// <summary>
        /// Works only when online. It reloads the access token and the cached token response from
        /// preferences into Constants, wrapping the single model in a list. It fetches config only
        /// when a token exists and keeps the default expiry time on any failure.
        /// </summary>
        public async void GetAppConfig()
        {
            ConfigResponseModel response = new ConfigResponseModel();
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    Constants.AccessToken = common.GetStringFromSharedPreference("AccessToken");
                    string dataFromPrefs = common.GetStringFromSharedPreference("AccessTokenResponseModel");
                    // Deserializes only when preferences hold a value. A JSON null yields a null
                    // model, which is then skipped.
                    if (dataFromPrefs != null)
                    {
                        AccessTokenResponseModel accessTokenModel = JsonConvert.DeserializeObject<AccessTokenResponseModel>(dataFromPrefs);
                        if (accessTokenModel != null)
                        {
                            List<AccessTokenResponseModel> accessModel = new List<AccessTokenResponseModel>();
                            accessModel.Add(accessTokenModel);
                            Constants.AccessTokenResponseModel = accessModel;
                        }
                    }

                    if(!string.IsNullOrEmpty(Constants.AccessToken))
                    {
                        await Task.Factory.StartNew(() =>
                        {
                            response = configFecther.GetConfigSettings();
                        });
                        if (response != null && response.SessionExpire != null)
                        {
                            sessionExpireTime = response.SessionExpire.AppSessionExpireTime;
                        }
                    }
                   

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("MobileApp:generalError");
            }

        }
        /// <summary>
        /// Relabels the report heading only once language strings have been loaded into
        /// Constants.LangStrings.
        /// </summary>
        public void AddDefaultStrings()
        {
            Dictionary<string, string> langChangedStrings = Constants.LangStrings;
            if (langChangedStrings != null && langChangedStrings.Count > 0)
            {
                uIStyles.AddLangStringsToLabel("MobileApp:Report:Event", Reportanevent, false, "");
            }
        }
        public void DisplayEvents(List<EventTypes> items)
        {
            // Rows are sorted by Name, so types named "Spill" and "Fire" display as "Fire",
            // "Spill".
            homeIncidenceTableView = new HomeIncidenceTableView(this, items.OrderBy(e => e.Name).ToList());
            eventlist.Adapter = homeIncidenceTableView;
            eventlist.ItemClick += OnListItemClick;
        }
        public void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // GetItem returns the row's Name and also stores that row's Key and Name in
            // HomeIncidenceTableView.selectedEventType. The intent started here carries no extras.
            string selectedEvent = Convert.ToString(homeIncidenceTableView.GetItem(e.Position));
            Incidentcs incident = new Incidentcs(selectedEvent);
            Intent intent = new Intent(this, typeof(Incidentcs));
            StartActivity(intent);
        }

        public void SettingsButton_TouchUpInside(object sender, EventArgs e)
        {
            Intent settingsIntent = new Intent(this, typeof(Settings));
            this.StartActivity(settingsIntent);
        }

       

        /// <summary>
        /// Back never simply closes the screen. It shows the same logout confirmation as the logout
        /// button.
        /// </summary>
        public override void OnBackPressed()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetMessage(uIStyles.AddLangStringsMessage("MobileApp:Confirm:Logout"));
            builder.SetCancelable(false);
            builder.SetPositiveButton(uIStyles.AddLangStringsMessage("MobileApp:OK"), delegate
            {
                Logout();
                this.Finish();
            });
            builder.SetNegativeButton(uIStyles.AddLangStringsMessage("MobileApp:Cancel"), delegate { builder.Dispose(); });
            AlertDialog alert = builder.Create();
            alert.Show();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.Finish();
        }

    }
}
