/*
 * Holds one involved person's name as a plain object with a single settable string property.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYDALIXShared;
using SYDALIXShared.Services;
using Newtonsoft.Json;
using SYDALIXShared.Models;
using Android.Support.V7.Widget;
using Android.Support.V4.Content;

namespace SYDALIX
{
    public class Peopleinvolvedlist
    {
        public string PeopleInvolvedName { get; set; }
    }
}
