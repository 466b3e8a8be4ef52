using System.Collections.Concurrent;
using System.Diagnostics;
using Xunit;

namespace ObreTo.Tests;

/// <summary>The real start (WinUI/Program.cs Main on the WinUI host stand-in), run as a process driven through its console.</summary>
public class StartTests
{
    sealed class App : IDisposable
    {
        readonly Process process;
        readonly BlockingCollection<string> lines = new();
        public readonly List<string> Output = new();

        public App(string root)
        {
            var start = new ProcessStartInfo("dotnet", $"exec \"{Path.Combine(AppContext.BaseDirectory, "ObreTo.dll")}\"")
            {
                WorkingDirectory = root,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["OBRETO_HOME"] = Path.Combine(root, "home");
            start.Environment["USERPROFILE"] = Path.Combine(root, "user");
            // Nothing listens there: the app's requests fail at once instead of leaving the machine.
            start.Environment["OBRETO_BASE_URL"] = "http://127.0.0.1:9";
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public void Send(string command) => process.StandardInput.WriteLine(command);

        /// <summary>Reads output up to the first line that contains the text.</summary>
        public bool WaitFor(string text)
        {
            while (lines.TryTake(out var line, TimeSpan.FromSeconds(60)))
            {
                Output.Add(line);
                if (line.Contains(text))
                    return true;
            }
            return false;
        }

        /// <summary>Ends the input (the app then quits) and reads the rest of the output.</summary>
        public int Exit()
        {
            process.StandardInput.Close();
            Assert.True(process.WaitForExit(60_000));
            process.WaitForExit();
            lines.CompleteAdding();
            Output.AddRange(lines.GetConsumingEnumerable());
            return process.ExitCode;
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
        }
    }

    [Fact]
    public void Start_SplashGivesWayToMainPageWithTheHomePaneShown()
    {
        var root = Directory.CreateTempSubdirectory("obreto-start").FullName;
        using var app = new App(root);

        Assert.True(app.WaitFor("[window 1] page: MainPage"));
        app.Send("show");
        Assert.True(app.WaitFor("MainSongListView #SongListView"));
        Assert.Equal(0, app.Exit());

        Assert.Contains("window 1: Restored", app.Output);
        Assert.Contains(app.Output, l => l.Trim() == "MainTopView #mainTopView");
        Assert.Contains(app.Output, l => l.Trim() == "MainContentView #MainView");
        Assert.DoesNotContain(app.Output, l => l.Contains("ChartContentView") || l.Contains("SearchContentView"));
        var log = Directory.GetFiles(root, "log.txt", SearchOption.AllDirectories).Single();
        Assert.Contains("Package:ObreTo", File.ReadAllText(log));
    }

    [Fact]
    public void SecondStart_WhileTheFirstRuns_ExitsWithCode1()
    {
        var root = Directory.CreateTempSubdirectory("obreto-start").FullName;
        using var first = new App(root);
        Assert.True(first.WaitFor("[window 1] opened"));

        using var second = new App(root);

        Assert.Equal(1, second.Exit());
        Assert.DoesNotContain(second.Output, l => l.Contains("[window"));
        Assert.Equal(0, first.Exit());
    }
}
