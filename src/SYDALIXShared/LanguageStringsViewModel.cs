/*
 * Fetches the current user's language strings with a GET to the language endpoint of the licence's
 * base URL, sending the access token and licence id held in Constants. The UserName property is
 * not used; the query takes Constants.UserName instead.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using SYDALIXShared.Models;
using SYDALIXShared.Services;
using Newtonsoft.Json;

#pragma warning disable 1591
namespace SYDALIXShared
{
    public class LanguageStringsViewModel
    {
        public string UserName { get; set; }
        public LanguageStringsResponseModel GetLanguageStrings()
        {
            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>
                {
                    { "Authorization", Constants.AccessToken },
                    { "CustomerLicenseId", Constants.CustomerLicenseId }
                };
                LanguageStringsResponseModel langResponseModel = RequestHelper.GetResponse<LanguageStringsResponseModel>(new RequestParams
                {
                    Url = Utilities.GetMSABaseURL(Constants.CustomerLicenseId) + string.Format("language?username={0}", Uri.EscapeDataString(Constants.UserName)),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });
                return langResponseModel;
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }
    }
}
