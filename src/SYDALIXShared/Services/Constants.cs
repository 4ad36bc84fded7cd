/*
 * Process-wide mutable state read by the request classes for headers, URLs and cached lists.
 * Nothing here sets a starting value, so every property is null until assigned, and lists such as
 * EventsType must be created before items are added.
 */
using System.Collections.Generic;
using SYDALIXShared.Models;

namespace SYDALIXShared.Services
{
    public static class Constants
    {
        public static string CustomerLicenseId { get; set; }

        public static string UserName { get; set; }

        public static List<string> AllCustomerLicenseIds { get; set; }

        public static string AccessToken { get; set; }

        public static List<LoginResponseModel> CurrentLoggedInUserDetails { get; set; }

        public static List<UserLoggedInDetails> RememberUserLoggedInDetails { get; set; }

        public static Dictionary<string, string> LangStrings { get; set; }

        public static List<EventTypes> EventsType { get; set; }

        public static string DefaultLocationSelected { get; set; }
        public static List<AccessTokenResponseModel> AccessTokenResponseModel { get; set; }
    }
}
