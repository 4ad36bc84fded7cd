/*
 * Helpers for checking reply text and picking a licence's server base URL.
 */
namespace SYDALIXShared.Services
{
    public static class Utilities
    {
		public enum ContentType
		{
			None,
			Json,
			Text,
			FormData
		}

		public static bool IsValidJson(this string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return false;
			}
			// True only for a non-empty string framed by {} or []; [1,2] passes, {abc fails.
			return (data[0] == '{' && data[data.Length - 1] == '}') || (data[0] == '[' && data[data.Length - 1] == ']');
		}

        public static string GetMSABaseURL(this string customerLicenseId)
        {
            string BaseURI = string.Empty;
            OnPremiseMSA onPremiseMSA = new OnPremiseMSA();

            OnPremiseMSA onPremiseMSAObj = onPremiseMSA.GetOnPremise(customerLicenseId);
            // A licence with an on-premise domain uses it as is, otherwise the shared default
            // applies; paths are appended with no leading slash, so a base must end with one.
            if (onPremiseMSAObj.OnPremiseMSADomain != null)
            {
                BaseURI = onPremiseMSAObj.OnPremiseMSADomain;
            }
            else
            {
                BaseURI = AppSettings.BaseURI;
            }

            return BaseURI;
        }
    }
}
