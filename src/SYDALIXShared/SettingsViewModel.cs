/*
 * Passes a user's default-location lookup, deletion and existence check, each keyed by user name
 * and licence id, straight to one UserDefaultLocation instance that does the database work.
 */
namespace SYDALIXShared
{
    public class SettingsViewModel
    {
        UserDefaultLocation userDefaultLocation = new UserDefaultLocation();
        public UserDefaultLocation GetUserDefault(string userName,string customerLicenseId)
        {
            // Comes back as an empty UserDefaultLocation, not null, when no row matches.
            UserDefaultLocation userDefault = userDefaultLocation.QueryData(userName, customerLicenseId);
            return userDefault;

        }
        public bool DeleteDefaultLocation(string userName,string customerLicenseId)
        {
            return userDefaultLocation.DeleteData(userName, customerLicenseId);
        }
        public bool UserDefaultLocationExists(string userName,string customerLicenseId)
        {
            return userDefaultLocation.UserDefaultLocationExists(userName, customerLicenseId);
        }
    }


}
