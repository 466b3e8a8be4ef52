/*
 * Drives the app end to end through AppConsole commands (tap, type, select, key) against the
 * StandInServer fixture, and reads the rendered screen back as text lines. A few tests instead
 * build parts of the app on the test thread to call single handlers directly. Start launches the
 * app, closes the start-up notice and can log in, taking the session id from the console output.
 * Played posts play-log entries for that session, which the AI pane tests then rely on, and Until
 * keeps re-reading the screen until the expected texts appear. Each console test calls Exit before
 * its using declaration disposes the app.
 */
using System.Text;
using System.Text.Json;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using ObreTo.Models;
using ObreTo.ViewModels;
using ObreTo.Views;
using ObreTo.Views.PopupPage;
using Syncfusion.Maui.ListView;
using Xunit;

namespace ObreTo.Tests;

/// <summary>
/// Jobs C5 (AI pane), C6 (themes), C7 (legend) and C8 (song action popup), run through the real start against the
/// stand-in server and signed in through the login button; then the rules and error paths they rest on.
/// </summary>
public class LegendThemeTests : IClassFixture<StandInServer>
{
    /// <summary>
    /// One StandInServer instance is shared by every test in this class through IClassFixture, so
    /// sessions made by one test's login are not isolated from the others on the server side.
    /// </summary>
    readonly StandInServer server;

    public LegendThemeTests(StandInServer server) => this.server = server;

    /// <summary>
    /// The real start with its start-up notice closed; signed in through the login button when asked. Each test ends it
    /// with Exit: a killed app leaves its single-instance mutex abandoned, which the next start cannot take.
    /// </summary>
    (AppConsole App, string Session) Start(bool login)
    {
        var app = new AppConsole(null, server.BaseUrl);
        // If any step of the start-up sequence throws, the catch disposes the console before
        // rethrowing, because the caller has not yet received the app and its using declaration
        // cannot dispose it.
        try
        {
            // The whole output is joined into the failure message, so a start that never shows the
            // notice reports what the app printed.
            Assert.True(app.WaitFor("[popup] opened: NoticeWebDlg"), string.Join("\n", app.Output));
            app.Send("tap btnClose");
            Assert.True(app.WaitFor("[popup] closed: NoticeWebDlg"));
            if (!login)
                return (app, null);
            app.Send("tap btnLogin");
            Assert.True(app.WaitFor("[popup] closed: TJLoginDlg"), string.Join("\n", app.Output));
            // Takes the last sessId=S-... match, so the session from this login wins over any
            // earlier one in the output; Last throws if nothing matched, which fails the start.
            var session = app.Output.Select(l => Regex.Match(l, @"sessId=(S-\w+)")).Last(m => m.Success).Groups[1].Value;
            // Waits for the my-info button's nickname label, which shows the login has reached the
            // UI before the test goes on.
            Until(app, null, "#btnMyInfo", "Label \"노래손님");
            return (app, session);
        }
        catch
        {
            app.Dispose();
            throw;
        }
    }

    /// <summary>Runs the command, then shows the screen until every text is on it (the app waits for the server meanwhile).</summary>
    static List<string> Until(AppConsole app, string command, params string[] texts)
    {
        var shown = app.Show(command);
        // Only the first Show sends the command, so it is never repeated; after that the screen is
        // re-read up to 40 times at 250 ms, about 10 s in all.
        for (var i = 0; i < 40 && !texts.All(t => shown.Any(l => l.Contains(t))); i++)
        {
            Thread.Sleep(250);
            shown = app.Show();
        }
        // The check is repeated after the loop so a timeout fails with both the expected texts and
        // the last screen in the message.
        Assert.True(texts.All(t => shown.Any(l => l.Contains(t))), $"expected [{string.Join(", ", texts)}] in:\n{string.Join("\n", shown)}");
        return shown;
    }

