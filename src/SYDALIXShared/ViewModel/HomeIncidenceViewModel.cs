/*
 * Loads event types from the server and caches them per user and licence in the local SQLite store
 * and in Constants.EventsType. InsertData replaces the stored rows for the current user and
 * licence, and FetchEventsData reads them back, both keyed by Constants.UserName and
 * Constants.CustomerLicenseId. Values go into the SQL text after EscapeSqlValue doubles their
 * quotes.
 */
using System;
using System.Collections.Generic;
using SYDALIXShared.Models;
using SYDALIXShared.Services;

namespace SYDALIXShared.ViewModel
{
    public class HomeIncidenceViewModel
    {
        SQLiteHelper sQLiteHelper;

        public HomeIncidenceResponseModel GetEvents()
        {
            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>
                {
                    { "Authorization", Constants.AccessToken },
                    { "CustomerLicenseId", Constants.CustomerLicenseId }
                };
                HomeIncidenceResponseModel response = RequestHelper.GetResponse<HomeIncidenceResponseModel>(new RequestParams
                {
                    Url = Utilities.GetMSABaseURL(Constants.CustomerLicenseId) + string.Format("eventtypes?username={0}", Uri.EscapeDataString(Constants.UserName)),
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

        public void InsertData(HomeIncidenceResponseModel homeIncidenceResponseModel)
        {
            // A null reply, null list or empty list leaves both the table and the cached list
            // untouched.
            if (homeIncidenceResponseModel != null && homeIncidenceResponseModel.EventTypes != null && homeIncidenceResponseModel.EventTypes.Count > 0)
            {
                sQLiteHelper = SQLiteHelper.getObject;
                // The delete runs only when the table already exists.
                if (sQLiteHelper.TableExists<EventTypes>("EventTypes"))
                {
                    sQLiteHelper.DeleteDataByQuery<EventTypes>(String.Format("Delete from EventTypes where UserName='{0}' and CustomerLicenseId='{1}'", EscapeSqlValue(Constants.UserName), EscapeSqlValue(Constants.CustomerLicenseId)));
                }             

                foreach (var item in homeIncidenceResponseModel.EventTypes)
                {
                    var EventType = new EventTypes
                    {
                        Key = item.Key,
                        Name = item.Name,
                        CustomerLicenseId = Constants.CustomerLicenseId,
                        UserName = Constants.UserName
                    };
                    sQLiteHelper.Insert(EventType);
                    // Constants.EventsType must already be a list, or this throws on the first
                    // item.
                    Constants.EventsType.Add(EventType);
                }
            }
        }

        public List<EventTypes> FetchEventsData()
        {
            List<EventTypes> eventsType = new List<EventTypes>();
            sQLiteHelper = SQLiteHelper.getObject;
            // An absent table yields the empty list made above, not null.
            if (sQLiteHelper.TableExists<EventTypes>("EventTypes"))
            {
                eventsType = sQLiteHelper.QueryDatabase<EventTypes>(String.Format("Select Key,Name from EventTypes where UserName = '{0}' and CustomerLicenseId = '{1}'", EscapeSqlValue(Constants.UserName), EscapeSqlValue(Constants.CustomerLicenseId)));
            }
            return eventsType;
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal: a'b becomes
            // a''b; null stays null, and String.Format writes it as empty.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
