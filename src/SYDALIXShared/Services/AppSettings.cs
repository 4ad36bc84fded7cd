using System.IO;
using System.Linq;

namespace SYDALIXShared.Services
{
    public static class AppSettings
    {
        public static string DbPath { get; set; }
        /// <summary>
        /// Used when no on-premise domain is set. The login call removes the "msa/" part of this
        /// URL. The environment variable MSA_BASE_URI, when set, takes the place of the default.
        /// </summary>
        public static readonly string BaseURI = System.Environment.GetEnvironmentVariable("MSA_BASE_URI") ?? "https://msa.service.example/msa/";

        /// <summary>
        /// Key names for the credentials kept in the keychain.
        /// </summary>
        public static readonly string KeyChainUserName = "UserName";
        public static readonly string KeyChainPassword = "Password";
        public static readonly string KeyChainCustomerLicId = "CustomerLicenseId";
        public static readonly string AppName = "SYDALIX";

        public static readonly string KeyChainLoginDateTime = "LoginDateTime";

        public static readonly string IsRemembered = "RememberMe";

        // Update Path of local DB file
        public static readonly string DbName = "SYDALIX.db3";

        /// <summary>
        /// Picks the localized strings stored with no user or licence, the ones kept for use before
        /// sign-in.
        /// </summary>
        public static string QueryForUserNameNull = @"Select * from LocalizedStrings where UserName is null and CustomerLicenseId is null";

        public static string SessionIdentifier = "com.norlania.entropy";
        public static string GoogleAnalyticsIdentifier = "YOUR_GOOGLE_ANALYTICS_ID";

        // Default max session expiry time.
        public static int DefaultSessionExpiryTimeMinutes = 20;
    }

    public static class AppConstants
    {
        public static readonly string LogoutNotification = "LogoutNotification";
    }
}
