/*
 * Fetches the app config for the signed-in licence with a GET that carries the token and licence
 * id from Constants, returning the parsed reply with its session expiry value.
 */
using System;
using System.Collections.Generic;
using SYDALIXShared.Models;
using SYDALIXShared.Services;

namespace SYDALIXShared.ViewModel
{
    public class ConfigViewModel
    {

        public ConfigResponseModel GetConfigSettings()
        {
            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>
                {
                    { "Authorization", Constants.AccessToken },
                    { "CustomerLicenseId", Constants.CustomerLicenseId }
                };
                // An error reply comes back as a parsed model, not an exception, unless its body
                // is not shaped like JSON.
                ConfigResponseModel configResponse = RequestHelper.GetResponse<ConfigResponseModel>(new RequestParams
                {
                    Url = Utilities.GetMSABaseURL(Constants.CustomerLicenseId) + "config",
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });
                return configResponse;
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }
    }
}