    /// <summary>Songs played in the session, as the player's play log (spec 399) records them.</summary>
    void Played(string session, params int[] songs)
    {
        using var http = new HttpClient();
        foreach (var pro in songs)
        {
            // One spec 399 request per entry with gubun B; a number that appears twice in songs is
            // posted twice.
            var body = JsonSerializer.Serialize(new { specId = "399", sessId = session, pro = pro.ToString(), gubun = "B" });
            // .Result blocks until the reply arrives, and EnsureSuccessStatusCode throws on a
            // non-success status, so a rejected play log fails the test at once.
            http.PostAsync(server.BaseUrl + "/ProcessPcGateway.tjc", new StringContent(body, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
        }
    }

    /// <summary>
    /// Counts the songs array in data.json in the test's base directory; the AI More test uses it
    /// to work out how long the full recommendation list should be.
    /// </summary>
    static int SongCount() =>
        JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).RootElement.GetProperty("songs").GetArrayLength();

    /// <summary>
    /// Returns -1 when no line contains the text, so order checks built on it are only meaningful
    /// once both texts are known to be shown.
    /// </summary>
    static int Index(List<string> shown, string text) => shown.FindIndex(l => l.Contains(text));

    /// <summary>Makes a second favourite folder in the folder manager (the favourites tab stays shown), so adding a favourite asks for the folder.</summary>
    static void AddFolder(AppConsole app, string name)
    {
        Until(app, "tap btnFavoriteSele", "ListFavoriteSong #FavoriteView");
        Until(app, "tap 편집", "popup: SelectFavoriteSongFolderPopup");
        app.Send("tap btnAdd");
        app.Send($"type AddFolderName {name}");
        // Two items means the folder that was already there plus the new one, which confirms the
        // add before the popup is closed.
        Until(app, "tap btnAddFolder", "SfListView #cvFavoriteFolders [2 items]");
        app.Send("tap btnClose");
        Assert.True(app.WaitFor("[popup] closed: SelectFavoriteSongFolderPopup"));
    }

    [Fact]
    public void AI_WithMoreThanFourRecentSongs_ShowsThePersonalListsTheMoreListsAndTheGreeting()
    {
        var (app, session) = Start(login: true);
        using var _ = app;
        // Six plays of five distinct songs (81001 twice), which is more than the four recent songs
        // named in the test.
        Played(session, 81001, 81014, 81066, 81001, 81118, 81157);

        var shown = Until(app, "tap btnAIContent", "SfListView #lvAIRecommand [10 items]", "SfListView #lvAIWeek [5 items]", "#lvAILastYear");
        Assert.Contains(shown, l => l.Contains("Label #LabelNickName \"노래손님"));
        Assert.Contains(shown, l => l.Contains("Label #LabelPart2 \"님이 좋아하는 노래를 불러주세요.\""));
        Assert.Contains(shown, l => l.Contains("SfListView #lvGenreA [5 items]"));
        // The genre label must sit on the line right before its count label, so the two are
        // checked as a pair rather than anywhere on screen.
        Assert.True(Index(shown, "Label \"발라드\"") + 1 == Index(shown, "Label \"3곡\""), string.Join("\n", shown));
        Assert.DoesNotContain(shown, l => l.Contains("#lvAITop100"));

        // "More": the whole first page of the recommendations (every song not yet played), then the week's songs.
        shown = Until(app, "tap btnAIRecommandMore", $"SfListView #lvAISub [{SongCount() - 5} items]", "Label \"AI추천곡\"");
        Assert.DoesNotContain(shown, l => l.Contains("#lvAIRecommand"));
        // More replaced the pane's lists with lvAISub, so the test goes home and reopens the AI
        // pane to reach the week list's More button.
        Until(app, "tap btnHome", "MainContentView #MainView");
        Until(app, "tap btnAIContent", "#btnAIWeekMore");
        Until(app, "tap btnAIWeekMore", "SfListView #lvAISub [5 items]", "Label \"1주일간 많이 부른 노래\"");
        app.Exit();
    }

    [Fact]
    public void AI_WithFourRecentSongs_FallsBackToTheTop100Chart()
    {
        var (app, session) = Start(login: true);
        using var _ = app;
        // Six plays but only four distinct songs, because 81001 and 81014 repeat, so the pane
        // shows the Top 100 chart instead of the personal lists.
        Played(session, 81001, 81014, 81066, 81118, 81001, 81014);

        var shown = Until(app, "tap btnAIContent", "SfListView #lvAITop100 [10 items]");
        Assert.Contains(shown, l => l.Contains("[1] \"1\" \"창가의 빗소리\""));
        Assert.DoesNotContain(shown, l => l.Contains("#lvAIRecommand"));
        app.Exit();
    }

    [Fact]
    public void Themes_ShowTwoFeaturedThemesAndTheList_AndReserveAWholeTheme()
    {
        var (app, _) = Start(login: true);
        using var __ = app;

        var shown = Until(app, "tap btnThemeContent", "SfListView #lvTheme1 [5 items]", "SfListView #lvTheme2 [5 items]", "CollectionView #cvThemes [4 items]");
        Assert.Contains(shown, l => l.Contains("Button #btnTheme1 \"비 오는 날 듣기 좋은 노래\""));
        Assert.Contains(shown, l => l.Contains("Button #btnTheme2 \"신나는 드라이브\""));

        Until(app, "tap btnTheme2", "SfListView #sfThemeList [6 items]", "Label \"신나는 드라이브\"");
        // Playing a whole theme reserves all six of its songs. The two lines right after the list
        // header are its first rows, which are checked for order.
        shown = Until(app, "tap btnPlayAllTheme", "SfListView #cvReserved [6 items]");
        var first = Index(shown, "SfListView #cvReserved");
        Assert.Contains("\"81066\"", shown[first + 1]);
        Assert.Contains("\"81209\"", shown[first + 2]);
        app.Exit();
    }

    [Fact]
    public void Legend_ListsSortVideoDialogsRecommendAndComment()
    {
        var (app, _) = Start(login: true);
        using var __ = app;

        var shown = Until(app, "tap btnLegendContent", "FlexLayout #legendList", "Label #lbLegendSort \"최신순\"");
        // The default latest-first order puts the first title above the second; the comment sort
        // below must reverse them.
        Assert.True(Index(shown, "너에게 닿기를 - 어쿠스틱") < Index(shown, "인생은 고속도로 - 흥 폭발"));
        Until(app, "tap lbLegendSort", "popup: DropDownPupupSort");
        shown = Until(app, "tap btnSortComment", "Label #lbLegendSort \"댓글순\"");
        Assert.True(Index(shown, "인생은 고속도로 - 흥 폭발") < Index(shown, "너에게 닿기를 - 어쿠스틱"), string.Join("\n", shown));

        // PICK videos in the YouTube dialog.
        Until(app, "tap tabPICK", "FlexLayout #legendSubList", "겨울에 부르기 좋은 발라드");
        // Builds the WebView line expected for a video id, including the page URL on the server
        // and the 200 status.
        string Player(string video) => $"WebView #webView url {server.BaseUrl}/yt_player.html?videoId={video}&device=PC (200)";
        shown = Until(app, "tap youtubeItem", "popup: YoutubeToolkitDlg", "Label #videoTitle \"이 주의 추천곡 모음\"", Player("obrVid00001"));
        Assert.Contains(shown, l => l.Contains("Label #labelPickNow \"PICK\""));
        Assert.Contains(shown, l => l.Contains("Button #GoPrevBtn \"이전\" disabled"));
        Until(app, "tap GoNextBtn", "Label #videoTitle \"겨울에 부르기 좋은 발라드\"", "Button #GoNextBtn \"다음\" disabled", Player("obrVid00002"));
        app.Send("tap btnGoYouTube");
        // Go to YouTube is reported by the launcher with the watch URL of the video now shown, the
        // second PICK.
        Assert.True(app.WaitFor("[launcher] https://www.youtube.com/watch?v=obrVid00002"));
        app.Send("tap btnClose");
        Assert.True(app.WaitFor("[popup] closed: YoutubeToolkitDlg"));

        // A legend's detail: Next goes on to the last video and stops there.
        Until(app, "tap tabLegend", "FlexLayout #legendList");
        Until(app, "tap legendItem", "popup: LegendToolkitDlg", "Label #videoTitle \"너에게 닿기를 - 어쿠스틱\"");
        Until(app, "tap GoNextBtn", "Label #videoTitle \"창가의 빗소리 - 감성 라이브\"");
        Until(app, "tap GoNextBtn", "Label #videoTitle \"멈추지 마 - 밴드 버전\"");
        // On the last video, Next is disabled and the reply count reads 3, the count that the new
        // comment below raises to 4.
        Until(app, "tap GoNextBtn", "Label #videoTitle \"인생은 고속도로 - 흥 폭발\"", "Button #GoNextBtn \"다음\" disabled", "Label #lblReplyCnt \"3\"");

        Until(app, "tap btnRecomm", "Label #lblRecommCnt \"58\"");
        app.Send("type CommentEntry 흥이 넘쳐요");
        shown = Until(app, "tap btnCommentUp", "Label #lblReplyCnt \"4\"", "CollectionView #cvComment [4 items]");
        // The nickname carries digits after the fixed prefix, so a regex matches it; row [1] means
        // the new comment is listed first.
        Assert.Contains(shown, l => Regex.IsMatch(l, "\\[1\\] \"노래손님\\d+\" \"흥이 넘쳐요\""));
        app.Exit();
    }

    /// <summary>The app on this thread (no start, no window shown) over the stand-in server; runs its queue until done holds.</summary>
    Action<Func<bool>> InProcess()
    {
        // A fresh temporary home on each call keeps preferences and data written by other tests
        // out of this app.
        Environment.SetEnvironmentVariable("OBRETO_HOME", Directory.CreateTempSubdirectory("obreto-legend").FullName);
        Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, server.BaseUrl);
        // Makes this thread the app's UI thread and returns its queue, which must be pumped for
        // dispatched work and awaited calls to finish.
        var queue = Microsoft.Maui.WinUIHost.SetUpThread();
        MauiProgram.CreateMauiApp();
        // Creates the main window without showing it, so views that look up the window or the
        // services can be built.
        MauiProgram._serviceProvider.GetRequiredService<IApplication>().CreateWindow(null);
        // The runner hands queue.Run a task that checks done every 100 ms for at most 100 checks,
        // about 10 s. The test's own assertion then catches a condition that never held.
        return done => queue.Run(Task.Run(async () =>
        {
            for (var i = 0; i < 100 && !done(); i++)
                await Task.Delay(100);
        }));
    }

