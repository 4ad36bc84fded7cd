using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using SYDALIXShared.Services;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SYDALIX.Tests;

/// <summary>The repository's folders and built programs.</summary>
static class Repo
{
    public static readonly string Root = Find();
    static string Find()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "SYDALIX.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
    static string Config => AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
    public static string Program(string project, string dll) => Path.Combine(Root, "stubs", project, "bin", Config, "net10.0", dll);
    public static string NewFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "sydalix-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }
}

/// <summary>The MSA server stand-in, started on a free loopback port with its own data folder.</summary>
sealed class Server : IDisposable
{
    readonly Process process;
    public readonly string DataDir = Repo.NewFolder();
    public readonly int Port;
    public string BaseUri => $"http://127.0.0.1:{Port}/msa/";

    public Server()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        process = Process.Start(new ProcessStartInfo("dotnet")
        {
            ArgumentList = { Repo.Program("msa", "MsaServer.dll"), "--urls", $"http://127.0.0.1:{Port}", "--data", DataDir },
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        });
        process.OutputDataReceived += (_, _) => { };
        process.ErrorDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        for (int i = 0; i < 200; i++)
        {
            try { using var c = new TcpClient("127.0.0.1", Port); return; }
            catch (SocketException) { Thread.Sleep(50); }
        }
        throw new Exception("the MSA stand-in did not start");
    }

    public string File(string relative) => Path.Combine(DataDir, relative);

    public void Dispose()
    {
        try { process.Kill(true); process.WaitForExit(); } catch (InvalidOperationException) { }
    }
}

/// <summary>The app on the device stand-in: commands in, the printed screen back.</summary>
sealed class Device : IDisposable
{
    readonly Process process;
    public readonly string DataDir;
    public string Screen { get; private set; }

    public Device(Server server, string dataDir = null)
    {
        DataDir = dataDir ?? Repo.NewFolder();
        var start = new ProcessStartInfo("dotnet")
        {
            ArgumentList = { Repo.Program("device", "device.dll"), "--data", DataDir },
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["MSA_BASE_URI"] = server.BaseUri;
        process = Process.Start(start);
        process.ErrorDataReceived += (_, _) => { };
        process.BeginErrorReadLine();
        Screen = Read();
    }

    string Read()
    {
        var lines = new List<string>();
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null && line != "")
            lines.Add(line);
        return string.Join("\n", lines);
    }

    /// <summary>Signs in from the Login screen and returns the screen after it.</summary>
    public string LogIn(string password = "Passw0rd1", string user = "alice", string licence = "DEMO1")
    {
        Do("type usernameEt " + user);
        Do("type passwordEt " + password);
        Do("type customerlicspinnertv " + licence);
        return Do("tap loginbuttonenabled");
    }

    /// <summary>Rows of a table in the phone's database.</summary>
    public int Rows(string table)
    {
        var file = Directory.GetFiles(DataDir, "SYDALIX.db3", SearchOption.AllDirectories).Single();
        using var db = new SQLite.SQLiteConnection(file);
        return db.ExecuteScalar<int>("select count(*) from " + table);
    }

    /// <summary>Types one command, as a user would, and returns the screen after it.</summary>
    public string Do(string command)
    {
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
        return Screen = Read();
    }

    public void Dispose()
    {
        try
        {
            process.StandardInput.WriteLine("quit");
            if (!process.WaitForExit(5000)) process.Kill(true);
        }
        catch (Exception) { }
    }
}

/// <summary>
/// The app's own code in the test process: one phone, booted once as on a first start (Login
/// opens) with its storage in a new folder, shared by the tests of the "phone" collection.
/// </summary>
public sealed class BootedPhone
{
    public BootedPhone()
    {
        var dir = Repo.NewFolder();
        // The app's personal folder, where SQLiteHelper keeps the database, inside the phone's folder.
        Environment.SetEnvironmentVariable("HOME", dir);
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create));
        HostDevice.Phone.Boot(typeof(Login).Assembly, dir);
    }

    /// <summary>Nobody signed in, as after a start: the values sign-in fills are empty again.</summary>
    public void Reset()
    {
        Constants.UserName = Constants.CustomerLicenseId = Constants.AccessToken = null;
        Constants.AccessTokenResponseModel = null;
        Constants.EventsType = null;
    }
}

[CollectionDefinition("phone")]
public class PhoneCollection : ICollectionFixture<BootedPhone> { }
