namespace SYDALIX.Tests;

/// <summary>Jobs 1 and 4: first start and online login.</summary>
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
    public void OnlineLoginShowsTheLicencesEventTypes()
    {
        using var server = new Server();
        using var phone = new Device(server);
        phone.Do("type usernameEt alice");
        phone.Do("type passwordEt Passw0rd1");
        phone.Do("type customerlicspinnertv DEMO1");
        var home = phone.Do("tap loginbuttonenabled");
        Assert.Contains("== Home ==", home);
        Assert.Contains("label#0 TextView \"Hazard Observation\"", home);
        Assert.Contains("label#3 TextView \"Property Damage\"", home);
        Assert.Contains("analytics hit: category=OnlineLogin action=Successful", home);
    }
}
