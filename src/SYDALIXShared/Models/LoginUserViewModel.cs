/*
 * Holds the login form's credentials and handles the login flow: checking the fields, posting a
 * password grant to the server, and reading or writing remembered users, license ids, language
 * strings and login info in local SQLite. Most methods read Constants.CustomerLicenseId, so it
 * must be set before Validate, Login, SaveCredentials or InsertLoginInfo. Several methods also
 * write results into shared Constants fields rather than only returning them.
 */
using SYDALIXShared.Services;
using SYDALIXShared.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYDALIXShared.Models
{
    public class LoginUserViewModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        SQLiteHelper sQLiteHelper;
        UserLoggedInDetails userLoggedIn = new UserLoggedInDetails();
        LanguageStrings languageStrings = new LanguageStrings();
        /// <summary>
        /// Checks the model passed in, not this instance. Null or empty values fail, but whitespace
        /// passes. A password of "  " therefore validates here, while SaveCredentials would skip
        /// saving it.
        /// </summary>
        public bool Validate(LoginUserViewModel loginViewModel)
        {
            bool isValidUser = false;
            if (!string.IsNullOrEmpty(loginViewModel.UserName) && !string.IsNullOrEmpty(loginViewModel.Password) && !string.IsNullOrEmpty(Constants.CustomerLicenseId))
            {
                isValidUser = true;
            }

            return isValidUser;
        }

        public LoginResponseModel Login()
        {
            try
            {
                Dictionary<string, string> additionalHeaders = new Dictionary<string, string>
                {
                    {"CustomerLicenseId",Constants.CustomerLicenseId }
                };

                // Form fields for a password grant. The license id is sent both as this field and
                // as a header.
                var postData = new Dictionary<string, string>()
                {
                    {"grant_type","password"},
                    {"username",UserName},
                    {"password",Password},
                    {"customerlicenseid", Constants.CustomerLicenseId }
                };

                // Removes every "msa/" from the base URL before appending "loginuser", so a base
                // ending in "msa/" becomes its parent path plus "loginuser".
                var requestParams = new RequestParams() { Url = Utilities.GetMSABaseURL(Constants.CustomerLicenseId).Replace("msa/", "") + "loginuser", AdditionalHeaders = additionalHeaders, Method = eHttpMethod.POST, PostData = postData, ContentType = eContentType.FORMDATA };
                LoginResponseModel response = RequestHelper.GetResponse<LoginResponseModel>(requestParams, false);
                return response;
            }
            catch (Exception e)
            {
                // Failures from the request propagate to the caller.
                throw e;
            }

        }

        /// <summary>
        /// Also stores all remembered users in Constants.RememberUserLoggedInDetails, or null when
        /// there are none. The returned map has at most one entry: the first user flagged
        /// IsRemembered, keyed by user name with the license id as its value.
        /// </summary>
        public Dictionary<string, string> RememberMe()
        {
            Dictionary<string, string> rememberedUserDetails = new Dictionary<string, string>();
            var loginData = userLoggedIn.GetRememberedUsers();
            if (loginData != null && loginData.Any())
            {
                
                Constants.RememberUserLoggedInDetails = loginData;
            }
            else
            {
                Constants.RememberUserLoggedInDetails = null;
            }

            if (Constants.RememberUserLoggedInDetails != null && Constants.RememberUserLoggedInDetails.Count > 0)
            {
                UserLoggedInDetails remeberedUser = Constants.RememberUserLoggedInDetails.FirstOrDefault(x => x.IsRemembered);
                if (remeberedUser != null)
                {
                    rememberedUserDetails.Add(remeberedUser.UserName, remeberedUser.CustomerLicenseId);
                }
            }

            return rememberedUserDetails;
        }

        /// <summary>
        /// Reuses the single userLoggedIn field for every save. It stores the password as given,
        /// with the checkbox flag and the current time, and saves nothing if any of the three
        /// values is blank.
        /// </summary>
        public void SaveCredentials(LoginUserViewModel loginViewModel, bool isCheckboxSelected = false)
        {

            if (!string.IsNullOrWhiteSpace(loginViewModel.UserName) && !string.IsNullOrWhiteSpace(loginViewModel.Password) && !string.IsNullOrWhiteSpace(Constants.CustomerLicenseId))
            {
                userLoggedIn.UserName = loginViewModel.UserName;
                userLoggedIn.CustomerLicenseId = Constants.CustomerLicenseId;
                userLoggedIn.Password = loginViewModel.Password;
                userLoggedIn.IsRemembered = isCheckboxSelected;
                userLoggedIn.CreatedDateTime = DateTime.Now;
                userLoggedIn.InsertLoggedInUser(userLoggedIn);
            }
        }

        /// <summary>
        /// Duplicates are removed in order of first appearance. For example, stored ids "A", "B",
        /// "A" give "A", "B". The result is empty when nobody is stored.
        /// </summary>
        public List<string> LoggedInUserCutomerLicenseIds()
        {
            List<string> loggedInUserCutomerLicenseIds = new List<string>();
            var loginData = userLoggedIn.GetLoggedInUsers();
            if (loginData != null && loginData.Any())
            {
                foreach (var item in loginData.Select(j => j.CustomerLicenseId).Distinct().ToList())
                {
                    loggedInUserCutomerLicenseIds.Add(item);
                }
            }
            return loggedInUserCutomerLicenseIds;
        }

        /// <summary>
        /// Uses only the first stored user. Constants.LangStrings is left untouched when nothing is
        /// found, and a repeated Key makes ToDictionary throw.
        /// </summary>
        public void GetRecentLoggedinUserLanguageStrings()
        {
            var loginData = userLoggedIn.GetLoggedInUsers();
            if (loginData != null && loginData.Any())
            {
                var loginuserLanguagedata = languageStrings.GetLanguageStrings(loginData[0].UserName, loginData[0].CustomerLicenseId);
                if (loginuserLanguagedata != null && loginuserLanguagedata.Any())
                {
                    Constants.LangStrings = loginuserLanguagedata.ToDictionary(data => data.Key, data => data.Text);
                }
            }
        }

        public bool DeleteCredentials(string userName,string customerLicId)
        {
            return userLoggedIn.DeleteLoggedInUser(userName,customerLicId);
        }

        public bool IsUserLoggedIn(string userName,string customerLicId)
        {
            return userLoggedIn.IsUserLoggedIn(userName,customerLicId);
        }


        public UserLoggedInDetails GetLoggedInUser(string userName, string customerLicId)
        {
            return userLoggedIn.GetLoggedInUser(userName, customerLicId);
        }
        public List<UserLoggedInDetails> UserLoggedInDetails()
        {
            return userLoggedIn.GetLoggedInUsers();
        }
        /// <summary>
        /// Returns the shared Constants list itself, or null rather than an empty list when there
        /// are no ids.
        /// </summary>
        public List<string> FillDropdown()
        {
            var data = Constants.AllCustomerLicenseIds;
            if (data != null && data.Count > 0)
            {
                return Constants.AllCustomerLicenseIds;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Adds one row per entry of Constants.LangStrings, which must not be null. Existing rows
        /// are not removed, so repeated calls add more rows.
        /// </summary>
        public void InsertIntoTable(string userName, string customerLicenseId)
        {
            sQLiteHelper = SQLiteHelper.getObject;
            foreach (var keypair in Constants.LangStrings)
            {
                var langString = new LanguageStrings()
                {
                    UserName = userName,
                    CustomerLicenseId = customerLicenseId,
                    Key = keypair.Key,
                    Text = keypair.Value,
                    DateTime = DateTime.Now
                };
                sQLiteHelper.Insert(langString);
            }
        }

        /// <summary>
        /// Acts as a replace: the row for this user and license is deleted, then rewritten. It does
        /// nothing when the table is missing, the response is null or the user name is empty.
        /// </summary>
        public void InsertLoginInfo(LoginResponseModel loginResponseModel)
        {
            if (loginResponseModel != null && !string.IsNullOrEmpty(loginResponseModel.UserName))
            {
                sQLiteHelper = SQLiteHelper.getObject;
                if (sQLiteHelper.TableExists<LoginData>("LoginData"))
                {
                    sQLiteHelper.DeleteDataByQuery<LoginData>(string.Format("Delete from LoginData where UserName='{0}' and CustomerLicenseId='{1}'", EscapeSqlValue(loginResponseModel.UserName), EscapeSqlValue(Constants.CustomerLicenseId)));
                    LoginData loginDataForDB = new LoginData()
                    {
                        UserName = loginResponseModel.UserName,
                        CustomerLicenseId = Constants.CustomerLicenseId,
                        EntropyInstanceName = loginResponseModel.EntropyInstanceName,
                        Status = loginResponseModel.Status,
                        DefaultLanguage = loginResponseModel.DefaultLanguage,
                        EntropyVersion = loginResponseModel.EntropyVersion,
                        TimezoneOffset = loginResponseModel.TimezoneOffset
                    };
                    sQLiteHelper.Insert(loginDataForDB);
                }
            }
        }
        /// <summary>
        /// Returns an empty list when the LoginData table does not exist.
        /// </summary>
        public List<LoginData> FetchLoginInfoFromDB(string username, string customerLicenseId)
        {
            List<LoginData> loginDeatils = new List<LoginData>();
            sQLiteHelper = SQLiteHelper.getObject;
            if (sQLiteHelper.TableExists<LoginData>("LoginData"))
            {
              loginDeatils = sQLiteHelper.QueryDatabase<LoginData>(string.Format("Select * from LoginData where UserName='{0}' and CustomerLicenseId='{1}'", EscapeSqlValue(username), EscapeSqlValue(customerLicenseId)));
            }
                return loginDeatils;
        }

        /// <summary>
        /// Doubles single quotes for the SQL string literals above: "it's" becomes "it''s", and
        /// null stays null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

    }
}
