/*
 * Carries sign-in fields and performs the token request: FetchAccessToken posts its argument's
 * fields as a URL-encoded form to the login endpoint, and GetUserPassword looks up a stored
 * password through the UserLoggedInDetails made in the constructor. FetchAccessToken reads only
 * its argument, not this instance's properties.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using SYDALIXShared.Models;
using SYDALIXShared.Services;


#pragma warning disable 1591
namespace SYDALIXShared.Models
{
    public class AccessTokenViewModel
	{
        UserLoggedInDetails userLoggedInDetails;
		public string grant_type { get; set; }
		public string password { get; set; }
		public string username { get; set; }
		public string customerLicenseId { get; set; }

		public AccessTokenViewModel()
		{
            userLoggedInDetails = new UserLoggedInDetails();
		}
		public AccessTokenResponseModel FetchAccessToken(AccessTokenViewModel accessTokenViewModel)
		{
			try
			{
				AccessTokenResponseModel LoginResponse = new AccessTokenResponseModel();

				// Form keys are lower case, customerlicenseid included; the body must be a
				// Dictionary<string, string> for ServiceRequest to send it as a form.
				Dictionary<string, string> parameters = new Dictionary<string, string>
				{
					{ "grant_type", accessTokenViewModel.grant_type },
					{ "username", accessTokenViewModel.username },
					{ "password", accessTokenViewModel.password },
					{ "customerlicenseid", accessTokenViewModel.customerLicenseId }
				};

				// The URL is chosen by the licence id in the argument, so a background sign-in
				// reaches that licence's server.
				string baseURL = Utilities.GetMSABaseURL(accessTokenViewModel.customerLicenseId);


				AccessTokenResponseModel LoginResponseModel = RequestHelper.GetResponse<AccessTokenResponseModel>(new RequestParams
				{

					Url = baseURL.Replace("msa/", "") + "loginuser",
					Method = eHttpMethod.POST,
					PostData = parameters,
					ContentType = eContentType.FORMDATA
				});
				return LoginResponseModel;
			}
			catch (Exception ex)
			{
				throw ex;

			}
		}

		public string GetUserPassword(string username,string customerLicenseId)
		{
            // An empty string, not null, comes back when no stored user matches the name and
            // licence.
            string userPassword = string.Empty;
            UserLoggedInDetails loggedInUser =  userLoggedInDetails.GetLoggedInUser(username, customerLicenseId);
            if (loggedInUser != null)
            {
                userPassword = loggedInUser.Password;
            }
            return userPassword;
        }
    }
}
