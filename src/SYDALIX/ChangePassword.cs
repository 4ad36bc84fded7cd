/*
 * Android screen where the signed-in user changes their password. The three text fields control
 * which of two buttons is shown, and both buttons run the same click handler. That handler copies
 * the fields into ChangePasswordViewModel, validates it, checks that the new password matches its
 * confirmation, checks connectivity and then calls ChangePassword on a background task. On success
 * the stored credentials are replaced with the new password in encrypted form, and a dialog
 * records passwordChanged and closes the screen. When the server returns errors, a dialog sends
 * the user to Settings.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYDALIXShared.Models;
using Android.Content;
using Plugin.Connectivity;
using SYDALIXShared.Services;
using System.Threading.Tasks;

namespace SYDALIX
{
    [Activity(Label = "ChangePassword", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ChangePassword : BaseActivity
    {
        ProgressDialog pd;
        ChangePasswordViewModel change = new ChangePasswordViewModel();
        /// <summary>
        /// Holds the latest server reply. RedirectRootScreenAlert builds its message from
        /// result.Errors[0], so this field must hold the failing reply when that dialog is shown.
        /// </summary>
        ResponseModel result = new ResponseModel();
        TextView txtchangepassword;
        EditText newpassword, currentpassword, Confirmpassword;
        Button ChangePasswordButton, ChangePasswordButton1;
        ImageView settingsbackbtn;
        UIStyles uIStyles = new UIStyles();

        public static Context mContext = Android.App.Application.Context;
        /// <summary>
        /// mContext is static and is already set when this instance field is built.
        /// </summary>
        CommonFunctionality common = new CommonFunctionality(mContext);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ChangePassword);

            txtchangepassword = FindViewById<TextView>(Resource.Id.changePasswordLbl);
            newpassword = FindViewById<EditText>(Resource.Id.newpasswordTxt);
            // All three fields share one handler, so an edit to any of them re-evaluates which
            // button is shown.
            newpassword.TextChanged += Textbox_TextChanged;
            currentpassword = FindViewById<EditText>(Resource.Id.currentpasswordTxt);
            currentpassword.TextChanged += Textbox_TextChanged;
            Confirmpassword = FindViewById<EditText>(Resource.Id.newconformpasswordTxt);
            Confirmpassword.TextChanged += Textbox_TextChanged;
            ChangePasswordButton = FindViewById<Button>(Resource.Id.changePasswordBtn);
            ChangePasswordButton.SetAllCaps(false);
            ChangePasswordButton1 = FindViewById<Button>(Resource.Id.changePasswordBtn1);
            ChangePasswordButton1.SetAllCaps(false);
            settingsbackbtn = FindViewById<ImageView>(Resource.Id.settingsbackbtn);
            settingsbackbtn.Click += ChangepasswordBackButtonClick;

            // Both buttons run the same handler, and Textbox_TextChanged keeps just one of them
            // visible at a time.
            ChangePasswordButton.Click += ChangePasswordButton_TouchUpInside;
            ChangePasswordButton1.Click += ChangePasswordButton_TouchUpInside;

            // If applying language strings fails, a general error dialog is shown and the screen
            // stays open with its layout defaults.
            try
            {
                this.AddDefaultStrings();
            }
            catch (Exception)
            {
                common.alertDialogShow(this, "MobileApp:Error", "MobileApp:GeneralError");
            }
        }

        /// <summary>
        /// Translated labels are applied only when Constants.LangStrings has entries; otherwise the
        /// texts from the layout remain.
        /// </summary>
        public void AddDefaultStrings()
        {
            var langStrings = Constants.LangStrings;

            if (langStrings != null && langStrings.Count > 0)
            {
                uIStyles.AddLangStringsToLabel("MobileApp:Change:Password", txtchangepassword, false, "");
                uIStyles.AddLangStringsToText("MobileApp:Current:Password", currentpassword);
                uIStyles.AddLangStringsToText("MobileApp:New:Password", newpassword);
                uIStyles.AddLangStringsToText("MobileApp:Confirm:New:Password", Confirmpassword);
                uIStyles.AddLangStringsToButton("MobileApp:Change:Password", ChangePasswordButton);
                uIStyles.AddLangStringsToButton("MobileApp:Change:Password", ChangePasswordButton1);
            }
        }


        /// <summary>
        /// Calls the base implementation directly because this class overrides OnBackPressed with
        /// an empty body, so this image is the way back.
        /// </summary>
        public void ChangepasswordBackButtonClick(object sender, EventArgs e)
        {
            base.OnBackPressed();
        }

        /// <summary>
        /// If any field is empty, ChangePasswordButton1 is hidden and disabled and
        /// ChangePasswordButton is shown. For example, filling the current and new fields but
        /// leaving the confirmation empty keeps ChangePasswordButton visible. Once all three fields
        /// hold text, the buttons swap and ChangePasswordButton1 is enabled.
        /// </summary>
        private void Textbox_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(newpassword.Text) || string.IsNullOrEmpty(currentpassword.Text) || string.IsNullOrEmpty(Confirmpassword.Text))
            {
                ChangePasswordButton1.Enabled = false;
                ChangePasswordButton1.Visibility = Android.Views.ViewStates.Gone;
                ChangePasswordButton.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                ChangePasswordButton.Enabled = false;
                ChangePasswordButton.Visibility = Android.Views.ViewStates.Gone;
                ChangePasswordButton1.Visibility = Android.Views.ViewStates.Visible;
                ChangePasswordButton1.Enabled = true;
            }
        }

        async void ChangePasswordButton_TouchUpInside(object sender, EventArgs e)
        {
            Android.Views.InputMethods.InputMethodManager imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
            // Hides the soft keyboard of the focused view before any dialog appears.
            imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);

            Context mContext = Android.App.Application.Context;
            // This local hides the field of the same name for the rest of the handler.
            CommonFunctionality common = new CommonFunctionality(mContext);

            SetValues();

            // The model validates itself. On failure, ChangePasswordButton is disabled through
            // UIStyles and no request is sent.
            if (change.Validation(change))
            {
                try
                {
                    // An exact, case-sensitive comparison, so "Abc" and "abc" count as a mismatch.
                    if (change.NewPassword == change.NewPasswordConfirmation)
                    {
                        // When offline, the Fail and Offline dialog is shown without starting the
                        // progress dialog.
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            // The progress dialog cannot be cancelled, so the user waits for the
                            // reply before touching the screen again.
                            pd = new ProgressDialog(this, Resource.Style.ProgressDialogCustom);
                            pd.SetCancelable(false);
                            pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                            pd.Show();
                            // The network call runs off the UI thread. The code after the await
                            // resumes on the UI context, so it can show dialogs.
                            await Task.Factory.StartNew(() =>
                            {
                                result = change.ChangePassword(change);
                            });

                            // A non-empty Errors array means the change failed; only the first
                            // error is shown.
                            if (result.Errors.Length != 0)
                            {
                                pd.Hide();
                                pd.Dismiss();
                                if (result.Errors[0].Message == "Mobile:Login:UserLocked")
                                {
                                    this.RedirectRootScreenAlert(uIStyles.AddLangStringsMessage(result.Errors[0].Message));
                                }
                                else
                                    this.RedirectRootScreenAlert(uIStyles.AddLangStringsMessage(result.Errors[0].Message));
                            }
                            else
                            {
                                // The new password is stored encrypted, in the same form
                                // GetAccessToken later decrypts.
                                LoginUserViewModel loginsave = new LoginUserViewModel()
                                {
                                    UserName = change.UserName,
                                    Password = Crypto.Encrypt(change.NewPassword),
                                };
                                // The old record for this user and the current licence is deleted
                                // first, so the saved record replaces it.
                                loginsave.DeleteCredentials(change.UserName, Constants.CustomerLicenseId);

                                loginsave.SaveCredentials(loginsave, false);
                                pd.Hide();
                                pd.Dismiss();
                                // The dialog text comes from the fixed success key inside
                                // RedirectPreviousScreenAlert.
                                this.RedirectPreviousScreenAlert(uIStyles.AddLangStringsMessage("MobileApp:Change:Password:Successful"));
                                ClearValues();
                                // Recorded only on the success path.
                                AnalyticsManager.TrackEvents("ChangePassword", "Success");
                            }
                        }
                        else
                            common.alertDialogShow(this, uIStyles.AddLangStringsMessage("MobileApp:Fail"), uIStyles.AddLangStringsMessage("MobileApp:Offline"));
                    }
                    else
                    {
                        common.alertDialogShow(this, uIStyles.AddLangStringsMessage("MobileApp:Warning"), uIStyles.AddLangStringsMessage("MobileApp:Changepassword:Mismatcherror"));
                    }
                }
                catch (Exception)
                {
                    pd.Hide();
                    pd.Dismiss();
                    common.alertDialogShow(this, uIStyles.AddLangStringsMessage("MobileApp:Error"), uIStyles.AddLangStringsMessage("MobileApp:GeneralError"));
                }
            }
            else
            {
                uIStyles.DisableButton(ChangePasswordButton);
            }
        }

        /// <summary>
        /// The title and message come from fixed keys. Pressing OK stores passwordChanged as true
        /// in preferences before the activity finishes.
        /// </summary>
        private void RedirectPreviousScreenAlert(string message)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            AlertDialog alert = builder.Create();
            alert.SetTitle(uIStyles.AddLangStringsMessage("MobileApp:Success"));
            alert.SetMessage(uIStyles.AddLangStringsMessage("MobileApp:Change:Password:Successful"));
            alert.SetButton(uIStyles.AddLangStringsMessage("MobileApp:OK"), (c, ev) =>
             {
                 common.AddBooltoUserDefaults1("passwordChanged", true);
                 Finish();
                 OnBackButtonPressed();
             });
            alert.Show();
        }

        /// <summary>
        /// The title is the fixed Fail key and the message is taken from result. Pressing OK starts
        /// Settings without finishing this activity.
        /// </summary>
        public void RedirectRootScreenAlert(String message)
        {

            Android.App.AlertDialog.Builder alertDiag = new Android.App.AlertDialog.Builder(this);
            Android.App.AlertDialog alert = alertDiag.Create();
            alert.SetTitle(uIStyles.AddLangStringsMessage("MobileApp:Fail"));
            alert.SetMessage(uIStyles.AddLangStringsMessage(result.Errors[0].Message));
            alert.SetButton(uIStyles.AddLangStringsMessage("MobileApp:OK"), (c, ev) =>
            {
                Intent intentBack = new Intent(this, typeof(Settings));
                StartActivity(intentBack);

            });
            alert.Show();
        }

        /// <summary>
        /// Clearing the fields raises TextChanged, which puts ChangePasswordButton back in view.
        /// </summary>
        public void ClearValues()
        {
            currentpassword.Text = "";
            newpassword.Text = "";
            Confirmpassword.Text = "";
            uIStyles.DisableButton(ChangePasswordButton);
        }

        /// <summary>
        /// UserName comes from the signed-in user in Constants, not from a field on this screen.
        /// </summary>
        public void SetValues()
        {
            change.UserName = Constants.UserName;
            change.CurrentPassword = currentpassword.Text;
            change.NewPassword = newpassword.Text;
            change.NewPasswordConfirmation = Confirmpassword.Text;
        }

        /// <summary>
        /// The empty body makes the hardware back key do nothing on this screen.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.Finish();
        }
    }
}
