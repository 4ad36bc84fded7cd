/*
 * Holds an incident's fields and talks to two endpoints: GetLocations reads the location tree for
 * a user, and both SubmitIncident overloads post this object as JSON to submitincident. Its public
 * properties form the request body; the private locationData field is left out, since Json.NET
 * skips private fields by default. GetLocations takes its token and licence from Constants, while
 * the submit calls take them as arguments.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using SYDALIXShared.Models;
using SYDALIXShared.Services;

#pragma warning disable 1591
namespace SYDALIXShared
{
    public class SubmitIncidentViewModel
    {
        LocationData locationData = new LocationData();

        public string EventTypeKey { get; set; }
        public string Description { get; set; }
        public string CreatedDate { get; set; }
        public string CreatedBy { get; set; }
        public GeoDataModel GeoData { get; set; }
        public string OccurrenceDateTime { get; set; }
        public PeopleInvolvedModel PeopleInvolved { get; set; }
        /// <summary>
        /// Public, so each location, with its nested SubLocations, becomes part of the submitted
        /// JSON.
        /// </summary>
        public List<Models.LocationsDetailAPI> Locations { get; set; } 
        public LocationResponseModel GetLocations(string username)
        {
            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>
                {
                    { "CustomerLicenseId", Constants.CustomerLicenseId },
                    { "Authorization", Constants.AccessToken }
                };
                LocationResponseModel response = RequestHelper.GetResponse<LocationResponseModel>(new RequestParams()
                {
                    Url = Utilities.GetMSABaseURL(Constants.CustomerLicenseId) + "Locations?username=" + Uri.EscapeDataString(username),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });
                return response;
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }
        /// <summary>
        /// Sends accessToken in Authorization exactly as given, so the caller supplies any scheme
        /// prefix.
        /// </summary>
        public IncidentResponseModel SubmitIncident(string accessToken, string customerLicenseId)
        {
            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>
                {
                     { "CustomerLicenseId", customerLicenseId },
                    { "Authorization", accessToken }
                };
                IncidentResponseModel response = RequestHelper.GetResponse<IncidentResponseModel>(new RequestParams()
                {
                    Url = Utilities.GetMSABaseURL(customerLicenseId) + "submitincident",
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
        /// <summary>
        /// Differs from the overload above by putting Bearer before the token and adding an ID
        /// header; id 42 goes out as ID: 42.
        /// </summary>
        public IncidentResponseModel SubmitIncident(string accessToken, string customerLicenseId, int id)
        {
            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>
                {
                     {"CustomerLicenseId" , customerLicenseId} ,
                     {"Authorization" , "Bearer " + accessToken},
                     {"ID", Convert.ToString(id)}
                };
                IncidentResponseModel response = RequestHelper.GetResponse<IncidentResponseModel>(new RequestParams()
                {
                    Url = Utilities.GetMSABaseURL(customerLicenseId) + "submitincident",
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
    }
}
