/*
 * Most tests launch the real app as a separate process through AppConsole, each in a fresh root
 * whose preferences are written before start. They point it at the class's shared server, at a
 * server over changed data.json, or at a front that delays or refuses chosen requests. They drive
 * it with console commands (tap, type, enter, key, open) and assert on the printed screen lines,
 * polling with ShowWhen until a line appears. Expected counts and titles are computed from the
 * unchanged data.json. The last tests call the list services, a selection handler and the wrap
 * layout directly in this process.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ObreTo.Controls;
using ObreTo.Models;
using ObreTo.Services;
using ObreTo.Views;
using Syncfusion.Maui.ListView;
using Xunit;
using static ObreTo.Tests.AppConsole;

namespace ObreTo.Tests;

/// <summary>
/// Jobs A2-A5 (pane navigation, version check, notice, outside links) and C1-C4 (home, search, charts, latest), run
/// through the real start against the stand-in server; then the rules they rest on: paging, the login gate, the notice
/// date rule, the version comparison and a server that answers "false" or nothing; in this process, the list services,
/// the song lists' selection handlers and the wrap layout.
/// </summary>
public class BrowseTests : IClassFixture<StandInServer>
{
    /// <summary>
    /// The same file the fixture server serves; tests that start a server over changed data still
    /// compute their expectations from this unchanged copy.
    /// </summary>
    static readonly JsonNode Data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
    /// <summary>
    /// One server shared by every test of the class through the xUnit class fixture; tests needing
    /// other data or failures start their own server or front.
    /// </summary>
    readonly StandInServer server;

    public BrowseTests(StandInServer server) => this.server = server;

    static IEnumerable<JsonNode> Songs => Data["songs"].AsArray();

    /// <summary>The real start in a new root; the notice was last dismissed at <paramref name="noticeSeen"/> (null: never).</summary>
    static AppConsole Start(string baseUrl, DateTime? noticeSeen, string session = null)
    {
        // A fresh root for each start, so preferences, the home folder and downloaded files never
        // carry over between tests.
        var root = Directory.CreateTempSubdirectory("obreto-browse").FullName;
        var preferences = new Dictionary<string, object>();
        // Most tests pass DateTime.Now, which by the notice's one-day rule keeps the notice from
        // opening at start; null writes no CheckNotice entry at all.
        if (noticeSeen != null)
            preferences["CheckNotice"] = noticeSeen.Value;
        // Stored encrypted, so the app starts already logged in with that session.
        if (session != null)
            preferences["SESSION"] = StringCipher.Encrypt(session);
        var data = Directory.CreateDirectory(Path.Combine(root, "home", "data")).FullName;
        // Written before the process starts, since the app reads them at start; the notice test
        // later reads CheckNotice back from this same nested shape.
        File.WriteAllText(Path.Combine(data, "preferences.json"), JsonSerializer.Serialize(new Dictionary<string, object> { [""] = preferences }));
        var app = new AppConsole(root, baseUrl);
        // MainPage on window 1 marks the end of start-up; if it never comes, the process is killed
        // and its output goes into the failure message.
        if (!app.WaitFor("[window 1] page: MainPage"))
        {
            app.Dispose();
            Assert.Fail("MainPage never came: " + string.Join("\n", app.Output));
        }
        return app;
    }

    /// <summary>90 more songs of this month, all titled "페이지 노래 N".</summary>
    static void AddPageSongs(JsonNode data)
    {
        for (var i = 1; i <= 90; i++)
        {
            // A deep copy of the first song through a JSON round trip, so changing it leaves the
            // original entry alone.
            var song = JsonNode.Parse(data["songs"][0].ToJsonString());
            // Numbers 82001 to 82090, all in the current month's yyyyMM and with prs false, so
            // they join this month's latest list and the search for their shared title word.
            song["pro"] = 82000 + i;
            song["title"] = $"페이지 노래 {i}";
            song["singer"] = "페이지밴드";
            song["month"] = int.Parse(DateTime.Now.ToString("yyyyMM"));
            song["prs"] = false;
            data["songs"].AsArray().Add(song);
        }
    }

    /// <summary>
    /// Takes the text after sessId= in the last output line that has it, cut at the next &amp; or
    /// space: "...sessId=ABC&amp;x=1" gives "ABC".
    /// </summary>
    static string SessionOf(AppConsole app) =>
        app.Output.Last(l => l.Contains("sessId=")).Split("sessId=")[1].Split('&', ' ')[0];

    /// <summary>A front for the server at <paramref name="target"/> that passes every request on once
    /// <paramref name="refuse"/> has seen its body, but answers 500 where that says true.</summary>
    static WebApplication Front(string target, Func<string, Task<bool>> refuse)
    {
        // Port 0 lets the system pick a free port; the app is then pointed at the address read
        // back from Urls after Start.
        var front = WebApplication.CreateSlimBuilder().Build();
        front.Urls.Add("http://127.0.0.1:0");
        // Redirects are not followed, so a redirect from the target reaches the app with its
        // Location header copied by PassOn.
        var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        front.Run(async context =>
        {
            // The body is read once here and handed to both refuse and PassOn, since the request
            // stream can be read only once.
            var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            if (await refuse(body))
            {
                context.Response.StatusCode = 500;
                // A refused request gets a bare 500 with no body and never reaches the target.
                return;
            }
            await StandInServer.PassOn(context, http, target, body);
        });
        front.Start();
        return front;
    }

    /// <summary>A refusal, by a front, of the first request for the second page of <paramref name="spec"/>; set once done.</summary>
    static Func<string, Task<bool>> FirstSecondPage(string spec, TaskCompletionSource done) => body =>
        Task.FromResult(body.Contains($"\"specId\":\"{spec}\"") && body.Contains("\"pageNo\":\"2\"") && done.TrySetResult());

    /// <summary>The top singer's name holds braces and the theme list has a single theme.</summary>
    [Fact]
    public void TopBarAndTokens_SwitchPanes_BackKeyReturnsToTheOneBefore()
    {
        // A singer name with braces and a single unfeatured theme must render without any [error]
        // line, which the asserts below check.
        using var odd = StandInServer.WithData(d =>
        {
            foreach (var song in d["songs"].AsArray().Where(s => (string)s["singer"] == "이가을"))
                song["singer"] = "이가을 {Live}";
            d["themes"] = new JsonArray(JsonNode.Parse(d["themes"][0].ToJsonString()));
            d["themes"][0]["featured"] = false;
        });
        using var app = Start(odd.Urls.First(), DateTime.Now);
        // Waiting for the ten recommended items makes sure home has loaded before any tap is sent.
        ShowWhen(app, "SfListView #lvRecommand [10 items]");
        app.Send("tap SearchBtn");
        // Tapping the search icon of the open search bar closes it again; that screen must show
        // the search button and no search entry.
        var closed = Trim(app.Show("tap imgSearch"));

        // The singer button opens the search pane with that singer's name in the entry, braces
        // kept.
        var search = ShowWhen(app, "SfListView #sflistview [", "tap btnSinger");
        Assert.Contains("SearchContentView #SearchView", search);
        ShowWhen(app, "MainContentView #MainView", "key Back");
        var chart = ShowWhen(app, "SfListView #lvChart100 [10 items]", "tap btnChartContent");
        // The button of the pane that is open shows as disabled.
        Assert.Contains("Button #btnChartContent \"인기차트\" disabled", chart);
        ShowWhen(app, "LatestContentView #LatestView", "tap btnLatestContent");
        ShowWhen(app, "LegendContentView #LegendView", "tap btnLegendContent");
        ShowWhen(app, "SfListView #lvTheme1 [5 items]", "tap btnThemeContent");
        // The AI tap is captured with Show, not ShowWhen, because the theme pane is expected to
        // stay in place.
        var ai = app.Show("tap btnAIContent");
        // Back walks the history: theme to legend, then legend to latest, so the AI tap added no
        // step.
        var back = ShowWhen(app, "LegendContentView #LegendView", "key Back");
        var again = ShowWhen(app, "LatestContentView #LatestView", "key Back");
        ShowWhen(app, "MainContentView #MainView", "tap btnHome");
        // The pick button on the main pane opens the legend pane directly; the assert below checks
        // that main is gone.
        var pick = ShowWhen(app, "LegendContentView #LegendView", "tap btnLegendPick");
        // Closing the input makes the app quit; exit code 0 means a normal end, and the asserts
        // then run on the captured output.
        Assert.Equal(0, app.Exit());

        Assert.Contains("Button #SearchBtn \"검색\"", closed);
        Assert.DoesNotContain(closed, l => l.StartsWith("Border #SearchEntry"));
        Assert.Contains(search, l => l.StartsWith("FsEntryCore #fsEntryCoreControl \"이가을 {Live}\""));
        Assert.DoesNotContain(app.Output, l => l.StartsWith("[error]"));
        // Logged out, the AI button only asks for login.
        Assert.Contains(ai, l => l.Trim() == "SfPopup #sfPopupNeedLogin");
        Assert.Contains(ai, l => l.Trim() == "ThemeContentView #ThemeView");
        Assert.DoesNotContain(back, l => l.StartsWith("ThemeContentView"));
        Assert.DoesNotContain(again, l => l.StartsWith("LegendContentView"));
        Assert.DoesNotContain(pick, l => l.StartsWith("MainContentView"));
    }

    [Fact]
    public void VersionCheck_ServerOneRevisionNewer_ShowsUpdatePopupThatCloses()
    {
        using var newer = StandInServer.WithData(d => d["appsVersion"] = "1.0.0.1");
        using var app = Start(newer.Urls.First(), DateTime.Now);

        Assert.True(app.WaitFor("[popup] opened: UpdateInfoPopup"));
        var popup = app.Show();
        var closed = app.Show("tap btn_Close");
        Assert.Equal(0, app.Exit());

        Assert.Contains(popup, l => l.Trim() == "Button #btnRestart \"업데이트\"");
        Assert.Contains(popup, l => l.Trim() == "Button #btn_Close \"닫기\"");
        // An optional update offers update and close, never the quit button of a forced update.
        Assert.DoesNotContain(popup, l => l.Contains("btn_CloseEnd"));
        Assert.Contains("[popup] closed: UpdateInfoPopup", closed);
    }

    /// <summary>The version check after the tap takes 4 s: the task still starts 2 s after it is registered.</summary>
    [Fact]
    public void VersionCheck_RestartInTheUpdatePopup_DownloadsTheInstallerRegistersTheRestartTaskAndQuits()
    {
        using var newer = StandInServer.WithData(d => d["appsVersion"] = "1.0.0.1");
        // Only the front reads this flag; it is set after the popup opens, so the start-up version
        // check runs at full speed and only later checks are held 4 s.
        var slow = false;
        using var front = Front(newer.Urls.First(), async body =>
        {
            if (slow && body.Contains("\"specId\":\"999\""))
                await Task.Delay(4000);
            return false;
        });
        using var app = Start(front.Urls.First(), DateTime.Now);

        Assert.True(app.WaitFor("[popup] opened: UpdateInfoPopup"));
        slow = true;
        app.Send("tap btnRestart");
        // This line appears when the restart task is registered.
        Assert.True(app.WaitFor("[task] RestartMAUIApp at "));
        // Taken right after the line arrives, so the task's printed start time can be measured
        // from the moment it was registered.
        var registered = DateTime.Now;
        Assert.Equal(0, app.Exit());

        // The HH:mm:ss after " at " in the last task line, parsed with today's date; a start 2 s
        // after registering lies in the window of -0.5 s to +3 s, while one held behind the 4 s
        // check would not.
        var at = DateTime.ParseExact(app.Output.Last(l => l.StartsWith("[task] ")).Split(" at ")[1][..8], "HH:mm:ss", null);
        Assert.InRange(at, registered.AddSeconds(-0.5), registered.AddSeconds(3));

        // Joined with a literal backslash so the text equals the path in the printed command
        // exactly.
        var installer = Path.Combine(app.Root, "home", "data") + "\\CyroNoAppTest.appinstaller";
        Assert.Contains("<AppInstaller ", File.ReadAllText(installer));
        Assert.Contains(app.Output, l => l.StartsWith("[task] RestartMAUIApp at ") && l.EndsWith($": cmd.exe /c start \"\" \"{installer}\""));
        // The app quits by closing its main window.
        Assert.Contains("[window] closed: MainPage", app.Output);
    }

    [Fact]
    public void VersionCheck_ForcedUpdate_ShowsOnlyQuitWhichEndsTheApp()
    {
        // Version 1.0.1 together with updateFlag Y makes the update forced.
        using var forced = StandInServer.WithData(d => { d["appsVersion"] = "1.0.1"; d["updateFlag"] = "Y"; });
        using var app = Start(forced.Urls.First(), DateTime.Now);

        Assert.True(app.WaitFor("[popup] opened: UpdateInfoPopup"));
        var popup = app.Show();
        app.Send("tap btn_CloseEnd");

        Assert.True(app.WaitFor("[window] closed: MainPage"));
        Assert.Equal(0, app.Exit());
        Assert.Contains(popup, l => l.Trim() == "Button #btn_CloseEnd \"종료\"");
        // The trailing space keeps btn_CloseEnd from matching here.
        Assert.DoesNotContain(popup, l => l.Contains("#btn_Close "));
    }

    /// <summary>"Don't show" last pressed a day and a half ago: over a day, so the notice shows again.</summary>
    [Fact]
    public void Notice_DismissedOverADayAgo_ShownAtStart_TapOpensLink_DontShowKeepsItAwayNextStart()
    {
        var notice = Data["notice"];
        // The server fixture holds the notice, so its seq and enType come from data.json.
        using var app = Start(server.BaseUrl, DateTime.Now.AddHours(-36));
        Assert.True(app.WaitFor("[popup] opened: NoticeWebDlg"));
        // The web view loads the notice page by its seq from the server and reports status 200.
        var shown = ShowWhen(app, "WebView #EventWebView url " + server.BaseUrl + $"/notice/{notice["seq"]}.html (200)");
        // Tapping the page opens the event link outside the app, built from the notice's enType
        // and seq.
        var link = app.Show("tap EventWebView");
        var closed = app.Show("tap btnCheckDate");
        ShowWhen(app, "SfListView #lvRecommand [10 items]");
        Assert.Equal(0, app.Exit());

        Assert.Contains("Button #btnCheckDate \"오늘 하루 보지 않기\"", shown);
        Assert.Contains($"[launcher] https://www.songstore.example/enList.jsp?specId=11&gubun=WINDOWS&enType={notice["enType"]}&eventSeq={notice["seq"]}", link);
        Assert.Contains("[popup] closed: NoticeWebDlg", closed);
        // The server's version is the app's own: no update popup.
        Assert.DoesNotContain(app.Output, l => l.Contains("UpdateInfoPopup"));
        // Read back from the file the app saved; a value within five minutes of now shows the
        // dismiss tap stored the present time.
        var stored = File.ReadAllText(Path.Combine(app.Root, "home", "data", "preferences.json"));
        var seen = JsonNode.Parse(stored)[""]["CheckNotice"].GetValue<DateTime>();
        Assert.InRange(DateTime.Now - seen, TimeSpan.Zero, TimeSpan.FromMinutes(5));

        // A second process in the same root, so it reads the stored CheckNotice; Start is not used
        // because it would rewrite the preferences.
        using var next = new AppConsole(app.Root, server.BaseUrl);
        Assert.True(next.WaitFor("[window 1] page: MainPage"));
        ShowWhen(next, "SfListView #lvRecommand [10 items]");
        // An extra half second gives a late notice popup time to open before checking that none
        // did.
        next.Show("wait 500");
        Assert.Equal(0, next.Exit());
        Assert.DoesNotContain(next.Output, l => l.Contains("NoticeWebDlg"));
    }

    [Fact]
    public void OutsideLinks_PrintTheirUrls_GatedOnesAskForLoginWhenLoggedOut()
    {
        using var app = Start(server.BaseUrl, DateTime.Now);
        ShowWhen(app, "SfListView #lvRecommand [10 items]");

        // Coupon, inquiry and notice are tapped from one menu opening; each later item sends
        // btnMenu again first.
        app.Send("tap btnMenu");
        var coupon = app.Show("tap menuCoupon");
        var inquiry = app.Show("tap menuInquiry");
        var notices = app.Show("tap menuNotice");
        app.Send("tap btnMenu");
        var events = app.Show("tap menuEvent");
        app.Send("tap btnMenu");
        var request = app.Show("tap menuSongRequest");
        // Logged out, the ticket count starts a login; once the login popup closes, the count
        // reads 0 and the new session id is taken from the output.
        app.Send("tap lbTicket");
        Assert.True(app.WaitFor("[popup] closed: TJLoginDlg"));
        ShowWhen(app, "Label #lbTicket \"0\"");
        var session = SessionOf(app);
        app.Send("tap btnMenu");
        var couponIn = app.Show("tap menuCoupon");
        app.Send("tap btnMenu");
        var inquiryIn = app.Show("tap menuInquiry");
        var ticket = app.Show("tap lbTicket");
        app.Send("tap btnMenu");
        var about = app.Show("tap menuInfo");
        var aboutShop = app.Show("tap btnShop");
        // Opening these popups directly reaches their shop and inquiry buttons without the
        // conditions that would normally show them.
        app.Send("open NeedPaidMsgPopup");
        var paidShop = app.Show("tap btnShop");
        app.Send("open NoCameraPopup");
        var inquire = app.Show("tap btnInquire");
        // Escape closes the camera popup before the legend pane is opened.
        app.Send("key NoCameraPopup Escape");
        ShowWhen(app, "LegendContentView #LegendView", "tap btnLegendContent");
        var challenge = app.Show("tap btnChallenge");
        var what = app.Show("tap btnLegendInfo");
        Assert.Equal(0, app.Exit());

        const string site = "[launcher] https://www.karaoke-service.example/Main.do?mp=";
        // Logged out, coupon and inquiry launch nothing, while notice and event links still go out
        // with an empty accessSessId.
        Assert.DoesNotContain(coupon.Concat(inquiry), l => l.StartsWith("[launcher]"));
        Assert.Contains(coupon, l => l.Trim() == "SfPopup #sfPopupNeedLogin");
        Assert.Contains(site + "footer_cs&accessRoute=WINDOWS&accessSessId=", notices);
        Assert.Contains(site + "event&accessRoute=WINDOWS&accessSessId=", events);
        Assert.Contains("[launcher] https://www.karaoke-maker.example/song/accompaniment_apply_agree", request);
        // Logged in, accessSessId comes before accessRoute, the reverse of the logged-out links'
        // order.
        Assert.Contains(site + $"coupon&accessSessId={session}&accessRoute=WINDOWS", couponIn);
        Assert.Contains(site + $"footer_cs_2&accessSessId={session}&accessRoute=WINDOWS", inquiryIn);
        Assert.Contains(site + $"shop_1&accessSessId={session}&accessRoute=WINDOWS", ticket);
        Assert.Contains(about, l => l.Trim() == "Label #labelVersion \"버전 1.0.0\"");
        Assert.Contains($"[launcher] https://www.shop.example/Main.html?mp=shop_1&accessSessId={session}&accessRoute=WINDOWS", aboutShop);
        Assert.Contains("[popup] closed: AppInfoPopup", aboutShop);
        Assert.Contains($"[launcher] https://www.songstore.example/Main.tjc?mp=shop_1&accessSessId={session}&accessRoute=WINDOWS", paidShop);
        Assert.Contains("[launcher] https://www.songstore.example/Main.tjc?mp=footer_cs_2", inquire);
        Assert.Contains("[launcher] http://portal.example:8652/ProcessGateway.do?specId=1", challenge);
        Assert.Contains("[launcher] http://portal.example:8652/ProcessGateway.do?specId=0", what);
    }

    /// <summary>Logs the songs as sung in the session at the stand-in server.</summary>
    void Sing(string session, IEnumerable<JsonNode> songs)
    {
        // Each song is posted as spec 399 with gubun B for the session; .Result blocks, so every
        // song is logged before the app starts.
        using var http = new HttpClient();
        foreach (var song in songs)
            http.PostAsync(server.BaseUrl + "/ProcessPcGateway.tjc?", new StringContent(
                $"{{\"specId\":\"399\",\"sessId\":\"{session}\",\"pro\":\"{song["pro"]}\",\"gubun\":\"B\"}}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
    }

    [Fact]
    public void Home_ShowsListsCardsOfTheUsersGenres_ArtistSearchesAndGenerationOpensChart()
    {
        var session = server.NewSession();
        // One song from each of the first three genres, so the recent list and the genre cards
        // each expect played.Count entries.
        var played = Songs.GroupBy(s => (string)s["genre"]).Take(3).Select(g => g.First()).ToList();
        Sing(session, played);
        // The singer whose songs' pop values add up highest; the home singer button must show that
        // name.
        var topSinger = (string)Songs.GroupBy(s => (string)s["singer"]).OrderByDescending(g => g.Sum(s => (int)s["pop"])).First().Key;
        // The search matches the name in singer or title, so both are counted.
        var ofSinger = Songs.Count(s => ((string)s["singer"]).Contains(topSinger) || ((string)s["title"]).Contains(topSinger));

        using var app = Start(server.BaseUrl, DateTime.Now, session);
        var home = ShowWhen(app, $"SfListView #lvRecent [{played.Count} items]");
        var search = ShowWhen(app, $"SfListView #sflistview [{ofSinger} items]", "tap btnSinger");
        app.Send("tap btnHome");
        var chart = ShowWhen(app, "Label #lbGenerationDrop \"전체 세대\"", "tap GenBtnPart");
        Assert.Equal(0, app.Exit());

        foreach (var list in new[] { "lvRecommand", "lvAI", "lvPopular", "lvYesterday" })
            Assert.Contains($"SfListView #{list} [10 items]", home);
        // The popular songs show their ranks, the other lists' songs their numbers.
        IEnumerable<string> Firsts(string list) => home.SkipWhile(l => l != $"SfListView #{list} [10 items]").Skip(1).Take(3).Select(l => l.Split('"')[1]);
        Assert.Equal(new[] { "1", "2", "3" }, Firsts("lvPopular"));
        foreach (var list in new[] { "lvRecommand", "lvAI", "lvYesterday" })
            Assert.All(Firsts(list), pro => Assert.Contains(Songs, s => s["pro"].ToString() == pro));
        // One genre card for each genre sung.
        Assert.Equal(played.Count, home.Count(l => l == "FavoriteGenreItem #this"));
        foreach (var song in played)
            Assert.Contains($"Label #SongTitle \"{song["title"]}\"", home);
        Assert.Equal(topSinger, home.First(l => l.StartsWith("Button #btnSinger")).Split('"')[1]);
        Assert.Contains($"CollectionView #cvTheme [{Data["themes"].AsArray().Count} items]", home);
        Assert.Contains($"FsEntryCore #fsEntryCoreControl \"{topSinger}\" width 300", search);
        // The generation chart, opened with all generations, lists every song in data.json.
        Assert.Contains($"SfListView #lvChartSub [{Songs.Count()} items]", chart);
    }

    /// <summary>Logged in, the AI pane while the top 100 (3 songs sung) and then the recommendations (5 sung) fail.</summary>
    [Fact]
    public void AiPane_Top100OrRecommendationsFail_PaneStaysWithoutError()
    {
        // Three songs sung before start fill the recent list; the AI pane is then opened with
        // three and later five songs sung.
        var session = server.NewSession();
        Sing(session, Songs.Take(3));
        var failAi = false;
        var (top100, recommend) = (new TaskCompletionSource(), new TaskCompletionSource());
        // While failAi is true each TaskCompletionSource marks its spec's first failure; once set,
        // TrySetResult is false, so each spec fails only its first request.
        using var front = Front(server.BaseUrl, body => Task.FromResult(failAi &&
            (body.Contains("\"specId\":\"300\"") && top100.TrySetResult() || body.Contains("\"specId\":\"311\"") && recommend.TrySetResult())));
        using var app = Start(front.Urls.First(), DateTime.Now, session);
        ShowWhen(app, "SfListView #lvRecent [3 items]");

        // Turned on only after home has loaded, so home's own requests are not failed.
        failAi = true;
        ShowWhen(app, "AIContentView #AIView", "tap btnAIContent");
        // Completing the task proves the failing request was really sent.
        Assert.True(top100.Task.Wait(30_000));
        Sing(session, Songs.Skip(3).Take(2));
        app.Send("tap btnHome");
        ShowWhen(app, "AIContentView #AIView", "tap btnAIContent");
        Assert.True(recommend.Task.Wait(30_000));
        app.Show("wait 500");
        Assert.Equal(0, app.Exit());
        // Neither failure may print an error line.
        Assert.DoesNotContain(app.Output, l => l.StartsWith("[error]"));
    }

    /// <summary>The first request for the second page fails; the next scroll asks for it again.</summary>
    [Fact]
    public void Search_ListsResultsWithTabCounts_LoadsPagesOf40_NoResultOffersSongRequest()
    {
        using var big = StandInServer.WithData(AddPageSongs);
        var refused = new TaskCompletionSource();
        // Spec 101 is the search list; its first page-2 request gets a 500.
        using var front = Front(big.Urls.First(), FirstSecondPage("101", refused));
        using var app = Start(front.Urls.First(), DateTime.Now);
        ShowWhen(app, "SfListView #lvRecommand [10 items]");

        app.Send("tap SearchBtn");
        app.Send("type fsEntryCoreControl 페이지");
        // Pages hold 40, so the 90 matches arrive as 40, 80 and then 90 items.
        var first = ShowWhen(app, "SfListView #sflistview [40 items]", "enter fsEntryCoreControl");
        // End scrolls the list to its end, which asks for the next page.
        app.Send("key sflistview End");
        Assert.True(refused.Task.Wait(30_000));
        // After the refused page the list keeps 40 items; the next End asks for page 2 again and
        // reaches 80.
        Assert.Contains("SfListView #sflistview [40 items]", Trim(app.Show("wait 500")));
        ShowWhen(app, "SfListView #sflistview [80 items]", "key sflistview End");
        ShowWhen(app, "SfListView #sflistview [90 items]", "key sflistview End");
        // An End after all 90 have loaded must leave the list at 90.
        app.Send("key sflistview End");
        var end = Trim(app.Show("wait 500"));
        // The title tab keeps all 90, since every page song has the word in its title.
        var title = ShowWhen(app, "TabButtonSearch #btnSearchTitle disabled", "tap btnSearchTitle");
        app.Send("type fsEntryCoreControl 이가을");
        var singer = ShowWhen(app, "Button #btnTab \"Song (2)\"", "enter fsEntryCoreControl");
        var tab = ShowWhen(app, "TabButtonSearch #btnSearchSong disabled", "tap btnSearchSong");
        app.Send("type fsEntryCoreControl 없는노래");
        var none = ShowWhen(app, "Label \"Request a song\"", "enter fsEntryCoreControl");
        var link = app.Show("tap Request a song");
        Assert.Equal(0, app.Exit());

        Assert.Contains("Button #btnTab \"Total (90)\" disabled", first);
        Assert.Contains("Button #btnTab \"Title (90)\"", first);
        Assert.Contains("Button #btnTab \"Song (90)\"", first);
        // Tabs with no match are left out: this query matches no number or artist.
        Assert.DoesNotContain(first, l => l.Contains("Number (") || l.Contains("Artist ("));
        Assert.Contains("SfListView #sflistview [90 items]", end);
        Assert.Contains("SfListView #sflistview [90 items]", title);
        Assert.Contains("[1] \"82001\" \"페이지 노래 1\" \"페이지밴드\"", first);
        var hers = Songs.Where(s => (string)s["singer"] == "이가을").ToList();
        Assert.Contains($"Button #btnTab \"Total ({hers.Count})\" disabled", singer);
        // The Artist tab counts only her songs with prs set.
        Assert.Contains($"Button #btnTab \"Artist ({hers.Count(s => (bool)s["prs"])})\"", singer);
        Assert.DoesNotContain(singer, l => l.Contains("Title (") || l.Contains("Number ("));
        var top = hers.OrderByDescending(s => (int)s["pop"]).First();
        // Her most popular song comes first in the song tab.
        Assert.Contains($"[1] \"{top["pro"]}\" \"{top["title"]}\" \"이가을\"", tab);
        Assert.DoesNotContain(none, l => l.StartsWith("TabButtonSearch"));
        Assert.Contains("SfListView #sflistview [0 items]", none);
        Assert.Contains("[launcher] https://www.songrequest.example/request.asp", link);
    }

    [Fact]
    public void Charts_Top10sTop100sByGenerationGenreAndPrs_AgeAndGenreDropDowns()
    {
        var prs = Songs.Count(s => (bool)s["prs"]);
        int OfGenre(string g) => Songs.Count(s => (string)s["genre"] == g);
        using var app = Start(server.BaseUrl, DateTime.Now);
        ShowWhen(app, "SfListView #lvRecommand [10 items]");

        var main = ShowWhen(app, "SfListView #lvChart100 [10 items]", "tap btnChartContent");
        // The genre scroller: ▶ steps on one genre a tap and hides at the last ones; ◀ shows once the row has scrolled.
        for (var i = 0; i < 14; i++)
            app.Send("tap RightScrollBtn");
        var scrolled = ShowWhen(app, "Button #LeftScrollBtn");
        var all = ShowWhen(app, $"SfListView #lvChartSub [{Songs.Count()} items]", "tap btnGenerationMore");
        var ages = Trim(app.Show("tap lbGenerationDrop"));
        // Picking an age closes the drop-down and puts that age on the generation label.
        var forties = ShowWhen(app, "Label #lbGenerationDrop \"40대\"", "tap btnAge40");
        app.Send("tap btnChartContent");
        // Each genre chart lists exactly the data.json songs of that genre code; the second genre
        // is then picked in the drop-down by its label text.
        var dance = ShowWhen(app, $"SfListView #lvChartSub [{OfGenre("D")} items]", "tap genreD");
        var genres = Trim(app.Show("tap lbGenreDrop"));
        var trot = ShowWhen(app, $"SfListView #lvChartSub [{OfGenre("T")} items]", "tap 트로트");
        app.Send("tap btnChartContent");
        // The PRS chart lists every prs song and shows neither drop-down.
        var prsList = ShowWhen(app, $"SfListView #lvChartSub [{prs} items]", "tap btnPRSMore");
        Assert.Equal(0, app.Exit());

        // Two columns: 1, 6, 2, 7, ...
        var order = main.SkipWhile(l => !l.StartsWith("SfListView #lvChart100")).Skip(1).Take(3).Select(l => l.Split('"')[1]);
        Assert.Equal(new[] { "1", "6", "2" }, order);
        // The PRS top list holds at most 10, so Math.Min caps the expected count when data has
        // fewer prs songs.
        Assert.Contains($"SfListView #lvChartPRS [{Math.Min(prs, 10)} items]", main);
        Assert.Contains("Button #RightScrollBtn \">\"", main);
        Assert.DoesNotContain(scrolled, l => l.StartsWith("Button #RightScrollBtn"));
        Assert.DoesNotContain(app.Output, l => l.StartsWith("[error]"));
        Assert.Contains("Label #lbGenerationDrop \"전체 세대\"", all);
        Assert.Contains("[popup] opened: DropDownPupupAge", ages);
        Assert.Contains("Button #btnAge40 \"40대\"", ages);
        Assert.Contains("[popup] closed: DropDownPupupAge", forties);
        Assert.Contains("Label #lbGenreDrop \"댄스\"", dance);
        Assert.Contains("[popup] opened: DropDownPupupGenre", genres);
        Assert.Contains("Label #lbGenreDrop \"트로트\"", trot);
        Assert.DoesNotContain(prsList, l => l.StartsWith("Label #lbGenreDrop") || l.StartsWith("Label #lbGenerationDrop"));
    }

    /// <summary>The first request for the second page fails; the next scroll asks for it again.</summary>
    [Fact]
    public void Latest_SixMonthTabs_SongsOfTheMonth_LoadMorePagesOf40()
    {
        using var big = StandInServer.WithData(AddPageSongs);
        var refused = new TaskCompletionSource();
        // Spec 310 is the latest songs list; its first page-2 request gets a 500.
        using var front = Front(big.Urls.First(), FirstSecondPage("310", refused));
        var now = DateTime.Now;
        // Counts data.json songs whose month equals the yyyyMM number of the given month.
        int OfMonth(DateTime m) => Songs.Count(s => (int)s["month"] == int.Parse(m.ToString("yyyyMM")));
        using var app = Start(front.Urls.First(), now);
        ShowWhen(app, "SfListView #lvRecommand [10 items]");

        var latest = ShowWhen(app, "SfListView #cvLatestSongs [40 items]", "tap btnLatestContent");
        app.Send("key cvLatestSongs End");
        Assert.True(refused.Task.Wait(30_000));
        Assert.Contains("SfListView #cvLatestSongs [40 items]", Trim(app.Show("wait 500")));
        ShowWhen(app, "SfListView #cvLatestSongs [80 items]", "key cvLatestSongs End");
        // The current month holds its data.json songs plus the 90 page songs, loaded 40 at a time.
        ShowWhen(app, $"SfListView #cvLatestSongs [{OfMonth(now) + 90} items]", "key cvLatestSongs End");
        // Five months back is the sixth and last tab, tapped by its label text.
        var last = now.AddMonths(-5);
        var month = ShowWhen(app, $"SfListView #cvLatestSongs [{OfMonth(last)} items]", $"tap {last.Month}월");
        Assert.Equal(0, app.Exit());

        var tabs = latest.Where(l => l.EndsWith("월\"") || l.EndsWith("월\" disabled")).ToList();
        // Six tabs from this month back five months, newest first, with only the current one
        // disabled as selected.
        Assert.Equal(Enumerable.Range(0, 6).Select(i => $"Label \"{now.AddMonths(-i).Month}월\"" + (i == 0 ? " disabled" : "")), tabs);
        Assert.Contains($"Label \"{last.Month}월\" disabled", month);
        Assert.DoesNotContain($"Label \"{now.Month}월\" disabled", month);
    }

    /// <summary>The version check, search and latest songs get "false"; the notice and home get nothing (status 500).</summary>
    [Fact]
    public void ServerAnswersFalseOrNothing_NoPopupsAndEmptyPanes()
    {
        // 999, 101 and 310 get ReturnCode false with a message; every other request gets a 500.
        var builder = WebApplication.CreateSlimBuilder();
        using var refusing = builder.Build();
        refusing.Urls.Add("http://127.0.0.1:0");
        // Requests arrive on server threads, so the specs asked for are recorded in a concurrent
        // dictionary that the wait below polls.
        var asked = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();
        refusing.MapPost("/ProcessPcGateway.tjc", async (HttpRequest r) =>
        {
            var spec = JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync())["specId"].GetValue<string>();
            asked[spec] = true;
            return spec is "999" or "101" or "310"
                ? Results.Text("{\"ReturnCode\":\"false\",\"ReturnMsg\":\"점검 중입니다.\",\"Result\":[]}", "application/json")
                : Results.StatusCode(500);
        });
        refusing.Start();
        using var app = Start(refusing.Urls.First(), null);
        // Polls up to 60 times 250 ms until 999, 860 and 200 have been asked, so home is captured
        // after those start-up requests were answered.
        for (var i = 0; i < 60 && !new[] { "999", "860", "200" }.All(asked.ContainsKey); i++)
            app.Show("wait 250");
        var home = Trim(app.Show("wait 500"));

        app.Send("tap SearchBtn");
        app.Send("type fsEntryCoreControl 이가을");
        var search = ShowWhen(app, "Label \"Request a song\"", "enter fsEntryCoreControl");
        var latest = ShowWhen(app, "LatestContentView #LatestView", "tap btnLatestContent");
        var chart = ShowWhen(app, "ChartContentView #ChartView", "tap btnChartContent");
        var legend = ShowWhen(app, "Label #tabPICK", "tap btnLegendContent");
        // The PICK tab is tapped too, so its own failed request is covered.
        legend = ShowWhen(app, "LegendContentView #LegendView", "tap tabPICK");
        Assert.Equal(0, app.Exit());

        // Neither a false answer nor a 500 may open a popup, not even one with its message, or
        // print an error.
        Assert.DoesNotContain(app.Output, l => l.StartsWith("[popup]") || l.StartsWith("[error]"));
        foreach (var pane in new[] { home, search, latest, chart, legend })
            Assert.DoesNotContain(pane, l => l.Contains(" items]") && !l.EndsWith("[0 items]"));
        Assert.DoesNotContain(search, l => l.StartsWith("TabButtonSearch"));
    }

    /// <summary>The list services, in this process, against a gateway that answers "false" and one that answers nothing.</summary>
    [Fact]
    public void ListServices_ServerAnswersFalseOrNothing_ReturnNull()
    {
        var refusing = WebApplication.CreateSlimBuilder().Build();
        refusing.Urls.Add("http://127.0.0.1:0");
        refusing.MapPost("/ProcessPcGateway.tjc", () => Results.Text("{\"ReturnCode\":\"false\",\"ReturnMsg\":\"\",\"Result\":[]}", "application/json"));
        refusing.Start();
        var api = new TJApiService();
        try
        {
            // The second address is a port where nothing listens, so each request fails at
            // connect.
            foreach (var url in new[] { refusing.Urls.First(), "http://127.0.0.1:9" })
            {
                // One service instance serves both servers, so each call reads the base URL from
                // the environment anew.
                Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, url);
                Assert.Null(api.GetTJ300ServiceAsync().Result);
                Assert.Null(api.GetTJ302ServiceAsync().Result);
                Assert.Null(api.GetTJ303ServiceAsync().Result);
                Assert.Null(api.GetTJ304ServiceAsync().Result);
                Assert.Null(api.GetTJ310ServiceAsync().Result);
                Assert.Null(api.GetTJ400ServiceAsync().Result);
                Assert.Null(api.GetTJ401ServiceAsync(1).Result);
                Assert.Null(api.GetTJ410ServiceAsync().Result);
            }
        }
        finally
        {
            // Reset to null rather than to a saved value, then the server is stopped.
            Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, null);
            refusing.StopAsync().Wait();
        }
    }

    /// <summary>A song list raises its selection change with no item selected: the one that left is unmarked.</summary>
    [Fact]
    public void SongLists_SelectionChangedWithNothingSelected_UnmarksTheRemovedSong()
    {
        Microsoft.Maui.WinUIHost.SetUpThread();
        foreach (var view in new[] { typeof(MainContentView), typeof(ChartContentView), typeof(SearchContentView) })
        {
            var song = new SongInfoBase { Selected = true };
            // Invoked by reflection on an uninitialized view, so no constructor or XAML runs and
            // only the event args matter.
            view.GetMethod("SfListView_SelectionChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(RuntimeHelpers.GetUninitializedObject(view),
                new object[] { new SfListView(), new ItemSelectionChangedEventArgs(new List<object>(), new List<object> { song }) });
            Assert.False(song.Selected);
        }
    }

    /// <summary>Three 45-wide items, 20 apart, in 100: one a row, as they are arranged.</summary>
    [Fact]
    public void WrapLayout_SpacingAfterAWrap_MeasuresTheRowsItArranges()
    {
        Microsoft.Maui.WinUIHost.SetUpThread();
        var layout = new HorizontalWrapLayout { Spacing = 20 };
        for (var i = 0; i < 3; i++)
        {
            var box = new BoxView { WidthRequest = 45, HeightRequest = 10 };
            Microsoft.Maui.WinUIHost.AttachView(box);
            layout.Add(box);
        }
        // Measure, then ArrangeChildren with the measured height, as one layout pass does.
        var manager = new HorizontalWrapLayoutManager(layout);
        var size = manager.Measure(100, double.PositiveInfinity);
        manager.ArrangeChildren(new Rect(0, 0, 100, size.Height));

        // Two items need 45 + 20 + 45 = 110, more than 100, so each item takes its own row; three
        // rows of 10 with two 20 gaps give 70.
        Assert.Equal(70, size.Height);
        // The lowest arranged bottom equals the measured height, so both steps place the rows
        // alike.
        Assert.Equal(size.Height, layout.Max(c => c.Frame.Bottom));
    }
}
