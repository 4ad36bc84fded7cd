using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using SYDALIXShared.Models;
using SYDALIXShared.Services;

namespace SYDALIX
{
    /// <summary>
    /// Time zone picker for Register. Lists the device's time zones with their UTC offsets; a tap
    /// returns Result.Ok with the zone's id in the "selectedID" extra. Back returns without Ok.
    /// </summary>
    [Activity(Label = "DisplayZoneAndOffSet", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class DisplayZoneAndOffSet : Activity
    {
        private TextView timezonetitle;
        private ListView timezonelist;
        private List<TimeZoneModel> timeZones;
        private UIStyles uIStyles = new UIStyles();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.DisplayZoneAndOffSet);
            timezonetitle = FindViewById<TextView>(Resource.Id.timezonetitle);
            timezonelist = FindViewById<ListView>(Resource.Id.timezonelist);

            if (Constants.LangStrings != null && Constants.LangStrings.Count > 0)
            {
                uIStyles.AddLangStringsToLabel("MobileApp:Time:Zone", timezonetitle);
            }

            // Ordered by offset, so the list runs west to east.
            timeZones = TimeZoneInfo.GetSystemTimeZones().OrderBy(zone => zone.BaseUtcOffset).Select(zone => new TimeZoneModel
            {
                TimeZoneId = zone.Id,
                BaseUtcOffset = FormatOffset(zone.BaseUtcOffset)
            }).ToList();

            // For example "(UTC+05:30) Asia/Kolkata".
            List<string> rows = timeZones.Select(zone => "(UTC" + zone.BaseUtcOffset + ") " + zone.TimeZoneId).ToList();
            timezonelist.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, rows);
            timezonelist.ItemClick += OnTimeZoneClick;
        }

        /// <summary>
        /// For example -03:30 or +05:45.
        /// </summary>
        private static string FormatOffset(TimeSpan offset)
        {
            return (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm");
        }

        private void OnTimeZoneClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Intent result = new Intent();
            result.PutExtra("selectedID", timeZones[e.Position].TimeZoneId);
            SetResult(Result.Ok, result);
            Finish();
        }
    }
}
