/*
 * Drives the Register and Forgot Password screens through the Device command strings and checks
 * each result on both sides. The phone's side is checked in the screen text that Do returns. The
 * server's side is checked in the files the Server writes: state.json, requests.log and
 * outbox.txt. FillRegister and PickZone enter a registration, and Requests lets a test show that
 * no call was sent.
 */
using System.Text.RegularExpressions;

namespace SYDALIX.Tests;

/// <summary>Jobs 2 and 3: registering and asking for a password reset from the Login screen.</summary>
public class RegisterTests
{
    static void FillRegister(Device phone, string user, string password, string confirmation)
    {
        // Every field is typed after opening Register, and the customer licence is always DEMO1.
        phone.Do("tap register");
        phone.Do("type reg_username " + user);
        phone.Do("type reg_setpassword " + password);
        phone.Do("type reg_confirmpassword " + confirmation);
        phone.Do("type reg_customerid DEMO1");
    }

    /// <summary>Opens the time-zone list from the field and picks the zone by its row.</summary>
    static string PickZone(Device phone, string zone)
    {
        // Tapping the field returns the list screen, so the row number is read from that text
        // rather than assumed.
        var list = phone.Do("tap reg_timezone");
        // Captures the row index from a line shaped like text1#7 TextView "(UTC+00:00)
        // Europe/London". Regex.Escape makes the slash and any other character in the zone match
        // literally, and the UTC offset is skipped by the bracket pattern.
        var row = Regex.Match(list, @"text1#(\d+) TextView ""\(UTC[^)]*\) " + Regex.Escape(zone) + @"""");
        Assert.True(row.Success, "the time-zone list has no row for " + zone);
        // The returned screen is the Register form after the pick.
        return phone.Do("item timezonelist " + row.Groups[1].Value);
    }

    /// <summary>
    /// An absent log reads as empty, so a DoesNotContain check still passes when the server has
    /// received no request at all.
    /// </summary>
    static string Requests(Server server) =>
        File.Exists(server.File("requests.log")) ? File.ReadAllText(server.File("requests.log")) : "";

    [Fact]
    public void RegisteringWithAPickedTimeZoneMakesTheBaseLocationTheDefault()
    {
        using var server = new Server();
        using var phone = new Device(server);
        FillRegister(phone, "bob", "Secret123", "Secret123");
        Assert.Contains("reg_timezone EditText \"Europe/London\"", PickZone(phone, "Europe/London"));
        // Reopening the list and backing out without a pick must leave the chosen zone in place.
        phone.Do("tap reg_timezone");
        Assert.Contains("reg_timezone EditText \"Europe/London\"", phone.Do("back"));

        var done = phone.Do("tap registerButton1");
        Assert.Contains("message: Your registration was successful.", done);
        Assert.Contains("== SYDALIX ==", phone.Do("tap OK"));
        var state = File.ReadAllText(server.File("state.json"));
        // The [^}]* gaps keep all three fields inside one JSON object, in this order. The password
        // is stored as typed.
        Assert.Matches("\"UserName\": \"bob\",[^}]*\"Password\": \"Secret123\",[^}]*\"TimezoneOffset\": \"Europe/London\"", state);

        // Signs in as the new user to check that the zone chosen at registration sets the default
        // location shown in Settings.
        phone.LogIn("Secret123", "bob");
        Assert.Contains("mydefaultlocationselectionptr EditText \"Assembly Line\"", phone.Do("tap settingsbutton"));
    }

    [Fact]
    public void RegisterShowsTheMismatchWarningAndTheServersPasswordPolicy()
    {
        using var server = new Server();
        using var phone = new Device(server);
        FillRegister(phone, "bob", "Secret123", "Secret124");
        PickZone(phone, "Europe/London");
        // The confirmation differs by one character, so the phone shows a warning before anything
        // reaches the server.
        var mismatch = phone.Do("tap registerButton1");
        Assert.Contains("title: Warning", mismatch);
        Assert.DoesNotContain("registeruser", Requests(server));

        phone.Do("tap OK");
        // Matching passwords that fail the server's policy: six characters and no digit.
        phone.Do("type reg_setpassword secret");
        phone.Do("type reg_confirmpassword secret");
        var policy = phone.Do("tap registerButton1");
        Assert.Contains("message: Passwords must have at least 8 characters, at least one alphabetical character and one numeric character.", policy);
        Assert.Contains("analytics hit: category=Register action=Fail", policy);
        // After the policy message, dismissing returns to Register rather than Login.
        Assert.Contains("== Register ==", phone.Do("tap OK"));
        // The failed attempt leaves bob's record with a null password.
        Assert.Matches("\"UserName\": \"bob\",[^}]*\"Password\": null", File.ReadAllText(server.File("state.json")));
    }

    [Fact]
    public void ForgotPasswordMailsTheResetInstructions()
    {
        using var server = new Server();
        using var phone = new Device(server);
        phone.Do("tap forgotpassword");
        phone.Do("type forgot_username bob");
        phone.Do("type forgot_customerid DEMO1");
        var sent = phone.Do("tap forgotsubmitButton");
        Assert.Contains("message: Password reset instructions will be emailed to you.", sent);
        Assert.Contains("== SYDALIX ==", phone.Do("tap OK"));
        var mail = File.ReadAllText(server.File("outbox.txt"));
        Assert.Contains("To: bob@demo1.example\nSubject: Password reset", mail);
    }

    [Fact]
    public void ForgotPasswordNeedsALicenceIdAndAKnownUser()
    {
        using var server = new Server();
        using var phone = new Device(server);
        phone.Do("tap forgotpassword");
        phone.Do("type forgot_username bob");
        // A missing licence ID is refused on the phone, with no forgotpassword request logged.
        Assert.Contains("message: Customer License ID is required.", phone.Do("tap forgotsubmitButton"));
        Assert.DoesNotContain("forgotpassword", Requests(server));

        phone.Do("tap OK");
        phone.Do("type forgot_username zed");
        phone.Do("type forgot_customerid DEMO1");
        // An unknown user gets an error and no mail is written.
        Assert.Contains("message: The Username entered is not valid.", phone.Do("tap forgotsubmitButton"));
        Assert.False(File.Exists(server.File("outbox.txt")));
    }
}
