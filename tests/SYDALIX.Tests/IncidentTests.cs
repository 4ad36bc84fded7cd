/*
 * Drives a simulated phone through the incident form with text commands, then checks what the
 * server stored on disk. Each received report is one folder holding incident.json, meta.json and
 * photos numbered from 1.jpg upward. Test photos are generated JPEGs, some carrying an EXIF
 * orientation, so the stored pixel size shows whether the rotation was applied. Each test makes
 * and disposes its own Server and Device. The static helpers fill date, time and photo in a fixed
 * order and poll the server folder while the background upload empties the offline queue.
 */
using SkiaSharp;

namespace SYDALIX.Tests;

/// <summary>Jobs 6 and 7: reporting an event online and offline.</summary>
public class IncidentTests
{
    /// <summary>
    /// One folder serves the whole class, so every test gives its photos distinct file names to
    /// keep them apart.
    /// </summary>
    static readonly string Photos = Repo.NewFolder();

    /// <summary>A plain JPEG; an orientation other than 0 goes into an EXIF block, as a phone camera writes it.</summary>
    static string Photo(string name, int width, int height, int orientation = 0)
    {
        using var bitmap = new SKBitmap(width, height);
        using (var canvas = new SKCanvas(bitmap)) canvas.Clear(SKColors.SkyBlue);
        // The bitmap is one flat colour; only its width and height matter to the assertions.
        var jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray();
        if (orientation != 0)
        {
            // APP1 after the start marker: "Exif", a big-endian TIFF header, one entry: Orientation (0x0112, SHORT).
            byte[] exif = { 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0,
                (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8, 0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, (byte)orientation, 0, 0, 0, 0, 0, 0 };
            // The segment is spliced in right after the first two bytes, ahead of the encoder's
            // own segments; with orientation 0 the encoder output is written as it is.
            jpeg = [.. jpeg[..2], .. exif, .. jpeg[2..]];
        }
        var file = Path.Combine(Photos, name);
        File.WriteAllBytes(file, jpeg);
        return file;
    }

    /// <summary>
    /// Reads only the header as "WxH". codec.Info is the encoded size, so a stored 480x640 for the
    /// 640x480 source tagged with orientation 6 means the pixels themselves were turned.
    /// </summary>
    static string Size(string file)
    {
        using var codec = SKCodec.Create(file);
        return codec.Info.Width + "x" + codec.Info.Height;
    }

    /// <summary>
    /// dataDir lets a second Device reuse the storage of an earlier one, as the round-after-round
    /// test does; null gives the Device its own.
    /// </summary>
    static Device LogIn(Server server, string dataDir = null)
    {
        var phone = new Device(server, dataDir);
        phone.LogIn();
        return phone;
    }

    /// <summary>The date and time through their pickers.</summary>
    static void DateAndTime(Device phone)
    {
        phone.Do("tap Dateinput");
        phone.Do("date 2026-04-02");
        phone.Do("tap displaytime");
        phone.Do("time 07:30");
    }

    /// <summary>Date, time and a photo from the gallery through the image editor.</summary>
    static void Fill(Device phone, string photo)
    {
        DateAndTime(phone);
        phone.Do("tap galleryorlibrary");
        phone.Do("pick " + photo);
        phone.Do("tap OK");
        phone.Do("tap Save");
    }

    /// <summary>
    /// Each subfolder is one received report, sorted by name; an empty array covers the time before
    /// anything has arrived.
    /// </summary>
    static string[] Incidents(Server server) =>
        Directory.Exists(server.File("incidents")) ? Directory.GetDirectories(server.File("incidents")).Order().ToArray() : [];

    /// <summary>Rows left in the phone's offline queue (incidents and their files).</summary>
    static int Queued(Device phone) => phone.Rows("Incident") + phone.Rows("IncidentFile");

    /// <summary>Lets the background upload run until it has sent count incidents with a file each and emptied the queue.</summary>
    static void AwaitUpload(Server server, Device phone, int count)
    {
        // Polls up to 100 times at 200 ms, about 20 s, and returns silently on timeout so the
        // following asserts report the failure. A folder alone is not enough, because the incident
        // and its file are queued as separate rows.
        for (int i = 0; i < 100; i++)
        {
            var sent = Incidents(server);
            if (sent.Length == count && sent.All(d => File.Exists(Path.Combine(d, "1.jpg"))) && Queued(phone) == 0) return;
            Thread.Sleep(200);
        }
    }

    [Fact]
    public void OnlineReportReachesTheServerWithItsPeopleAndPhotos()
    {
        using var server = new Server();
        using var phone = LogIn(server);
        phone.Do("tap settingsbutton");
        phone.Do("tap mydefaultlocationselection");
        phone.Do("item locationlist 2");
        phone.Do("tap settingsbackbutton1");
        // List entry 1 is the event type that reaches the server as INJURY.
        var form = phone.Do("item incidentlist 1");
        // Default location entry 2, chosen in settings, preselects entry 2 in the new form and is
        // sent as location id 12.
        Assert.Contains("locationdropdown Spinner selected 2 ", form);
        phone.Do("tap Dateinput");
        phone.Do("date 2026-03-14");
        phone.Do("tap displaytime");
        phone.Do("time 09:45");
        foreach (var name in new[] { "Carol Jones", "Dan Smith", "Eve Wrong" })
        {
            phone.Do("type pplname " + name);
            phone.Do("tap addbutton");
        }
        // delete#2 removes the third name added, Eve Wrong, so only two people are sent.
        phone.Do("tap delete#2");
        phone.Do("type descriptiontext Oil spill near bay 3");
        phone.Do("tap galleryorlibrary");
        // The pick opens the image editor, recognised by the title line it shows.
        var editor = phone.Do("pick " + Photo("turned.jpg", 640, 480, orientation: 6));
        Assert.Contains("title: Syncfusion License", editor);
        phone.Do("tap OK");
        phone.Do("tap Save");
        phone.Do("tap camera");
        phone.Do("camera " + Photo("camera.jpg", 800, 600));
        phone.Do("tap OK");
        phone.Do("tap Save");
        phone.Do("tap galleryorlibrary");
        phone.Do("pick " + Photo("extra.jpg", 300, 200));
        phone.Do("tap OK");
        phone.Do("tap Save");
        // After confirmation the third photo is removed; photoedit#1 then reopens the camera
        // photo, and saving it again must not add a copy.
        phone.Do("tap photodelete#2");
        phone.Do("tap Yes");
        phone.Do("tap photoedit#1");
        phone.Do("tap OK");
        var strip = phone.Do("tap Save");
        Assert.Contains("ImageViewData RecyclerView 2 items", strip);
        // The first photo shows as 480x640, so the editor turned it before it entered the strip.
        Assert.Contains("photoimage#0 ImageView (picture 480x640)", strip);

        var done = phone.Do("tap submitincidentdonebtn");
        Assert.Contains("message: Your submission was successful.", done);
        Assert.Contains("log: analytics hit: category=Success action=SubmitIncidentOnline", done);
        var incident = Assert.Single(Incidents(server));
        var json = File.ReadAllText(Path.Combine(incident, "incident.json"));
        Assert.Contains("\"eventTypeKey\":\"INJURY\"", json);
        Assert.Contains("\"description\":\"Oil spill near bay 3\"", json);
        Assert.Contains("\"occurrenceDateTime\":\"2026-03-14T09:45:00\"", json);
        Assert.Contains("{\"fullName\":\"Carol Jones\"},{\"fullName\":\"Dan Smith\"}]", json);
        Assert.DoesNotContain("Eve Wrong", json);
        Assert.Contains("\"id\":12,\"name\":\"Warehouse\"", json);
        // Files are numbered in strip order, and the deleted third photo leaves no 3.jpg.
        Assert.Equal("480x640", Size(Path.Combine(incident, "1.jpg")));
        Assert.Equal("800x600", Size(Path.Combine(incident, "2.jpg")));
        Assert.False(File.Exists(Path.Combine(incident, "3.jpg")));
    }

    [Fact]
    public void SubmittingWithoutDateAndTimeAsksForThem()
    {
        using var server = new Server();
        using var phone = LogIn(server);
        phone.Do("item incidentlist 2");
        Assert.Contains("message: Please complete Date and Time of Near Miss to proceed", phone.Do("tap submitincidentdonebtn"));
        phone.Do("tap OK");
        phone.Do("tap Dateinput");
        phone.Do("date 2026-03-14");
        // A date alone is still refused: both date and time are needed before anything is sent.
        Assert.Contains("message: Please complete Date and Time of Near Miss to proceed", phone.Do("tap submitincidentdonebtn"));
        Assert.Empty(Incidents(server));
    }

    [Fact]
    public void SubmittingWithoutDescriptionOrPeopleAsksFirst()
    {
        using var server = new Server();
        using var phone = LogIn(server);
        phone.Do("item incidentlist 0");
        DateAndTime(phone);
        Assert.Contains("message: You have not entered Description, People Involved. Do you want to proceed?", phone.Do("tap submitincidentdonebtn"));
        // Cancel keeps the form open and sends nothing.
        phone.Do("tap Cancel");
        Assert.Empty(Incidents(server));
        phone.Do("type pplname Gina Ross");
        phone.Do("tap addbutton");
        Assert.Contains("message: You have not entered Description. Do you want to proceed?", phone.Do("tap submitincidentdonebtn"));
        // Yes sends the report with an empty description.
        Assert.Contains("message: Your submission was successful.", phone.Do("tap Yes"));
        var json = File.ReadAllText(Path.Combine(Assert.Single(Incidents(server)), "incident.json"));
        Assert.Contains("\"description\":\"\"", json);
        Assert.Contains("{\"fullName\":\"Gina Ross\"}", json);

        // With neither, going on sends the report and leaves no progress spinner behind.
        phone.Do("tap OK");
        phone.Do("item incidentlist 1");
        DateAndTime(phone);
        phone.Do("tap submitincidentdonebtn");
        var sent = phone.Do("tap Yes");
        Assert.Contains("message: Your submission was successful.", sent);
        Assert.DoesNotContain("--- progress ---", sent);
    }

    [Fact]
    public void MoreThanTenPhotosAreRefused()
    {
        using var server = new Server();
        using var phone = LogIn(server);
        phone.Do("item incidentlist 0");
        DateAndTime(phone);
        phone.Do("tap galleryorlibrary");
        var photos = Enumerable.Range(1, 11).Select(i => Photo($"many{i}.jpg", 64, 48));
        // Eleven paths in one pick leave ten photos in the strip.
        var picked = phone.Do("pick " + string.Join(" ", photos));
        Assert.Contains("toast: only 10 images allowed", picked);
        Assert.Contains("ImageViewData RecyclerView 10 items", picked);
        phone.Do("tap camera");
        phone.Do("camera " + Photo("eleventh.jpg", 64, 48));
        phone.Do("tap OK");
        // The camera photo is refused on Save because the strip is already full.
        var refused = phone.Do("tap Save");
        Assert.Contains("toast: only 10 images allowed", refused);
        Assert.Contains("ImageViewData RecyclerView 10 items", refused);
        Assert.Empty(Incidents(server));
    }

    [Fact]
    public void DeletingTheOnlyPhotoSendsTheReportWithoutFiles()
    {
        using var server = new Server();
        using var phone = LogIn(server);
        phone.Do("item incidentlist 0");
        phone.Do("type pplname Hal Moss");
        phone.Do("tap addbutton");
        phone.Do("type descriptiontext Loose cable");
        Fill(phone, Photo("only.jpg", 320, 240));
        phone.Do("tap photodelete");
        Assert.Contains("dummytext TextView \"No files attached\"", phone.Do("tap Yes"));
        // With a person and a description present, submitting goes straight to success without the
        // confirmation prompt.
        Assert.Contains("message: Your submission was successful.", phone.Do("tap submitincidentdonebtn"));
        var incident = Assert.Single(Incidents(server));
        Assert.Equal(["incident.json", "meta.json"], Directory.GetFiles(incident).Select(Path.GetFileName).Order());
    }

    [Fact]
    public void OfflineReportIsSentWhenTheNetworkReturns()
    {
        using var server = new Server();
        using var phone = LogIn(server);
        phone.Do("item incidentlist 3");
        phone.Do("net off");
        phone.Do("item locationdropdown 4");
        phone.Do("type pplname Frank Lee");
        phone.Do("tap addbutton");
        phone.Do("type descriptiontext Forklift scraped the rack");
        // Orientation 3 turns the picture half round, so the stored size stays 300x200.
        Fill(phone, Photo("upside.jpg", 300, 200, orientation: 3));
        var queued = phone.Do("tap submitincidentdonebtn");
        Assert.Contains("message: Your event will be submitted when you are online.", queued);
        Assert.DoesNotContain("--- progress ---", queued);
        Assert.Contains("== Home ==", phone.Do("tap OK"));
        // One incident row plus one file row.
        Assert.Equal(2, Queued(phone));
        Assert.Empty(Incidents(server));

        phone.Do("net on");
        // Turning the network back on is what starts the upload; nothing else is tapped.
        AwaitUpload(server, phone, 1);
        var incident = Assert.Single(Incidents(server));
        var json = File.ReadAllText(Path.Combine(incident, "incident.json"));
        Assert.Contains("\"description\":\"Forklift scraped the rack\"", json);
        Assert.Contains("\"occurrenceDateTime\":\"2026-04-02T07:30:00\"", json);
        Assert.Contains("\"id\":21,\"name\":\"Assembly Line\"", json);
        Assert.Equal("300x200", Size(Path.Combine(incident, "1.jpg")));
        Assert.Equal(0, Queued(phone));
    }

    [Fact]
    public void ReportsQueuedAfterAnOfflineLoginAreSentRoundAfterRound()
    {
        using var server = new Server();
        string dataDir;
        // The first device logs in online and is disposed; the second, on the same data folder,
        // then logs in with the network off using what the first stored.
        using (var first = LogIn(server)) dataDir = first.DataDir;
        using var phone = new Device(server, dataDir);
        phone.Do("net off");
        Assert.Contains("== Home ==", phone.LogIn());
        phone.Do("item incidentlist 0");
        phone.Do("type descriptiontext First");
        Fill(phone, Photo("wide.jpg", 400, 100));
        phone.Do("tap galleryorlibrary");
        phone.Do("pick " + Photo("tall.jpg", 100, 400));
        phone.Do("tap OK");
        phone.Do("tap Save");
        phone.Do("tap submitincidentdonebtn");
        // Only a description was typed, so the prompt about missing people needs Yes before the
        // report is queued.
        Assert.Contains("message: Your event will be submitted when you are online.", phone.Do("tap Yes"));
        phone.Do("tap OK");
        // One incident and two photos make three rows.
        Assert.Equal(3, Queued(phone));
        phone.Do("net on");
        AwaitUpload(server, phone, 1);
        Assert.Equal(0, Queued(phone));

        // The second round starts only after the first queue has emptied, so sent[0] is the report
        // described First.
        phone.Do("net off");
        phone.Do("item incidentlist 1");
        phone.Do("type descriptiontext Second");
        Fill(phone, Photo("square.jpg", 200, 200));
        phone.Do("tap submitincidentdonebtn");
        phone.Do("tap Yes");
        phone.Do("tap OK");
        phone.Do("net on");
        AwaitUpload(server, phone, 2);
        var sent = Incidents(server);
        Assert.Equal(2, sent.Length);
        Assert.Contains("\"description\":\"First\"", File.ReadAllText(Path.Combine(sent[0], "incident.json")));
        // Photos keep their pick order, and sizes are unchanged without an orientation tag.
        Assert.Equal("400x100", Size(Path.Combine(sent[0], "1.jpg")));
        Assert.Equal("100x400", Size(Path.Combine(sent[0], "2.jpg")));
        Assert.Contains("\"description\":\"Second\"", File.ReadAllText(Path.Combine(sent[1], "incident.json")));
        Assert.Equal("200x200", Size(Path.Combine(sent[1], "1.jpg")));
        Assert.False(File.Exists(Path.Combine(sent[1], "2.jpg")));
        Assert.Equal(0, Queued(phone));
    }

    [Fact]
    public void ReportsQueuedByTwoUsersAreSentEachUnderItsOwnUser()
    {
        using var server = new Server();
        using var phone = new Device(server);
        // Both sign in online once, so the phone keeps their passwords for the background upload.
        var users = new[] { ("alice", "Passw0rd1", "DEMO1"), ("dave", "Passw0rd2", "ONPREM1") };
        foreach (var (user, password, licence) in users)
        {
            // Passwords, user names and licence IDs are positional; dave uses a second licence.
            phone.LogIn(password, user, licence);
            phone.Do("tap logoutbtn");
            phone.Do("tap OK");
        }
        phone.Do("net off");
        foreach (var (user, password, licence) in users)
        {
            phone.LogIn(password, user, licence);
            phone.Do("item incidentlist 0");
            phone.Do("type descriptiontext By " + user);
            DateAndTime(phone);
            phone.Do("tap submitincidentdonebtn");
            phone.Do("tap Yes");
            phone.Do("tap OK");
            phone.Do("tap logoutbtn");
            phone.Do("tap OK");
        }

        phone.Do("net on");
        // No photos are attached, so only the folder count is polled, with the same 100 tries of
        // 200 ms.
        for (int i = 0; i < 100 && Incidents(server).Length < 2; i++) Thread.Sleep(200);
        var sent = Incidents(server);
        Assert.Equal(2, sent.Length);
        foreach (var incident in sent)
        {
            // Each report is matched to its user through the description typed for it.
            var user = File.ReadAllText(Path.Combine(incident, "incident.json")).Contains("By alice") ? "alice" : "dave";
            Assert.Contains($"\"SubmittedBy\": \"{user}\"", File.ReadAllText(Path.Combine(incident, "meta.json")));
        }
    }

    [Fact]
    public void QueuedReportWaitsWhileTheServerCannotBeReached()
    {
        using var server = new Server();
        using var phone = LogIn(server);
        phone.Do("item incidentlist 0");
        phone.Do("net off");
        phone.Do("type descriptiontext Waiting");
        DateAndTime(phone);
        phone.Do("tap submitincidentdonebtn");
        phone.Do("tap Yes");
        // Disposing the server before the network returns leaves the upload nothing to reach.
        server.Dispose();
        phone.Do("net on");
        var home = phone.Do("tap OK");
        Assert.Contains("== Home ==", home);
        Assert.DoesNotContain("--- progress ---", home);
        // The report stays as one Incident row; no photo was attached, so there is no IncidentFile
        // row.
        Assert.Equal(1, phone.Rows("Incident"));
    }
}