    [Fact]
    public void LegendWebDialog_NextFromTheSecondToLastVideoGoesOnToTheLast()
    {
        try
        {
            var runUntil = InProcess();
            var legends = new LegendContentViewModel();
            legends.GetLegendData("NOW");
            // GetLegendData fills the list through a server call, so the queue is pumped until the
            // list is set.
            runUntil(() => legends.TJLegendChallengeItems != null);
            var items = legends.TJLegendChallengeItems;

            // items[^2] is the second-to-last video, so a single Next must reach the last one.
            var dlg = new LegendWebToolkitDlg(items[^2], legends);
            var title = dlg.FindByName<Label>("videoTitle");
            var next = dlg.FindByName<Button>("GoNextBtn");
            runUntil(() => title.Text == items[^2].Title);
            Assert.True(next.IsEnabled);
            ((IButton)next).Clicked();
            runUntil(() => title.Text == items[^1].Title);
            Assert.Equal(items[^1].Title, title.Text);
            Assert.False(next.IsEnabled);
        }
        finally
        {
            // Only the base URL variable is cleared, so later tests in this process are not
            // pointed at this fixture's server by accident.
            Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, null);
        }
    }

    [Fact]
    public void AIPane_SelectionClearedWhileASongWasSelected_UnmarksTheSong()
    {
        try
        {
            // The returned runner is not needed; building the app is enough for the view below to
            // be created.
            InProcess();
            var list = new AIContentView().FindByName<SfListView>("lvAIWeek");
            var song = new SongInfoBase { Selected = true };
            // SelectionChanged is an event, so its backing delegate is read by reflection from the
            // non-public field of the same name. It is then invoked with no added items and the
            // song removed, as a cleared selection would do.
            var selectionChanged = (EventHandler<ItemSelectionChangedEventArgs>)typeof(SfListView)
                .GetField(nameof(SfListView.SelectionChanged), BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
            selectionChanged(list, new ItemSelectionChangedEventArgs(new List<object>(), new List<object> { song }));
            Assert.False(song.Selected);
        }
        finally
        {
            Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, null);
        }
    }

    [Fact]
    public void SongActionPopup_PlaysReservesPriorityReservesAndAddsToAChosenFolder()
    {
        var (app, _) = Start(login: true);
        using var __ = app;
        // A second folder makes the favourite action ask which folder to use.
        AddFolder(app, "발라드");
        // The reserved tab is shown so the cvReserved list can be read after each reservation.
        Until(app, "tap btnReserved", "ListReservedSong #ReservedView");

        Until(app, "select lvPopular 0", "SfPopup #sfPopupPlayCtrl", "PlayControlButton #this \"예약\"");
        Until(app, "tap 예약", "SfListView #cvReserved [1 items]");
        Until(app, "select lvPopular 1", "SfPopup #sfPopupPlayCtrl");
        var shown = Until(app, "tap 우선예약", "SfListView #cvReserved [2 items]");
        // Priority reservation puts the second song at the top, so the row right after the header
        // is 81066 even though it was reserved last.
        Assert.Contains("\"81066\"", shown[Index(shown, "SfListView #cvReserved") + 1]);

        Until(app, "select lvPopular 2", "SfPopup #sfPopupPlayCtrl");
        Until(app, "tap 애창곡 추가", "popup: SelectFavoriteSongFolderPopup");
        // Row 1 is the folder added above; row 0 is the one that was already there.
        app.Send("select cvFavoriteFolders 1");
        app.Send("tap btnOk");
        Assert.True(app.WaitFor("[toast] '발라드'에 추가되었습니다."));

        Until(app, "select lvPopular 3", "SfPopup #sfPopupPlayCtrl");
        Until(app, "tap 시작", "PlayerView #MainPlayer", "Label #LyricTitleLabel \"인생은 고속도로\"");
        app.Exit();
    }

    [Fact]
    public void LoggedOut_GatedActionsAskForLogin_AndTheHomeAIMoreShowsTheChart()
    {
        var (app, _) = Start(login: false);
        using var __ = app;

        // Logged out, the AI tab opens the need-login popup instead of the pane, so no
        // AIContentView appears.
        var shown = Until(app, "tap btnAIContent", "SfPopup #sfPopupNeedLogin");
        Assert.DoesNotContain(shown, l => l.Contains("AIContentView"));
        app.Send("key sfPopupNeedLogin Escape");
        // The home screen's AI More is not gated: it opens the pane with the chart, the same
        // fallback as for a user with few recent songs.
        Until(app, "tap btnAIMore", "AIContentView #AIView", "SfListView #lvAITop100 [10 items]");

        Until(app, "tap btnThemeContent", "#btnTheme1");
        Until(app, "tap btnTheme1", "SfListView #sfThemeList [5 items]");
        Until(app, "tap btnPlayAllTheme", "SfPopup #sfPopupNeedLogin");
        app.Send("key sfPopupNeedLogin Escape");
        Until(app, "select sfThemeList 0", "SfPopup #sfPopupPlayCtrl");
        shown = Until(app, "tap 예약", "SfPopup #sfPopupNeedLogin");
        // The gated reservation leaves the reserved list empty.
        Assert.Contains(shown, l => l.Contains("SfListView #cvReserved [0 items]"));
        app.Send("key sfPopupNeedLogin Escape");

        Until(app, "tap btnLegendContent", "FlexLayout #legendList");
        Until(app, "tap legendItem", "popup: LegendToolkitDlg", "Label #lblReplyCnt");
        app.Send("type CommentEntry 안녕하세요");
        Until(app, "tap btnCommentUp", "popup: ReturnResultPopup");
        // Logging in from the comment result popup opens the login dialog and closes the legend
        // dialog, and no error line may appear on the way.
        app.Send("tap btnLogin");
        Assert.True(app.WaitFor("[popup] opened: TJLoginDlg"));
        Assert.True(app.WaitFor("[popup] closed: LegendToolkitDlg"));
        Assert.DoesNotContain(app.Output, l => l.StartsWith("[error]"));
        app.Exit();
    }

    [Fact]
    public void AddingAFavourite_TheServersRefusalIsShown_AndTappingOutsideTheFolderChoiceSendsNothing()
    {
        var (app, _) = Start(login: true);
        using var __ = app;
        AddFolder(app, "발라드");

        // The same song is added to the first folder twice: the first answer is a success and the
        // second the server's refusal, so the folder count stays at 1.
        foreach (var answer in new[] { "'나의 애창곡'에 추가되었습니다.", "이미 애창곡에 있는 곡입니다." })
        {
            Until(app, "select lvPopular 0", "SfPopup #sfPopupPlayCtrl");
            Until(app, "tap 애창곡 추가", "popup: SelectFavoriteSongFolderPopup");
            app.Send("select cvFavoriteFolders 0");
            app.Send("tap btnOk");
            Assert.True(app.WaitFor("[toast] " + answer));
        }
        Until(app, null, "Label \"나의 애창곡(1)\"");

        Until(app, "select lvPopular 1", "SfPopup #sfPopupPlayCtrl");
        Until(app, "tap 애창곡 추가", "popup: SelectFavoriteSongFolderPopup");
        // Records the output length so that only lines written after the tap outside are checked
        // for a toast.
        var from = app.Output.Count;
        app.Send("key SelectFavoriteSongFolderPopup Escape");
        Assert.True(app.WaitFor("[popup] closed: SelectFavoriteSongFolderPopup"));
        // A pause, so that a toast sent late would still arrive before the check.
        Thread.Sleep(1000);
        Until(app, null, "Label \"나의 애창곡(1)\"");
        Assert.DoesNotContain(app.Output.Skip(from), l => l.StartsWith("[toast]"));
        app.Exit();
    }
}
