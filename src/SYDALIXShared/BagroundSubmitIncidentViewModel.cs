/*
 * Uploads queued incidents in the background, one local Incident row at a time in ID order. For
 * each pending row it first gets a token for that row's user and licence. It reuses a token cached
 * in shared preferences, or signs in again with the saved password. It then sends the stored
 * incident JSON and records the returned server id. Next it uploads each attached file on its own
 * and flags it on success. Finally it deletes the row's files and removes the row itself only when
 * it is marked uploaded with that server id.
 */
using SYDALIXShared.Models;
using SYDALIXShared.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYDALIX;
using Android.Content;

namespace SYDALIXShared
{
    public class BagroundSubmitIncidentViewModel
    {
        /// <summary>
        /// The context is static, so every instance reads and writes preferences through the same
        /// application context.
        /// </summary>
        public static Context mContext = Android.App.Application.Context;

        SYDALIX.CommonFunctionality common = new SYDALIX.CommonFunctionality(mContext);

        AccessTokenResponseModel accessTokenResponseModel;
        /// <summary>
        /// GetAccessToken replaces this with a new instance holding the credentials each time it
        /// signs in.
        /// </summary>
        AccessTokenViewModel accessTokenViewModel = new AccessTokenViewModel();
        readonly SubmitIncident submitIncident = new SubmitIncident();
        /// <summary>
        /// Its Images list is overwritten with a one-element list before each file upload, because
        /// UploadMedia sends only the first image.
        /// </summary>
        SubmitIncidenceMediaViewModel submitIncidenceMediaViewModel = new SubmitIncidenceMediaViewModel();
        IncidentFile incidentFile = new IncidentFile();
        ResponseModel responseModel;

