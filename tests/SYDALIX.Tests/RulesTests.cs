using Android.Widget;
using SYDALIXShared;
using SYDALIXShared.Models;
using SYDALIXShared.Services;
using SYDALIXShared.Sydalix_Startup;
using Application = Android.App.Application;

namespace SYDALIX.Tests;

/// <summary>The rules the app's requests and screens rest on: answers, tokens, label texts.</summary>
[Collection("phone")]
public class RulesTests
{
    public RulesTests(BootedPhone phone) => phone.Reset();

    /// <summary>Every answer goes through this before it is parsed; anything else is "Invalid Json".</summary>
    [Fact]
    public void OnlyObjectOrArrayTextCountsAsJson()
    {
        Assert.True("{\"Errors\":[]}".IsValidJson());
        Assert.True("[{\"Key\":\"a\"}]".IsValidJson());
        Assert.False(((string)null).IsValidJson());
        Assert.False("".IsValidJson());
        Assert.False("<html><body>Bad Gateway</body></html>".IsValidJson());
        Assert.False("{\"Errors\":[]".IsValidJson());
        Assert.False("[1}".IsValidJson());
    }

    /// <summary>Login, Home, Incident and My Default Location send a user back to sign in when this says no.</summary>
    [Fact]
    public void AccessTokenIsValidOnlyForItsUserAndLicenceUntilItExpires()
    {
        var common = new CommonFunctionality(Application.Context);
        static AccessTokenResponseModel Token(string user, int minutes) => new AccessTokenResponseModel
        {
            username = user,
            customerLicenseId = "DEMO1",
            expires = DateTime.UtcNow.AddMinutes(minutes).ToString("R")
        };

        Assert.False(common.IsValidAccessToken("alice", "DEMO1"));
        Constants.AccessTokenResponseModel = new List<AccessTokenResponseModel> { Token("Alice", 5) };
        Assert.True(common.IsValidAccessToken("alice", "DEMO1"));
        Assert.False(common.IsValidAccessToken("alice", "ONPREM1"));
        Assert.False(common.IsValidAccessToken("bob", "DEMO1"));
        Constants.AccessTokenResponseModel = new List<AccessTokenResponseModel> { Token("alice", -5) };
        Assert.False(common.IsValidAccessToken("alice", "DEMO1"));
    }

    /// <summary>
    /// The event screen's location and date labels name the event type; other labels show the
    /// text alone; a key without a text leaves the label as it was.
    /// </summary>
    [Fact]
    public void LabelTextsNameTheEventOnlyForLocationAndDate()
    {
        Constants.LangStrings = DefaultLanguageStrings.LangStrings;
        var labels = HostDevice.Phone.Ui.Call(() =>
        {
            var styles = new UIStyles();
            string Label(string key)
            {
                var label = new TextView(Application.Context) { Text = "as laid out" };
                styles.AddLangStringsToLabel(key, label, true, "Injury");
                return label.Text;
            }
            return new[] { Label("MobileApp:Location"), Label("MobileApp:Date:and:Time"), Label("MobileApp:People:Involved"), Label("MobileApp:No:Such:Key") };
        });
        Assert.Equal(new[] { "Location of Injury", "Date and Time of Injury", "People Involved", "as laid out" }, labels);
    }

    /// <summary>
    /// Login's idle session closes Login (and so the app) only while Login is in front: a screen
    /// opened over it keeps its own time-out.
    /// </summary>
    [Fact]
    public void LoginSessionDoesNotEndTheAppFromBehindAnotherScreen()
    {
        var session = SessionManager.Instance;
        var duration = session.SessionDuration;
        try
        {
            session.SessionDuration = TimeSpan.FromMilliseconds(200);
            Assert.Contains("== ForgotPassword ==", HostDevice.Shell.Execute("tap forgotpassword"));
            Thread.Sleep(500);
            Assert.Contains("== ForgotPassword ==", HostDevice.Shell.Screen());
            Assert.Contains("== SYDALIX ==", HostDevice.Shell.Execute("back"));
        }
        finally
        {
            session.SessionDuration = duration;
        }
    }
}
