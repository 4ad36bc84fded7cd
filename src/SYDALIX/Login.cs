/*
 * Runs the app's launcher screen, which signs a user in with a username, password and customer
 * licence ID, either online through LoginUserViewModel.Login, offline against credentials stored
 * locally, or by fingerprint using a stored password. OnCreate prepares the database path, default
 * language strings and permissions. initialize then wires the widgets, and ActionOnViewLoad fills
 * in remembered values; OnStart clears and refills them each time the screen returns. A login tap
 * saves the typed values to shared preferences, copies them into loginViewModel through SetValues,
 * and branches on connectivity. Both paths end in SaveLoggedInUser, loading language strings into
 * Constants.LangStrings, and opening Home. State is shared through static Constants fields and the
 * SessionManager singleton, whose expiry handler is set only while this screen is started.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using SYDALIXShared.Models;
using Plugin.Connectivity;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Linq;
using SYDALIXShared;
using SYDALIXShared.Services;
using Android.Net;
using System.Net.Http;
using System.Text;
using System.IO;
using System.Diagnostics;
using Android.Provider;
using Android.Views.InputMethods;
using Android.Hardware.Fingerprints;
using Xamarin.Essentials;
using System.Security.Cryptography;
using Plugin.Fingerprint;
using Plugin.Permissions;
using Xamarin.Auth;
using Android;
using Android.Support.V4.Content;
using Java.Security;
using Javax.Crypto;
using Android.Security.Keystore;
using Android.Graphics.Drawables;
using Android.Graphics;
using SYDALIXShared.Sydalix_Startup;
using static System.Net.Mime.MediaTypeNames;
using static Android.Content.ClipData;

namespace SYDALIX
{
    /// <summary>
    /// Launcher activity locked to portrait; the launcher theme named here is swapped for
    /// AppThemeNo_ActionBar at the start of OnCreate.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme.Launcher", MainLauncher = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Login : Activity
    {
        
        private const int defaultTimespan = 1;

        /// <summary>
        /// Static, so the remember-me state outlives any one instance of this activity; taps on the
        /// checkbox toggle it, initialize sets it when a remembered user exists, and
        /// SaveLoggedInUser passes it on when credentials are saved.
        /// </summary>
        public static bool isCheckboxSelected = false;
        public static bool isDropdownSelected =true;
        /// <summary>
        /// Taken once from the application context when the type loads, so it exists before any
        /// activity does; the common field below is built from it.
        /// </summary>
        public static Context mContext = Android.App.Application.Context;
        /// <summary>
        /// Static; set by the two-argument constructor and written back into the licence text box
        /// when the dropdown is closed with customerdropdownbutton1.
        /// </summary>
        public static string getcustomerid = string.Empty;

        SYDALIXShared.SQLiteHelper sQLiteHelper;
        SYDALIXShared.EntropyVersionCompatibilityViewModel entropyVersionCompatibilityViewModel;
        private SYDALIXShared.Models.EntropyVersionResponseModel entropyVersionResponseModel;
        /// <summary>
        /// Filled in OnCreate only when preferences hold both a username and a licence ID.
        /// </summary>
        private List<SYDALIXShared.LoginData> loginusers;
        ProgressDialog pd;
        AlertDialog.Builder builder;

        /// <summary>
        /// Holds the username and password that Login(), SaveCredentials and the offline check
        /// read; SetValues and SaveLoggedInUser write into it.
        /// </summary>
        LoginUserViewModel loginViewModel = new LoginUserViewModel();
        UIStyles uIStyles = new UIStyles();
        LanguageStringsViewModel languageStringsViewModel = new LanguageStringsViewModel();
        /// <summary>
        /// Kept between calls: OnlineLogin overwrites it with the server reply, and
        /// SaveLoggedInUser publishes whatever it currently holds.
        /// </summary>
        LoginResponseModel loginResponseModel = new LoginResponseModel();
        AccessTokenViewModel accessTokenViewModel = new AccessTokenViewModel();
        AccessTokenResponseModel accessTokenResponseModel = new AccessTokenResponseModel();
        LanguageStrings languageStrings = new LanguageStrings();

        private long expireTimeInMinutes = AppSettings.DefaultSessionExpiryTimeMinutes;

        //widgets
        EditText usernameEt;
        EditText passwordEt;
        /// <summary>
        /// The licence ID has two alternative inputs, this text box and the spinner below; the two
        /// dropdown click handlers show one pair of view and toggle button and hide the other.
        /// </summary>
        EditText customerlicspinnertv;
        Spinner customerlicenseid;
        TextView errormessage;
        TextView forgotpassword;
        TextView register;
        TextView touchid;
        TextView usernametext;
        TextView passwordtext;
        TextView customeridtext;
        /// <summary>
        /// Two buttons stand in for one login button: loginbutton is the inactive look and
        /// loginbuttonenabled is the one wired to onClickLoginButton; Textbox_TextChanged shows
        /// exactly one of them.
        /// </summary>
        Button loginbutton;
        Button loginbuttonenabled;
        CheckBox rememberme;
        ImageView touchidimg;
        ImageButton customerdropdownbutton;
        ImageButton customerdropdownbutton1;
        /// <summary>
        /// Set by GenKey and used by CipherInit; KEY_NAME is the Android Keystore alias under which
        /// the key is both created and fetched again.
        /// </summary>
        KeyStore keyStore;
        string KEY_NAME = "NORLANIA";
        Cipher cipher;
        /// <summary>
        /// The fingerprint prompt opened by OnTouchIdLogin; getsuccessresult dismisses it once a
        /// result arrives.
        /// </summary>
        Android.App.AlertDialog dialog;
        private bool userClick = true;
        /// <summary>
        /// Passed to Platform.Init in OnCreate; no constructor here assigns it.
        /// </summary>
        private readonly Bundle? bundle;
        public Action BackgroundUrlCompletionHandler { get; private set; }
        /*Definition for android lifecycle*/
        public Login() { }

        /// <summary>
        /// Created from the static mContext when the instance is built; it reads and writes the
        /// user defaults shared by all the login paths.
        /// </summary>
        CommonFunctionality common = new CommonFunctionality(mContext);
        /// <summary>
        /// Stores the licence ID to restore later and the click flag; Android creates activities
        /// through the parameterless constructor, so this one only takes effect where code builds
        /// Login directly.
        /// </summary>
        public Login(string txtstring, bool userClick1)
        {

            getcustomerid = txtstring;
            userClick = userClick1;
        }
        private DateTime timerStartDateTime = DateTime.UtcNow;
        private static System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                // Applied before base.OnCreate and SetContentView, so the inflated layout uses
                // this theme rather than the launcher one.
                SetTheme(Resource.Style.AppThemeNo_ActionBar);

                // Registered on the application context rather than the activity, so connectivity
                // broadcasts keep reaching OnNetworkStatusChanged after this screen stops.
                NetworkStatusChange networkStatusChange = new NetworkStatusChange();
                networkStatusChange.ConnectionStatusChanged += OnNetworkStatusChanged;
                Android.App.Application.Context.RegisterReceiver(networkStatusChange, new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE"));
                // DbPath must be set before the SQLiteHelper singleton is taken on the next line
                // and used by InsertLangStrings.
                AppSettings.DbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), AppSettings.DbName);
                sQLiteHelper = SQLiteHelper.getObject;
                // Seeds default strings when none exist, so the labels have text before any user
                // has logged in.
                InsertLangStrings();

                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_login);
                // Lets the fingerprint plugin resolve this activity when it needs one.
                CrossFingerprint.SetCurrentActivityResolver(() => this);
                Platform.Init(this, bundle);
                // Only the write-storage permission is checked; when it is missing, read, write
                // and fingerprint permissions are all requested together under request code 0, and
                // the answer reaches OnRequestPermissionsResult.
                if (this.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    RequestPermissions(new string[] { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.UseFingerprint }, 0);
                }


                loginViewModel.GetRecentLoggedinUserLanguageStrings();
                // Sets the idle limit from AppSettings; OnUserInteraction extends it and OnStart
                // attaches the handler that runs when it runs out.
                SessionManager.Instance.SessionDuration = TimeSpan.FromMinutes(AppSettings.DefaultSessionExpiryTimeMinutes);

                // These preferences hold the values saved by the last login tap, so a failed
                // attempt is still remembered here.
                var preferenceManager = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this);
                String usernameDefault = preferenceManager.GetString("UserName", "");
                String customerLicIdDefault = preferenceManager.GetString("CustomerLicenseId", "");

                if (!string.IsNullOrEmpty(usernameDefault) && !string.IsNullOrEmpty(customerLicIdDefault))
                {
                    loginusers = loginViewModel.FetchLoginInfoFromDB(usernameDefault, customerLicIdDefault);
                }
                // initialize must come first: ActionOnViewLoad reads the text boxes and the
                // checkbox that initialize looks up.
                initialize();
                ActionOnViewLoad();
              
                loginViewModel.LoggedInUserCutomerLicenseIds();


            }
            catch (Exception ex)
            {
            }
        }
       
        /// <summary>
        /// handle the network Status Change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNetworkStatusChanged(object sender, EventArgs e)
        {
            // On reconnect, calls BagroundFileUpload.GetObject and initialises analytics with the
            // configured ID; disconnects are only logged.
            if (CrossConnectivity.Current.IsConnected)
            {
                //when network is Activated
                BagroundFileUpload.GetObject();
                AnalyticsManager.InitWithId(AppSettings.GoogleAnalyticsIdentifier);
                Console.WriteLine("Network Activated");
            }
            else if (!CrossConnectivity.Current.IsConnected)
            {
                //when the network is Deactivated
                Console.WriteLine("Network De-Activated");
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwards the result to the permissions plugin so a permission request pending there
            // can complete.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        }

        public override void OnUserInteraction()
        {
            base.OnUserInteraction();

            // Any touch or key on this screen counts as activity and pushes the session expiry
            // back.
            SessionManager.Instance.ExtendSession();
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Pairs with OnStart: once cleared, an expiry no longer reaches HandleSessionExpired.
            SessionManager.Instance.OnSessionExpired = null;
        }

        public void HandleSessionExpired(object sender, EventArgs e)
        {
            // An expired session closes this screen; no stored data is cleared here.
            Finish();

        }

        /// <summary>
        /// Acts only when the LocalizedStrings table already exists and the query for rows with no
        /// user name returns nothing. In that case every entry of
        /// DefaultLanguageStrings.LangStrings becomes a row with a null user and licence, which
        /// AddDefaultStrings reads later. A missing table means nothing is inserted.
        /// </summary>
        public void InsertLangStrings()
        {
            SQLiteHelper sqlite = SQLiteHelper.getObject;
            if (sqlite.TableExists<LanguageStrings>("LocalizedStrings"))
            {
                var list = sqlite.QueryDatabase<LanguageStrings>(String.Format(AppSettings.QueryForUserNameNull));
                if (list == null || list.Count == 0)
                {
                    //means No LanguageStrings are available then insert EN default strings
                    foreach (KeyValuePair<string, string> langString in DefaultLanguageStrings.LangStrings)
                    {
                        LanguageStrings obj = new LanguageStrings()
                        {
                            UserName = null,
                            CustomerLicenseId = null,
                            Key = langString.Key,
                            Text = langString.Value,
                            DateTime = DateTime.Now
                        };
                        // One insert per key; the next call finds these rows and inserts nothing,
                        // so the seed is written only once.
                        sqlite.Insert(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Login's idle session counts only while Login is in front; the screens opened over it
        /// keep their own session time-out.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            // Set each time the screen starts and removed in OnStop, so expiry finishes Login only
            // while it is in front.
            SessionManager.Instance.OnSessionExpired = HandleSessionExpired;
            // Enables the licence spinner only while a connection exists and disables it
            // otherwise.
            CrossConnectivity.Current.ConnectivityChanged += (sender, e) =>
            {
                var connected = e.IsConnected;
                if (connected)
                {
                    customerlicenseid.Enabled = true;
                }
                else
                {
                    customerlicenseid.Enabled = false;
                }
            };

            try
            {
                // ClearValues empties the fields before ActionOnViewLoad refills the remembered
                // user and licence, so a typed password never survives a return to this screen.
                ClearValues();
                ActionOnViewLoad();
                AddDefaultStrings();
            }
            catch (Exception ex)
            {
                // Only a localised general error is logged; the fields stay as far as they were
                // filled.
                System.Console.WriteLine(uIStyles.AddLangStringsMessage("MobileApp:GeneralError"));
            }
        }

        public void OnResume(Bundle savedInstance)
        {
            // Restarts Login with ReorderToFront, which brings a running instance forward instead
            // of creating a new one.
            base.OnResume();
            {
                Intent refresh = new Intent();
                refresh.SetClass(BaseContext, typeof(Login));
                refresh.SetFlags(ActivityFlags.ReorderToFront);
                this.StartActivity(refresh);
            }
        }

        //user intializations for views initialization
        public void initialize()
        {
            usernametext = FindViewById<TextView>(Resource.Id.usernametext);
            passwordtext = FindViewById<TextView>(Resource.Id.passwordtext);
            customeridtext = FindViewById<TextView>(Resource.Id.customeridtext);
            touchidimg = FindViewById<ImageView>(Resource.Id.touchidimg);
            // The fingerprint image and the label next to it share one handler.
            touchidimg.Click += OnTouchIdLogin;

            usernameEt = FindViewById<EditText>(Resource.Id.usernameEt);
            // Prefilled from user defaults; the remember-me branches below and ActionOnViewLoad
            // can overwrite it.
            usernameEt.Text = common.GetStringFromUserDefaults("UserName");
            // All three inputs share one TextChanged handler, which switches between the two login
            // buttons.
            usernameEt.TextChanged += Textbox_TextChanged; ;

            passwordEt = FindViewById<EditText>(Resource.Id.passwordEt);
            passwordEt.TextChanged += Textbox_TextChanged;

            customerlicenseid = (Android.Widget.Spinner)FindViewById(Resource.Id.customerlicspinnertvdropdown);
            customerlicspinnertv = (EditText)FindViewById(Resource.Id.customerlicspinnertv);
            customerdropdownbutton = (ImageButton)FindViewById(Resource.Id.customerdropdownbutton);
            // customerdropdownbutton opens the spinner, and customerdropdownbutton1 returns to the
            // text box.
            customerdropdownbutton.Click += Customerlicspinnertv_Click;

            customerdropdownbutton1 = (ImageButton)FindViewById(Resource.Id.customerdropdownbutton1);
            customerdropdownbutton1.Click += Customerdropdownbutton1_Click;
            customerlicspinnertv.TextChanged += Textbox_TextChanged;

            errormessage = FindViewById<TextView>(Resource.Id.errormessage);
            forgotpassword = FindViewById<TextView>(Resource.Id.forgotpassword);
            forgotpassword.Click += onTapOfForgotPassword;

            register = FindViewById<TextView>(Resource.Id.register);
            register.Click += onRegistertap;
            touchid = FindViewById<TextView>(Resource.Id.touchid);
            touchid.Click += OnTouchIdLogin;

            loginbutton = FindViewById<Button>(Resource.Id.loginbutton);
            loginbutton.SetAllCaps(false);
            loginbuttonenabled = FindViewById<Button>(Resource.Id.loginbuttonenabled);
            loginbuttonenabled.SetAllCaps(false);
            // Only the enabled button gets a click handler, so the placeholder button never starts
            // a login.
            loginbuttonenabled.Click += onClickLoginButton;

            rememberme = FindViewById<CheckBox>(Resource.Id.rememberme);

            // Toggles the static flag instead of reading Checked. When the flag turns true, the
            // current username is stored under UserName; turning it off stores nothing.
            rememberme.Click += (o, e) =>
            {
                //Add to my Prefrances
                if (!isCheckboxSelected)
                {
                    isCheckboxSelected = !isCheckboxSelected;
                    common.AddStringToUserDefaults(usernameEt.Text, "UserName");

                }
                else
                {
                    isCheckboxSelected = !isCheckboxSelected;
                }


            };

            // RememberMe returns remembered username-to-licence pairs; only the first pair is
            // used.
            Constants.AllCustomerLicenseIds = loginViewModel.LoggedInUserCutomerLicenseIds();
            Dictionary<string, string> getUsernameandLicenseId = loginViewModel.RememberMe();
            
            if (getUsernameandLicenseId != null && getUsernameandLicenseId.Count > 0)
            {
                    // The remembered name is replaced at once by the UserName default, so the box
                    // shows the user-defaults value whenever one is present.
                    usernameEt.Text = getUsernameandLicenseId.Keys.First();
                    usernameEt.Text = common.GetStringFromUserDefaults("UserName");
                    
                        customerlicspinnertv.Text = getUsernameandLicenseId.Values.First();
                        // Marks remember-me as on, so the next SaveCredentials call keeps it.
                        isCheckboxSelected = true;
            }
            else if (Constants.AllCustomerLicenseIds != null && Constants.AllCustomerLicenseIds.Any())
            {
                customerlicspinnertv.Text = Constants.AllCustomerLicenseIds.First();
                usernameEt.Text = common.GetStringFromUserDefaults("UserName");
            }

            List<UserLoggedInDetails> logins = loginViewModel.UserLoggedInDetails();
            // Fingerprint login is offered only when exactly one licence ID is stored. For
            // example, two stored IDs disable both the label and the image, while one ID enables
            // them, unless the tgpref or passwordChanged checks below switch them off again.
            List<string> customerLicenseIds = loginViewModel.FillDropdown();
            if (customerLicenseIds == null)
            {
                touchid.Enabled = false;
                touchidimg.Enabled = false;
                touchidimg.Selected = false;
            }
            else if (customerLicenseIds.Count > 1)
            {
                touchid.Enabled = false;
                touchidimg.Enabled = false;
                touchidimg.Selected = false;
            }
            else
            {
                if (!common.IsFingerPrintLoginEnabled())
                {
                    touchidimg.Selected = true;
                    touchid.Enabled = true;
                    touchidimg.Enabled = true;

                }
                else
                {
                    touchidimg.Selected = true;
                    touchid.Enabled = true;
                    touchidimg.Enabled = true;
                }

            }

            // The tgpref default overrides the choice above: when it is false, fingerprint login
            // stays disabled whatever the ID count.
            bool touchEnabled = common.GetBoolfromUserDefaults("tgpref");
            if (!touchEnabled)
            {
                touchidimg.Selected = false;
                touchid.Enabled = false; ;
                touchidimg.Enabled = false;
            }

            // A changed password also disables fingerprint login; OnlineLogin resets
            // passwordChanged to false after a successful server login.
            bool passwordChanged = common.GetBoolfromUserDefaults("passwordChanged");
            if (passwordChanged)
            {
                touchidimg.Selected = false;
                touchid.Enabled = false; ;
                touchidimg.Enabled = false;
            }
        }

        //Spinner for CustomerLicenseId
        private void Customerdropdownbutton1_Click(object sender, EventArgs e)
        {
            // Hides the spinner and shows the text box again. The box text is set to
            // getcustomerid, so a typed ID is replaced.
            customerlicenseid.Visibility = ViewStates.Gone;
            customerdropdownbutton1.Visibility = ViewStates.Gone;
            customerlicspinnertv.Visibility = ViewStates.Visible;
            customerdropdownbutton.Visibility = ViewStates.Visible;
            customerlicspinnertv.Text = getcustomerid;
        }

        private void Customerlicspinnertv_Click(object sender, EventArgs e)
        {
            // Shows the spinner in place of the text box and fills it at once.
            customerlicenseid.Visibility = ViewStates.Visible;
            customerdropdownbutton1.Visibility = ViewStates.Visible;
            customerlicspinnertv.Visibility = ViewStates.Gone;
            customerdropdownbutton.Visibility = ViewStates.Gone;
            isDropdownSelected = true;
            DropDownButton_TouchUpInside();

        }

        public void DropDownButton_TouchUpInside()
        {
            // Loads the licence IDs into a new adapter, attaches the selection handler and opens
            // the spinner with PerformClick; nothing opens when the list is null or empty.
            List<string> apps = loginViewModel.FillDropdown();
            if (apps != null && apps.Count > 0)
            {
                CustomerLicenseIdTableView mTableView = new CustomerLicenseIdTableView(this, apps);

                customerlicenseid.Adapter = mTableView;
                mTableView.NotifyDataSetChanged();
                userClick = false;
                customerlicenseid.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(customeridspinner_ItemSelected);
                this.customerlicenseid.PerformClick();

            }
        }

        private void customeridspinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            // Copies the chosen entry into the text box, because login, SetValues and the
            // preferences all read the box.
            customerlicspinnertv.Text = spinner.GetItemAtPosition(e.Position).ToString();
        }
        private void Textbox_TextChanged(object sender, EventArgs e)
        {
            // Exactly one login button is visible: the placeholder while any of username, password
            // or licence is empty, and the wired one once all three hold text. For example, typing
            // a password while the licence box is empty keeps loginbutton shown, so no login can
            // start. A single space counts as text here.
            if (string.IsNullOrEmpty(usernameEt.Text) || string.IsNullOrEmpty(passwordEt.Text) || string.IsNullOrEmpty(customerlicspinnertv.Text))
            {
                loginbuttonenabled.Enabled = false;
                loginbuttonenabled.Visibility = ViewStates.Gone;
                loginbutton.Visibility = ViewStates.Visible;
            }
            else
            {
                loginbutton.Enabled = false;
                loginbutton.Visibility = ViewStates.Gone;
                loginbuttonenabled.Visibility = ViewStates.Visible;
                loginbuttonenabled.Enabled = true;
            }
        }

        /// <summary>
        /// Resumes a stored session. Online with a saved token model, the model is rebuilt from its
        /// JSON and checked with IsValidAccessToken; an invalid token clears temporary data and
        /// asks for a new login instead of opening Home. Offline, or with no saved model, it goes
        /// straight to Home with the local login info and cached strings.
        /// </summary>
        public void IfUserLoggedInPushToHome(object sender, EventArgs e)
        {
            Constants.UserName = common.GetStringFromUserDefaults("UserName");
            Constants.CustomerLicenseId = common.GetStringFromUserDefaults("CustomerLicenseId");
            if (CrossConnectivity.Current.IsConnected)
            {
                Constants.AccessToken = common.GetStringFromSharedPreference("AccessToken");
                var accessTokenDeserializeObject = common.GetStringFromSharedPreference("AccessTokenResponseModel");
                // This JSON is written by OnlineLogin and GetandSetAccessToken under the
                // AccessTokenResponseModel key.
                if (accessTokenDeserializeObject != null)
                {
                    var accessTokenModel = JsonConvert.DeserializeObject<AccessTokenResponseModel>(accessTokenDeserializeObject);

                    if (accessTokenModel != null)
                    {
                        var access_Token_ResponseModel = new List<AccessTokenResponseModel>();
                        access_Token_ResponseModel.Add(accessTokenModel);
                        Constants.AccessTokenResponseModel = access_Token_ResponseModel;
                        if (!common.IsValidAccessToken(Constants.UserName, Constants.CustomerLicenseId))
                        {
                            common.ClearTemporaryUserData();
                            common.ClearTemporaryUserData();
                            DisplaySessionAlert(uIStyles.AddLangStringsMessage("Mobile:TokenExpire:Message"));
                            return;
                        }
                    }
                }
            }
            // Home relies on Constants.CurrentLoggedInUserDetails and Constants.LangStrings, so
            // both are loaded before it starts.
            FetchLocalLoginInfo();
            GetLanguageStringsOffline();
            Intent refresh = new Intent(this, typeof(Home));
            this.StartActivity(refresh);

        }
        public void DisplaySessionAlert(string message)
        {
            builder = new AlertDialog.Builder(this);
            builder.SetMessage(message);
            // The single button restarts Login through LogoutIfTokenExpires.
            builder.SetPositiveButton(uIStyles.AddLangStringsMessage("MobileApp:Yes"), (senderAlert, args) =>
            {
                LogoutIfTokenExpires();
            });
            builder.Show();

        }
        public void LogoutIfTokenExpires()
        {
            Intent refresh = new Intent(this, typeof(Login));
            this.StartActivity(refresh);
        }
        public void ActionOnViewLoad()
        {
                    // The starting values are what the boxes already hold; only the remembered
                    // branch replaces the username.
                    string username = usernameEt.Text;
                    string customerlicid = customerlicspinnertv.Text;
                    // Refreshed on every call, so IDs saved by a login since OnCreate appear here.
                    Constants.AllCustomerLicenseIds = loginViewModel.LoggedInUserCutomerLicenseIds();

                Dictionary<string, string> getUsernameandLicenseId = loginViewModel.RememberMe();
                    if (getUsernameandLicenseId != null && getUsernameandLicenseId.Count > 0)
                    {
                        username = getUsernameandLicenseId.Keys.First();
                        customerlicid = getUsernameandLicenseId.Values.First();
                        

                        // Setting Checked does not raise the checkbox's Click event, so
                        // isCheckboxSelected is not changed here.
                        rememberme.Checked = true;
                        usernameEt.Text = username;
                        customerlicspinnertv.Text = customerlicid;
                    }
                    else
                    {
                        // Without a remembered pair, only the licence box is filled, with the
                        // first known ID, and the username stays as it is.
                        if (Constants.AllCustomerLicenseIds != null && Constants.AllCustomerLicenseIds.Any())
                        {
                            customerlicspinnertv.Text = Constants.AllCustomerLicenseIds.First();
                        }
                    }

               
        }
        public void AddDefaultStrings()
        {
            // The null-user defaults are loaded only when no dictionary exists yet, so strings
            // already loaded for a logged-in user are kept. ToDictionary throws on a repeated Key;
            // in OnStart the catch then logs the general error and the labels stay unset.
            if (Constants.LangStrings == null)
            {
                var Query = sQLiteHelper.QueryDatabase<LanguageStrings>(String.Format(AppSettings.QueryForUserNameNull));
                if (Query != null && Query.Any())
                {
                    Constants.LangStrings = Query.ToDictionary(data => data.Key,
                        data => data.Text);
                }

            }

            // Every label, button and input takes its text from the language strings through
            // UIStyles, so a missing key affects only that one view.
            uIStyles.AddLangStringsToLabel("MobileApp:Username", usernametext, true,"");
            uIStyles.AddLangStringsToLabel("MobileApp:Password", passwordtext, true, "");
            uIStyles.AddLangStringsToLabel("MobileApp:Customer:License:ID", customeridtext, true, "");
            uIStyles.AddLangStringsToLabel("MobileApp:Remember:me", rememberme, false, "");
            uIStyles.AddLangStringsToLabel("MobileApp:Login:Fingerprint:ID", touchid, false, "");
            uIStyles.AddLangStringsToButton("MobileApp:Login", loginbutton);
            uIStyles.AddLangStringsToButton("MobileApp:Login", loginbuttonenabled);
            uIStyles.AddLangStringsToLabel("MobileApp:Register", register, false, "");
            uIStyles.AddLangStringsToLabel("MobileApp:Forgot:Password", forgotpassword, false, "");


            uIStyles.AddLangStringsToText("MobileApp:Type", usernameEt);
            uIStyles.AddLangStringsToText("MobileApp:Type", passwordEt);
            uIStyles.AddLangStringsToText("MobileApp:Type:or:Select", customerlicspinnertv);
        }
        public void SetValues()
        {
            // Copies the typed values into loginViewModel, which Login() reads, and the licence
            // into Constants; the username goes only to the view model. onClickLoginButton calls
            // this after syncing the spinner choice into the text box.
            Constants.CustomerLicenseId = customerlicspinnertv.Text;
            
            loginViewModel.UserName = usernameEt.Text;
            loginViewModel.Password = passwordEt.Text;
        }

        public void SetValues(string userName, string customerLicId, string password)
        {
            // Fingerprint variant: Constants.UserName is set as well, because there is no typed
            // username on this path.
            Constants.CustomerLicenseId = customerLicId;
            Constants.UserName = userName;
           
            loginViewModel.UserName = userName;
            loginViewModel.Password = password;
        }
        public void onClickLoginButton(object sender, EventArgs e)

        {
            //Close Keyboard on click of login button
            var context = Android.App.Application.Context;
            InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            // Hides the keyboard of the focused view before the progress dialog appears.
            imm.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            var commonUsernamePassword = new CommonFunctionality(context);

            //Add user name and customer license id in Preferences
            var preferenceManager = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this);
            // The values are saved before the login attempt, so OnCreate finds them on the next
            // launch even when the attempt fails.
            var preferenceEditor = preferenceManager.Edit();
            preferenceEditor.PutString("UserName", usernameEt.Text);
            preferenceEditor.PutString("CustomerLicenseId", customerlicspinnertv.Text.Trim());

            // With no stored licence IDs the open dropdown has no selection, and the typed ID stays.
            if (customerlicenseid.Visibility == ViewStates.Visible && customerlicenseid.SelectedItem != null)
            {
                // While the spinner is showing, its selection wins over the text box. For example,
                // with "A" in the box and "B" selected, "B" is both stored and written into the
                // box.
                if (customerlicspinnertv.Text != customerlicenseid.SelectedItem.ToString())
                {
                    preferenceEditor.PutString("CustomerLicenseId", customerlicenseid.SelectedItem.ToString());
                    customerlicspinnertv.Text = customerlicenseid.SelectedItem.ToString();
                }
            }
            //Saving the values of user name and customer license id.
            
            preferenceEditor.Commit();
            try
            {
                // The spinner cannot be cancelled by the user, so every failure path below has to
                // dismiss it.
                pd = new ProgressDialog(this, Resource.Style.progressbar_style); ;
                pd.SetCancelable(false);

                pd.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                pd.Show();

                // Must run before either branch: Login() and SaveLoggedInUser read
                // loginViewModel.UserName and Password.
                SetValues();
                if (!CrossConnectivity.Current.IsConnected)
                {
                    // The offline check compares trimmed input with the stored rows, decrypting
                    // each saved password, and requires user, password and licence all to match.
                    var user = loginViewModel.UserLoggedInDetails().FirstOrDefault(data => data.UserName == usernameEt.Text.Trim() && Crypto.Decrypt(data.Password) == passwordEt.Text.Trim() && data.CustomerLicenseId == customerlicspinnertv.Text.Trim());
                    if (user != null)
                    {
                        OfflineLogin(usernameEt.Text, customerlicspinnertv.Text);
                        AnalyticsManager.TrackEvents("OfflineLogin", "Successful");
                    }
                    else
                    {
                        // A failure keeps the user on this screen with the localised
                        // invalid-credentials message.
                        pd.Dismiss();
                        errormessage.Text = uIStyles.AddLangStringsMessage("MobileApp:Invalid:Username:or:Password");
                        errormessage.Visibility = ViewStates.Visible;
                        AnalyticsManager.TrackEvents("OfflineLogin", "Fail");
                    }
                }                
                else
                {
                    // OnlineLogin is async void, so this try only sees exceptions thrown before
                    // its first await; later ones are handled inside OnlineLogin.
                    OnlineLogin(usernameEt.Text, customerlicspinnertv.Text, passwordEt.Text);
                }
            
            }
            catch (Exception ex)
            {
                //dismiss the progressbar, for any general error
                pd.Dismiss();
                System.Console.WriteLine(uIStyles.AddLangStringsMessage("MobileApp:GeneralError"));
            }
        }

        public void OfflineLogin(string userName, string customerLicId)
        {
            // SaveLoggedInUser must run first: it sets Constants.UserName and CustomerLicenseId,
            // which FetchLocalLoginInfo and GetLanguageStringsOffline query by.
            SaveLoggedInUser(userName, customerLicId);
            FetchLocalLoginInfo();
            GetLanguageStringsOffline();
            // The fields are cleared only after their values were passed in, because ClearValues
            // empties the text boxes.
            ClearValues();
            var preferenceManager = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this);
            var preferenceEditor = preferenceManager.Edit();
            preferenceEditor.PutString("UserName", userName);
            preferenceEditor.PutString("CustomerLicenseId", customerLicId);

            preferenceEditor.Commit();
            common.AddBooltoUserDefaults("isLoggedIn", true);
            // Records that this session began offline; OnlineLogin sets the same flag to false.
            common.AddBooltoUserDefaults("isUserLoggeInOffline", true);
            RedirectingToIncidence();
        }

        private async void OnlineLogin(string userName, string customerLicId, string password)
        {
            try
            {

                // Login() runs on a pool thread; await returns to the UI thread, so the widgets
                // below can be touched directly.
                await Task.Factory.StartNew(() => { loginResponseModel = loginViewModel.Login(); });
                // A non-null error means the server refused the login. error_description, when
                // present, is looked up as a language-string key for the message; otherwise the
                // general error is shown.
                if (loginResponseModel.error != null)
                {
                    RunOnUiThread(() =>
                    {
                        pd.Dismiss();
                    });

                    if (!string.IsNullOrEmpty(errormessage.ToString()))
                    {
                        errormessage.Visibility = ViewStates.Visible;
                        if (loginResponseModel.error_description == null)
                        {
                            errormessage.Text = uIStyles.AddLangStringsMessage("MobileApp:GeneralError");
                        }
                        else
                        {
                            errormessage.Text = uIStyles.AddLangStringsMessage(loginResponseModel.error_description);
                        }
                        AnalyticsManager.TrackEvents("OnlineLogin", "Fail");
                        return;
                    }
                }
                else
                {
                    // The token fields are copied from the login reply and tagged with the licence
                    // ID that SetValues put into Constants.
                    accessTokenResponseModel = new AccessTokenResponseModel()
                    {
                        access_token = loginResponseModel.access_token,
                        token_type = loginResponseModel.token_type,
                        expires_in = loginResponseModel.expires_in,
                        expires = loginResponseModel.expires,
                        issued = loginResponseModel.issued,
                        refresh_token = loginResponseModel.refresh_token,
                        username = loginResponseModel.UserName,
                        customerLicenseId = Constants.CustomerLicenseId
                    };

                    #region Entropy version and App version compatibility

                    // Stored with the Bearer prefix for use in request headers; the same string
                    // goes to user defaults, so IfUserLoggedInPushToHome can restore it.
                    Constants.AccessToken = "Bearer " + accessTokenResponseModel.access_token;
                    var access_Token_ResponseModel = new List<AccessTokenResponseModel>();
                    access_Token_ResponseModel.Add(accessTokenResponseModel);
                    Constants.AccessTokenResponseModel = access_Token_ResponseModel;

                    common.AddStringToUserDefaults(Constants.AccessToken, "AccessToken");
                    common.AddStringToUserDefaults(JsonConvert.SerializeObject(accessTokenResponseModel), "AccessTokenResponseModel");
                    loginViewModel.InsertLoginInfo(loginResponseModel);
                    common.AddBooltoUserDefaults("isLoggedIn", true);
                    common.AddBooltoUserDefaults("isUserLoggeInOffline", false);
                    // Clears the passwordChanged flag that initialize uses to block fingerprint
                    // login.
                    common.AddBooltoUserDefaults1("passwordChanged", false);

                    var globalContext = Android.App.Application.Context;
                    PackageManager manager = globalContext.PackageManager;
                    // The installed app's VersionName is the value sent for the compatibility
                    // check.
                    PackageInfo info = manager.GetPackageInfo(globalContext.PackageName, 0);
                    var appVersion = info.VersionName;

                    entropyVersionCompatibilityViewModel = new SYDALIXShared.EntropyVersionCompatibilityViewModel();
                    await Task.Factory.StartNew(() => { entropyVersionResponseModel = entropyVersionCompatibilityViewModel.CheckEntropyVersionCompatibility(appVersion, Constants.CustomerLicenseId, Constants.AccessToken); });
               
                    // With no errors, the entropy version reported at login is compared with the
                    // server's minimum. For example, device 2.3 against minimum 2.4 gives 2.3 <
                    // 2.4, so the alert shows and login stops before the user is saved.
                    // System.Version compares part by part, so 2.10 counts as newer than 2.9, and
                    // a string that is not a version throws into the catch below.
                    if (entropyVersionResponseModel.Errors == null)
                    {
                        System.Version DeviceEntropyVersion = new System.Version(loginResponseModel.EntropyVersion);
                        System.Version EntropyServerMinVersion = new System.Version(entropyVersionResponseModel.EntropyVersion.MinCompSourceAppVersion);
                        if (DeviceEntropyVersion < EntropyServerMinVersion)
                        {
                            EntrpoyVersionAlert(uIStyles.AddLangStringsMessage("Mobile:EntropyVersionComapatibility:Fail"));
                            return;
                        }
                    }
                    else
                    {
                        // With errors, the first message is only logged, and execution continues
                        // with the steps below.
                        pd.Dismiss();
                        Console.WriteLine(uIStyles.AddLangStringsMessage(entropyVersionResponseModel.Errors[0].Message));
                        AnalyticsManager.TrackEvents("OnlineLogin", "Fail");
                    }

                    #endregion
                    // SaveLoggedInUser encrypts loginViewModel.Password in place and records the
                    // credentials that offline and fingerprint login rely on later.
                    SaveLoggedInUser(userName, customerLicId);
                    // Awaited, so Constants.LangStrings holds the user's strings before Home
                    // opens.
                    await GetLanguageStrings();
                    loginViewModel.InsertLoginInfo(loginResponseModel);
                    common.AddBooltoUserDefaults("isLoggedIn", true);
                    ClearValues();
                    RedirectingToIncidence();
                    AnalyticsManager.TrackEvents("OnlineLogin", "Successful"); 
                    return;
                }
            }
            catch (Exception ex)
            {
                //dismiss the progressbar, for any general error
                pd.Dismiss();
                // Also covers failures after the first await, such as network, JSON or
                // version-parse errors, and shows the general error dialog.
                common.alertDialogShow(this, "MobileApp:Error", "MobileApp:GeneralError");
                return;
            }
        }
        public void EntrpoyVersionAlert(string message)
        {
            builder = new AlertDialog.Builder(this);
            builder.SetMessage(message);
            // OK leads to LogoutIfAppVesrionInvalid, which undoes the stored login.
            builder.SetPositiveButton("OK", (senderAlert, args) =>
            {
                LogoutIfAppVesrionInvalid();
            });
            AlertDialog alert = builder.Create();
            alert.Show();
        }

        public void LogoutIfAppVesrionInvalid()
        {
            // Undoes what OnlineLogin stored before the version check: the logged-in flag, the
            // temporary user data, and the identity and token in Constants. The progress dialog is
            // still showing at this point, so it is dismissed here.
            pd.Dismiss();
            common.AddBooltoUserDefaults("isLoggedIn", false);
            common.ClearTemporaryUserData();
            ClearValues();
            Constants.CustomerLicenseId = null;
            Constants.UserName = null;
            Constants.AccessToken = null;
            Constants.AccessTokenResponseModel = null;
        }
        public void ClearValues()
        {
            // These text changes raise Textbox_TextChanged, which hides the enabled login button
            // again.
            usernameEt.Text = "";
            passwordEt.Text = "";
            customerlicspinnertv.Text = "";
            errormessage.Text = "";
        }
        public void onTapOfForgotPassword(object sender, EventArgs e)
        {
            Intent refresh = new Intent(this, typeof(ForgotPassword));
            this.StartActivity(refresh);
        }

        //Once successful login, we are fetching local login info necessary for user
        public void FetchLocalLoginInfo()
        {
            // The query uses the Constants values, so SaveLoggedInUser or IfUserLoggedInPushToHome
            // must set them first; a null or empty result leaves CurrentLoggedInUserDetails as it
            // was.
            var response = loginViewModel.FetchLoginInfoFromDB(Constants.UserName, Constants.CustomerLicenseId);

            if (response != null && response.Count > 0)
            {
                Constants.CurrentLoggedInUserDetails = new List<LoginResponseModel>();
                foreach (var data in response)
                {
                    // Only these five fields are carried over from each stored row.
                    var login = new LoginResponseModel()
                    {
                        UserName = data.UserName,
                        EntropyInstanceName = data.EntropyInstanceName,
                        Status = data.Status,
                        TimezoneOffset = data.TimezoneOffset,
                        DefaultLanguage = data.DefaultLanguage
                    };
                    Constants.CurrentLoggedInUserDetails.Add(login);
                }
            }
        }

        //Saving the username/customerlicenseid of the user as the currently logged in user
        public void SaveLoggedInUser(string userName, string customerLicId)
        {
            // The current identity goes both into Constants and into user defaults, where
            // IfUserLoggedInPushToHome reads it.
            Constants.CustomerLicenseId = customerLicId;
            Constants.UserName = userName;

            common.AddStringToUserDefaults(userName, "UserName");
            common.AddStringToUserDefaults(customerLicId, "CustomerLicenseId");

            var userLoggedIn = loginViewModel.IsUserLoggedIn(userName, customerLicId);

            // Encrypts in place, so SaveCredentials receives the view model with the encrypted
            // password; the offline check and TouchIdLoginOnSuccess reverse it with
            // Crypto.Decrypt.
            loginViewModel.Password = Crypto.Encrypt(loginViewModel.Password);

            // An existing record is replaced: the old credentials are deleted first, and the new
            // ones are saved only if that delete reports success.
            if (userLoggedIn)
            {
                //delete already saved credentials and save the new details
                var isUserCredsDeleted = loginViewModel.DeleteCredentials(Constants.UserName, Constants.CustomerLicenseId);
                if (isUserCredsDeleted)
                {

                    loginViewModel.SaveCredentials(loginViewModel, isCheckboxSelected);
                }

            }
            else
            {
                // isCheckboxSelected is passed as the remember-me choice for the new record.
                loginViewModel.SaveCredentials(loginViewModel, isCheckboxSelected);
            }

            // Publishes whatever loginResponseModel last received; on the offline path,
            // FetchLocalLoginInfo runs right after and replaces it when the database has rows.
            var response = new List<LoginResponseModel>();
            response.Add(loginResponseModel);
            Constants.CurrentLoggedInUserDetails = response;
        }

        //Once all Login Success process achieved the redirecting to the incidence home page
        public void RedirectingToIncidence()
        {
            try
            {
                // Home opens on top of Login without finishing it, so Login stays in the back
                // stack.
                Intent refresh = new Intent(this, typeof(Home));
                this.StartActivity(refresh);
                return;
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Fetches a token on a pool thread and, when one arrives, stores it the same way
        /// OnlineLogin does. The result is true when Constants.AccessTokenResponseModel has any
        /// entry, which can be one left from an earlier login. A null list makes Any() throw, so
        /// the catch shows the error dialog and false is returned.
        /// </summary>
        private async Task<bool> GetandSetAccessToken(AccessTokenViewModel accessToken)
        {
            bool issavedaccesstoken = false;

            try
            {
                await Task.Factory.StartNew(() => { accessTokenResponseModel = accessTokenViewModel.FetchAccessToken(accessToken); });

                if (accessTokenResponseModel != null && !string.IsNullOrEmpty(accessTokenResponseModel.access_token))
                {
                    accessTokenResponseModel.customerLicenseId = Constants.CustomerLicenseId;

                    /*Loading the access token in global variable*/
                    Constants.AccessToken = "Bearer " + accessTokenResponseModel.access_token;
                    var Response = new List<AccessTokenResponseModel>();
                    Response.Add(accessTokenResponseModel);
                    Constants.AccessTokenResponseModel = Response;
                    var context = Android.App.Application.Context;
                    var commonFunctionalityObj = new CommonFunctionality(context);
                    commonFunctionalityObj.AddStringToUserDefaults(Constants.AccessToken, "AccessToken");
                    commonFunctionalityObj.AddStringToUserDefaults(JsonConvert.SerializeObject(accessTokenResponseModel), "AccessTokenResponseModel");
                }

                issavedaccesstoken |= Constants.AccessTokenResponseModel.Any();

            }
            catch (Exception ex)
            {
                //dismiss the progressbar, for any general error
                pd.Dismiss();
                pd.Hide();
                common.alertDialogShow(this, "MobileApp:Error", "MobileApp:GeneralError");
            }
            return issavedaccesstoken;

        }

        public async Task GetLanguageStrings()
        {
            var response = new LanguageStringsResponseModel();
            try
            {
                // Without an access token nothing is fetched, and Constants.LangStrings keeps its
                // current content.
                if (!string.IsNullOrEmpty(Constants.AccessToken))
                {

                    await Task.Factory.StartNew(() => { response = languageStringsViewModel.GetLanguageStrings(); });
                    // Errors is expected to be an array, and an empty array means success; any
                    // entry stops the load and shows the first message.
                    if (response != null && response.Errors.Length != 0)
                    {
                        RunOnUiThread(() =>
                        {
                            pd.Dismiss();
                        });

                        // This returns early without loading strings, and OnlineLogin then goes on
                        // to open Home with whatever strings are already loaded.
                        errormessage.Text = uIStyles.AddLangStringsMessage(response.Errors[0].Message);
                        errormessage.Visibility = ViewStates.Visible;     
                        return;
                    }

                    if (response.LanguageStrings != null && response.LanguageStrings.Count > 0)
                    {
                        Constants.LangStrings.Clear();
                        Constants.LangStrings = response.LanguageStrings.ToDictionary(key => key.Key,
                            value => value.Text);

                        // The user's stored copy is replaced: existing rows are deleted, and the
                        // insert follows only if that delete succeeded.
                        var isUserExist = languageStrings.IsLanguageStringsExist(Constants.UserName, Constants.CustomerLicenseId);

                        if (isUserExist)
                        {
                            var isUserDeleted = languageStrings.DeleteLanguageStrings(Constants.UserName, Constants.CustomerLicenseId);
                            if (isUserDeleted)
                            {
                                loginViewModel.InsertIntoTable(Constants.UserName, Constants.CustomerLicenseId);
                            }
                        }
                        else
                        {
                            loginViewModel.InsertIntoTable(Constants.UserName, Constants.CustomerLicenseId);
                        }
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                //dismiss the progressbar, for any general error
                pd.Dismiss();
                pd.Hide();
                common.alertDialogShow(this, "MobileApp:Error", "MobileApp:GeneralError");
            }
        }

        public void GetLanguageStringsOffline()
        {
            // Reads the strings saved for Constants.UserName and the licence; when there are none,
            // Constants.LangStrings keeps its current content, such as the defaults from
            // AddDefaultStrings.
            var languageStringResponse = languageStrings.GetLanguageStrings(Constants.UserName, Constants.CustomerLicenseId);
            if (languageStringResponse != null && languageStringResponse.Any())
            {
                Constants.LangStrings = languageStringResponse.ToDictionary(data => data.Key,
                    data => data.Text);
            }
        }

        public void onRegistertap(object sender, EventArgs e)
        {
            Intent refresh = new Intent(this, typeof(Register));
            this.StartActivity(refresh);
        }

        public void OnTouchIdLogin(object sender, EventArgs e)
        {
            try
            {
                var keyguardManager = (Android.App.KeyguardManager)GetSystemService(Android.App.Service.KeyguardService);
                var fingerprintManager = (FingerprintManager)GetSystemService(Context.FingerprintService);
                // Without the fingerprint permission the tap does nothing and shows no message.
                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.UseFingerprint) != Android.Content.PM.Permission.Granted)
                {
                    return;
                }
                // Hardware, enrolled fingerprints and a secure lock screen are checked in turn,
                // and each missing one gets its own message.
                if (!fingerprintManager.IsHardwareDetected)
                {
                    common.alertDialogShow(this, "MobileApp:Fail", "Mobile:Fingerprint:No:Device:Auth:Configured");
                    Toast.MakeText(this, "Fingetprint Login is not yet enabled", ToastLength.Short).Show();
                }
                else if (!fingerprintManager.HasEnrolledFingerprints)
                {
                    Toast.MakeText(this, "Register your fingerprints under phone settings", ToastLength.Short).Show();
                }
                else
                {

                    if (!keyguardManager.IsKeyguardSecure)
                    {
                        Toast.MakeText(this, "Enable Screenlock security", ToastLength.Short).Show();
                    }
                    else
                    {
                        builder = new AlertDialog.Builder(this);
                    }
                    builder.SetMessage(uIStyles.AddLangStringsMessage("Mobile:Login:Fingerprint:Proceed:To:Authenticate"));
                    // The only button is labelled Cancel. Tapping it closes the dialog, as
                    // alert-dialog buttons do, and disposes the builder; with
                    // SetCancelable(false), back does not close the prompt.
                    builder.SetPositiveButton(uIStyles.AddLangStringsMessage("MobileApp:Cancel"), (senderAlert, args) => {
                        builder.Dispose();
                    });
                    builder.SetCancelable(false);
                    dialog = builder.Create();

                    dialog.Show();


                    // A fresh key is generated on every attempt before the cipher is bound to it,
                    // so CipherInit always finds a key under KEY_NAME.
                    GenKey();
                    bool isAvailableCipher = CipherInit();
                    if (isAvailableCipher)
                    {
                        // The CryptoObject ties the scan to the Keystore key; getsuccessresult
                        // handles the SUCCESS and FAIL results.
                        FingerprintManager.CryptoObject cryptoObject = new FingerprintManager.CryptoObject(cipher);

                        FingerprintHandler fingerprintHandler = new FingerprintHandler(this);
                        fingerprintHandler.StartAuthentication(fingerprintManager, cryptoObject, this);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private bool CipherInit()
        {
            try
            {
                // AES/CBC/PKCS7 matches the parameters GenKey gave the key, which Cipher.Init
                // requires. keyStore must already have been set by GenKey, and any failure returns
                // false so no scan is started.
                cipher = Cipher.GetInstance(KeyProperties.KeyAlgorithmAes + "/"
                            + KeyProperties.BlockModeCbc + "/"
                            + KeyProperties.EncryptionPaddingPkcs7);
                // Loading with null opens the Android Keystore, which takes no password stream.
                keyStore.Load(null);
                IKey key = keyStore.GetKey(KEY_NAME, null);
                cipher.Init(Javax.Crypto.CipherMode.EncryptMode, key);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        private void GenKey()
        {
            // Creates an AES key under KEY_NAME, replacing any key already stored under that
            // alias. SetUserAuthenticationRequired(true) makes the key usable only after the user
            // authenticates, which the fingerprint scan provides.
            keyStore = KeyStore.GetInstance("AndroidKeyStore");


            KeyGenerator keyGenerator = null;
            keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, "AndroidKeyStore");
            keyStore.Load(null);
            keyGenerator.Init(new KeyGenParameterSpec.Builder(KEY_NAME, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                    .SetBlockModes(KeyProperties.BlockModeCbc)
                    .SetUserAuthenticationRequired(true)
                    .SetEncryptionPaddings(KeyProperties.EncryptionPaddingPkcs7)
                    .Build());
            keyGenerator.GenerateKey();
        }

        public void getsuccessresult(string result)
        {
            // Matched case-insensitively through ToUpper; any other string leaves the prompt open.
            // dialog must already exist, which OnTouchIdLogin ensures before scanning.
            if (result.ToUpper() == "SUCCESS")
            {
                dialog.Dismiss();
                TouchIdLoginOnSuccess();
            }
            else if (result.ToUpper() == "FAIL")
            {
                dialog.Dismiss();
                common.alertDialogShow(this, uIStyles.AddLangStringsMessage("MobileApp:Fail"), uIStyles.AddLangStringsMessage("Mobile:Fingerprint:Try:Again"));
            }
        }

        public void TouchIdLoginOnSuccess()
        {
            // Continues only when exactly one user has fingerprint login enabled; none, or
            // several, do nothing.
            var getDetails = common.UserWithTouchEnabled();
            if (getDetails != null)
            {
                if (getDetails.Count == 1)
                {
                    var userName = getDetails[0].UserName;
                    var customerLicenseId = getDetails[0].CustomerLicenseId;
                    string password = string.Empty;


                    var dbresult = loginViewModel.GetLoggedInUser(userName, customerLicenseId);
                    if (dbresult != null)
                    {
                        // The stored password is decrypted and fed through the normal login path;
                        // a missing record or a blank password stops here without a message.
                        password = Crypto.Decrypt(dbresult.Password);
                        if (!string.IsNullOrWhiteSpace(password))
                        {
                            SetValues(userName, customerLicenseId, password);
                            pd = new ProgressDialog(this, Resource.Style.progressbar_style); ;
                            pd.SetCancelable(false);
                            pd.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                            pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                            pd.Show();
                            // Connectivity picks the path exactly as a button tap does, with the
                            // same progress dialog.
                            if (!CrossConnectivity.Current.IsConnected)
                            {
                                OfflineLogin(userName, customerLicenseId);
                            }
                            else
                            {
                                OnlineLogin(userName, customerLicenseId, password);
                            }
                        }
                    }
                }
            }
        }
        public override void OnBackPressed()
        {
            // Back does not close Login: OK opens the device home screen and leaves this activity
            // in place, and Cancel closes the dialog.
            builder = new AlertDialog.Builder(this);
            builder.SetMessage(uIStyles.AddLangStringsMessage("MobileApp:Confirm:Logout"));
            builder.SetCancelable(false)
               .SetPositiveButton(uIStyles.AddLangStringsMessage("MobileApp:OK"), (senderAlert, args) =>
               {
                   Intent testIntent = new Intent(Intent.ActionMain);
                   testIntent.AddCategory(Intent.CategoryHome);
                   testIntent.SetFlags(Intent.Flags);
                   this.StartActivity(testIntent);
               })
               .SetNegativeButton(uIStyles.AddLangStringsMessage("MobileApp:Cancel"), (senderAlert, args) =>
               {
                   builder.Dispose();
               });
            Dialog dialog = builder.Create();
            dialog.Show();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Finish();

            // Destroying Login ends the whole app process, so every other activity of the app
            // closes with it.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }
    }
}
