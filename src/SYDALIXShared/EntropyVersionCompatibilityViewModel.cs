/*
 * Asks the server, with a GET to its EntropyVersion endpoint, how the given app version stands and
 * returns the parsed EntropyVersionResponseModel. The token and licence id go out as the
 * Authorization and CustomerLicenseId headers exactly as passed, while the base URL is chosen from
 * Constants.CustomerLicenseId rather than from the parameter.
 */
using SYDALIXShared.Models;
using SYDALIXShared.Services;
using System;
using System.Collections.Generic;

namespace SYDALIXShared
{
    public class EntropyVersionCompatibilityViewModel
    {
        public EntropyVersionResponseModel CheckEntropyVersionCompatibility(string AppVersion, string CustomerLicenseId, string AccessToken)
        {
            try
            {
                Dictionary<string, string> additionalHeaders = new Dictionary<string, string>
                {
                    { "Authorization",AccessToken },
                    { "CustomerLicenseId", CustomerLicenseId }
                };

                var response = RequestHelper.GetResponse<EntropyVersionResponseModel>(new RequestParams()
                {

                    Url = Utilities.GetMSABaseURL(Constants.CustomerLicenseId) + "EntropyVersion?AppVersion=" + AppVersion,
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                }, false);


                return response;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
