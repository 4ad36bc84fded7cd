using SYDALIXShared;
using SYDALIXShared.Models;
using SYDALIXShared.Services;
using SYDALIXShared.ViewModel;

namespace SYDALIX.Tests;

/// <summary>What the app keeps in SQLite between starts: sign-in records, defaults, the upload queue.</summary>
[Collection("phone")]
public class StorageTests
{
    public StorageTests(BootedPhone phone) => phone.Reset();

    /// <summary>
    /// A user name and a location name with an apostrophe are stored, found (the user name in
    /// any case), replaced and removed like any other, by each table keyed on user and licence.
    /// </summary>
    [Fact]
    public void NamesWithApostrophesAreFoundReplacedAndRemoved()
    {
        Constants.UserName = "o'neil";
        Constants.CustomerLicenseId = "DEMO1";
        var login = new LoginUserViewModel();
        login.SaveCredentials(new LoginUserViewModel { UserName = "o'neil", Password = "stored" });
        Assert.True(login.IsUserLoggedIn("O'Neil", "DEMO1"));
        Assert.Equal("stored", login.GetLoggedInUser("o'neil", "DEMO1").Password);
        Assert.True(login.DeleteCredentials("o'neil", "DEMO1"));
        Assert.False(login.IsUserLoggedIn("o'neil", "DEMO1"));

        login.InsertLoginInfo(new LoginResponseModel { UserName = "o'neil", EntropyInstanceName = "Old" });
        login.InsertLoginInfo(new LoginResponseModel { UserName = "o'neil", EntropyInstanceName = "St Mary's" });
        Assert.Equal("St Mary's", Assert.Single(login.FetchLoginInfoFromDB("o'neil", "DEMO1")).EntropyInstanceName);

        Constants.EventsType = new List<EventTypes>();
        var events = new HomeIncidenceViewModel();
        var answer = new HomeIncidenceResponseModel { EventTypes = new List<HomeIncidenceDetailsModel> { new HomeIncidenceDetailsModel { Key = "INJURY", Name = "Injury" } } };
        events.InsertData(answer);
        events.InsertData(answer);
        Assert.Equal("Injury", Assert.Single(events.FetchEventsData()).Name);

        var settings = new SettingsViewModel();
        new RegisterUserViewModel().InsertUserDefaultLocation(new UserDefaultLocation { UserName = "o'neil", CustomerLicenseId = "DEMO1", Name = "St John's Yard", LocId = 7 });
        Assert.True(settings.UserDefaultLocationExists("o'neil", "DEMO1"));
        Assert.Equal("St John's Yard", settings.GetUserDefault("o'neil", "DEMO1").Name);
        Assert.True(settings.DeleteDefaultLocation("o'neil", "DEMO1"));
        Assert.False(settings.UserDefaultLocationExists("o'neil", "DEMO1"));
    }

    /// <summary>
    /// After an upload run, an incident's files go only when all of them are sent: one still
    /// pending keeps every file of that incident for the next run, and other incidents are untouched.
    /// </summary>
    [Fact]
    public void SentFilesAreDeletedOnlyWhenTheirIncidentHasNonePending()
    {
        var files = new IncidentFile();
        void Add(int incident, bool sent) =>
            files.InsertData(new IncidentFile { IncidentID = incident, Name = "photo.Jpeg", Stream = new byte[] { 1 }, IsUploaded = sent });
        Add(701, true);
        Add(701, false);
        Add(702, true);
        Add(702, true);

        Assert.False(files.DeleteIncidentFile(701));
        Assert.Equal(2, files.QueryData(701).Count);
        Assert.True(files.DeleteIncidentFile(702));
        Assert.Empty(files.QueryData(702));
        Assert.Equal(2, files.QueryData(701).Count);
    }

    /// <summary>
    /// The upload of queued incidents finds each incident once with its own ID, and the files
    /// marked for sending under that incident, wherever its ID falls in the file table.
    /// </summary>
    [Fact]
    public void MarkedFilesAreFoundUnderTheirOwnIncident()
    {
        var files = new IncidentFile();
        void Add(int incident, bool marked) =>
            files.InsertData(new IncidentFile { IncidentID = incident, Name = "photo.Jpeg", Stream = new byte[] { 1 }, IsUploaded = marked });
        Add(999, false);
        Add(999, false);
        var incidents = new SubmitIncident();
        int id = incidents.InsertData(new SubmitIncident { UserName = "erin", CustomerLicenseId = "DEMO1", IncidentData = "{}" });
        Add(id, true);
        Add(id, true);
        Add(id, false);

        Assert.Equal(id, Assert.Single(incidents.GetFailedIncidents(), i => i.UserName == "erin").ID);
        Assert.Equal(2, files.GetPendingIncidentFiles(id).Count);
    }

    /// <summary>
    /// Each licence keeps its own on-premise server: inserting gives each row its own ID, and
    /// changing one licence's domain leaves the others, also after the database was closed.
    /// </summary>
    [Fact]
    public void OnPremiseDomainChangesOnlyForItsLicence()
    {
        var settings = new AdvancedSettingsViewModel();
        int first = settings.InsertOnPremise(new OnPremiseMSA { CustomerLicenseId = "SITE1", OnPremiseMSADomain = "http://site1.test/msa/" });
        int second = settings.InsertOnPremise(new OnPremiseMSA { CustomerLicenseId = "SITE2", OnPremiseMSADomain = "http://site2.test/msa/" });
        Assert.Equal(first + 1, second);
        Assert.True(settings.UpdateOnPremise(new OnPremiseMSA { CustomerLicenseId = "SITE2", OnPremiseMSADomain = "http://site2.test/new/msa/" }));

        SQLiteHelper.getObject.closedb();
        Assert.Equal("http://site1.test/msa/", Utilities.GetMSABaseURL("SITE1"));
        Assert.Equal("http://site2.test/new/msa/", Utilities.GetMSABaseURL("SITE2"));
    }
}
