/*
 * Holds the registration form and posts it as JSON to "registeruser" under the MSA base URL. The
 * URL is built from Constants.CustomerLicenseId, while the header uses the form's own
 * CustomerLicenseId, so the two can differ. Validation requires all five form fields to be
 * non-empty. Default locations are stored through a UserDefaultLocation instance.
 */
using SYDALIXShared.Services;
using System;
using System.Collections.Generic;

namespace SYDALIXShared.Models
{
    public class RegisterUserViewModel
    {
        public string UserName { get; set; }
        public string NewPassword { get; set; }
        public string NewPasswordConfirmation { get; set; }
        public string TimezoneOffset { get; set; }
        public string CustomerLicenseId { get; set; }
        UserDefaultLocation userDefaultLocation = new UserDefaultLocation();
        public RegisterResponseModel RegisterUser(RegisterUserViewModel register)
        {
            try
            {
                Dictionary<string, string> additionalHeaders = new Dictionary<string, string>
                {
                    {"CustomerLicenseId",register.CustomerLicenseId }
                };

                // The whole register object is sent as the body. Failures propagate to the caller.
                var requestParams = new RequestParams() { Url = Utilities.GetMSABaseURL(Constants.CustomerLicenseId) + "registeruser", AdditionalHeaders = additionalHeaders, Method = eHttpMethod.POST, PostData = register, ContentType = eContentType.JSON };
                RegisterResponseModel response = RequestHelper.GetResponse<RegisterResponseModel>(requestParams, false);
                return response;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool Validation(RegisterUserViewModel register)
        {
            // Null or empty in any field fails, but whitespace-only values pass.
            if (string.IsNullOrEmpty(register.UserName) || string.IsNullOrEmpty(register.NewPassword) || string.IsNullOrEmpty(register.NewPasswordConfirmation) || string.IsNullOrEmpty(register.TimezoneOffset) || string.IsNullOrEmpty(register.CustomerLicenseId))
            {
                return false;
            }
            return true;
        }

        public void InsertUserDefaultLocation(UserDefaultLocation userDefault)
        {
            userDefaultLocation.InsertData(userDefault);
        }
    }
}
