/*
 * Uploads incidents that are queued in the local SQLite store once the device can reach the
 * server. The instance from GetObject subscribes to connectivity changes in its constructor, and
 * each reconnect starts a background submission on a separate task. IncidentUpload gets a bearer
 * token from GetAccessToken, then posts each stored incident through SubmitIncident.
 * GetAccessToken reuses the token cached in shared preferences while it is unexpired, and
 * otherwise fetches a new one with the decrypted stored password of the top queued incident's
 * user. On an OK reply IncidentUpload records the server id, uploads pending media files and
 * deletes the local rows.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using SYDALIXShared;
using SYDALIXShared.Models;
using SYDALIXShared.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System.Collections.Generic;
using System.Linq;
using static Android.Provider.MediaStore;
using Android.Content;
using Android.App;

namespace SYDALIX
{
    public class BagroundFileUpload
    {
        private readonly SubmitIncident submitIncident = new SubmitIncident();
        HttpClient session;
        AccessTokenViewModel accessTokenViewModel = new AccessTokenViewModel();
        AccessTokenResponseModel accessTokenResponseModel;
        SubmitIncidentViewModel submitIncidentViewModel;
        SubmitIncidenceMediaViewModel submitIncidenceMediaViewModel = new SubmitIncidenceMediaViewModel();
        IncidentFile incidentFile = new IncidentFile();
        ResponseModel responseModel = new ResponseModel();
        HttpClient httpClient;
        SQLiteHelper sQLiteHelper;
        public List<ImageData> Images { get; set; }
        List<ImageData> images = new List<ImageData>();
        private static BagroundFileUpload backgroundFileUploadInstance = null;



        /// <summary>
        /// Each instance adds its own handler to the shared CrossConnectivity.Current event, so
        /// every instance created here registers one more handler, and each handler starts a
        /// submission on reconnect.
        /// </summary>
        public BagroundFileUpload()
        {
            CrossConnectivity.Current.ConnectivityChanged += async (sender, e) =>
            {
                var isConnected = e.IsConnected;
                if (isConnected)
                {
                    System.Console.WriteLine("BagroundFileUpload COnnected");
                    // The handler does not await the started task, so the connectivity event
                    // returns at once while the submission runs on the thread pool.
                    Task.Factory.StartNew(() => { new BagroundSubmitIncidentViewModel().BagroundSubmitIncidentWithFiles(); }).ConfigureAwait(false);
                }
                else
                {
                    System.Console.WriteLine("BagroundFileUpload DIS COnnected");
                }
            };
        }

        /// <summary>
        /// Creates the instance on the first call and hands back the stored object on later calls,
        /// so those calls add no further connectivity handlers.
        /// </summary>
        public static BagroundFileUpload GetObject()
        {
            if (backgroundFileUploadInstance == null)
            {
                lock (typeof(BagroundFileUpload))
                {
                    backgroundFileUploadInstance = new BagroundFileUpload();
                }
            }

            return backgroundFileUploadInstance;
        }

        /// <summary>
        /// The static mContext is set before any instance is constructed, so this instance
        /// initializer already sees the application context even though mContext is declared below
        /// it.
        /// </summary>
        CommonFunctionality common = new CommonFunctionality(mContext);
        public static Context mContext = Android.App.Application.Context;

        private void UploadFailedIncidents()
        {
            List<SubmitIncident> incident = submitIncident.GetFailedIncidents();

            if (incident != null && incident.Any())
            {
                for (int m = 0; m < incident.Count; m++)
                {
                    var incidentfile = incidentFile.GetPendingIncidentFiles(incident[m].ID);

                }
            }

        }

        private void UploadAllIncidents()
        {

        }

        /// <summary>
        /// Sends each stored incident in turn. When the server answers OK, it records the server id,
        /// uploads media for the pending files and then deletes the local row. A token is fetched
        /// once per call and reused for every incident.
        /// </summary>
        public async Task IncidentUpload()
        {
            // The shared helper is fetched on every call because the delete queries further down
            // run through it.
            sQLiteHelper = SQLiteHelper.getObject;

            // The client is built once and then kept in the field for later calls.
            if (session == null)
            {
                session = InitBackgroundSession();
            }

            // GetAccessToken returns an empty string, never null, when no token can be obtained,
            // and then nothing is sent.
            string accessToken = GetAccessToken();

            var incidents = submitIncident.GetIncidents();
            if (incidents != null && incidents.Any()
                && !string.IsNullOrEmpty(accessToken))
            {
                for (int i = 0; i < incidents.Count; i++)
                {

                    // IncidentData holds the incident as JSON text, which is turned back into the
                    // view model that SubmitIncident posts.
                    submitIncidentViewModel = JsonConvert.DeserializeObject<SubmitIncidentViewModel>(incidents[i].IncidentData);
                    IncidentResponseModel response = SubmitIncident(accessToken, incidents[i].CustomerLicenseId, submitIncidentViewModel, incidents[i].ID);
                    // This local hides the field of the same name, so each incident gets a fresh
                    // media uploader.
                    SubmitIncidenceMediaViewModel submitIncidenceMediaViewModel = new SubmitIncidenceMediaViewModel();
                    // Upper-casing makes the check case-insensitive, so "ok" and "Ok" count as
                    // success too.
                    if (response.ResultType.ToUpper() == "OK")
                    {
                        // Stores the server's incident id against the local row ID before any
                        // media is sent for it.
                        submitIncident.UpdateIncident(incidents[i].ID, response.IncidentDetails.Id);
                        for (int j = 0; j < incidents.Count; j++)
                        {
                            // Media is uploaded only after the file rows for this incident were
                            // updated and GetIncidentId then gives a positive id.
                            var isFileUpdated = incidentFile.UpdateIncidentFile(incidents[i].ID);
                            if (isFileUpdated)
                            {
                                var incidentID = incidentFile.GetIncidentId(incidents[i].ID);
                                if (incidentID > 0)
                                {
                                    // The media pass works over the list from GetFailedIncidents
                                    // rather than over the current incident alone, so pending
                                    // files of other stored incidents can be sent in this pass
                                    // too.
                                    List<SubmitIncident> incident = submitIncident.GetFailedIncidents();

                                    if (incident != null && incident.Any())
                                    {
                                        for (int m = 0; m < incident.Count; m++)
                                        {
                                            var incidentfile = incidentFile.GetPendingIncidentFiles(incident[m].ID);
                                            if (incidentfile != null && incidentfile.Count > 0
                                                && incidentfile.Any() && accessToken != null)
                                            {
                                                // Every pending file is attached to the server id
                                                // recorded for its own incident.
                                                for (int n = 0; n < incidentfile.Count; n++)
                                                {
                                                    var id = incident[m].EntropyIncidentId;
                                                    // Each upload is awaited before the next starts, so
                                                    // an incident's files go one at a time in list
                                                    // order.
                                                    await submitIncidenceMediaViewModel.UploadMediaOffline(id, incident[m].UserName, incident[m].CustomerLicenseId, "Bearer " + accessToken, incidentfile[n]);
                                                }

                                                // The incident row is removed by its local ID only
                                                // after the loop above has sent all of its pending
                                                // files.
                                                string query = string.Format("delete  from Incident where ID= '" + incident[m].ID + "'");
                                                var queryresponse = sQLiteHelper.QueryDatabase<SubmitIncident>(query);
                                                Console.WriteLine(queryresponse);
                                                accessToken = null;
                                            }

                                        }

                                    }

                                }

                            }

                        }
                    }

                    // The local row is deleted only when the server took the incident and the token
                    // is still set. Once a media batch has run, later rows stay in the database for
                    // the next run.
                    if (accessToken != null && response.ResultType.ToUpper() == "OK")
                    {
                        // Deletes the row just submitted, matched by its local ID.
                        string query = string.Format("delete  from Incident where ID= '" + incidents[i].ID + "'");
                        var queryresponse = sQLiteHelper.QueryDatabase<SubmitIncident>(query);
                        Console.WriteLine(queryresponse);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the HttpClient kept in session; the timeout is 1120 seconds, roughly 18.7
        /// minutes, for each request.
        /// </summary>
        private HttpClient InitBackgroundSession()
        {
            try
            {
                // The client outlives this method: it is the session kept for later requests.
                var httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(1120);
                httpClient.MaxResponseContentBufferSize = 100;
                return httpClient;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Posts one incident as JSON. The license id, the bearer token and the local row id are
        /// sent as headers. The URL is built from the customerLicenseId argument, so an incident
        /// goes to its own licence's server.
        /// </summary>
        public IncidentResponseModel SubmitIncident(string accessToken, string customerLicenseId, SubmitIncidentViewModel submitIncidentViewModel, int id)
        {
            // The ID header carries the local row id as decimal text, so a row with ID 42 is sent
            // as "42".
            Dictionary<string, string> additionalHeaders = new Dictionary<string, string> { { "CustomerLicenseId", customerLicenseId }, { "Authorization", "Bearer " + accessToken }, { "ID", id.ToString() } };
            var param = new RequestParams
            {
                Url = Utilities.GetMSABaseURL(customerLicenseId) + "submitincident",
                AdditionalHeaders = additionalHeaders,
                Method = eHttpMethod.POST,
                PostData = submitIncidentViewModel,
                ContentType = eContentType.JSON
            };

            // GetResponse returns the model itself rather than a task, so this call blocks the
            // caller until the reply has been parsed into an IncidentResponseModel.
            var response = SYDALIXShared.Services.RequestHelper.GetResponse<IncidentResponseModel>(param, false);
            return response;
        }

        private async Task<List<Task>> GetPendingTask()
        {
            List<Task> uploadTask = null;
            if (session != null)
            {
                var url = new Uri(string.Format(Utilities.GetMSABaseURL(Constants.CustomerLicenseId) + "submitincident"));
                HttpResponseMessage response = await session.GetAsync(url);
            }
            return uploadTask;
        }

        /// <summary>
        /// Reads the cached token JSON stored under BGAccessTokenResponseModel. For a missing key,
        /// GetStringFromSharedPreferencebg returns the current value of CommonFunctionality's
        /// static PREFERENCE_ACCESS_KEY. That value is the literal text "PREFERENCE_ACCESS_KEY"
        /// until some call to AddStringToUserDefaults replaces it.
        /// </summary>
        private string GetAccessToken()
        {
            bool result = false;
            string token = string.Empty;
            {
                var accesstoken = common.GetStringFromSharedPreferencebg("BGAccessTokenResponseModel");
                {
                    // A null value, the literal default text or the current licence id all count
                    // as no cached token and lead to the fresh fetch in the else branch.
                    if (accesstoken != null && accesstoken != "PREFERENCE_ACCESS_KEY" && accesstoken != Constants.CustomerLicenseId)
                    {
                        var model = JsonConvert.DeserializeObject<AccessTokenResponseModel>(accesstoken);
                        if (model != null)
                        {
                            // result starts false, so it ends up true only when the expiry is
                            // later than now. A token expiring one minute from now is reused, and
                            // one whose expiry has passed triggers a fetch. An expires value that
                            // DateTimeOffset.Parse cannot read throws out of this method.
                            result |= (DateTimeOffset.Parse(model.expires).UtcDateTime > DateTime.UtcNow);
                            if (!result)
                            {
                                // The credentials come from the top stored incident, so the new
                                // token belongs to that incident's user and licence.
                                SubmitIncident submitIncident = this.submitIncident.GetTopIncident();

                                if (submitIncident != null)
                                {
                                    string password = accessTokenViewModel.GetUserPassword(submitIncident.UserName, submitIncident.CustomerLicenseId);
                                    if (password != null)
                                    {
                                        // The password is kept encrypted and is decrypted only
                                        // here, just before the password grant request.
                                        password = Crypto.Decrypt(password);
                                        // Replaces the field, so later GetUserPassword calls go
                                        // through this new object.
                                        accessTokenViewModel = new AccessTokenViewModel
                                        {
                                            grant_type = "password",
                                            username = submitIncident.UserName,
                                            password = password,
                                            customerLicenseId = submitIncident.CustomerLicenseId
                                        };
                                        accessTokenResponseModel = accessTokenViewModel.FetchAccessToken(accessTokenViewModel);
                                        if (accessTokenResponseModel != null)
                                        {
                                            // Writes the whole response back under the same key so
                                            // the next call can reuse it until it expires.
                                            // AddStringToUserDefaults also copies this JSON into
                                            // the static PREFERENCE_ACCESS_KEY, which then becomes
                                            // the default returned for missing keys.
                                            common.AddStringToUserDefaults(JsonConvert.SerializeObject(accessTokenResponseModel), "BGAccessTokenResponseModel");
                                            token = accessTokenResponseModel.access_token;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                token = model.access_token;
                            }
                        }
                    }
                    else
                    {
                        // No usable cache: fetch a token with the same steps as the expired case
                        // above.
                        SubmitIncident submitIncident = this.submitIncident.GetTopIncident();

                        if (submitIncident != null)
                        {
                            string password = accessTokenViewModel.GetUserPassword(submitIncident.UserName, submitIncident.CustomerLicenseId);
                            if (password != null)
                            {
                                password = Crypto.Decrypt(password);
                                accessTokenViewModel = new AccessTokenViewModel
                                {
                                    grant_type = "password",
                                    username = submitIncident.UserName,
                                    password = password,
                                    customerLicenseId = submitIncident.CustomerLicenseId
                                };
                                accessTokenResponseModel = accessTokenViewModel.FetchAccessToken(accessTokenViewModel);
                                if (accessTokenResponseModel != null)
                                {
                                    common.AddStringToUserDefaults(JsonConvert.SerializeObject(accessTokenResponseModel), "BGAccessTokenResponseModel");
                                    token = accessTokenResponseModel.access_token;
                                }
                            }
                        }
                    }
                }
            }
            return token;
        }
    }
}
