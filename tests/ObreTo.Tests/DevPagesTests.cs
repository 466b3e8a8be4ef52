/*
 * Drives the program's developer check pages from tests. The DevPagesApp fixture starts the
 * program once through AppConsole for all of DevPagesTests, points it at a StandInServer and
 * passes it a photo file through an environment entry. Each test sends console commands such as
 * open, tap, type and key, waits for lines in the output, and reads the page's window from what
 * Show prints. Because the fixture is shared, every test runs against one program whose state
 * carries over. DevPagesInProcessTests instead build pages and controls in the test process, with
 * WinUIHost making this thread the UI thread.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ObreTo.Models;
using Xunit;

namespace ObreTo.Tests;

/// <summary>
/// One start of the real program for the whole class, against the stand-in server, with a photo for the host's media
/// picker; the notice shown at start is closed.
/// </summary>
public sealed class DevPagesApp : IDisposable
{
    public readonly StandInServer Server = new();
    public readonly AppConsole App;
    /// <summary>
    /// These 5000 bytes are written as photo.jpg and later compared byte for byte with the file the
    /// device page saves, so a cut or altered copy fails.
    /// </summary>
    public readonly byte[] Photo = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();

    public DevPagesApp()
    {
        var root = Directory.CreateTempSubdirectory("obreto-devpages").FullName;
        var photo = Path.Combine(root, "photo.jpg");
        File.WriteAllBytes(photo, Photo);
        // The OBRETO_PICK_PHOTO entry gives the program the path its media picker returns, and
        // root is its data folder, read back later as App.Root.
        App = new AppConsole(root, Server.BaseUrl, new Dictionary<string, string> { ["OBRETO_PICK_PHOTO"] = photo });
        // If the notice never opens, the fixture disposes itself before failing so that the
        // process and server do not outlive the run, and the failure message carries all output.
        if (!App.WaitFor("[popup] opened: NoticeWebDlg"))
        {
            Dispose();
            Assert.Fail(string.Join("\n", App.Output));
        }
        // Closing the notice first frees the main page for each test's commands.
        App.Send("tap 닫기");
    }

    public void Dispose()
    {
        // The program stops before the server it talks to.
        App.Dispose();
        Server.Dispose();
    }
}

/// <summary>
/// Job G1: each developer check page opens with the console's `open PAGE` on the running program, and its main
/// handler gives the result it computes.
/// </summary>
public class DevPagesTests : IClassFixture<DevPagesApp>
{
    readonly DevPagesApp fixture;
    readonly AppConsole app;

    public DevPagesTests(DevPagesApp fixture) => (this.fixture, app) = (fixture, fixture.App);

    /// <summary>Opens the page in a window of its own and returns what that window shows.</summary>
    List<string> Open(string page, string shownAs = null)
    {
        app.Send("open " + page);
        // shownAs covers views that are shown inside a page of another type, such as
        // MainContentView2 inside a ContentPage, and the opened line must appear before the window
        // is read.
        Assert.True(app.WaitFor("opened: " + (shownAs ?? page)));
        return Window(app.Show(), shownAs ?? page);
    }

    /// <summary>The trimmed lines below the page in its window.</summary>
    static List<string> Window(List<string> shown, string page) =>
        shown.SkipWhile(l => !l.StartsWith("  " + page)).Skip(1).TakeWhile(l => l.StartsWith("    ")).Select(l => l.Trim()).ToList();

    /// <summary>Runs the command, then shows the page's window until it holds the line (work a tap starts may take a moment).</summary>
    List<string> ShowUntil(string command, string page, string line)
    {
        app.Send(command);
        // Tries up to 31 times, 100 ms apart, which is about three seconds; when the tries run out
        // it still returns the last lines so that the caller's assert shows what was there.
        for (var i = 0; ; i++)
        {
            var lines = Window(app.Show(), page);
            if (lines.Contains(line) || i == 30)
                return lines;
            Thread.Sleep(100);
        }
    }

    [Fact]
    public void DeviceCheckPage_ShowsTheDisplayAndDeviceAndSavesTheCapturedPhotoInTheCache()
    {
        var lines = Open("DeviceCheckPage");
        // The printout escapes the label's newlines as \n, so the test checks the start of the
        // text and the platform part on their own.
        Assert.Contains(lines, l => l.StartsWith("Label #deviceInfo \"Pixel width: 1920 / Pixel Height: 1080\\nDensity: 1\\n") && l.Contains("Platform: WinUI"));

        app.Send("tap Take Photo");
        Assert.True(app.WaitFor("[mediapicker] capture photo:"));
        var saved = Path.Combine(app.Root, "home", "cache", "photo.jpg");
        // Polls up to 50 times, 100 ms apart, until the file exists at the full 5000 bytes, since
        // writing may still go on after the capture line appears.
        for (var i = 0; i < 50 && !(File.Exists(saved) && new FileInfo(saved).Length == fixture.Photo.Length); i++)
            Thread.Sleep(100);
        Assert.Equal(fixture.Photo, File.ReadAllBytes(saved));
    }

    [Fact]
    public void InfiniteScrollCheckPage_LoadsTheFirstChartPageThenTheNextOnScrollingToTheEnd()
    {
        Assert.Contains("CollectionView #listView [0 items]", Open("InfiniteScrollCheckPage"));

        var first = ShowUntil("tap btnGetData", "InfiniteScrollCheckPage", "CollectionView #listView [20 items]");
        Assert.Contains("CollectionView #listView [20 items]", first);
        // l[7..^1] drops the leading `Label "` (7 characters) and the closing quote, so what is
        // left must parse as a number.
        Assert.Contains(first, l => l.StartsWith("Label \"") && double.TryParse(l[7..^1], out _));

        // The stand-in chart holds 30 songs: page 2 of 20 brings the last 10.
        var both = ShowUntil("key listView End", "InfiniteScrollCheckPage", "CollectionView #listView [30 items]");
        Assert.Contains("CollectionView #listView [30 items]", both);
    }

    [Fact]
    public void LayoutCheckPage_OpensWithItsListBoundToMonkeyData()
    {
        Open("LayoutCheckPage");

        // A new LayoutCheckPage is built in this process, apart from the opened one; Single fails
        // on zero or several CollectionViews, and Same demands the very MonkeyData.Monkeys
        // instance.
        var list = new ObreTo.Views.LayoutCheckPage().GetVisualTreeDescendants().OfType<CollectionView>().Single();
        Assert.Same(MonkeyData.Monkeys, list.ItemsSource);
    }

    [Fact]
    public void LoginCheckPage_ShowsTheSignInPageAndItsButtonChangesNothing()
    {
        Open("LoginCheckPage");
        // The portal's sign-in page redirects to its page for a new session.
        var done = $"{fixture.Server.BaseUrl}/login/done?sessId=";
        // The redirect may already have happened, so earlier output is searched before waiting for
        // a new line.
        Assert.True(app.Output.Any(l => l.StartsWith("[webview] " + done)) || app.WaitFor("[webview] " + done));
        var lines = Window(app.Show(), "LoginCheckPage");
        Assert.Contains(lines, l => l.StartsWith("WebView #webView url " + done) && l.EndsWith("(200)"));

        // Show with a command runs it and then prints, so equal lines mean the tap on btnTJ left
        // the window unchanged.
        Assert.Equal(lines, Window(app.Show("tap btnTJ"), "LoginCheckPage"));
    }

    [Fact]
    public void SwitchTestPage_ItsSwitchShowsItsStateAndItsStepperSteps()
    {
        var lines = Open("SwitchTestPage");
        Assert.Contains("Image #imgOn", lines);
        Assert.Contains("Label \"3\"", lines);

        // The switch starts on (imgOn) and the stepper at 3; one tap on each must flip the image
        // and give 4.
        app.Send("tap FsSwitch");
        lines = Window(app.Show("tap btnPlus"), "SwitchTestPage");
        Assert.Contains("Image #imgOff", lines);
        Assert.DoesNotContain("Image #imgOn", lines);
        Assert.Contains("Label \"4\"", lines);
    }

    [Fact]
    public void UICheckPage_SfButtonTogglesIsRunning()
    {
        Assert.Contains("Label \"False\"", Open("UICheckPage"));

        // The label shows IsRunning, so False on opening and True after one tap.
        Assert.Contains("Label \"True\"", Window(app.Show("tap sfButton"), "UICheckPage"));
    }

    [Fact]
    public void SettingDlgCheckPage_OpensTheRecordingSettingsPopup()
    {
        Open("SettingDlgCheckPage");

        app.Send("tap btnRecordPopup");
        Assert.True(app.WaitFor("[popup] opened: SettingRecordPopup"));
        app.Send("tap btnClose");
        Assert.True(app.WaitFor("[popup] closed: SettingRecordPopup"));
    }

    [Fact]
    public void MainContentView2_OpensOnAPageOfItsOwn()
    {
        // The only line in the window must be the view's one CollectionView.
        Assert.Equal(new[] { "CollectionView #cvPopular" }, Open("MainContentView2", "ContentPage"));
    }

    [Fact]
    public void FFMpegTestPage_FindsFfmpegOnThePath()
    {
        // Takes the first PATH directory that holds a file named ffmpeg; First throws if there is
        // none, so the test fails before the page opens.
        var ffmpeg = Environment.GetEnvironmentVariable("PATH").Split(Path.PathSeparator).Select(d => Path.Combine(d, "ffmpeg")).First(File.Exists);

        Assert.Contains($"Label #label \"{ffmpeg} - Yes\"", Open("FFMpegTestPage"));
    }

    [Fact]
    public void SelectFavoriteFolder_ItsForcedSessionIsRefusedByTheServer()
    {
        // Opening the page alone raises a failure alert, which is dismissed with ok before the
        // controls are tapped.
        app.Send("open SelectFavoriteFolder");
        Assert.True(app.WaitFor("[alert] 알림: 애창곡 폴더 만들기에 실패했습니다."));
        app.Send("ok");

        app.Send("tap btnAdd");
        app.Send("type AddFolderName 새 폴더");
        app.Send("tap btnAddFolder");
        Assert.True(app.WaitFor("[alert] 알림: 로그인 정보가 올바르지 않습니다."));
        // After the second alert the folder list is still empty, and the add form is still shown
        // with its placeholder and width.
        var lines = Window(app.Show("ok"), "SelectFavoriteFolder");

        Assert.Contains("SfListView #cvFavoriteFolders [0 items]", lines);
        Assert.Contains("Grid #MainGrid", lines);
        Assert.Contains("Entry #AddFolderName placeholder \"폴더명\" width 200", lines);
    }

    [Fact]
    public void PlayerViewTestPage_ShowsTheTestSongAndOpensTheMiniPlayer()
    {
        Open("PlayerViewTestPage");

        app.Send("tap btnShowPrePlay");
        // Show runs the second tap before printing, so the test song's title and singer labels are
        // read after both taps.
        var lines = Window(app.Show("tap btnShowPlayStart"), "PlayerViewTestPage");
        Assert.Contains("Label \"헤어지자말해요\"", lines);
        Assert.Contains("Label \"박재정\"", lines);

        app.Send("tap btnMinSize");
        Assert.True(app.WaitFor("page: PlayerPage"));
        var shown = app.Show();
        // The printout line just above the page's entry names what holds it, and its ending in
        // Minimized means the player went to mini size while the test page stays listed.
        Assert.EndsWith("Minimized", shown[shown.FindIndex(l => l.StartsWith("  PlayerViewTestPage")) - 1]);
    }
}

/// <summary>The developer pages' controls and handlers, run in this process on this thread as the UI thread.</summary>
public class DevPagesInProcessTests
{
    [Fact]
    public void ProgressRadial_ATapRunsItsBoundCommand()
    {
        var radial = new ObreTo.Controls.ProgressRadial();
        var ran = 0;
        radial.Command = new Command(() => ran++);
        ((IGraphicsView)radial).StartInteraction(new[] { new PointF(60, 60) });
        Assert.Equal(1, ran);
    }

    [Fact]
    public void InfiniteScrollCheckPage_ScrollsBeforeTheNextPageArrivesFetchItOnce()
    {
        var server = new StandInServer();
        // The base URL is set through the process environment, so the old value is kept here to be
        // restored in finally.
        var baseUrl = Environment.GetEnvironmentVariable(AppSettings.BaseUrlVariable);
        try
        {
            Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, server.BaseUrl);
            Environment.SetEnvironmentVariable("OBRETO_HOME", Directory.CreateTempSubdirectory("obreto-devpages").FullName);
            // SetUpThread makes this thread the UI thread and returns a queue whose Run pumps
            // posted work until the given task ends; the app is created before the page is built.
            var queue = WinUIHost.SetUpThread();
            MauiProgram.CreateMauiApp();
            var page = new ObreTo.Views.InfiniteScrollCheckPage();
            var model = (ObreTo.Views.ContentCheckViewModel)page.BindingContext;
            queue.Run(model.GetDataAsync());

            // The stand-in chart holds 30 songs: page 2 of 20 brings the last 10.
            var list = page.FindByName<CollectionView>("listView");
            // Both scroll events to item 19 arrive before the first next-page fetch ends, and a
            // count of 30 rather than 40 after the wait shows page 2 was added only once.
            for (var i = 0; i < 2; i++)
                list.SendScrolled(new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = 0, LastVisibleItemIndex = 19 });
            // Pumping for 1.5 s gives the pending fetch time to finish.
            queue.Run(Task.Delay(1500));
            Assert.Equal(30, model.TJChartSubItems.Count);

            // A gateway that can't be reached: the page keeps its list, and a chart comes empty.
            Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, "http://127.0.0.1:9");
            foreach (var load in new[] { model.GetDataAsync(), model.GetChartSubData100("ALLALL") })
            {
                queue.Run(load);
                // Once the queue has run the load to its end, GetResult rethrows anything it
                // threw, so an escaping exception fails the test.
                load.GetAwaiter().GetResult();
            }
            Assert.Equal(30, model.TJChartSubItems.Count);
            Assert.Empty(model.TJChart100SubItems);
        }
        finally
        {
            Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, baseUrl);
            // The queue no longer runs: the server stops without it.
            SynchronizationContext.SetSynchronizationContext(null);
            server.Dispose();
        }
    }
}
