/*
 * Holds the built-in English text for the app's messages, looked up by colon-separated keys such
 * as "MobileApp:Login" or "Mobile:Login:PasswordExpired". The dictionary has the same key-to-text
 * shape that LanguageStrings.QueryData builds from the LocalizedStrings table. Keys fall under the
 * "MobileApp:" and "Mobile:" prefixes, with "Language:Title" as the only other one. Several values
 * are fragments such as "Please complete" and "to proceed" that read as a whole message only when
 * joined with other text. Two values carry a "{0}" slot for a number of days or passwords.
 */
using System.Collections.Generic;

namespace SYDALIXShared
{
    /// <summary>
    /// Static class whose only member is the table below, read directly by key. Its text is fixed
    /// in code: nothing here reads the database or varies by user or licence. LanguageStrings, by
    /// contrast, stores its rows per UserName and CustomerLicenseId.
    /// </summary>
    public static class DefaultLanguageStrings
    {
        /// <summary>
        /// Built by a collection initializer, which calls Add for each pair. A repeated key
        /// therefore throws ArgumentException while the type is first initialized, and the whole
        /// class becomes unusable. Values may repeat, as "Invalid Username or Password" does under
        /// three keys. Lookups use the default comparer, so keys match case-sensitively:
        /// "MobileApp:Changepassword:Mismatcherror" must be written with that exact casing. The
        /// field is public and not readonly, so any code can add, change or replace entries for
        /// every other reader. Entries holding "{0}" need string.Format with one argument; for
        /// example, 90 gives "...within the past 90 days."
        /// </summary>
        public static Dictionary<string, string> LangStrings = new Dictionary<string, string>()
        {
            { "Language:Title", "This is a test." },
            { "MobileApp:Password:Reset", "Provide your Username to receive an email with password reset instructions." },
            { "MobileApp:Submit", "Submit" },
            { "MobileApp:Username", "Username" },
            { "MobileApp:Error", "Error" },
            { "MobileApp:OK", "OK" },
            { "MobileApp:Server:Connection", "There is a problem connecting to the server. Please try again later." },
            { "MobileApp:Offline", "This request is not possible when offline. Please try again when your device is online." },
            { "MobileApp:Instructions:Sent", "Password reset instructions will be emailed to you." },
            { "MobileApp:Success", "Success" },
            { "MobileApp:Report:Event", "Report an Event" },
            { "MobileApp:Customer:License:ID", "Customer License ID" },
            { "MobileApp:Forgot:Password", "Forgot Password" },
            { "MobileApp:Login", "Login" },
            { "MobileApp:Login:Fingerprint:ID", "Login with Fingerprint ID" },
            { "MobileApp:Password", "Password" },
            { "MobileApp:Register", "Register" },
            { "MobileApp:Remember:me", "Remember me" },
            { "MobileApp:Type:or:Select", "Type or Select" },
            { "MobileApp:Invalid:Username:or:Password", "Invalid Username or Password" },
            { "MobileApp:Confirm:Logout", "Are you sure you want to logout?" },
            { "MobileApp:Cancel", "Cancel" },
            { "MobileApp:Confirm", "Confirm" },
            { "MobileApp:Yes", "Yes" },
            { "MobileApp:Account:Exists", "Already have an account?" },
            { "MobileApp:Confirm:Password", "Confirm Password" },
            { "MobileApp:Select", "Select" },
            { "MobileApp:Set:Password", "Set Password" },
            { "MobileApp:Time:Zone", "Time Zone" },
            { "MobileApp:Type", "Type" },
            { "MobileApp:Registration:Successful", "Your registration was successful." },
            { "MobileApp:App:Version", "App Version" },
            { "MobileApp:Change:Password", "Change Password" },
            { "MobileApp:Confirm:New:Password", "Confirm New Password" },
            { "MobileApp:Current:Password", "Current Password" },
            { "MobileApp:Fingerprint:ID:Login", "Fingerprint ID Login" },
            { "MobileApp:My:Default:Location", "My Default Location" },
            { "MobileApp:New:Password", "New Password" },
            { "MobileApp:Not:Entered", "You have not entered" },
            { "MobileApp:Do:Proceed", "Do you want to proceed?" },
            { "MobileApp:Attach:Files", "Attach Files" },
            { "MobileApp:Date:and:Time", "Date and Time of" },
            { "MobileApp:Description", "Description" },
            { "MobileApp:Location", "Location of" },
            { "MobileApp:People:Involved", "People Involved" },
            { "MobileApp:Please:complete", "Please complete" },
            { "MobileApp:To:proceed", "to proceed" },
            { "MobileApp:Done", "Done" },
            { "MobileApp:Delete:Image", "Are you sure you want to delete this image?" },
            { "MobileApp:Submit:When:Online", "Your event will be submitted when you are online." },
            { "MobileApp:Submissions:Successful", "Your submission was successful." },
            { "Mobile:ChangePassword:PasswordValidate:ErrorMessage", "Passwords must have at least 8 characters, at least one alphabetical character and one numeric character." },
            { "Mobile:NoTimeZoneSet:ErrorMessage", "Time Zone is required." },
            { "Mobile:InvalidUser:ErrorMessage", "This user account has already been registered. Please login normally." },
            { "Mobile:InvalidUserName", "The Username entered is not valid." },
            { "Mobile:Login:UserLockedByAdmin", "This user account is locked. Please contact a system administrator."},
            { "Mobile:Login:InvalidUserAccount", "Invalid user account." },
            { "Mobile:Login:UserNameAndPasswordConfirm", "Invalid Username or Password" },
            { "Mobile:Login:UserLocked", "This user account is locked. Tap \"Forgot Password?\" to unlock it by setting a new password." },
            { "Mobile:Login:UserIsNotActive", "Invalid Username or Password" },
            { "Mobile:Login:NoTimeZoneSet", "Please complete Time Zone to proceed." },
            { "Mobile:Login:PasswordExpired", "Your password has expired. Tap \"Forgot Password?\" to set a new password." },
            { "Mobile:Licence:Period:Expired", "The Entropy license for your company has expired." },
            { "Mobile:MobileAPIResponse:OK", "Your request was successful." },
            { "Mobile:MobileAPIResponse:ApplicationError", "Entropy rules have prevented your request." },
            { "Mobile:MobileAPIResponse:GeneralError", "A system error has occurred." },
            { "Mobile:SecondaryPassword:DaysErrorMessage", "Please select another password that you have not used within the past {0} days." },
            { "Mobile:SecondaryPassword:TimesErrorMessage", "Please select another password that you have not used for your last {0} passwords." },
            { "MobileApp:GeneralError", "An error has occurred. Please try again." },
            { "MobileApp:Warning", "Warning" },
            { "MobileApp:Changepassword:Mismatcherror", "The passwords you entered do not match." },
            { "MobileApp:Fail", "Failure" },
            { "MobileApp:Change:Password:Successful", "Your password change was successful." },
            { "MobileApp:CustomerLicenseIDRequired", "Customer License ID is required." },
            { "MobileApp:MobileAPIResponse:Event:UnsupportedMediaType", "Your submittal has an unsupported media type(s) attached. Please remove the attachment(s) and try again." },
            { "Mobile:MobileAPIResponse:InvalidServiceUserCredentials", "Invalid system credentials. Contact your Entropy administrator." },
            { "Mobile:UserSessionTimeout:Title", "Session Time-Out" },
            { "Mobile:UserSessionTimeout:Message", "Your session has timed-out due to inactivity." },
            { "Mobile:EntropyVersionComapatibility:Fail", "A version compatibility error has occurred. Upgrade to the latest version or contact your Entropy administrator." },
            { "Mobile:Photo:Permission", "NORLANIA Entropy Connect would like access to your camera and photos."}
        };
    }
}
