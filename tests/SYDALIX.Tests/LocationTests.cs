using System.Text.RegularExpressions;
using Android.Content;
using Newtonsoft.Json;
using SYDALIXShared;
using SYDALIXShared.Services;
using Application = Android.App.Application;
using LocationsDetailAPI = SYDALIXShared.Models.LocationsDetailAPI;

namespace SYDALIX.Tests;

/// <summary>The location tree as the lists show it, and the search of My Default Location.</summary>
[Collection("phone")]
public class LocationTests
{
    public LocationTests(BootedPhone phone) => phone.Reset();

    // As the server's Locations answer holds it; the last root has no name.
    const string Tree = @"[
        { ""Id"": 1, ""Type"": ""Site"", ""Name"": ""Head Office"", ""SubLocations"": [
            { ""Id"": 11, ""ParentId"": 1, ""Name"": ""Reception"", ""SubLocations"": [ { ""Id"": 111, ""ParentId"": 11, ""Name"": ""Front Desk"" } ] },
            { ""Id"": 12, ""ParentId"": 1, ""Name"": ""Warehouse"" } ] },
        { ""Id"": 2, ""Type"": ""Site"", ""Name"": ""North Plant"", ""SubLocations"": [
            { ""Id"": 21, ""ParentId"": 2, ""Name"": ""Boiler House"" },
            { ""Id"": 22, ""ParentId"": 2, ""Name"": ""North Gate"" } ] },
        { ""Id"": 3, ""SubLocations"": [ { ""Id"": 31, ""ParentId"": 3, ""Name"": ""Car Park"" } ] } ]";

    static List<LocationViewCell.Location> Flatten() =>
        new CommonFunctionality(Application.Context).CombineHierarchyItems(JsonConvert.DeserializeObject<LocationsDetailAPI[]>(Tree));

    /// <summary>Each parent comes before its children, depth first; an unnamed root is left out but not its children.</summary>
    [Fact]
    public void TreeFlattensParentFirstWithDepthLevels()
    {
        var rows = Flatten();
        Assert.Equal(new[] { "Head Office", "Reception", "Front Desk", "Warehouse", "North Plant", "Boiler House", "North Gate", "Car Park" }, rows.Select(r => r.Name));
        Assert.Equal(new[] { 0, 1, 2, 1, 0, 1, 1, 1 }, rows.Select(r => r.Level));
        Assert.Equal(11, rows[2].ParentId);
        Assert.Equal("Site", rows[4].Type);
    }

    static string[] Rows(string screen) =>
        Regex.Matches(screen, "locationname(?:#\\d+)? TextView \"(.*)\"").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// Offline, from the cached tree: each word of the search matches names without regard to
    /// case, empty text shows all again, and a tap on a found row makes that row the default.
    /// </summary>
    [Fact]
    public void SearchFindsNamesByAnyWordAndTheTappedRowBecomesTheDefault()
    {
        Constants.UserName = "searcher";
        Constants.CustomerLicenseId = "DEMO1";
        Constants.AccessToken = "Bearer token";
        new LocationData().InsertData(new LocationData { UserName = "searcher", CustomerLicenseId = "DEMO1", LocationJsonData = JsonConvert.SerializeObject(Flatten()) });
        // Settings reads the current default before it opens My Default Location.
        Assert.Null(new SettingsViewModel().GetUserDefault("searcher", "DEMO1").Name);
        HostDevice.Phone.SetNetwork(false);
        try
        {
            HostDevice.Phone.Ui.Call(() => { Application.Context.StartActivity(new Intent(Application.Context, typeof(MyDefaultLocations))); return 0; });
            HostDevice.Phone.Ui.WaitIdle();
            Assert.Equal(8, Rows(HostDevice.Shell.Screen()).Length);
            Assert.Equal(new[] { "North Plant", "North Gate" }, Rows(HostDevice.Shell.Execute("type searchlocation north PLANT")));
            Assert.Equal(8, Rows(HostDevice.Shell.Execute("type searchlocation")).Length);
            Assert.Equal(new[] { "North Gate", "Reception" }, Rows(HostDevice.Shell.Execute("type searchlocation gate  reception")));
            Assert.Contains("== SYDALIX ==", HostDevice.Shell.Execute("item locationlist 0"));
            var saved = new SettingsViewModel().GetUserDefault("searcher", "DEMO1");
            Assert.Equal(("North Gate", 22, 2), (saved.Name, saved.LocId, saved.ParentId));
        }
        finally
        {
            HostDevice.Phone.SetNetwork(true);
            HostDevice.Phone.Ui.WaitIdle();
        }
    }
}