        /// <summary>
        /// A failure on any incident ends the whole run; it stays in the returned task instead of
        /// ending the app, and the queue is tried again on the next reconnect.
        /// </summary>
        public  async Task BagroundSubmitIncidentWithFiles()
        {
            // Holds the server id of the incident last submitted; DeleteIncident below removes a
            // row only when this matches the row's stored EntropyIncidentId and the row is marked
            // uploaded.
            var incidentId = 0;

            // Returns rows with IsUploaded=0 in ID order, filling only ID, UserName,
            // CustomerLicenseId and IncidentData; it gives an empty list, not null, when there are
            // none.
            var incidents = submitIncident.GetIncidents();

            if (incidents != null && incidents.Any())
            {
                for (int i = 0; i < incidents.Count; i++)
                {
                    // Each incident is sent with a token of its own user and licence; one whose
                    // user cannot sign in stays queued.
                    var accessToken = GetAccessToken(incidents[i]);
                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        // IncidentData holds the incident as JSON of SubmitIncidentViewModel;
                        // SubmitIncident receives the raw token, while the file upload below adds
                        // the "Bearer " prefix itself.
                        var submitIncidentViewModel = JsonConvert.DeserializeObject<SubmitIncidentViewModel>(incidents[i].IncidentData);

                        var submitIncidentResponse = submitIncidentViewModel.SubmitIncident(
                            accessToken,
                            incidents[i].CustomerLicenseId, incidents[i].ID);

                        // With no IncidentDetails the row keeps IsUploaded=0, so the
                        // DeleteIncident call below leaves it in the table.
                        if (submitIncidentResponse.IncidentDetails != null)
                        {
                            incidentId = submitIncidentResponse.IncidentDetails.Id;
                            // Marks the local row uploaded and stores the server id, both of which
                            // the two-argument DeleteIncident later requires.
                            submitIncident.UpdateIncident(incidents[i].ID, incidentId);

                            var incidentFileData = incidentFile.QueryData(incidents[i].ID);

                            if (incidentFileData != null && incidentFileData.Any())
                            {
                                for (int j = 0; j < incidentFileData.Count; j++)
                                {
                                    // Copies only the file's name, bytes, mime and extension; Byte
                                    // and Length stay at their defaults.
                                    ImageData image = new ImageData()
                                    {
                                        Name = incidentFileData[j].Name,
                                        Stream = incidentFileData[j].Stream,
                                        Mime = incidentFileData[j].Mime,
                                        Extension = incidentFileData[j].Extension
                                    };

                                    submitIncidenceMediaViewModel.Images = new List<ImageData>
                                    {
                                        image
                                    };

                                    // User name and licence come from the incident row, so each
                                    // file is sent under its own incident's account.
                                    responseModel = await submitIncidenceMediaViewModel.UploadMedia(incidentId, incidents[i].UserName, incidents[i].CustomerLicenseId, $"Bearer {accessToken}");

                                    // A file row is flagged uploaded only when the reply lists no
                                    // errors; otherwise its flag stays 0.
                                    if (responseModel.Errors.Any() == false)
                                    {
                                        SQLiteHelper.getObject.UpdateDataByQuery<IncidentFile>("update IncidentFile set IsUploaded=1 where ID=?", incidentFileData[j].ID);
                                    }
                                }
                            }
                        }

                        // Runs for every incident that got a token, after the submission attempt;
                        // the incident row is deleted only if this call reports success.
                        var resp = incidentFile.DeleteIncidentFile(incidents[i].ID);
                        if (resp)
                        {
                            submitIncident.DeleteIncident(incidents[i].ID, incidentId);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns the cached token while it is unexpired and belongs to the incident's user and
        /// licence. Otherwise it signs in again with that user's saved password and caches the new
        /// response; a refused sign-in, which has no token or expiry, is not cached. It returns
        /// empty text when no login is possible.
        /// </summary>
        private string GetAccessToken(SubmitIncident topIncident)
        {
            var isTokenValid = false;
            var accessToken = string.Empty;
            // The cache is JSON of AccessTokenResponseModel under "BGAccessTokenResponseModel"; a
            // missing value, or one equal to "PREFERENCE_ACCESS_KEY" or to
            // Constants.CustomerLicenseId, counts as no cache and goes to the sign-in in the else
            // branch.
            var response = common.GetStringFromSharedPreferencebg("BGAccessTokenResponseModel");
            if (response != null && response != "PREFERENCE_ACCESS_KEY" && response != Constants.CustomerLicenseId)
            {
                var tokenResponse = JsonConvert.DeserializeObject<AccessTokenResponseModel>(response);

                if (tokenResponse != null)
                {
                    // All three must hold: expiry later than now in UTC, the same user name
                    // ignoring case, and the same licence id. Example: an unexpired token cached
                    // for "Ann" on licence L serves an incident of "ANN" on L, but not one on
                    // another licence. isTokenValid starts false, so |= acts as plain assignment.
                    isTokenValid |= DateTimeOffset.Parse(tokenResponse.expires).UtcDateTime > DateTime.UtcNow
                        && string.Equals(tokenResponse.username, topIncident.UserName, StringComparison.OrdinalIgnoreCase)
                        && tokenResponse.customerLicenseId == topIncident.CustomerLicenseId;

                    if (isTokenValid == false)
                    {
                        if (topIncident != null)
                        {

                            var userPassword = accessTokenViewModel.GetUserPassword(topIncident.UserName, topIncident.CustomerLicenseId);
                            if (userPassword != null)
                            {
                                // The saved value is passed through Crypto.Decrypt before it is
                                // sent as the password grant.
                                userPassword = Crypto.Decrypt(userPassword);
                                accessTokenViewModel = new AccessTokenViewModel
                                {
                                    grant_type = "password",
                                    username = topIncident.UserName,
                                    password = userPassword,
                                    customerLicenseId = topIncident.CustomerLicenseId
                                };

                                accessTokenResponseModel = accessTokenViewModel.FetchAccessToken(accessTokenViewModel);
                                if (accessTokenResponseModel != null && accessTokenResponseModel.access_token != null)
                                {
                                    // The licence id is stamped onto the response before caching
                                    // because the validity check compares it with the next
                                    // incident's licence.
                                    accessTokenResponseModel.customerLicenseId = topIncident.CustomerLicenseId;
                                    common.AddStringToUserDefaults(JsonConvert.SerializeObject(accessTokenResponseModel), "BGAccessTokenResponseModel");
                                    accessToken = accessTokenResponseModel.access_token;
                                }
                            }
                        }


                    }
                    else
                    {
                        accessToken = tokenResponse.access_token;
                    }
                }
            }
            else
            {
                if (topIncident != null)
                {
                    
                    // Same sign-in as above, used when no usable cached response exists.
                    var userPassword = accessTokenViewModel.GetUserPassword(topIncident.UserName, topIncident.CustomerLicenseId);
                    if (userPassword != null)
                    {
                        userPassword = Crypto.Decrypt(userPassword);
                        accessTokenViewModel = new AccessTokenViewModel
                        {
                            grant_type = "password",
                            username = topIncident.UserName,
                            password = userPassword,
                            customerLicenseId = topIncident.CustomerLicenseId
                        };

                        accessTokenResponseModel = accessTokenViewModel.FetchAccessToken(accessTokenViewModel);
                        if (accessTokenResponseModel != null && accessTokenResponseModel.access_token != null)
                        {
                            accessTokenResponseModel.customerLicenseId = topIncident.CustomerLicenseId;
                            common.AddStringToUserDefaults(JsonConvert.SerializeObject(accessTokenResponseModel), "BGAccessTokenResponseModel");
                            accessToken = accessTokenResponseModel.access_token;
                        }
                    }
                }
          


            }
           

            return accessToken;
        }
    }
}
