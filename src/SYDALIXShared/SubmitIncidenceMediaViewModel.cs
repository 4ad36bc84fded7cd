/*
 * Posts one file per call as multipart form data to the submitincident/{incidentId}/file endpoint
 * of the server chosen for the given licence. Licence id, Authorization and user name go as
 * headers, and the reply is parsed as ResponseModel. UploadMedia takes the file from Images, and
 * UploadMediaOffline from an IncidentFile row; otherwise the two build the same request.
 */
using SYDALIXShared.Models;
using SYDALIXShared.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SYDALIXShared
{
    public class SubmitIncidenceMediaViewModel
    {
        /// <summary>
        /// Read only at index 0 by UploadMedia; the background submitter sets it to a one-element
        /// list before each call.
        /// </summary>
        public List<ImageData> Images { get; set; }

        /// <summary>
        /// Only Images[0] is sent, so callers must set Images to a non-empty list first. The file
        /// goes to the server of the CustomerLicenseId passed in.
        /// </summary>
        public async Task<ResponseModel> UploadMedia(int incidentId, string UserName,string CustomerLicenseId, string AccessToken)
        {
          
                HttpResponseMessage response = new HttpResponseMessage();
                ResponseModel responseObj = new ResponseModel();


                // A new HttpClient per call, so the headers added below belong to this request
                // only.
                using (HttpClient client = new HttpClient())
                {
                    using (var content = new MultipartFormDataContent())
                    {
                        var image = new ByteArrayContent(Images[0].Stream);
                        // Parse throws on an empty or malformed Mime, such as the empty value
                        // SetMimeType leaves for "gif".
                        image.Headers.ContentType = MediaTypeHeaderValue.Parse(Images[0].Mime);
                        image.Headers.ContentLength = Images[0].Stream.Length;

                        // The form field is "file"; the file name is "post", the local time as
                        // text and Extension joined with no separator added.
                        content.Add(image, "file", "post" + DateTime.Now + Images[0].Extension);
                        client.DefaultRequestHeaders.Add("CustomerLicenseId", CustomerLicenseId);
                        // AccessToken is sent unchanged, so the caller supplies the scheme; the
                        // background submitter passes "Bearer " plus the token.
                        client.DefaultRequestHeaders.Add("Authorization", AccessToken);
                        client.DefaultRequestHeaders.Add("Username", UserName);

                        try
                        {
                            response = await client.PostAsync(Utilities.GetMSABaseURL(CustomerLicenseId) + "submitincident/" + incidentId + "/file", content);
                            string rContent = await response.Content.ReadAsStringAsync();
                            // The body is parsed whatever the HTTP status, so a failure shows only
                            // through the fields the reply carries; an empty body yields null.
                            responseObj = JsonConvert.DeserializeObject<ResponseModel>(rContent);

                        }
                        catch (Exception ex)
                        {
                            // The failure goes to the caller; nothing is retried here.
                            throw ex;
                        }
                        return responseObj;
                    }
                }
            
        }

        public async Task<ResponseModel> UploadMediaOffline(int incidentId, string UserName, string CustomerLicenseId, string AccessToken, IncidentFile Images)
        {
            try
            {
                HttpResponseMessage response = new HttpResponseMessage();
                ResponseModel responseObj = new ResponseModel();


                using (HttpClient client = new HttpClient())
                {

                    using (var content = new MultipartFormDataContent())
                    {
                        // Same request as UploadMedia, but the bytes, mime and extension come from
                        // the IncidentFile passed in.
                        var image = new ByteArrayContent(Images.Stream);
                        image.Headers.ContentType = MediaTypeHeaderValue.Parse(Images.Mime);
                        image.Headers.ContentLength = Images.Stream.Length;

                        content.Add(image, "file", "post" + DateTime.Now + Images.Extension);
                        client.DefaultRequestHeaders.Add("CustomerLicenseId", CustomerLicenseId);
                        client.DefaultRequestHeaders.Add("Authorization", AccessToken);
                        client.DefaultRequestHeaders.Add("Username", UserName);

                        try
                        {
                            response = await client.PostAsync(Utilities.GetMSABaseURL(CustomerLicenseId) + "submitincident/" + incidentId + "/file", content);
                            string rContent = await response.Content.ReadAsStringAsync();
                            responseObj = JsonConvert.DeserializeObject<ResponseModel>(rContent);

                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        return responseObj;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    
}
