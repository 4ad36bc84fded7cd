/*
 * Posts the user name and licence id, serialised from this object, to the forgotpassword endpoint
 * without an Authorization header.
 */
using System;
using System.Collections.Generic;
using SYDALIXShared.Models;
using SYDALIXShared.Services;

namespace SYDALIXShared.Models
{
    public class ForgotPasswordViewModel
	{
		public string UserName { get; set; }
        public string CustomerLicenseId { get; set; }

		public ResponseModel ForgotPassword()
		{
			try
			{
				Dictionary<string, string> headers = new Dictionary<string, string>
				{
					{ "CustomerLicenseId", CustomerLicenseId }
				};
				ResponseModel response = RequestHelper.GetResponse<ResponseModel>(new RequestParams
				{
					Url = Utilities.GetMSABaseURL(Constants.CustomerLicenseId) + "forgotpassword",
					AdditionalHeaders = headers,
					Method = eHttpMethod.POST,
					PostData = this,
					ContentType = eContentType.JSON
				});
				return response;
			}
			catch (Exception ex)
			{
				throw ex;

			}
		}

		public Boolean Validation()
		{
             // Both fields must be non-empty; whitespace-only values pass, since IsNullOrEmpty
             // treats them as set.
             if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(CustomerLicenseId))
			{
				return false;
			}
			return true;
		}

	}
}
