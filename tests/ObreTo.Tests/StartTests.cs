/*
 * Starts the app through AppConsole and checks its console: a first start reaches MainPage with
 * the home panes shown and writes a log, while a second start during the first exits with code 1
 * without opening a window.
 */
using Xunit;

namespace ObreTo.Tests;

/// <summary>Job A1: the real start (WinUI/Program.cs Main on the WinUI host stand-in), driven through its console.</summary>
public class StartTests
{
    [Fact]
    public void Start_SplashGivesWayToMainPageWithTheHomePaneShown()
    {
        using var app = new AppConsole();

        Assert.True(app.WaitFor("[window 1] page: MainPage"));
        // Lines are trimmed so that indented entries match the exact strings below.
        var shown = app.Show().Select(l => l.Trim()).ToList();
        Assert.Equal(0, app.Exit());

        Assert.Contains("window 1: Restored", shown);
        Assert.Contains("MainTopView #mainTopView", shown);
        Assert.Contains("MainContentView #MainView", shown);
        Assert.DoesNotContain(shown, l => l.StartsWith("ChartContentView") || l.StartsWith("SearchContentView"));
        // Single fails unless exactly one log.txt exists anywhere under the app root.
        var log = Directory.GetFiles(app.Root, "log.txt", SearchOption.AllDirectories).Single();
        Assert.Contains("Package:ObreTo", File.ReadAllText(log));
    }

    [Fact]
    public void SecondStart_WhileTheFirstRuns_ExitsWithCode1()
    {
        using var first = new AppConsole();
        // The second instance starts only after the first has opened its window, so both are
        // running at once.
        Assert.True(first.WaitFor("[window 1] opened"));

        using var second = new AppConsole();

        Assert.Equal(1, second.Exit());
        Assert.DoesNotContain(second.Output, l => l.Contains("[window"));
        Assert.Equal(0, first.Exit());
    }
}
