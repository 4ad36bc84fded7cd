using SYDALIXShared;
using SYDALIXShared.Models;
using SYDALIXShared.Services;

namespace SYDALIX.Tests;

/// <summary>Job 12: which server a licence's requests go to.</summary>
[Collection("phone")]
public class ServerAddressTests
{
    public ServerAddressTests(BootedPhone phone) => phone.Reset();

    /// <summary>
    /// A licence with an on-premise row is sent to that server, any other licence to the default;
    /// the sign-in call goes to the server's root, without the "msa/" of the base address.
    /// </summary>
    [Fact]
    public void OnPremiseLicenceSignsInAtItsOwnServer()
    {
        using var server = new Server();
        new AdvancedSettingsViewModel().InsertOnPremise(new OnPremiseMSA { CustomerLicenseId = "ONPREM1", OnPremiseMSADomain = server.BaseUri });
        Assert.Equal(server.BaseUri, "ONPREM1".GetMSABaseURL());
        Assert.Equal(AppSettings.BaseURI, "DEMO1".GetMSABaseURL());

        Constants.CustomerLicenseId = "ONPREM1";
        var answer = new LoginUserViewModel { UserName = "dave", Password = "Passw0rd2" }.Login();
        Assert.False(string.IsNullOrEmpty(answer.access_token));
        Assert.Contains(" POST /loginuser 200", File.ReadAllText(server.File("requests.log")));
    }
}
