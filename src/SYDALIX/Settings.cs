/*
 * Runs the settings screen: it shows the signed-in user's email, instance name and customer
 * license ID, opens the change-password and default-location screens, and turns fingerprint login
 * on or off. The fingerprint switch state is stored in two places, the "tgpref" user default and a
 * Tbl_TouchIdDetails row keyed by user name and license ID, and the CheckedChange handler keeps
 * both in step. OnCreate binds the views, attaches the handlers, restores the switch from
 * "tgpref", then applies localized labels and decides whether the switch may be used. OnStart
 * refreshes the default location name each time the screen becomes visible.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Dialog;
using SYDALIXShared;
using SYDALIXShared.Services;
namespace SYDALIX
{
    [Activity(Label = "Settings", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Settings : BaseActivity
    {
        /// <summary>
        /// Static and bound to the application context, so the field initializer for common can use
        /// it before any activity instance exists.
        /// </summary>
        public static Android.Content.Context mContext = global::Android.App.Application.Context;
        SettingsViewModel settings = new SettingsViewModel();
        SYDALIXShared.Models.RegisterUserViewModel register = new SYDALIXShared.Models.RegisterUserViewModel();
        UIStyles uIStyles = new UIStyles();
        TextView EmailLabel;
        TextView EntropyNameLabel;
        TextView CutomerLicenseIdLabel;
        TextView changepasswordTv;
        TextView changepasswordlbl;
        TextView labeldefaultlocation;
        ImageView Changepasswordbtn;
        EditText MydefaultlocationTextField;
        ImageView defaultlocationbutton;
        ImageView settingsbackbutton;
        CommonFunctionality common = new CommonFunctionality(mContext);
        public Switch TouchIDBtn;
        SYDALIXShared.Models.LoginUserViewModel loginViewModel = new SYDALIXShared.Models.LoginUserViewModel();
        ProgressDialog pd;
        /// <summary>
        /// Set when the switch is turned on. It is static, so its value outlives this activity
        /// instance and any code can read it as Settings.isSwitchSelected.
        /// </summary>
        public static bool isSwitchSelected = false;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Settings);
            changepasswordTv = FindViewById<TextView>(Resource.Id.Settingschangepasswordbtn);
            Changepasswordbtn = FindViewById<ImageView>(Resource.Id.Settingschangepasswordimg);
            EmailLabel = FindViewById<TextView>(Resource.Id.SettingsEmailidlbl);
            EntropyNameLabel = FindViewById<TextView>(Resource.Id.tenantview);
            CutomerLicenseIdLabel = FindViewById<TextView>(Resource.Id.customerlicenseview);
            MydefaultlocationTextField = FindViewById<EditText>(Resource.Id.mydefaultlocationselectionptr);
            TouchIDBtn = FindViewById<Switch>(Resource.Id.toogleswitchbtn);
            defaultlocationbutton = FindViewById<ImageView>(Resource.Id.mydefaultlocationselection);
            settingsbackbutton = FindViewById<ImageView>(Resource.Id.settingsbackbutton1);
            changepasswordlbl = FindViewById<TextView>(Resource.Id.Settingschangepasswordbtn);
            labeldefaultlocation = FindViewById<TextView>(Resource.Id.mydefaultlocationtext);

            Changepasswordbtn.Click += OnTapofChangepassword;
            changepasswordTv.Click += OnTapofChangepassword;
            defaultlocationbutton.Click += LocationButton_TouchUpInside;
            MydefaultlocationTextField.Click += LocationButton_TouchUpInside;
            // Attached before the switch is restored from "tgpref" below, so restoring Checked =
            // true also runs this handler, writing the preference and possibly inserting a row.
            // Assigning Checked the value it already has raises no new CheckedChange, so the
            // assignments inside the handler do not recurse.
            TouchIDBtn.CheckedChange += (sender, e) =>
            {
                if (!e.IsChecked)
                {
                    // The "tgpref" preference holds the switch state, and OnCreate reads it back
                    // to restore the switch. The user's fingerprint row goes with it.
                    common.AddBooltoUserDefaults1("tgpref", false);
                    // The delete uses ? placeholders with the current user name and license ID, so
                    // it removes only this user's fingerprint rows for this license.
                    TouchIDBtn.Checked = false;
                    SQLiteHelper.getObject.DeleteDataByQuery<TouchId>("Delete from Tbl_TouchIdDetails where UserName = ? and CustomerLicenseId = ?", Constants.UserName, Constants.CustomerLicenseId);
                }
                else
                {
                    if(e.IsChecked)
                    {
                        common.AddBooltoUserDefaults1("tgpref", true);
                        TouchIDBtn.Checked = true;
                        try
                        {
                            TouchId touchId = new TouchId()
                            {
                                UserName = Constants.UserName,
                                CustomerLicenseId = Constants.CustomerLicenseId,
                                IsTouchEnabled = true,
                                EnableDateTime = DateTime.Now
                            };
                            SQLiteHelper sQLiteHelper = SQLiteHelper.getObject;
                           
                            if (e.IsChecked)
                            {
                                
                                isSwitchSelected = true;
                                // A row is inserted only when IsFingerPrintLoginEnabled() reports
                                // false. When it reports true, the insert is skipped and only the
                                // switch and flag are set.
                                if (common.IsFingerPrintLoginEnabled() == false)
                                {
                                    TouchIDBtn.Checked = true;
                                    sQLiteHelper.Insert(touchId);
                                }
                                else
                                {
                                    TouchIDBtn.Checked = true;
                                    isSwitchSelected = true;
                                }
                            }
                            else
                            {
                                TouchIDBtn.Checked = false;
                                isSwitchSelected = false;
                                sQLiteHelper.DeleteDataByQuery<TouchId>(string.Format("Delete from Tbl_TouchIdDetails where UserName = '{0}' and CustomerLicenseId = '{1}'",
                                    touchId.UserName?.Replace("'", "''"), touchId.CustomerLicenseId?.Replace("'", "''")));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while building or inserting the row ends here with a
                            // generic localized error dialog, after "tgpref" has already been set
                            // to true.
                            common.alertDialogShow(this, "MobileApp:Error", "MobileApp:GeneralError");
                        }
                    }
                }
            };
            settingsbackbutton.Click += SettingsBackButtonClick;

            EmailLabel.Text = Constants.UserName;
            // Assumes CurrentLoggedInUserDetails holds at least one entry. An empty list throws
            // here, and this line is outside any try.
            EntropyNameLabel.Text = Constants.CurrentLoggedInUserDetails[0].EntropyInstanceName;
            // A first value for the license label. AddDefaultStrings overwrites it with the
            // localized key when language strings are loaded and the license ID is non-empty.
            CutomerLicenseIdLabel.Text = uIStyles.AddLangStringsMessage("CustomerLicenseID") + ": " + Constants.CustomerLicenseId;
            try
            {
                // Restores the switch from the stored preference. Because the handler is already
                // attached, changing the state here goes through the same save path as a user tap.
                bool result = common.GetBoolfromUserDefaults("tgpref");
                if (result == true)
                {
                    TouchIDBtn.Checked = true;
                }
                else if (result == false)
                {
                    TouchIDBtn.Checked = false;
                }
            }
            catch (Exception ex)
            {
                common.alertDialogShow(this, "MobileApp:Error", "MobileApp:GeneralError");
            }
            try
            {
                // Both calls share one try, so if applying strings throws,
                // EnableDisableTouchIdButton is skipped and the switch keeps its layout state.
                AddDefaultStrings();
                EnableDisableTouchIdButton();
            }
            catch (Exception ex)
            {
                Console.WriteLine("MobileApp:Error", "MobileApp:GeneralError");
            }
        }

        /// <summary>
        /// Applies localized text only when Constants.LangStrings is non-null and non-empty.
        /// Otherwise every label keeps its layout text and the license label keeps the value set in
        /// OnCreate.
        /// </summary>
        public void AddDefaultStrings()
        {
            Dictionary<string, string> langStrings = Constants.LangStrings;
            if (langStrings != null && langStrings.Count > 0)
            {
                uIStyles.AddLangStringsToLabel("MobileApp:Fingerprint:ID:Login", TouchIDBtn,false,"");
                uIStyles.AddLangStringsToLabel("MobileApp:Change:Password", changepasswordlbl, false, "");
                uIStyles.AddLangStringsToLabel("MobileApp:My:Default:Location", labeldefaultlocation, false, "");
                if (!string.IsNullOrEmpty(Constants.CustomerLicenseId))
                {
                    CutomerLicenseIdLabel.Text = uIStyles.AddLangStringsMessage("MobileApp:Customer:License:ID") + ": " + Constants.CustomerLicenseId;
                }
                uIStyles.AddLangStringsToText("MobileApp:Type", MydefaultlocationTextField);
            }
        }

        /// <summary>
        /// This image button is the screen's way out, since the hardware back key is ignored by
        /// OnBackPressed below.
        /// </summary>
        public void SettingsBackButtonClick(object sender, EventArgs e)
        {
            OnBackButtonPressed();
            Finish();
        }
        /// <summary>
        /// Runs on every return to this screen, including coming back from MyDefaultLocations, so a
        /// newly chosen location shows at once. It expects GetUserDefault to return an object. A
        /// null or empty Name leaves the field as it was.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            UserDefaultLocation detail = settings.GetUserDefault(Constants.UserName,Constants.CustomerLicenseId);
            if (!string.IsNullOrEmpty(detail.Name))
            {
                MydefaultlocationTextField.Text = detail.Name;
            }
        }
        public void OnTapofChangepassword(object sender, EventArgs e) 
        {
            Intent changepass = new Intent(this, typeof(ChangePassword));
            StartActivity(changepass);
        }

        /// <summary>
        /// The switch is disabled when FillDropdown returns more than one entry. LoggedInUserCount
        /// stays 0 unless the count exceeds 1, so with 3 entries the count becomes 3 and the switch
        /// is disabled, and with 1 entry it stays 0 and the switch is enabled. Selected only
        /// mirrors IsFingerPrintLoginEnabled(). It does not change Checked.
        /// </summary>
        public void EnableDisableTouchIdButton()
        {
            bool AllowedAccessTouchID = common.IsFingerPrintLoginEnabled();
            int LoggedInUserCount = 0;
            var data = loginViewModel.FillDropdown();
            var uniqueuser = loginViewModel.UserLoggedInDetails();
            if (data.Count > 1)
            {
                LoggedInUserCount = data.Count;
            }
            if (LoggedInUserCount > 1)
            {
                TouchIDBtn.Enabled = false;
                TouchIDBtn.Selected = false;
            }
            else
            {
                if (AllowedAccessTouchID == false)
                {
                    TouchIDBtn.Selected = false;
                    TouchIDBtn.Enabled = true;
                }
                else
                {
                    TouchIDBtn.Selected = true;
                    TouchIDBtn.Enabled = true;
                }
            }
        }
        public void LocationButton_TouchUpInside(object sender, EventArgs e)
        {
            Intent defaultlocation = new Intent(this, typeof(MyDefaultLocations));
            StartActivity(defaultlocation);
        }

        private void TouchIDButton_TouchUpInside(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                TouchId touchId = new TouchId()
                {
                    UserName = Constants.UserName,
                    CustomerLicenseId = Constants.CustomerLicenseId,
                    IsTouchEnabled = true,
                    EnableDateTime = DateTime.Now
                };
                SQLiteHelper sQLiteHelper = SQLiteHelper.getObject;
                if (e.IsChecked)
                {
                    TouchIDBtn.Checked = true;
                    if (common.IsFingerPrintLoginEnabled())
                    {
                        sQLiteHelper.Insert(touchId);
                    }
                    else
                    {
                        TouchIDBtn.Checked = false;
                    }


                }
                else
                {

                    sQLiteHelper.DeleteDataByQuery<TouchId>(string.Format("Delete from Tbl_TouchIdDetails where UserName = '{0}' and CustomerLicenseId = '{1}'",
                        touchId.UserName?.Replace("'", "''"), touchId.CustomerLicenseId?.Replace("'", "''")));

                }
            }
            catch (Exception ex)
            {
                common.alertDialogShow(this, "MobileApp:Error", "MobileApp:GeneralError");
            }

        }

        /// <summary>
        /// Left empty so the hardware back key does nothing on this screen.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Finish();
        }

    }

    /// <summary>
    /// Returns the base fingerprint dialog view unchanged.
    /// </summary>
    public class Touchfragment : FingerprintDialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }


    }
}
