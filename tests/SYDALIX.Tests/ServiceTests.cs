/*
 * Runs the background task entry point, and a login against a licence that names its own
 * on-premise server. For the second test, an on-premise row is written into a fresh phone data
 * folder before the Device starts on that folder. The login then has to go to the second Server
 * and never to the first.
 */
using SYDALIXShared;

namespace SYDALIX.Tests;

/// <summary>Jobs 11 and 12: the GCM task service, and a licence's on-premise server.</summary>
public class ServiceTests
{
    [Fact]
    public void TaskServiceRunsKnownTagsOnly()
    {
        using var server = new Server();
        using var phone = new Device(server);
        // Only a known tag logs success, and any other tag logs failure.
        Assert.Contains("log: task TAG_TASK_ONEOFF_LOG: success", phone.Do("task TAG_TASK_ONEOFF_LOG"));
        Assert.Contains("log: task TAG_TASK_SOMETHING_ELSE: failure", phone.Do("task TAG_TASK_SOMETHING_ELSE"));
    }

    [Fact]
    public void OnPremiseLicenceTalksToItsOwnServer()
    {
        using var server = new Server();
        using var onPremise = new Server();
        var phoneData = Repo.NewFolder();
        Directory.CreateDirectory(Path.Combine(phoneData, "Documents"));
        var home = Environment.GetEnvironmentVariable("HOME");
        try
        {
            // HOME is pointed at the new folder while the shared helper is cleared, then closed
            // after the insert. This places the on-premise row in that folder's database before
            // Device opens it. The finally block restores HOME even if the insert throws.
            Environment.SetEnvironmentVariable("HOME", phoneData);
            SQLiteHelper.sqliteHelper = null;
            new AdvancedSettingsViewModel().InsertOnPremise(new OnPremiseMSA { CustomerLicenseId = "ONPREM1", OnPremiseMSADomain = onPremise.BaseUri });
            SQLiteHelper.sqliteHelper.closedb();
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", home);
        }

        using var phone = new Device(server, phoneData);
        // The licence ID ONPREM1 matches the inserted row.
        var screen = phone.LogIn("Passw0rd2", "dave", "ONPREM1");
        Assert.Contains("label#0 TextView \"Audit Finding\"", screen);
        var onPremiseLog = File.ReadAllText(onPremise.File("requests.log"));
        Assert.Contains("POST /loginuser 200", onPremiseLog);
        Assert.Contains("GET /msa/eventtypes?username=dave 200", onPremiseLog);
        // The main server either has no log or its log never mentions dave.
        Assert.False(File.Exists(server.File("requests.log")) && File.ReadAllText(server.File("requests.log")).Contains("dave"));
    }
}
