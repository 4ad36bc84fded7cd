/*
 * Body of a login reply; RequestHelper parses it whatever the HTTP status, so a failed login may
 * fill only error and error_description.
 */
#pragma warning disable 1591
namespace SYDALIXShared.Models
{
    /// <summary>Access token response model.</summary>
		public class AccessTokenResponseModel
		{
		public string access_token { get; set; }
		public string token_type { get; set; }
		public int expires_in { get; set; }
		public string refresh_token { get; set; }
		public string username { get; set; }
		/// <summary>
		/// These JSON keys begin with a dot, which a C# name cannot, so the attribute maps them.
		/// </summary>
		[Newtonsoft.Json.JsonProperty(PropertyName = ".issued")]
		public string issued { get; set; }
		[Newtonsoft.Json.JsonProperty(PropertyName = ".expires")]
		public string expires { get; set; }
		public string customerLicenseId { get; set; }
		public string error { get; set; }
		public string error_description { get; set; }
	}
}
