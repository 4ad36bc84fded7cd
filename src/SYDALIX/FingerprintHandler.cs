/*
 * Starts a fingerprint scan and reports the outcome to a Login screen as the strings "Fail" or
 * "Success" through getsuccessresult. The Login is set by the constructor and used by both
 * callbacks.
 */
using Android.Content;
using Android.Hardware.Fingerprints;
using Android.OS;
using Android.Support.V4.Content;

namespace SYDALIX
{
    public class FingerprintHandler : FingerprintManager.AuthenticationCallback
    {
        public Login login;

        public FingerprintHandler(Login ilogin)
        {
            login = ilogin;
        }
        public FingerprintHandler()
        {
        }
        public void StartAuthentication(FingerprintManager fingerprintManager, FingerprintManager.CryptoObject cryptoObject, Context context)
        {
            CancellationSignal cancellationSignal = new CancellationSignal();

            // Without the UseFingerprint permission it returns before scanning, so neither
            // callback ever fires and the Login gets no result.
            if (ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.UseFingerprint) != Android.Content.PM.Permission.Granted)
            {
                return;
            }
            // Passes this object as the callback. A null handler means results come back on the
            // main looper.
            fingerprintManager.Authenticate(cryptoObject, cancellationSignal, FingerprintAuthenticationFlags.None, this, null);
        }

        /// <summary>
        /// Called for each rejected finger while the scan stays active, so Login can receive "Fail"
        /// several times before a "Success".
        /// </summary>
        public override void OnAuthenticationFailed()
        {
            login.getsuccessresult("Fail");
        }

        public override void OnAuthenticationSucceeded(FingerprintManager.AuthenticationResult result)
        {
            login.getsuccessresult("Success");
        }
    }
}
