using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace ObreTo.Tests;

/// <summary>
/// The real start (WinUI/Program.cs Main on the WinUI host stand-in), run as a process in its own home folder and
/// driven through its console, against the stand-in server when one is given.
/// </summary>
public sealed class AppConsole : IDisposable
{
    readonly Process process;
    readonly BlockingCollection<string> lines = new();
    public readonly List<string> Output = new();
    public readonly string Root;

    /// <param name="baseUrl">The stand-in server's URL; by default a port where nothing listens, so requests fail at once.</param>
    public AppConsole(string root = null, string baseUrl = "http://127.0.0.1:9", IDictionary<string, string> environment = null)
    {
        Root = root ?? Directory.CreateTempSubdirectory("obreto-app").FullName;
        // The test's own runtime config and dependencies: they name the ASP.NET Core framework (for the in-process
        // server), which holds the Microsoft.Extensions assemblies the build then leaves out of this folder.
        string Beside(string name) => Path.Combine(AppContext.BaseDirectory, name);
        var start = new ProcessStartInfo("dotnet", $"exec --runtimeconfig \"{Beside("ObreTo.Tests.runtimeconfig.json")}\" " +
            $"--depsfile \"{Beside("ObreTo.Tests.deps.json")}\" \"{Beside("ObreTo.dll")}\"")
        {
            WorkingDirectory = Root,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["OBRETO_HOME"] = Path.Combine(Root, "home");
        start.Environment["USERPROFILE"] = Path.Combine(Root, "user");
        start.Environment["OBRETO_BASE_URL"] = baseUrl;
        foreach (var pair in environment ?? new Dictionary<string, string>())
            start.Environment[pair.Key] = pair.Value;
        process = Process.Start(start);
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public void Send(string command) => process.StandardInput.WriteLine(command);

    /// <summary>Reads output up to the first line that contains the text.</summary>
    public bool WaitFor(string text, int seconds = 60)
    {
        while (lines.TryTake(out var line, TimeSpan.FromSeconds(seconds)))
        {
            Output.Add(line);
            if (line.Contains(text))
                return true;
        }
        return false;
    }

    /// <summary>Sends a command and then `show`, and returns the lines printed up to the end of that `show`.</summary>
    public List<string> Show(string command = null)
    {
        if (command != null)
            Send(command);
        var from = Output.Count;
        Send("show");
        // The console echoes each line as it reads it, after the one before has run.
        Send("wait 1");
        Assert.True(WaitFor("> wait 1"));
        return Output.Skip(from).ToList();
    }

    /// <summary>Runs the command, then shows the screen until a line starts with <paramref name="line"/> (trimmed lines).</summary>
    public static List<string> ShowWhen(AppConsole app, string line, string command = null)
    {
        var shown = Trim(app.Show(command));
        for (var i = 0; i < 60 && !shown.Any(l => l.StartsWith(line)); i++)
            shown = Trim(app.Show("wait 250"));
        Assert.Contains(shown, l => l.StartsWith(line));
        return shown;
    }

    public static List<string> Trim(List<string> lines) => lines.Select(l => l.Trim()).ToList();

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
            process.Kill(true);
    }
}

/// <summary>The stand-in server (stubs/Server) started in this test process on a free port, one per test class.</summary>
public sealed class StandInServer : IDisposable
{
    static readonly string DataFile = Path.Combine(AppContext.BaseDirectory, "data.json");
    readonly WebApplication app = Server.Program.Start(new[] { "0" });

    public string BaseUrl => app.Urls.First();

    /// <summary>Signs in at the portal stand-in (this one, or the one at <paramref name="baseUrl"/>) as the login page does and returns the new session id.</summary>
    public string NewSession(string baseUrl = null)
    {
        using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var location = http.GetAsync((baseUrl ?? BaseUrl) + "/Main.tjc?mp=login").Result.Headers.Location.ToString();
        return location[(location.IndexOf("sessId=") + 7)..];
    }

    /// <summary>Another stand-in server over data.json as <paramref name="change"/> changes it.</summary>
    public static WebApplication WithData(Action<JsonNode> change)
    {
        var data = JsonNode.Parse(File.ReadAllText(DataFile));
        change(data);
        var file = Path.Combine(Directory.CreateTempSubdirectory("obreto-data").FullName, "data.json");
        File.WriteAllText(file, data.ToJsonString());
        return Server.Program.Start(new[] { "0", file });
    }

    /// <summary>
    /// A front for the stand-in server at <paramref name="target"/> that only test code starts: it passes every request
    /// on, but answers billing (spec 6) as for a paid user, which the stand-in never does, and refuses, as the hosts
    /// do, what it is told to: "media PRO" (that song's signed URL: 404) or "session" (spec 997: "false"); while it
    /// refuses "billing", billing is answered as the stand-in answers it (unpaid).
    /// </summary>
    public static WebApplication PaidFront(string target, params string[] refused)
    {
        var front = WebApplication.CreateSlimBuilder().Build();
        front.Urls.Add("http://127.0.0.1:0");
        var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        front.Run(async context =>
        {
            var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            var (path, pro) = (context.Request.Path.Value, context.Request.Query["pro"]);
            if (path == "/getSignedUrl.asp" && refused.Contains("media " + pro))
                context.Response.StatusCode = 404;
            else if (refused.Contains("session") && body.Contains("\"specId\":\"997\""))
                await Results.Text("{\"ReturnCode\":\"false\",\"ReturnMsg\":\"\",\"Result\":[]}", "application/json").ExecuteAsync(context);
            else
                await PassOn(context, http, target, body, answer => body.Contains("\"specId\":\"6\"") && !refused.Contains("billing")
                    ? Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(answer).Replace("\"RemainDay\":0,", "\"RemainDay\":30,"))
                    : answer);
        });
        front.Start();
        return front;
    }

    /// <summary>Passes a front's request (its body already read) on to <paramref name="target"/> and writes the answer
    /// back, as <paramref name="change"/> changes it.</summary>
    internal static async Task PassOn(HttpContext context, HttpClient http, string target, string body, Func<byte[], byte[]> change = null)
    {
        var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), target + context.Request.Path + context.Request.QueryString);
        if (body.Length > 0)
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
        var response = await http.SendAsync(request);
        context.Response.StatusCode = (int)response.StatusCode;
        context.Response.ContentType = response.Content.Headers.ContentType?.ToString();
        context.Response.Headers.Location = response.Headers.Location?.ToString();
        var answer = await response.Content.ReadAsByteArrayAsync();
        await context.Response.Body.WriteAsync(change == null ? answer : change(answer));
    }

    public void Dispose() => app.StopAsync().Wait();
}
