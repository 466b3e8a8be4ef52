/*
 * Drives the real app through AppConsole. Each start uses a fresh temporary root whose
 * preferences.json is seeded first. The test sends text commands (tap, select, type, drag), waits
 * for printed lines and reads the printed view tree. The shared server fixture issues sessions and
 * answers gateway calls; two tests start their own server instances on a fixed port to act out a
 * server restart. After the app exits with code 0, results are checked in printed lines, the
 * stored preferences, the SQLite database, a folder on disk and direct gateway answers. Two tests
 * build view models and a popup in process instead.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using ObreTo.Models;
using ObreTo.ViewModels;
using Xunit;
using static ObreTo.Tests.AppConsole;

namespace ObreTo.Tests;

/// <summary>
/// Jobs B1-B4 (log in, auto log-in, log out and the session check, the paid check) and D1-D4 (the my-list panel:
/// reserved queue, favourites, recent songs, recordings), run through the real start against the stand-in server;
/// then the rules they rest on: the queue's priority order, the login gate, a session the server refuses, the
/// protected default folder and a stored session that does not decrypt.
/// </summary>
public class AccountTests : IClassFixture<StandInServer>
{
    /// <summary>
    /// Parsed once from data.json next to the test assembly. It is the same file passed to
    /// Server.Program.Start, so song numbers and titles read here match what the server serves.
    /// </summary>
    static readonly JsonNode Data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
    /// <summary>
    /// One server per test class through IClassFixture, shared by every test here that does not
    /// start its own.
    /// </summary>
    readonly StandInServer server;

    public AccountTests(StandInServer server) => this.server = server;

    /// <summary>The real start in a new root whose preferences hold <paramref name="preferences"/> (the notice already seen today).</summary>
    static AppConsole Start(string baseUrl, Dictionary<string, object> preferences = null)
    {
        // A new directory per start, so preferences, database and log files never carry over
        // between tests.
        var root = Directory.CreateTempSubdirectory("obreto-account").FullName;
        preferences ??= new();
        // Set after the caller's values, so it overrides any CheckNotice a caller passes.
        preferences["CheckNotice"] = DateTime.Now;
        var data = Directory.CreateDirectory(Path.Combine(root, "home", "data")).FullName;
        // The file holds one object whose "" key maps to the preference values. Preference reads
        // back through the same "" key.
        File.WriteAllText(Path.Combine(data, "preferences.json"), JsonSerializer.Serialize(new Dictionary<string, object> { [""] = preferences }));
        // If the main page never shows, Started ends the app before the assertion failure
        // propagates.
        return Started(new AppConsole(root, baseUrl), app => Assert.True(app.WaitFor("[window 1] page: MainPage")));
    }

    /// <summary>The real start signed in from a stored session, once the nickname shows.</summary>
    static AppConsole SignedIn(string baseUrl, string session) =>
        Started(Start(baseUrl, new() { ["SESSION"] = StringCipher.Encrypt(session) }), app => ShowWhen(app, "Label \"노래손님"));

    /// <summary>The app once <paramref name="ready"/> passes; ended when it fails, so that no app outlives its test.</summary>
    static AppConsole Started(AppConsole app, Action<AppConsole> ready)
    {
        try
        {
            // Any exception here, including a failed assertion, reaches the catch below.
            ready(app);
            return app;
        }
        catch
        {
            // The app is disposed before rethrowing; a bare throw keeps the original stack trace.
            app.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Read from disk after the app has written it. A missing key gives null through ?., while a
    /// key holding a non-string value throws in GetValue.
    /// </summary>
    static string Preference(AppConsole app, string key) =>
        JsonNode.Parse(File.ReadAllText(Path.Combine(app.Root, "home", "data", "preferences.json")))[""][key]?.GetValue<string>();

    /// <summary>The lines "[n] ..." printed under the list line that starts with <paramref name="list"/>.</summary>
    static List<string> Items(List<string> shown, string list) =>
        shown.SkipWhile(l => !l.StartsWith(list)).Skip(1).TakeWhile(l => l.StartsWith('[')).ToList();

    /// <summary>The title in a song list's item line, e.g. `[1] "81001" "창가의 빗소리" "이가을"`.</summary>
    static string TitleOf(string line) => line.Split('"')[3];

    /// <summary>The title in a one-label item line, e.g. `[1] "창가의 빗소리"`.</summary>
    static string LabelOf(string line) => line.Split('"')[1];

    /// <summary>A gateway call as the app makes it; the answer's Result.</summary>
    static JsonNode Gateway(string baseUrl, string session, string spec, string more = "")
    {
        using var http = new HttpClient();
        // The body is built by interpolation, so session and spec must contain no quotes. Any
        // extra field in more must start with a comma, for example ,"pro":"81001".
        var json = $"{{\"specId\":\"{spec}\",\"sessId\":\"{session}\"{more}}}";
        // .Result blocks until the POST finishes, which keeps the helper synchronous for the test
        // body.
        var answer = http.PostAsync(baseUrl + "/ProcessPcGateway.tjc", new StringContent(json, Encoding.UTF8, "application/json")).Result;
        return JsonNode.Parse(answer.Content.ReadAsStringAsync().Result)["Result"];
    }

    /// <summary>A 16-bit mono WAV of silence, as a voice recording is saved.</summary>
    static void Wav(string path, int samples = 8000)
    {
        using var w = new BinaryWriter(File.Create(path));
        // The RIFF size is 36 header bytes after it plus the data. With the default of 8000
        // samples, that is 36 + 16000 = 16036.
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        // The fmt chunk: length 16, PCM format 1, one channel, 8000 Hz, a byte rate of 16000 (8000
        // × 2 bytes), block align 2, 16 bits per sample.
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
        // Data length samples × 2, filled with zero bytes, so the default is one second of
        // silence.
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(samples * 2); w.Write(new byte[samples * 2]);
    }

    [Fact]
    public void LogIn_ThroughThePortal_ShowsPeriodNicknameTicketAndStoresTheSessionEncrypted()
    {
        // Start begins logged out; the session only comes from the login popup.
        using var app = Start(server.BaseUrl);

        // The login popup must close on its own as the portal login completes; only then is the
        // ticket label awaited.
        app.Send("tap btnLogin");
        Assert.True(app.WaitFor("[popup] closed: TJLoginDlg"));
        var shown = ShowWhen(app, "Label #lbTicket \"0\"");
        var lists = ShowWhen(app, "Label \"나의 애창곡(0)\"", "tap btnFavoriteSele");
        Assert.Equal(0, app.Exit());

        // The app's output is the only place the issued session shows in clear, so it is taken
        // from the first sessId= match.
        var session = Regex.Match(string.Join("\n", app.Output), @"sessId=([\w-]+)").Groups[1].Value;
        Assert.Contains("Label \"이용권이 없습니다\"", shown);
        Assert.Contains(shown, l => l.StartsWith("Label \"노래손님"));
        Assert.DoesNotContain("Button \"로그인\"", shown);
        Assert.Contains("SfListView #lvRecommand [10 items]", lists);
        // The stored value must differ from the raw session yet decrypt back to it with
        // StringCipher.
        Assert.NotEqual(session, Preference(app, "SESSION"));
        Assert.Equal(session, StringCipher.Decrypt(Preference(app, "SESSION")));
        // The AI cache call (spec 398) went out with the Windows version.
        var log = File.ReadAllText(Directory.GetFiles(app.Root, "log.txt", SearchOption.AllDirectories).Single());
        // Single also requires exactly one log.txt under the root.
        Assert.Contains($"{{\"specId\":\"398\",\"sessId\":\"{session}\",\"os\":\"Windows 10.0.19045\"", log);
    }

    [Fact]
    public void AutoLogIn_AtTheNextStart_UsesTheStoredSessionThatTheServerKeptOverARestart()
    {
        // The server keeps its sessions in the state file that start.sh names: a favourite song outlasts a restart.
        var state = Path.Combine(Directory.CreateTempSubdirectory("obreto-state").FullName, "server-state.json");
        // Port 0 lets the system choose a free port. The third argument is the state file the
        // server keeps its sessions in.
        string[] args = { "0", Path.Combine(AppContext.BaseDirectory, "data.json"), state };
        var first = Server.Program.Start(args);
        var url = first.Urls.First();
        // The session is issued by the fixture on this first instance's URL.
        var session = server.NewSession(url);
        Gateway(url, session, "299");
        // The first folder's Seq comes from a 202 call, then song 81001 is added to that folder
        // with flag ADD, giving state that must survive the restart.
        Gateway(url, session, "205", $",\"fsSeq\":\"{Gateway(url, session, "202")[0][0]["Seq"]}\",\"pro\":\"81001\",\"flag\":\"ADD\"");
        // The first instance is stopped before the second starts, so the port is free and the
        // state file has been written.
        first.StopAsync().Wait();
        // The same port is reused so that the URL the app is given stays valid.
        args[0] = new Uri(url).Port.ToString();
        var second = Server.Program.Start(args);
        try
        {
            // The app only starts after the restart, so a working auto log-in proves the session
            // came back from the state file.
            using var app = SignedIn(url, session);
            var shown = ShowWhen(app, "SfListView #lvRecommand [10 items]");
            var favourites = ShowWhen(app, "Label \"나의 애창곡(1)\"", "tap btnFavoriteSele");
            Assert.Equal(0, app.Exit());

            Assert.Contains("Label #lbTicket \"0\"", shown);
            Assert.DoesNotContain("Button \"로그인\"", shown);
            Assert.DoesNotContain(app.Output, l => l.Contains("opened: TJLoginDlg"));
            // The one favourite shown must be the song added before the restart.
            Assert.Equal("창가의 빗소리", LabelOf(Items(favourites, "SfListView #cvFavoriteSongs").Single()));
        }
        finally
        {
            // Stops the second instance even when an assertion fails.
            second.StopAsync().Wait();
        }
    }

    [Fact]
    public void LogOut_AfterTheConfirmPopup_ClearsTheSessionAndTheReservedQueue()
    {
        using var app = SignedIn(server.BaseUrl, server.NewSession());
        // One recommended song is reserved first, so the test can show that logging out empties
        // the queue.
        app.Send("select lvRecommand 0");
        ShowWhen(app, "SfListView #cvReserved [1 items]", "tap 예약");

        // Both commands go in one send; the confirm popup must appear before anything is cleared.
        var asked = ShowWhen(app, "SfPopup #sfPopupMessage", "tap btnMenu\ntap menuLogout");
        var shown = ShowWhen(app, "Button \"로그인\"", "tap 확인");
        Assert.Equal(0, app.Exit());

        Assert.Contains("Label \"로그아웃 하시겠습니까?\"", asked);
        Assert.Contains("Label #lbTicket \"-\"", shown);
        Assert.Contains("SfListView #cvReserved [0 items]", shown);
        // Logging out leaves the key in place with an empty string rather than removing it.
        Assert.Equal("", Preference(app, "SESSION"));
        // The database is opened only after exit, so it shows what the app left in SongInfoLocal.
        using var db = new SQLite.SQLiteConnection(Path.Combine(app.Root, "home", "data", "ObreTo.db3"));
        Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM SongInfoLocal"));
    }

    [Fact]
    public void PaidCheck_AnUnpaidUserWhoPlays_GetsTheNeedPaidPopupThatLinksToTheShop()
    {
        // A new session holds no ticket, which is what makes playback ask for payment.
        var session = server.NewSession();
        using var app = SignedIn(server.BaseUrl, session);
        app.Send("select lvRecommand 0");
        // Opens the player for the selected song; the play button inside it triggers the paid
        // check.
        ShowWhen(app, "PlayerView #MainPlayer", "tap 시작");

        var shown = ShowWhen(app, "SfPopup #sfPopupNeedPaid", "tap btnPlay");
        // The shop button must hand the session to the launcher as accessSessId.
        app.Send("tap 이용권 구매");
        Assert.True(app.WaitFor("[launcher] "));
        Assert.Equal(0, app.Exit());

        Assert.Contains("Button \"이용권 구매\"", shown);
        Assert.Contains(app.Output, l => l.StartsWith("[launcher] ") && l.Contains("accessSessId=" + session));
        // No line may mention a signed request for this launch.
        Assert.DoesNotContain(app.Output, l => l.Contains("signed request"));
    }

    [Fact]
    public void ReservedQueue_PriorityReserveDeletePlaySelectedAndStartAll()
    {
        using var app = SignedIn(server.BaseUrl, server.NewSession());
        // Three plain reserves of the first three popular songs, so the queue should match the
        // list order.
        foreach (var (index, button) in new[] { (0, "예약"), (1, "예약"), (2, "예약") })
        {
            app.Send($"select lvPopular {index}");
            app.Send($"tap {button}");
        }
        // The popular list rows are read for their titles, to compare with the queue below.
        var picked = Items(Trim(app.Show()), "SfListView #lvPopular");
        var queue = Items(ShowWhen(app, "SfListView #cvReserved [3 items]"), "SfListView #cvReserved");

        app.Send("select cvReserved 2");
        // [4..] strips the "[3] " prefix from the third queue row. The wait ends once that song is
        // printed as row [1], giving the order 2, 0, 1.
        var moved = Items(ShowWhen(app, "[1] " + queue[2][4..], "tap btnReservePriority"), "SfListView #cvReserved");
        // Row 1 of the moved queue is the original first song, queue[0], which is deleted here.
        app.Send("select cvReserved 1");
        var deleted = ShowWhen(app, "SfListView #cvReserved [2 items]", "tap btnDelReserve");
        // The queue is now queue[2], queue[1]. Index 1 is queue[1], which is played and leaves the
        // queue.
        app.Send("select cvReserved 1");
        var played = ShowWhen(app, "SfListView #cvReserved [1 items]", "tap btnPlayStart");
        // Only queue[2] remains; starting all plays it and leaves the queue empty.
        var started = ShowWhen(app, "SfListView #cvReserved [0 items]", "tap btnStartAll");
        Assert.Equal(0, app.Exit());

        Assert.Equal(picked.Select(TitleOf), queue.Select(TitleOf));
        Assert.Equal(new[] { 2, 0, 1 }.Select(i => TitleOf(queue[i])), moved.Select(TitleOf));
        Assert.DoesNotContain(Items(deleted, "SfListView #cvReserved"), l => TitleOf(l) == TitleOf(queue[0]));
        Assert.Contains($"Label #LyricTitleLabel \"{TitleOf(queue[1])}\"", played);
        Assert.Contains($"Label #LyricTitleLabel \"{TitleOf(queue[2])}\"", started);
        Assert.Contains("Label \"예약곡이 없습니다.\"", started);
    }

    [Fact]
    public void ReservedQueue_ListsTheLatestPriorityReserveFirstThenTheRestInTheOrderReserved()
    {
        using var app = SignedIn(server.BaseUrl, server.NewSession());
        // Priority reserve for songs 0 and 2, plain reserve for song 1. The expected queue is 2,
        // 0, 1: the latest priority reserve first, then the rest in the order reserved.
        foreach (var (index, button) in new[] { (0, "우선예약"), (1, "예약"), (2, "우선예약") })
        {
            app.Send($"select lvPopular {index}");
            app.Send($"tap {button}");
        }
        var picked = Items(Trim(app.Show()), "SfListView #lvPopular");
        var queue = Items(ShowWhen(app, "SfListView #cvReserved [3 items]"), "SfListView #cvReserved");
        Assert.Equal(0, app.Exit());

        Assert.Equal(new[] { 2, 0, 1 }.Select(i => TitleOf(picked[i])), queue.Select(TitleOf));
    }

    [Fact]
    public void Favourites_ManageFoldersThenDeleteReservePlayAndDeleteAllSongs()
    {
        var session = server.NewSession();
        using var app = SignedIn(server.BaseUrl, session);
        // Opens the my-list panel on the default folder, still empty.
        ShowWhen(app, "Label \"나의 애창곡(0)\"", "tap btnFavoriteSele");
        // Each add is confirmed by its toast before the next song is selected.
        foreach (var index in new[] { 0, 1, 2 })
        {
            app.Send($"select lvPopular {index}");
            app.Send("tap 애창곡 추가");
            Assert.True(app.WaitFor("[toast] '나의 애창곡'에 추가되었습니다."));
        }
        // Titles come from the popular list in order 0, 1, 2; the favourites are later expected in
        // this order.
        var picked = Items(ShowWhen(app, "Label \"나의 애창곡(3)\""), "SfListView #lvPopular").Select(TitleOf).ToList();

        // The new folder is created by tapping btnAddFolder in the next call and shows as row [2].
        app.Send("tap 편집\ntap btnAdd\ntype AddFolderName 발라드");
        ShowWhen(app, "[2] \"발라드\"", "tap btnAddFolder");
        // Command indexes start at 0 while printed rows start at 1, so btnMod 1 renames the folder
        // printed as [2].
        app.Send("tap btnMod 1\ntype AddFolderName 신나는 노래");
        ShowWhen(app, "[2] \"신나는 노래\"", "tap btnModFolder");
        app.Send("tap btnAdd\ntype AddFolderName 지울 폴더");
        ShowWhen(app, "[3] \"지울 폴더\"", "tap btnAddFolder");
        // Index 2 is the third folder. Deleting it raises an alert, and the alert is answered by
        // sending "삭제".
        app.Send("tap btnDel 2");
        Assert.True(app.WaitFor("[alert]"));
        ShowWhen(app, "SfListView #cvFavoriteFolders [2 items]", "삭제");
        // Moves the renamed folder above the default folder. btnOk saves the folders, and the
        // label then shows the renamed, empty folder.
        app.Send("drag cvFavoriteFolders 1 0");
        ShowWhen(app, "Label \"신나는 노래(0)\"", "tap btnOk");
        // The server's folder list, read as title and Seq pairs, is expected to have kept the new
        // order after the editor closes.
        var folders = Gateway(server.BaseUrl, session, "202")[0].AsArray().Select(f => (Title: f["Title"].GetValue<string>(), Seq: f["Seq"].ToString())).ToList();

        // Switches back to the default folder; tapping its label again shows its three songs.
        app.Send("tap 신나는 노래(0)");
        var songs = Items(ShowWhen(app, "Label \"나의 애창곡(3)\"", "tap 나의 애창곡"), "SfListView #cvFavoriteSongs");
        app.Send("select cvFavoriteSongs 0\ntap 예약");
        Assert.True(app.WaitFor("[toast] 예약되었습니다."));
        // After deleting the second song, the default folder holds two.
        app.Send("select cvFavoriteSongs 1");
        ShowWhen(app, "Label \"나의 애창곡(2)\"", "tap 삭제");
        app.Send("select cvFavoriteSongs 0");
        // The first song is played, and its title must appear as the lyric title.
        var played = ShowWhen(app, "Label #LyricTitleLabel", "tap 재생");
        // Deleting all empties the folder both in the app and, as checked below, on the server.
        var emptied = ShowWhen(app, "Label \"나의 애창곡(0)\"", "tap btnDelFavoriteAll");
        // Only the song reserved from the favourites is expected in the queue.
        var reserved = Items(ShowWhen(app, "SfListView #cvReserved [1 items]", "tap btnReserved"), "SfListView #cvReserved");
        Assert.Equal(0, app.Exit());

        // The deleted folder is gone, and the drag order survived on the server.
        Assert.Equal(new[] { "신나는 노래", "나의 애창곡" }, folders.Select(f => f.Title));
        Assert.Equal(picked, songs.Select(LabelOf));
        Assert.Contains($"Label #LyricTitleLabel \"{picked[0]}\"", played);
        Assert.Equal(picked[0], TitleOf(reserved.Single()));
        // A 204 call with the default folder's Seq lists its songs on the server; none must be
        // left.
        Assert.Empty(Gateway(server.BaseUrl, session, "204", $",\"fsSeq\":\"{folders.Single(f => f.Title == "나의 애창곡").Seq}\"")[0].AsArray());
        Assert.Contains("SfListView #cvFavoriteSongs [0 items]", emptied);
    }

    [Fact]
    public void Favourites_TheDefaultFolderCannotBeRenamedOrDeleted()
    {
        var session = server.NewSession();
        using var app = SignedIn(server.BaseUrl, session);
        ShowWhen(app, "Label \"나의 애창곡(0)\"", "tap btnFavoriteSele");

        // Opening the editor shows the folder popup with only the default folder.
        app.Send("tap 편집");
        Assert.True(app.WaitFor("[popup] opened: SelectFavoriteSongFolderPopup"));
        // Renaming row 0 must not open the name entry.
        var renamed = Trim(app.Show("tap btnMod 0"));
        // Deleting row 0 must raise no alert, and the row must stay with both of its buttons.
        var deleted = Trim(app.Show("tap btnDel 0"));
        Assert.Equal(0, app.Exit());

        Assert.Contains("SfListView #cvFavoriteFolders [1 items]", renamed);
        Assert.DoesNotContain(renamed, l => l.StartsWith("Entry #AddFolderName"));
        Assert.Contains("[1] \"나의 애창곡\" ImageButton #btnMod ImageButton #btnDel", deleted);
        Assert.DoesNotContain(app.Output, l => l.StartsWith("[alert]"));
        // The server must still hold just the one folder, with its original title.
        Assert.Equal("나의 애창곡", Gateway(server.BaseUrl, session, "202")[0].AsArray().Single()["Title"].GetValue<string>());
    }

    [Fact]
    public void RecentSongs_ListPlayReserveAndAddToFavourites()
    {
        var session = server.NewSession();
        // The "pro" values of the first two songs in data.json.
        var pros = Data["songs"].AsArray().Take(2).Select(s => s["pro"].ToString()).ToList();
        // Each song is sent to the server through spec 399 before the app starts; the recent list
        // is expected to show them newest first.
        foreach (var pro in pros)
            Gateway(server.BaseUrl, session, "399", $",\"pro\":\"{pro}\"");
        using var app = SignedIn(server.BaseUrl, session);
        ShowWhen(app, "Label \"나의 애창곡(0)\"", "tap btnFavoriteSele");

        // The recent tab is opened from the my-list panel, which must show first.
        var shown = ShowWhen(app, "SfListView #cvRecentSong [2 items]", "tap btnRecent");
        var recent = Items(shown, "SfListView #cvRecentSong").Select(LabelOf).ToList();
        // Row 0 is the second song sent, since the list shows the newest first.
        app.Send("select cvRecentSong 0\ntap 예약");
        Assert.True(app.WaitFor("[toast] 예약되었습니다."));
        app.Send("select cvRecentSong 1\ntap 애창곡 추가");
        Assert.True(app.WaitFor("[toast] '나의 애창곡'에 추가되었습니다."));
        app.Send("select cvRecentSong 0");
        var played = ShowWhen(app, "Label #LyricTitleLabel", "tap 재생");
        var reserved = Items(ShowWhen(app, "SfListView #cvReserved [1 items]", "tap btnReserved"), "SfListView #cvReserved");
        var favourites = Items(ShowWhen(app, "Label \"나의 애창곡(1)\"", "tap btnFavoriteSele"), "SfListView #cvFavoriteSongs");
        Assert.Equal(0, app.Exit());

        // The order 1, 0 reverses the order the songs were sent in.
        Assert.Equal(new[] { 1, 0 }.Select(i => Data["songs"][i]["title"].GetValue<string>()), recent);
        // While the recent tab is shown, no rows of the reserved, favourites or recordings lists
        // may be printed.
        Assert.DoesNotContain(shown, l => l.StartsWith("ListReservedSong") || l.StartsWith("ListFavoriteSong") || l.StartsWith("ListRecordSong"));
        Assert.Contains($"Label #LyricTitleLabel \"{recent[0]}\"", played);
        Assert.Equal(recent[0], TitleOf(reserved.Single()));
        Assert.Equal(recent[1], LabelOf(favourites.Single()));
    }

    [Fact]
    public void Recordings_ListTheChosenFolderPlayOneDeleteOneAndDeleteAll()
    {
        // The selected recordings folder. File names hold fields separated by underscores, and the
        // list shows only the title field.
        var folder = Directory.CreateTempSubdirectory("obreto-rec").FullName;
        Wav(Path.Combine(folder, "24.05.01_20.15_첫 노래_가수일_81001_7.wav"));
        // The folder is stored as a preference before the start.
        using var app = Start(server.BaseUrl, new() { ["SELECTED_FOLDER"] = folder });
        // Written after the start, yet expected in the voice list, so the folder must be read
        // again when the recordings tab is opened.
        Wav(Path.Combine(folder, "24.05.02_21.00_둘째 노래_가수이_81066_3.wav"));
        // An mp4 and a text file sit beside the WAVs; the voice list must show only the two WAVs.
        File.WriteAllBytes(Path.Combine(folder, "24.05.03_10.00_영상 노래_가수삼_81287_5.mp4"), new byte[64]);
        File.WriteAllText(Path.Combine(folder, "메모.txt"), "");

        // Only the two WAVs appear. Their order is not asserted, which is why they are sorted
        // before comparing below.
        var voices = Items(ShowWhen(app, "CollectionView #FileListView [2 items]", "tap btnRecord"), "CollectionView #FileListView").Select(LabelOf).ToList();
        app.Send("select FileListView 0");
        Assert.True(app.WaitFor("[popup] opened: PlayerToolkitDlg"));
        var player = Trim(app.Show());
        app.Send("tap 닫기");
        Assert.True(app.WaitFor("[popup] closed: PlayerToolkitDlg"));
        // Deleting row 1 keeps voices[0], which is checked against the remaining row.
        var left = Items(ShowWhen(app, "CollectionView #FileListView [1 items]", "tap btnDelRecordFile 1"), "CollectionView #FileListView");
        // The video tab lists only the mp4; the text file appears in neither list.
        var videos = Items(ShowWhen(app, "Button #btnDelAll \" 녹화파일 전체 삭제\"", "tap btnVideo"), "CollectionView #FileListView");
        // Deleting all on the video tab asks for confirmation, answered with "삭제".
        app.Send("tap btnDelAll");
        Assert.True(app.WaitFor("[alert]"));
        ShowWhen(app, "CollectionView #FileListView [0 items]", "삭제");
        Assert.Equal(0, app.Exit());

        Assert.Equal(new[] { "둘째 노래", "첫 노래" }, voices.Order());
        Assert.Contains($"Label #videoTitle \"{voices[0]}\"", player);
        Assert.Equal(voices[0], LabelOf(left.Single()));
        Assert.Equal("영상 노래", LabelOf(videos.Single()));
        // On disk the folder keeps the text file and the first WAV. The deleted WAV and the mp4
        // are removed.
        var kept = Directory.GetFiles(folder).Select(Path.GetFileName).ToList();
        Assert.Equal(2, kept.Count);
        Assert.Contains("메모.txt", kept);
        Assert.Contains(kept, f => f.Contains(voices[0]) && f.EndsWith(".wav"));
    }

    [Fact]
    public void ReservedQueue_AnEmptyQueueHasNoFirstSongAndPlayStartsTheChosenOrFirstReservedSong()
    {
        // Builds the app's services in process, with no UI process.
        var services = PlayerSettingsTests.InProcess();
        // GetFirstReservedSong is run with Task.Run and awaited through Result; with no reserved
        // song it returns null.
        Assert.Null(Task.Run(() => new ObreTo.Services.LocalDBService().GetFirstReservedSong()).Result);

        var lists = services.GetRequiredService<MainSongListViewModel>();
        var player = services.GetRequiredService<MainPlayerViewModel>();
        lists.Songinfofavorite.Add(new SongInfoFavorite { Title = "애창곡" });
        lists.ReservedSongs.Add(new SongInfoLocal { Title = "첫 예약곡" });
        lists.ReservedSongs.Add(new SongInfoLocal { Title = "고른 예약곡" });
        // Nothing is selected, so the first reserved song plays.
        lists.PlayStartCommand.Execute(null);
        Assert.Equal("첫 예약곡", player.SongInfoNow.Title);
        // With a selection, the selected song plays instead of the first.
        lists.SelectedReservedSongs.Add(lists.ReservedSongs[1]);
        lists.PlayStartCommand.Execute(null);
        Assert.Equal("고른 예약곡", player.SongInfoNow.Title);
    }

    [Fact]
    public void LogIn_TheToolkitLoginPopupClosesWhenTheLogInCompletesOrItsCloseButtonIsTapped()
    {
        var services = PlayerSettingsTests.InProcess();
        // AppSettings.SessId is saved here and restored in finally, so whatever this test does to
        // it cannot reach other tests.
        var session = AppSettings.SessId;
        try
        {
            // The first pass completes the log-in and the second taps the close button; the popup
            // must close either way.
            foreach (var completed in new[] { true, false })
            {
                var popup = new ObreTo.Views.PopupPage.TJLoginToolkitDlg(services.GetRequiredService<MainViewModel>());
                // The returned task completes when the popup closes.
                var closed = new ContentPage().ShowPopupAsync(popup);
                // Navigated is called directly on the web view, passing a URL that carries a
                // sessId, as if the login page had finished.
                if (completed)
                    ((Microsoft.Maui.IWebView)popup.FindByName<WebView>("webView")).Navigated(WebNavigationEvent.NewPage, "http://127.0.0.1:9/login/done?sessId=S1", WebNavigationResult.Success);
                else
                    popup.FindByName<Button>("btnClose").SendClicked();
                // IsCompleted is checked right away, so the popup must close during the call
                // above.
                Assert.True(closed.IsCompleted);
            }
        }
        finally
        {
            AppSettings.SessId = session;
        }
    }

    [Fact]
    public void LoginGate_MyListsAndReservingNeedALogIn()
    {
        // Starts with no stored session, so the user is logged out.
        using var app = Start(server.BaseUrl);

        // Opening my lists while logged out must show the log-in popup instead of the favourites
        // list.
        var favourites = ShowWhen(app, "SfPopup #sfPopupNeedLogin", "tap btnFavoriteSele");
        app.Send("tap 닫기\nselect lvPopular 0");
        var reserve = ShowWhen(app, "SfPopup #sfPopupNeedLogin", "tap 예약");
        // The popup's log-in button must open the login dialog.
        app.Send("tap 로그인 1");
        Assert.True(app.WaitFor("[popup] opened: TJLoginDlg"));
        Assert.Equal(0, app.Exit());

        // The reserved-list button is shown disabled while logged out.
        Assert.Contains("Button #btnReserved \"예약곡\" disabled", favourites);
        Assert.DoesNotContain(favourites, l => l.StartsWith("ListFavoriteSong"));
        Assert.Contains("SfListView #cvReserved [0 items]", reserve);
    }

    [Fact]
    public void SessionCheck_WhenTheServerRefusesTheSession_LogsOutWithAMessage()
    {
        // No state file is given, so a restarted instance has no record of earlier sessions.
        var first = Server.Program.Start(new[] { "0" });
        var url = first.Urls.First();
        using var app = SignedIn(url, server.NewSession(url));
        first.StopAsync().Wait();
        // Same port, new empty state, so the app's stored session is now refused.
        var second = Server.Program.Start(new[] { new Uri(url).Port.ToString() });
        try
        {
            // Playing a song makes the app check the session with the server.
            app.Send("select lvPopular 0");
            ShowWhen(app, "PlayerView #MainPlayer", "tap 시작");
            app.Send("tap btnPlay");
            // After the alert is confirmed, the app must return to the logged-out main screen.
            Assert.True(app.WaitFor("[alert] 알림: 로그인 세션이 만료 되었습니다."));
            app.Send("확인");
            var shown = ShowWhen(app, "Button \"로그인\"");
            Assert.Equal(0, app.Exit());

            Assert.Contains("Label #lbTicket \"-\"", shown);
            Assert.DoesNotContain(shown, l => l.StartsWith("PlayerView") || l.StartsWith("SfPopup #sfPopupNeedPaid"));
            // As with a manual log-out, the stored session is cleared to an empty string.
            Assert.Equal("", Preference(app, "SESSION"));
        }
        finally
        {
            second.StopAsync().Wait();
        }
    }

    [Fact]
    public void AutoLogIn_AStoredSessionThatDoesNotDecrypt_LeavesTheUserLoggedOut()
    {
        // A stored value that StringCipher cannot decrypt.
        using var app = Start(server.BaseUrl, new() { ["SESSION"] = "not a cipher text" });

        var shown = ShowWhen(app, "SfListView #lvRecommand [10 items]");
        Assert.Equal(0, app.Exit());

        Assert.Contains("Button \"로그인\"", shown);
        Assert.Contains("Label #lbTicket \"-\"", shown);
        // The undecryptable value is overwritten with an empty string, not kept.
        Assert.Equal("", Preference(app, "SESSION"));
    }
}
