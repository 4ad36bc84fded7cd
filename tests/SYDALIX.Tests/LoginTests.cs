/*
 * Checks the login screen and its paths into Home: first start, online login against the test
 * server, offline login against what an earlier online login stored, fingerprint login once
 * enabled in settings, and logout by button or back key. Each test builds its own Server and
 * Device and reads results from the screen text that Device returns.
 */
namespace SYDALIX.Tests;

/// <summary>Jobs 1, 4, 5, 9 and 10: start, online and offline login, fingerprint login, logout.</summary>
public class LoginTests
{
    [Fact]
    public void FirstStartShowsLoginWithDefaultTexts()
    {
        using var server = new Server();
        using var phone = new Device(server);
        Assert.Contains("== SYDALIX ==", phone.Screen);
        Assert.Contains("usernametext TextView \"Username\"", phone.Screen);
        Assert.Contains("customeridtext TextView \"Customer License ID\"", phone.Screen);
        Assert.Contains("register TextView \"Register\"", phone.Screen);
    }

    [Fact]
    public void OnlineLoginShowsEventTypesAndIsRememberedAfterLogout()
    {
        using var server = new Server();
        using var phone = new Device(server);
        // The wrong password leaves the screen open, so the correct one is typed into the same
        // form.
        Assert.Contains("errormessage TextView \"Invalid Username or Password\"", phone.LogIn("Wrong0ne1"));
        phone.Do("type passwordEt Passw0rd1");
        phone.Do("tap rememberme");
        // No licence ID is stored yet: the open dropdown is empty and the typed one is used.
        phone.Do("tap customerdropdownbutton");
        var home = phone.Do("tap loginbuttonenabled");
        Assert.Contains("== Home ==", home);
        Assert.Contains("label#0 TextView \"Hazard Observation\"", home);
        Assert.Contains("label#3 TextView \"Property Damage\"", home);
        Assert.Contains("analytics hit: category=OnlineLogin action=Successful", home);

        phone.Do("tap logoutbtn");
        var login = phone.Do("tap OK");
        Assert.Contains("usernameEt EditText \"alice\"", login);
        Assert.Contains("rememberme CheckBox [x]", login);
        // After logout the licence typed earlier is stored and listed as entry 0.
        Assert.Contains("customerlicspinnertvdropdown Spinner selected 0 items [0:DEMO1]", phone.Do("tap customerdropdownbutton"));
    }

    [Fact]
    public void OfflineLoginChecksTheStoredPassword()
    {
        using var server = new Server();
        using var phone = new Device(server);
        phone.LogIn();
        phone.Do("tap logoutbtn");
        phone.Do("tap OK");
        phone.Do("net off");
        // Counts the request lines after going offline; an unchanged count at the end shows both
        // logins stayed on the phone.
        var sent = File.ReadAllLines(server.File("requests.log")).Length;

        var refused = phone.LogIn("Wrong0ne1");
        Assert.Contains("errormessage TextView \"Invalid Username or Password\"", refused);
        // The offline refusal shows no progress spinner.
        Assert.DoesNotContain("--- progress ---", refused);
        var home = phone.LogIn();
        Assert.Contains("analytics hit: category=OfflineLogin action=Successful", home);
        Assert.Contains("label#2 TextView \"Near Miss\"", home);
        Assert.Equal(sent, File.ReadAllLines(server.File("requests.log")).Length);
    }

    [Fact]
    public void FingerprintLoginAfterSwitchingItOn()
    {
        using var server = new Server();
        using var phone = new Device(server);
        phone.LogIn();
        phone.Do("tap settingsbutton");
        // The switch reads [x] right after the tap, and the setting outlives logout.
        Assert.Contains("toogleswitchbtn Switch [x]", phone.Do("tap toogleswitchbtn"));
        phone.Do("tap settingsbackbutton1");
        phone.Do("tap logoutbtn");
        phone.Do("tap OK");

        Assert.Contains("message: Touch the fingerprint sensor to log in.", phone.Do("tap touchid"));
        // A failed touch only asks again; OK and a new tap start a second try.
        Assert.Contains("message: Fingerprint not recognised. Please try again.", phone.Do("finger fail"));
        phone.Do("tap OK");
        phone.Do("tap touchid");
        Assert.Contains("== Home ==", phone.Do("finger ok"));
    }

    [Fact]
    public void BackKeyOnHomeLogsOut()
    {
        using var server = new Server();
        using var phone = new Device(server);
        phone.LogIn();
        Assert.Contains("message: Are you sure you want to logout?", phone.Do("back"));
        var login = phone.Do("tap OK");
        Assert.Contains("== SYDALIX ==", login);
        // The password field is empty again, showing its hint.
        Assert.Contains("passwordEt EditText hint \"Type\"", login);
    }
}
