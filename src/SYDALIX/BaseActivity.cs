/*
 * Gives every derived activity an inactivity timeout. Starting, pausing and any user interaction
 * stop the current timer and start a fresh one. When the period passes, a non-cancelable alert
 * appears whose OK button logs out to the Login screen. The timer is a System.Timers.Timer, so its
 * Elapsed event arrives off the UI thread and the alert is sent back to it with RunOnUiThread.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using System.Timers;
using Android.OS;
using SYDALIXShared;
using SYDALIXShared.Services;
using Syncfusion.Licensing;

namespace SYDALIX
{
    [Activity(Label = "BaseActivity")]
    public class BaseActivity : Activity
    {
        Timer activeTimer;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Registered before base.OnCreate so the license is in place before any Syncfusion
            // control, such as the image editor in a subclass, is created.
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            base.OnStart();
            InvalidateSession();
            StartSessionTimer();
        }

        protected override void OnPause()
        {
            base.OnPause();
            InvalidateSession();
            StartSessionTimer();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            InvalidateSession();
            StartSessionTimer();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return base.OnTouchEvent(e);
        }

        public void StartSessionTimer()
        {
            activeTimer = new Timer();
            // The period is whole minutes from AppSettings; for example, 15 gives an Interval of
            // 900000 ms.
            TimeSpan timeSpan = new TimeSpan(0, AppSettings.DefaultSessionExpiryTimeMinutes, 0);
            activeTimer.Interval = timeSpan.TotalMilliseconds;
            activeTimer.Enabled = true;
            activeTimer.Elapsed += ShowSessionAlert;
        }

        private void ShowAlert()
        {
            UIStyles uiStyles = new UIStyles();

            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
            builder.SetTitle(uiStyles.AddLangStringsMessageTimeout("Mobile:UserSessionTimeout:Title"))
                .SetMessage(uiStyles.AddLangStringsMessage("Mobile:UserSessionTimeout:Message"))
                .SetCancelable(false)
                .SetPositiveButton(uiStyles.AddLangStringsMessageTimeout("MobileApp:OK"), delegate
                {
                    Logout();
                    Finish();
                    return;
                });

            Android.App.AlertDialog sessionExpireAlert = builder.Create();
            sessionExpireAlert.Show();
        }

        public void OnBackButtonPressed()
        {
            OnBackPressed();
        }

        public void Logout()
        {
            try
            {
                // Closes the shared database and clears the singleton before returning to Login;
                // any exception in these steps is caught and dropped, so the steps after it are
                // skipped.
                SQLiteHelper.sqliteHelper.closedb();
                SQLiteHelper.sqliteHelper = null;
                Finish();
                var loopOutIntent = new Intent(this, typeof(Login));
                StartActivity(loopOutIntent);
            }
            catch (Exception)
            {
            }
        }

        protected void ShowSessionAlert(Object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, and dialogs can only be shown from the UI
            // thread, hence RunOnUiThread.
            System.Threading.Thread t = new System.Threading.Thread(delegate ()
            {
                this.RunOnUiThread(delegate ()
                {
                    ShowAlert();
                });
            });
            t.Start();
            // Stops the timer so it does not raise the alert again while the first one is showing.
            InvalidateSession();
        }

        public void InvalidateSession()
        {
            if (activeTimer == null)
                return;

            activeTimer.Stop();
        }

        protected override void OnDestroy()
        {
            // Stopped before teardown so the alert is not raised for a destroyed activity.
            InvalidateSession();
            base.OnDestroy();
        }
    }
}
