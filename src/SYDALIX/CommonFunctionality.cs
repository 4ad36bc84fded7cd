/*
 * Wraps Android's default shared preferences and a few helpers used by screens and by the
 * background uploader. The helpers store strings and bools, show alert dialogs, check saved
 * fingerprint users and cached tokens, format dates, and flatten a location tree into a list with
 * depth levels. The static PREFERENCE_ACCESS_KEY is shared by all instances:
 * AddStringToUserDefaults overwrites it, and GetStringFromSharedPreferencebg and
 * AddBooltoUserDefaults read it. CombineHierarchyItems resets locationsList and then fills it
 * together with structureLocation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Views;
using SYDALIXShared;
using SYDALIXShared.Models;
using Android;

namespace SYDALIX
{
    public class CommonFunctionality
    {
        /// <summary>
        /// Starts as its own name and is overwritten by each AddStringToUserDefaults call, for
        /// every instance.
        /// </summary>
        private static string PREFERENCE_ACCESS_KEY = "PREFERENCE_ACCESS_KEY";
        public static string UserNAME = "NAME";
        Context mContext;
        ISharedPreferences mSharedPreferences;
        ISharedPreferencesEditor mSharedPreferencesEditor;
        SQLiteHelper sQLiteHelper;
        LoginUserViewModel loginViewModel = new LoginUserViewModel();
        UIStyles uIStyles = new UIStyles();
        public SYDALIXShared.Models.LocationsDetailAPI[] LocationArray;
        public List<LocationViewCell.Location> locationsList;

    

        /// <summary>
        /// The editor is fetched once and reused for every write, and each write commits at once.
        /// </summary>
        public CommonFunctionality(Context context)
        {
            mContext = context;
            mSharedPreferences = PreferenceManager.GetDefaultSharedPreferences(mContext);
            mSharedPreferencesEditor = mSharedPreferences.Edit();

        }

        /// <summary>
        /// Stores value under the preference named key. The value also replaces the static
        /// PREFERENCE_ACCESS_KEY, which later reads use as a name or as a default, for every
        /// instance.
        /// </summary>
        public void AddStringToUserDefaults(string value, string key)
        {
            PREFERENCE_ACCESS_KEY = value;
            mSharedPreferencesEditor.PutString(key, value);
            mSharedPreferencesEditor.Commit();
        }

        /// <summary>
        /// The first parameter is used as the preference name and the second as the stored text.
        /// </summary>
        public void Adddefaultlocationselected(string value, string key)
        {
            mSharedPreferencesEditor.PutString(value, key);
            mSharedPreferencesEditor.Commit();
        }
        /// <summary>
        /// Writes under the current static PREFERENCE_ACCESS_KEY, so the preference name depends on
        /// the last AddStringToUserDefaults call. The stored bool is the parameter named key, and
        /// value is not read.
        /// </summary>
        public bool AddBooltoUserDefaults(string value, bool key)
        {
            mSharedPreferencesEditor.PutBoolean(PREFERENCE_ACCESS_KEY, key);
            mSharedPreferencesEditor.Commit();
            return true;
        }

        /// <summary>
        /// Commits at once and returns true without looking at the result of Commit.
        /// </summary>
        public bool AddBooltoUserDefaults1(string key, bool value)
        {
            mSharedPreferencesEditor.PutBoolean(key, value);
            mSharedPreferencesEditor.Commit();
            return true;
        }

        bool mBool = false;
        /// <summary>
        /// A key that was never stored reads as false.
        /// </summary>
        public bool GetBoolfromUserDefaults(string key)
        {
            return mSharedPreferences.GetBoolean(key, mBool);
        }



        public string GetStringFromUserDefaults(string key)
        {
            // Returns empty text when the key has never been stored.
            return mSharedPreferences.GetString(key, string.Empty);
        }

        public string GetStringFromSharedPreference(string key)
        {
            // Returns null when the key has never been stored.
            return mSharedPreferences.GetString(key, null);
        }

        /// <summary>
        /// For a key that was never stored, returns the current static PREFERENCE_ACCESS_KEY.
        /// GetAccessToken compares the result against the literal text "PREFERENCE_ACCESS_KEY".
        /// </summary>
        public string GetStringFromSharedPreferencebg(string key)
        {
            return mSharedPreferences.GetString(key, PREFERENCE_ACCESS_KEY);
        }


        /// <summary>
        /// Title and message are language keys translated here, while the button label stays the
        /// fixed text "OK". The dialog cannot be dismissed by touching outside it.
        /// </summary>
        public void alertDialogShow(Context context, string title, string message)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(context);
            alert.SetCancelable(false);
            alert.SetTitle(uIStyles.AddLangStringsMessage(title));
            alert.SetMessage(uIStyles.AddLangStringsMessage(message));
            alert.SetPositiveButton("OK", delegate (System.Object senderAlert, DialogClickEventArgs args)
            {
                return;
            });
            AlertDialog dialog = alert.Create();
            dialog.Show();
        }

        public Boolean IsFingerPrintLoginEnabled()
        {
            Boolean HasFingerPrintLogin = false;

            sQLiteHelper = SQLiteHelper.getObject;

            // The table is checked first so that the query never runs against a missing table.
            if (sQLiteHelper.TableExists<TouchId>("Tbl_TouchIdDetails"))
            {
                List<TouchId> users = sQLiteHelper.QueryDatabase<TouchId>("Select * from Tbl_TouchIdDetails where UserName is not null and CustomerLicenseId is not null");
                if (users != null && users.Count > 0)
                {
                    HasFingerPrintLogin = true;
                }
            }

            return HasFingerPrintLogin;
        }

        /// <summary>
        /// Finds the cached token by user name, ignoring case, and by exact licence id. Returns
        /// true only if one is found and its expiry is later than now.
        /// </summary>
        public Boolean IsValidAccessToken(string username, string customerLicenseId)
        {
            Boolean result = false;

            if (SYDALIXShared.Services.Constants.AccessTokenResponseModel != null &&
                SYDALIXShared.Services.Constants.AccessTokenResponseModel.Count > 0)
            {
                var tokenModel = SYDALIXShared.Services.Constants.AccessTokenResponseModel.Find(x => x.username.Equals(username, StringComparison.InvariantCultureIgnoreCase) &&
                    x.customerLicenseId == customerLicenseId);

                if (tokenModel != null)
                {
                    result |= (DateTimeOffset.Parse(tokenModel.expires).UtcDateTime > DateTime.UtcNow);
                }
            }

            return result;
        }

        /// <summary>
        /// Removes the preference literally named "PREFERENCE_ACCESS_KEY", not the current value of
        /// the static, and then clears the signed-in user data held in Constants.
        /// </summary>
        public void ClearTemporaryUserData()
        {
            mSharedPreferencesEditor.Remove("PREFERENCE_ACCESS_KEY")
            .Commit();

            SYDALIXShared.Services.Constants.CustomerLicenseId = null;
            SYDALIXShared.Services.Constants.UserName = null;
            SYDALIXShared.Services.Constants.AccessToken = null;
            SYDALIXShared.Services.Constants.AccessTokenResponseModel = null;
        }

        public string FormatDateTime(DateTime dateTime)
        {
            // HH is the 24-hour clock, so 2:05 PM gives a time part of 14:05.
            var date = dateTime.ToString("yyyy-MM-dd HH:mm");
            return date;
        }

        public string FormatDateTimeToEntropy(string dateTime)
        {
            // Parses with the current culture and writes a literal T between date and time, with
            // no offset.
            return System.Convert.ToDateTime(dateTime).ToString("yyyy-MM-dd'T'HH:mm:ss");
        }

        public string FormatDateTimeToDisplay(string dateTime)
        {
            return System.Convert.ToDateTime(dateTime).ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// Walks the children depth-first, giving each child the level index and its own children
        /// index + 1.
        /// </summary>
        private void structureLocation(SYDALIXShared.Models.LocationsDetailAPI locationDetails, int index)
        {
            if (locationDetails.SubLocations != null && locationDetails.SubLocations.Any())
            {

                for (int subLocationIndex = 0; subLocationIndex < locationDetails.SubLocations.Length; subLocationIndex++)
                {
                    SYDALIXShared.Models.LocationsDetailAPI subLocation = locationDetails.SubLocations[subLocationIndex];

                    var location = new LocationViewCell.Location()
                    {
                        Id = subLocation.Id,
                        ParentId = subLocation.ParentId,
                        Name = subLocation.Name,
                        Type = subLocation.Type,
                        Level = index
                    };

                    locationsList.Add(location);
                    structureLocation(subLocation, index + 1);
                }
            }
        }

        /// <summary>
        /// Flattens the tree depth-first, with each parent placed before its children. A root's
        /// Level comes from the API. Its children get its Level plus one, and one more for each
        /// further step down.
        /// </summary>
        public List<LocationViewCell.Location> CombineHierarchyItems(SYDALIXShared.Models.LocationsDetailAPI[] _locations)
        {
            LocationArray = _locations;
            locationsList = new List<LocationViewCell.Location>();

            for (int locationIndex = 0; locationIndex < LocationArray.Length; locationIndex++)
            {
                SYDALIXShared.Models.LocationsDetailAPI rootLocation = LocationArray[locationIndex];


                var location = new LocationViewCell.Location()
                {
                    Id = rootLocation.Id,
                    ParentId = rootLocation.ParentId,
                    Name = rootLocation.Name,
                    Type = rootLocation.Type,
                    Level = rootLocation.Level
                };

                // A root without a Name is left out of the list, but its children are still added
                // with levels based on that root.
                if (location.Name != null)
                {
                    locationsList.Add(location);
                }

                // With a root Level of 2, its children get 3 and its grandchildren 4.
                structureLocation(LocationArray[locationIndex], location.Level + 1);
            }

            return locationsList;
        }

        /// <summary>
        /// Returns null, not an empty list, when no user has touch login enabled.
        /// </summary>
        public List<SYDALIXShared.TouchId> UserWithTouchEnabled()
        {
            sQLiteHelper = SQLiteHelper.getObject;
            List<TouchId> users = sQLiteHelper.QueryDatabase<TouchId>("Select UserName, CustomerLicenseId from Tbl_TouchIdDetails where UserName is not null and CustomerLicenseId is not null and IsTouchEnabled = 1");
            if (users != null && users.Count > 0)
            {
                return users;
            }

            return null;
        }

    }
}
