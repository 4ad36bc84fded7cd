/*
 * Collects the current and new passwords, posts them as JSON to the changepassword endpoint with
 * the token and licence from Constants, and offers a presence check to run first.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using SYDALIXShared.Models;
using SYDALIXShared.Services;

namespace SYDALIXShared.Models
{
    public class ChangePasswordViewModel
	{
		public string UserName { get; set; }
		public string CurrentPassword { get; set; }
		public string NewPassword { get; set; }
		public string NewPasswordConfirmation { get; set; }

		public ChangePasswordModel ChangePassword(ChangePasswordViewModel change)
		{
			try
			{
				Dictionary<string, string> headers = new Dictionary<string, string>
				{
					{ "CustomerLicenseId", Constants.CustomerLicenseId },
					{ "Authorization", Constants.AccessToken }
				};
				ChangePasswordModel response = RequestHelper.GetResponse<ChangePasswordModel>(new RequestParams
				{
					Url = Utilities.GetMSABaseURL(Constants.CustomerLicenseId) + "changepassword",
					AdditionalHeaders = headers,
					Method = eHttpMethod.POST,
					PostData = change,
					ContentType = eContentType.JSON
				});
				return response;
			}
			catch (Exception ex)
			{
				throw ex;

			}
		}

		public Boolean Validation(ChangePasswordViewModel change)
		{
            // Only checks that each value is non-empty; user name and licence come from Constants,
            // not from change.
            if (string.IsNullOrEmpty(Constants.UserName) ||
				string.IsNullOrEmpty(change.CurrentPassword) ||
				string.IsNullOrEmpty(change.NewPassword) ||
				string.IsNullOrEmpty(change.NewPasswordConfirmation) ||
				string.IsNullOrEmpty(Constants.CustomerLicenseId))
			{
				return false;
			}
			return true; 
		}
	}
}
