/*
 * Exercises Settings after a login, checking the screen text, the phone's local tables, state.json
 * and requests.log. ChangeTo fills the change-password form from an open Settings screen and
 * returns the screen shown after submitting. Several tests back out and reopen Settings to show
 * that a value outlives the screen.
 */
namespace SYDALIX.Tests;

/// <summary>Job 8: Settings, reached from Home's settings button.</summary>
public class SettingsTests
{
    static string ChangeTo(Device phone, string current, string password, string confirmation)
    {
        // The caller must already be on Settings, and the return value holds any alert produced by
        // submitting.
        phone.Do("tap Settingschangepasswordbtn");
        phone.Do("type currentpasswordTxt " + current);
        phone.Do("type newpasswordTxt " + password);
        phone.Do("type newconformpasswordTxt " + confirmation);
        return phone.Do("tap changePasswordBtn1");
    }

    [Fact]
    public void SettingsShowsTheAccountAndKeepsTheFingerprintSwitch()
    {
        using var server = new Server();
        using var phone = new Device(server);
        phone.LogIn();
        var settings = phone.Do("tap settingsbutton");
        Assert.Contains("SettingsEmailidlbl TextView \"alice\"", settings);
        Assert.Contains("tenantview TextView \"Demo Organisation\"", settings);
        Assert.Contains("customerlicenseview TextView \"Customer License ID: DEMO1\"", settings);
        Assert.Contains("toogleswitchbtn Switch [ ]", settings);

        // Switching the fingerprint option on adds one Tbl_TouchIdDetails row, and switching it
        // off removes it. Reopening Settings shows the stored state, not a default.
        Assert.Contains("toogleswitchbtn Switch [x]", phone.Do("tap toogleswitchbtn"));
        Assert.Equal(1, phone.Rows("Tbl_TouchIdDetails"));
        phone.Do("tap settingsbackbutton1");
        Assert.Contains("toogleswitchbtn Switch [x]", phone.Do("tap settingsbutton"));
        Assert.Contains("toogleswitchbtn Switch [ ]", phone.Do("tap toogleswitchbtn"));
        Assert.Equal(0, phone.Rows("Tbl_TouchIdDetails"));
        phone.Do("tap settingsbackbutton1");
        Assert.Contains("toogleswitchbtn Switch [ ]", phone.Do("tap settingsbutton"));
    }

    [Fact]
    public void ChangedPasswordReplacesTheOldOneOnlineAndOffline()
    {
        using var server = new Server();
        // This is a using block rather than using var, so phone is disposed before a second Device
        // reuses its DataDir on the same server.
        var phone = new Device(server);
        using (phone)
        {
            phone.LogIn();
            phone.Do("tap settingsbutton");
            Assert.Contains("message: Your password change was successful.", ChangeTo(phone, "Passw0rd1", "NewPass22", "NewPass22"));
            Assert.Contains("== Settings ==", phone.Do("tap OK"));
            // The server's stored password changes at once.
            Assert.Contains("\"Password\": \"NewPass22\"", File.ReadAllText(server.File("state.json")));

            // Offline sign-in checks the credentials stored on the phone: the old ones must be gone.
            phone.Do("tap settingsbackbutton1");
            phone.Do("tap logoutbtn");
            phone.Do("tap OK");
            phone.Do("net off");
            // With the network off, the old password fails offline.
            Assert.Contains("category=OfflineLogin action=Fail", phone.LogIn());
        }
        using var again = new Device(server, phone.DataDir);
        // On a fresh device over the same data, the default login is refused and NewPass22 reaches
        // Home.
        Assert.Contains("errormessage TextView \"Invalid Username or Password\"", again.LogIn());
        Assert.Contains("== Home ==", again.LogIn("NewPass22"));
    }

    [Fact]
    public void ChangePasswordWarnsOfAMismatchAndShowsTheServersRefusal()
    {
        using var server = new Server();
        using var phone = new Device(server);
        phone.LogIn();
        phone.Do("tap settingsbutton");
        var mismatch = ChangeTo(phone, "Passw0rd1", "NewPass22", "NewPass23");
        Assert.Contains("title: Warning", mismatch);
        Assert.Contains("message: The passwords you entered do not match.", mismatch);
        // The mismatch is caught on the phone, so no changepassword call is logged.
        Assert.DoesNotContain("changepassword", File.ReadAllText(server.File("requests.log")));

        phone.Do("tap OK");
        phone.Do("tap settingsbackbtn");
        // With matching new passwords but a wrong current one, the server refuses. After OK the
        // screen returns to Settings, and the stored password stays Passw0rd1.
        var refused = ChangeTo(phone, "Wrong1234", "NewPass22", "NewPass22");
        Assert.Contains("title: Failure", refused);
        Assert.Contains("message: Invalid Username or Password", refused);
        Assert.Contains("== Settings ==", phone.Do("tap OK"));
        Assert.Contains("\"Password\": \"Passw0rd1\"", File.ReadAllText(server.File("state.json")));
    }

    [Fact]
    public void PickedDefaultLocationIsShownAndPreselectedInTheNextReport()
    {
        using var server = new Server();
        using var phone = new Device(server);
        phone.LogIn();
        phone.Do("tap settingsbutton");
        var tree = phone.Do("tap mydefaultlocationselectionptr");
        // The full location tree has six rows, from Head Office at index 0 to Loading Dock at
        // index 5.
        Assert.Contains("locationlist ListView 6 items", tree);
        Assert.Contains("locationname#0 TextView \"Head Office\"", tree);
        Assert.Contains("locationname#5 TextView \"Loading Dock\"", tree);

        // The lowercase search dock still finds Loading Dock, leaving a single row at index 0.
        var found = phone.Do("type searchlocation dock");
        Assert.Contains("locationlist ListView 1 items", found);
        Assert.Contains("locationname TextView \"Loading Dock\"", found);
        Assert.Contains("mydefaultlocationselectionptr EditText \"Loading Dock\"", phone.Do("item locationlist 0"));

        phone.Do("tap settingsbackbutton1");
        var report = phone.Do("item incidentlist 0");
        // The next report's spinner starts with the picked location already selected.
        Assert.Contains("locationdropdown Spinner selected 5 items", report);
    }
}
