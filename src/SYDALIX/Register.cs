/*
 * Runs the account registration screen: the user enters a user name, a password twice and a
 * customer license id, and picks a time zone from DisplayZoneAndOffSet, which is started for a
 * result. Every text change re-checks the five fields and swaps between registerButton, which has
 * no click handler, and registerButton1, which starts registration. Registration copies the fields
 * into the view model and runs its Validation, then compares the passwords, checks connectivity
 * and calls RegisterUser on a background task. On success any base location from the server is
 * stored as the user's default, the form is cleared and a dialog leads back to the previous
 * screen.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using System.Threading.Tasks;
using Android.Views.InputMethods;
using Android.Graphics;
using SYDALIXShared;
using Plugin.Connectivity;
using SYDALIXShared.Models;

namespace SYDALIX
{
    [Activity(Label = "Register",ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Register : Activity
    {       
        private EditText reg_username, reg_setpassword, reg_confirmpassword, reg_customerid, reg_timezone;
        /// <summary>
        /// registerButton is shown while the form is incomplete and has no click handler;
        /// registerButton1 is shown once all fields are filled.
        /// </summary>
        private Button registerButton, registerButton1;
        private TextView alreadyhaveaccount,usernamereg,setpasswordreg,confirmpasswordreg,customerlicreg,timezonereg;
        private ImageView registerbackbutton,forwardbutton;
        /// <summary>
        /// Static, so it is set before the instance field initializer for common reads it.
        /// </summary>
        public static Context mContext = global::Android.App.Application.Context;
        private CommonFunctionality common = new CommonFunctionality(mContext);
        private UIStyles uIStyles = new UIStyles();
        /// <summary>
        /// strEditText holds the zone text returned by the picker; timeZoneOffset is the copy that
        /// SetValues sends, and it survives ClearValues.
        /// </summary>
        private string strEditText,timeZoneOffset;
        private RegisterUserViewModel register = new RegisterUserViewModel();
        /// <summary>
        /// Replaced by the RegisterUser response on each attempt.
        /// </summary>
        private RegisterResponseModel result = new RegisterResponseModel();
        private ProgressDialog pd;      
        public TimeZoneModel time { get; set; }
        private readonly DateTime myDateTime;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // INITIALIZING THE ACTIVITY AND ATTACHING THE PROPER LAYOUT

            // SET THE LAYOUT AS A CONTENT VIEW
            base.OnCreate(savedInstanceState);
            // SetContentView must run before initialize, whose FindViewById calls search this
            // layout.
            SetContentView(Resource.Layout.Register);
            // INSTANTIATING THE LAYOUT OBJECT

            initialize();  // user define function
            // This date text is only a starting value: SetValues overwrites TimezoneOffset with
            // the picked zone before each registration.
            var currentdate = DateTime.Now.ToString();
            // Saving login date
            register.TimezoneOffset = currentdate;
            // A failure in any label lookup shows the general error alert instead of letting
            // OnCreate throw.
            try
            {
                AddDefaultStrings();
            }
            catch (Exception)
            {
                common.alertDialogShow(this, "MobileApp:Error", "MobileApp:GeneralError");
            }
        }
        /// <summary>
        /// Add string to the textvew label
        /// </summary>
        public void AddDefaultStrings()
        {
            uIStyles.AddLangStringsToLabel("MobileApp:Username", usernamereg, true);
            uIStyles.AddLangStringsToLabel("MobileApp:Set:Password", setpasswordreg, true);
            uIStyles.AddLangStringsToLabel("MobileApp:Confirm:Password", confirmpasswordreg, true);
            uIStyles.AddLangStringsToLabel("MobileApp:Customer:License:ID", customerlicreg, true);
            uIStyles.AddLangStringsToLabel("MobileApp:Time:Zone", timezonereg, true);
            uIStyles.AddLangStringsToButton("MobileApp:Register", registerButton);
            uIStyles.AddLangStringsToButton("MobileApp:Register",registerButton1);
            uIStyles.AddLangStringsToLabel("MobileApp:Account:Exists", alreadyhaveaccount);
            uIStyles.AddLangStringsToText("MobileApp:Type", reg_username);
            uIStyles.AddLangStringsToText("MobileApp:Type", reg_setpassword);
            uIStyles.AddLangStringsToText("MobileApp:Type", reg_confirmpassword);
            uIStyles.AddLangStringsToText("MobileApp:Type", reg_customerid);
            uIStyles.AddLangStringsToText("MobileApp:Select", reg_timezone);
        }
        // onstart function as a part of activity life cycle
        protected override void OnStart()
        {
            base.OnStart();// base class start event is fired

           
        }

        public void initialize()
        {          
            // Every input gets Textbox_TextChanged, so the button swap is re-checked on each edit,
            // including the text set by OnActivityResult and ClearValues.
            usernamereg= FindViewById<TextView>(Resource.Id.usernamereg);
            setpasswordreg= FindViewById<TextView>(Resource.Id.setpasswordreg);
            confirmpasswordreg= FindViewById<TextView>(Resource.Id.confirmpasswordreg);
            customerlicreg= FindViewById<TextView>(Resource.Id.customerlicensereg);
            timezonereg= FindViewById<TextView>(Resource.Id.timezonereg);
            reg_username = FindViewById<EditText>(Resource.Id.reg_username);
            reg_username.TextChanged += Textbox_TextChanged;
            reg_setpassword = FindViewById<EditText>(Resource.Id.reg_setpassword);
            reg_setpassword.TextChanged += Textbox_TextChanged;
            reg_confirmpassword = FindViewById<EditText>(Resource.Id.reg_confirmpassword);
            reg_confirmpassword.TextChanged += Textbox_TextChanged;
            reg_customerid = FindViewById<EditText>(Resource.Id.reg_customerid);
            reg_customerid.TextChanged += Textbox_TextChanged;
            reg_timezone = FindViewById<EditText>(Resource.Id.reg_timezone);
            // The time zone field and the forward arrow both open the picker.
            reg_timezone.Click += Reg_timezone_Click;
            reg_timezone.TextChanged += Textbox_TextChanged;
            forwardbutton= FindViewById<ImageView>(Resource.Id.forwarddropdownbutton);
            forwardbutton.Click += Reg_timezone_Click;
            registerbackbutton = FindViewById<ImageView>(Resource.Id.registerbackbutton);
            registerbackbutton.Click += Registerbackbutton;
            alreadyhaveaccount = FindViewById<TextView>(Resource.Id.alreadyhaveaccount);
            alreadyhaveaccount.Click += onTapOfAlreadyHaveAccount;
            // registerButton gets no Click handler; only registerButton1 starts registration.
            registerButton = FindViewById<Button>(Resource.Id.registerButton);
            registerButton.SetAllCaps(false);
            registerButton1 = FindViewById<Button>(Resource.Id.registerButton1);
            registerButton1.SetAllCaps(false);
            registerButton1.Click += onClickRegisterButton;        
        }

        private void Reg_timezone_Click(object sender, System.EventArgs e)
        {
            // Request code 1 is the one OnActivityResult checks.
            Intent intent = new Intent(this, typeof(DisplayZoneAndOffSet));
            StartActivityForResult(intent, 1);           
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // get data from result
            if (requestCode == 1 && resultCode == Result.Ok)
            {
                 // The picker returns the chosen zone under the "selectedID" extra; a cancelled
                 // picker or any other request code leaves the field unchanged.
                 strEditText = data.GetStringExtra("selectedID");          
                reg_timezone.Text = strEditText;
                Convertoffset(strEditText);
            }
        }
        public void Convertoffset(string s)
        {
          
               // The picked text is stored unchanged, and SetValues later sends it as
               // TimezoneOffset.
               timeZoneOffset = s;
            
        }
        public void Registerbackbutton(object sender, EventArgs e)
        {
            // base.OnBackPressed is called directly because this class overrides OnBackPressed to
            // do nothing; the base version gives the default back behaviour.
            base.OnBackPressed();
        }
        public void onTapOfAlreadyHaveAccount(object sender, EventArgs e)
        {
            // Same as the back arrow: leaves the screen through the base back behaviour.
            base.OnBackPressed();
        }
        private void Textbox_TextChanged(object sender, EventArgs e)
        {
            // Example: with every field filled except the time zone, registerButton is shown and
            // registerButton1 is hidden and disabled; once a zone is picked, registerButton1
            // appears enabled and registerButton is hidden.
            if ((String.IsNullOrEmpty(reg_username.Text) || String.IsNullOrEmpty(reg_setpassword.Text) || String.IsNullOrEmpty(reg_confirmpassword.Text)) || (String.IsNullOrEmpty(reg_customerid.Text) || String.IsNullOrEmpty(reg_timezone.Text)))
            {
                //Disable buttons here
                registerButton1.Enabled = false;
                registerButton1.Visibility = ViewStates.Gone;
                registerButton.Visibility = ViewStates.Visible;
                
            }
            else
            {
                registerButton.Enabled = false;
                registerButton.Visibility = ViewStates.Gone;
                registerButton1.Visibility = ViewStates.Visible;
                registerButton1.Enabled = true;              
            }
        }
        /// <summary>
        /// user registration
        /// </summary>
        private async void onClickRegisterButton(object sender, EventArgs e)// creating a method to deal with the event click
        {
            // function to check the validations before registration
            // Check for internet, if no internet show the "no internet connection toast" and return
            // Collect user input from the edit views
            // Create a network instance
            // Make a request to the server, send the user input data
            // The response we get back (success/error message) is in the form of a json (take a look at WebAPI Code)
            // Show the response data on an alert dialog or show a toast depending on the response message
            // Let the user proceed to login or register again

            InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            // Check if I need to hide the soft keyboard
            // If yes, do it NOW!
            inputManager.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            // SetValues must come first, since Validation and the password comparison read the
            // model, not the fields.
            SetValues();
         // When Validation fails, this handler ends with no further action.
         if(register .Validation(register))
                {
                try
                {
                    // String == is ordinal, so the two passwords must match exactly, case
                    // included.
                    if ((register.NewPassword) == ((register.NewPasswordConfirmation)))
                    {
                        var isConnected = CrossConnectivity.Current.IsConnected;//checking the connection status
                        if (isConnected)//if it is connected
                        {
                            pd = new ProgressDialog(this, Resource.Style.UserDefineLoading);// showing the loading dialog
                            // Not cancelable, so the spinner stays up until the response is
                            // handled.
                            pd.SetCancelable(false);
                            pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                            pd.Show();
                            // RegisterUser runs on a thread-pool task; the await resumes on the UI
                            // thread, so the dialogs below can touch views.
                            await Task.Factory.StartNew(() =>
                            {
                                result = register.RegisterUser(register);
                            });
                            // A non-empty Errors array means failure, and only its first message
                            // is shown.
                            if ((result.Errors.Length) != 0)
                            {
                                pd.Dismiss();
                                common.alertDialogShow(this, "", result.Errors[0].Message);
                                AnalyticsManager.TrackEvents("Register", "Fail");  // analytics purpose
                            }

                            else
                            {
                                // register default location if api returns default basedAt return value
                                if (result.BasedAt != null)
                                {
                                    // Built from the server's BasedAt and keyed by the typed user
                                    // name and license id, with ParentId fixed at 0; its name is
                                    // also saved under the "DefaultLocation" key.
                                    UserDefaultLocation userDefaultLocation = new UserDefaultLocation
                                    {
                                        UserName = reg_username.Text,
                                        CustomerLicenseId = reg_customerid.Text,
                                        LocId = result.BasedAt.Id,
                                        Name = result.BasedAt.Name,
                                        ParentId = 0,
                                        Type = result.BasedAt.Type,
                                        DateTime = DateTime.Now
                                    };
                                    register.InsertUserDefaultLocation(userDefaultLocation);
                                    common.AddStringToUserDefaults(userDefaultLocation.Name, "DefaultLocation");
                                }

                                pd.Dismiss();
                                // Must follow the block above, which still reads reg_username and
                                // reg_customerid; clearing also fires TextChanged, which brings
                                // back registerButton.
                                ClearValues();
                                AnalyticsManager.TrackEvents("Register", "Success");  // analytics purpose
                                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                AlertDialog alert = builder.Create();
                                alert.SetTitle(uIStyles.AddLangStringsMessage("MobileApp:Success"));
                                alert.SetMessage(uIStyles.AddLangStringsMessage("MobileApp:Registration:Successful"));
                                // OK reuses onTapOfAlreadyHaveAccount to leave the screen through
                                // the base back behaviour.
                                alert.SetButton(uIStyles.AddLangStringsMessage("MobileApp:OK"), (c, ev) =>
                                {
                                    onTapOfAlreadyHaveAccount(sender, e);
                                    alert.Dismiss();
                                });
                                alert.Show();
                           }
                            }
                        else
                        {
                            // No spinner has been shown on this path, so only the alert appears.
                            common.alertDialogShow(this, "MobileApp:Fail", "MobileApp:Offline");
                        }
                    }
                    else
                    {
                      common.alertDialogShow(this, "MobileApp:Warning", "MobileApp:Register:Password:Mismatcherror");
                    }
                }
                catch (Exception)
                {
                    // Any exception from the request or the result handling ends here with the
                    // general error alert.
                    pd.Dismiss();
                    common.alertDialogShow(this, "MobileApp:Error", "MobileApp:GeneralError");
                }
            }
        }
        /// <summary>
        /// Empties only the text fields; timeZoneOffset keeps the last picked zone.
        /// </summary>
        public void ClearValues()
        {
            reg_username.Text = "";
            reg_setpassword.Text = "";
            reg_confirmpassword.Text = "";
            reg_timezone.Text = "";
            reg_customerid.Text = "";
        }
        public void SetValues()
        {
            // The time zone sent is the value returned by the picker, not the text in
            // reg_timezone.
            register.UserName = reg_username.Text;
            register.NewPassword = reg_setpassword.Text;
            register.NewPasswordConfirmation = reg_confirmpassword.Text;
            register.TimezoneOffset = timeZoneOffset;
            register.CustomerLicenseId = reg_customerid.Text;
        }
        public void Validate()
        {
            // Same button swap as Textbox_TextChanged, but decided by the model's Validation, so
            // SetValues must have run for it to reflect the current input.
            if (register.Validation(register))
            {
                registerButton.Visibility = ViewStates.Gone;
                registerButton1.Visibility = ViewStates.Visible;               
            }          
            else
            {
                registerButton1.Visibility = ViewStates.Gone;
                registerButton.Visibility = ViewStates.Visible;
               
            }
        }


        public override void OnBackPressed()
        {
            // The hardware back button does nothing here; the back arrow, the existing-account
            // link and the success dialog are the ways back.
            return;            
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Finish();
        }
     }
 }
