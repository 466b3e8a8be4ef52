using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using ObreTo.Models;
using ObreTo.ViewModels;
using Xunit;

namespace ObreTo.Tests;

/// <summary>
/// Jobs E1 (play a song), E2 (transport) and E6 (lyrics engine), run through the real start against the stand-in
/// server; then the rules they rest on: the session and paid gates, the XTF event and progress rules, the score, and
/// a song whose media or lyrics cannot be had.
/// </summary>
public class PlayerTests : IClassFixture<StandInServer>
{
    readonly StandInServer server;

    public PlayerTests(StandInServer server) => this.server = server;

    /// <summary>
    /// The app started signed in (the session stored as the login stores it), against the stand-in server or the
    /// server or front at <paramref name="baseUrl"/>: a paid user only behind a front (StandInServer.PaidFront).
    /// </summary>
    AppConsole Start(string baseUrl = null)
    {
        var session = server.NewSession(baseUrl);
        var root = Directory.CreateTempSubdirectory("obreto-playerA-").FullName;
        var data = Directory.CreateDirectory(Path.Combine(root, "home", "data")).FullName;
        // The day's notice was seen: no notice popup over the player.
        var preferences = new Dictionary<string, Dictionary<string, object>> { [""] = new() { ["SESSION"] = StringCipher.Encrypt(session), ["CheckNotice"] = DateTime.Now } };
        File.WriteAllText(Path.Combine(data, "preferences.json"), JsonSerializer.Serialize(preferences));
        var app = new AppConsole(root, baseUrl ?? server.BaseUrl);
        if (!app.WaitFor("[window 1] page: MainPage"))
        {
            app.Dispose();
            Assert.Fail("MainPage did not show:\n" + string.Join("\n", app.Output));
        }
        return app;
    }

    /// <summary>The screen's lines (after the command, if any), trimmed.</summary>
    internal static List<string> Shown(AppConsole app, string command = null) => app.Show(command).Select(l => l.Trim()).ToList();

    /// <summary>
    /// Shows the screen (after the command, if any), again every 250 ms until it has a line starting with each text
    /// (a show takes about a second while a song plays; 40 shows at most): what the player's timer sets reaches the
    /// screen a moment later.
    /// </summary>
    internal static List<string> ShowUntil(AppConsole app, string command, params string[] texts) =>
        ShowUntil(app, command, shown => texts.All(t => shown.Any(l => l.StartsWith(t))), string.Join(" | ", texts));

    static List<string> ShowUntil(AppConsole app, string command, Func<List<string>, bool> done, string what)
    {
        var shown = Shown(app, command);
        for (var i = 0; i < 40 && !done(shown); i++)
            shown = Shown(app, "wait 250");
        Assert.True(done(shown), $"Not {what} in:\n{string.Join("\n", shown)}");
        return shown;
    }

    /// <summary>The song's position in ms, from the time bar ("Slider #sliderPlay at 1260 of 32000").</summary>
    static int Position(List<string> shown) =>
        (int)double.Parse(shown.Single(l => l.StartsWith("Slider #sliderPlay at ")).Split(' ')[3], System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>The width of the lyric wipe, over whichever row is sung ("Label #RunLyric2 "..." width 212.5").</summary>
    internal static double Wipe(List<string> shown) => shown.Where(l => l.StartsWith("Label #RunLyric"))
        .Sum(l => double.Parse(l.Split(" width ")[^1], System.Globalization.CultureInfo.InvariantCulture));

    /// <summary>Picks song N of the home pane's recommendations, then "start" in the song's action popup: the player shows it.</summary>
    static void OpenInPlayer(AppConsole app, int song, string title = null)
    {
        ShowUntil(app, null, "SfListView #lvRecommand [10 items]");
        app.Send($"select lvRecommand {song}");
        ShowUntil(app, "tap 시작", title == null ? "PlayerView #MainPlayer" : $"Label #LyricTitleLabel \"{title}\"");
    }

    [Fact]
    public void Play_PaidUser_TheSongPlaysWithLyricLinesCountdownAndScore()
    {
        using var front = StandInServer.PaidFront(server.BaseUrl);
        using var app = Start(front.Urls.First());
        OpenInPlayer(app, 0, "창가의 빗소리");
        var info = Shown(app);
        Assert.Contains("Label #ComLabel \"작곡 한도윤\"", info);
        Assert.Contains("Label #WordLabel \"작사 이가을\"", info);

        // The countdown ●●●● ● ● ● before the first verse (3.0-5.0 s), the first two lines in the two rows.
        var countdown = ShowUntil(app, "tap btnPlay", "Label \"●", "Label #Lyric1 \"창가에 빗소리가 내려와\"", "Label #Lyric2 \"너의 이름을 불러 본다\"");
        Assert.Contains("Label \"00:32\"", countdown);
        // Line 1 is sung in row 2 (8.9-12.8 s): row 1 already shows line 2.
        var second = ShowUntil(app, null, "Label #Lyric1 \"젖은 거리 위로 걸어가\"", "Label #Lyric2 \"너의 이름을 불러 본다\"");
        Assert.InRange(Position(second), 8900, 12900);
        // The wipe over the sung row (its width from the measured line) grows from one show to the next.
        var wipes = new List<double> { Wipe(second) };
        bool Grew() => wipes.Count > 1 && wipes[^2] > 0 && wipes[^1] > wipes[^2];
        for (var i = 0; i < 10 && !Grew(); i++)
            wipes.Add(Wipe(Shown(app)));
        Assert.True(Grew(), "wipe widths: " + string.Join(", ", wipes));
        // The song was downloaded where the engine opened it, and the engine wrote mr.wav where recording reads it.
        var data = Path.Combine(app.Root, "home", "data");
        Assert.True(File.Exists(data + "\\mr.mp3"));
        Assert.True(File.Exists(data + "\\mr.wav"));

        // Stop: the score (a silent microphone sings nothing: 0 gets a comment of the lowest range); nothing reserved: "close".
        var stopped = ShowUntil(app, "tap btnStop", "Button #btnNextPlay \"닫기\"");
        Assert.Contains(stopped, l => l.StartsWith("Label \"혹시 인플루언서세요?") || l.StartsWith("Label \"뭐야뭐야뭐야!"));
        Assert.Equal(0, app.Exit());
        Assert.Contains(app.Output, l => l.Contains("signed request = ") && l.Contains("/getSignedUrl.asp?pro=81001&gubun=B"));
    }

    [Fact]
    public void Transport_PauseSeekJumpStopPlayAgainNextAutoNextAndClose()
    {
        using var front = StandInServer.PaidFront(server.BaseUrl);
        using var app = Start(front.Urls.First());
        ShowUntil(app, null, "SfListView #lvRecommand [10 items]");
        foreach (var song in new[] { 1, 2 })
        {
            app.Send($"select lvRecommand {song}");
            app.Send("tap 예약");
        }
        ShowUntil(app, null, "SfListView #cvReserved [2 items]");
        OpenInPlayer(app, 0, "창가의 빗소리");
        ShowUntil(app, "tap btnPlay", "Label \"00:0");

        // Pause holds the position; a second press plays on.
        app.Send("tap btnPause");
        var paused = Shown(app, "wait 200").Single(l => l.StartsWith("Slider #sliderPlay"));
        Assert.Equal(paused, Shown(app, "wait 600").Single(l => l.StartsWith("Slider #sliderPlay")));
        app.Send("tap btnPause");

        // Dragging the time bar to 10 s: line 1, sung in row 2.
        var dragged = ShowUntil(app, "drag sliderPlay 10000", "Label #Lyric2 \"너의 이름을 불러 본다\"");
        Assert.InRange(Position(dragged), 10000, 12900);
        // The next verse starts at 17.1 s with its countdown and its first line in row 1.
        var verse = ShowUntil(app, "tap btnJumpVerse", "Label \"●", "Label #Lyric1 \"우리 추억이 번져 간다\"");
        Assert.InRange(Position(verse), 17100, 19700);
        // A tap on line 1 of the full lyrics goes back to it (300 ms before its start at 8.9 s); "interlude" jumps on again.
        Assert.Contains("SfListView #LyricsList [6 items]", Shown(app, "tap btnFullLyric"));
        ShowUntil(app, "tap 너의 이름을 불러 본다", shown => Position(shown) is > 8600 and < 12900
            && shown.Any(l => l is "Label #Lyric1 \"너의 이름을 불러 본다\"" or "Label #Lyric2 \"너의 이름을 불러 본다\""), "line 1 at 8.6-12.9 s");
        Assert.InRange(Position(ShowUntil(app, "tap btnJumpInterlude", "Label #Lyric1 \"우리 추억이 번져 간다\"")), 17100, 22000);
        app.Send("tap btnJumpVerse");
        Assert.True(app.WaitFor("[toast] 다음 간주/절이 없습니다."));

        // Stop: the score and the next reserved title; play again starts the song over.
        var stopped = ShowUntil(app, "tap btnStop", "Button #btnNextPlay \"불꽃처럼 뛰어 시작\"");
        Assert.Contains(stopped, l => l.StartsWith("Label \"혹시 인플루언서세요?") || l.StartsWith("Label \"뭐야뭐야뭐야!"));
        ShowUntil(app, "tap btnPlayAgain", "Label #LyricTitleLabel \"창가의 빗소리\"", "Label \"00:0");

        // With continuous play on, stop counts down (5..1) to the next song; "next" plays it at once.
        app.Send("tap switchContinuous");
        Assert.Matches("^Button #btnNextPlay \"불꽃처럼 뛰어 [1-5]\"$", Shown(app, "tap btnStop").Single(l => l.StartsWith("Button #btnNextPlay")));
        ShowUntil(app, "tap btnNextPlay", "Label #LyricTitleLabel \"불꽃처럼 뛰어\"", "Label \"00:30\"");
        // At its stop the countdown runs out by itself and the last reserved song plays (its title cut to 14 characters).
        Assert.Matches("^Button #btnNextPlay \"Midnight Subwa [1-5]\"$", Shown(app, "tap btnStop").Single(l => l.StartsWith("Button #btnNextPlay")));
        ShowUntil(app, null, "Label #LyricTitleLabel \"Midnight Subway\"", "Label \"00:28\"");

        // Close asks first; yes hides the player.
        app.Send("tap btnClose");
        Assert.True(app.WaitFor("[alert] : 재생 중인 노래를 중단하시겠습니까? [확인 / 취소]"));
        app.Send("y");
        Assert.DoesNotContain(Shown(app), l => l.Contains("PlayerView #MainPlayer"));
    }

    [Fact]
    public void Play_UnpaidUser_GetsTheNeedPaidPopupAndNothingPlays()
    {
        using var app = Start();
        OpenInPlayer(app, 0, "창가의 빗소리");
        var shown = ShowUntil(app, "tap btnPlay", "SfPopup #sfPopupNeedPaid");
        Assert.Contains("Label \"0:00\"", shown);
        Assert.Equal(0, app.Exit());
        Assert.DoesNotContain(app.Output, l => l.Contains("signed request"));
    }

    [Fact]
    public void Play_SessionRefused_LogsOutWithAMessageAndNothingPlays()
    {
        using var front = StandInServer.PaidFront(server.BaseUrl, "session");
        using var app = Start(front.Urls.First());
        OpenInPlayer(app, 0, "창가의 빗소리");
        app.Send("tap btnPlay");
        Assert.True(app.WaitFor("[alert] 알림: 로그인 세션이 만료 되었습니다."));
        app.Send("y");
        Assert.DoesNotContain(Shown(app), l => l.Contains("PlayerView #MainPlayer") || l.Contains("노래손님"));
        Assert.Equal(0, app.Exit());
        Assert.DoesNotContain(app.Output, l => l.Contains("signed request"));
    }

    [Fact]
    public void Play_SongsWithoutLyricsOrMedia_PlayWithoutLyricsOrNotAtAll()
    {
        // 불꽃처럼 뛰어 (81066) without lyric lines: the lyrics host has none to give.
        using var data = StandInServer.WithData(d => d["songs"][5]["lyrics"] = new System.Text.Json.Nodes.JsonArray());
        using var front = StandInServer.PaidFront(data.Urls.First(), "media 81352");
        using var app = Start(front.Urls.First());
        OpenInPlayer(app, 0, "창가의 빗소리");
        ShowUntil(app, "tap btnPlay", "Label #Lyric1 \"창가에 빗소리가 내려와\"");
        app.Send("tap btnStop");

        // No lyrics: the song plays past its countdown time with its song info shown, not the last song's lines.
        OpenInPlayer(app, 1);
        var played = ShowUntil(app, "tap btnPlay", shown => shown.Contains("Label \"00:30\"") && Position(shown) > 5000, "00:30 past 5 s");
        Assert.Contains("Label #LyricTitleLabel \"불꽃처럼 뛰어\"", played);
        Assert.DoesNotContain(played, l => l.StartsWith("Label #Lyric1"));
        app.Send("tap btnStop");

        // No media: nothing plays and the app goes on.
        OpenInPlayer(app, 2);
        app.Send("tap btnPlay");
        Assert.True(app.WaitFor("Signed URL 생성 실패"));
        Assert.Contains("Label #LyricTitleLabel \"Midnight Subway\"", Shown(app, "wait 500"));
        Assert.Equal(0, app.Exit());
        Assert.DoesNotContain(app.Output, l => l.StartsWith("[error]") || l.StartsWith("Unhandled exception"));
    }

    /// <summary>A plain label on the host, which measures its text as the platform would.</summary>
    static Label HostLabel()
    {
        var label = new Label();
        Microsoft.Maui.WinUIHost.AttachView(label);
        return label;
    }

    [Fact]
    public void Lyrics_XtfLibLoadsASongsLyricsFromTheLyricsHost()
    {
        Microsoft.Maui.WinUIHost.SetUpThread();
        var song = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).RootElement
            .GetProperty("songs")[0];
        var lyrics = song.GetProperty("lyrics").EnumerateArray().Select(l => l.GetString()).ToArray();
        var answers = new List<string>();
        var xtfLib = new ObreTo.Lyrics.XTFLib();
        Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, server.BaseUrl);
        try
        {
            xtfLib.SetXtf(song.GetProperty("pro").ToString(), HostLabel(), null, answers.Add, false);
            Assert.Equal(new[] { "done" }, answers);
            Assert.Equal(lyrics, xtfLib.GetFullLyrics());
            Assert.Equal(song.GetProperty("title").GetString(), xtfLib.GetSongInfo()["title1"]);
            Assert.Equal(song.GetProperty("sec").GetInt32() * 1000, xtfLib.GetSongLastTime());

            // Each verse starts with a countdown 4..1 before its first line; the song ends after the last lyric.
            var verses = xtfLib.GetVerseTime();
            var countdown = xtfLib.GetCountDownTime();
            Assert.Equal(2, verses.Length);
            Assert.All(new[] { 17, 18, 19, 20 }, id => Assert.Equal(verses.Length, countdown[id].Count));
            Assert.True(verses[1] < countdown[20][1] && countdown[20][1] < countdown[17][1] && countdown[17][1] < xtfLib.GetLineTimeByIndex(3));
            Assert.Equal($"{verses[0]}|{countdown[20][0]}", xtfLib.GetVerseTime2()[0]);
            Assert.True(xtfLib.GetLyricsLastTime() < xtfLib.GetSongLastTime());

            // Through line 1 its lyric events come one after the other and the wipe grows to the whole line.
            int start = xtfLib.GetLineTimeByIndex(1), end = xtfLib.GetLineTimeByIndex(2), last = 0;
            foreach (var t in Enumerable.Range(0, 10).Select(k => start + 10 + k * (end - start - 400) / 9))
            {
                var e = xtfLib.GetEvent(t);
                Assert.Equal((0, 1), (e.id, e.line));
                Assert.Equal(1, xtfLib.GetLineIndexByTime(t));
                var progress = (int)xtfLib.GetProgress(t);
                Assert.InRange(progress, last, 100);
                last = progress;
            }
            Assert.InRange(last, 90, 100);
            Assert.Equal(lyrics[1], xtfLib.GetLineTextByIndex(xtfLib.GetNearLineIndex(start - 100)));

            // A song the lyrics host does not have: "error", and no lyrics stay behind.
            xtfLib.SetXtf("1", HostLabel(), null, answers.Add, false);
            Assert.Equal("error", answers[^1]);
            Assert.Null(xtfLib.GetFullLyrics());
            Assert.Equal(-1, xtfLib.GetEvent(start).id);
        }
        finally
        {
            Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, null);
        }
    }

    /// <summary>Two lines of two syllables: "ab cd" (1000-1600 ms) and "ef" (2000-2400 ms); a countdown before, the end at 3000 ms.</summary>
    const string SmallXtf = """
        {"line_size":2,"is_japan_song":false,"song_info":{"singer":"s","composer":"c","title1":"t","writer":"w"},
         "lyric_lines":[
          {"start_time":1000,"end_time":1600,"line_number":0,"gasa":"ab cd","gasa2":"","syllables":["ab","cd"]},
          {"start_time":2000,"end_time":2400,"line_number":1,"gasa":"ef","gasa2":"","syllables":["e","f"]}],
         "event_list":[
          {"id":10,"start_time":0},
          {"id":20,"start_time":200},{"id":19,"start_time":400},{"id":18,"start_time":600},{"id":17,"start_time":800},
          {"id":0,"start_time":1000,"end_time":1300,"line_number":0,"index_of_line":0},
          {"id":0,"start_time":1300,"end_time":1600,"line_number":0,"index_of_line":1},
          {"id":1,"start_time":1700,"line_number":1},
          {"id":0,"start_time":2000,"end_time":2200,"line_number":1,"index_of_line":0},
          {"id":0,"start_time":2200,"end_time":2400,"line_number":1,"index_of_line":1},
          {"id":2,"start_time":2500},
          {"id":11,"start_time":3000}],
         "verse_start_points":[0,1700]}
        """;

    [Fact]
    public void Lyrics_EventAndProgressRules()
    {
        Microsoft.Maui.WinUIHost.SetUpThread();
        var xtf = new ObreTo.Lyrics.XTF(SmallXtf, HostLabel(), null);

        // The event at a time is the last one started (an event still holds at the next one's start).
        (int, int) At(int t) => (xtf.GetEvent2(t).id, xtf.GetEvent2(t).line);
        Assert.Equal((10, -1), At(100));
        Assert.Equal((20, -1), At(300));
        Assert.Equal((10, -1), At(200));
        Assert.Equal((0, 0), At(1700 - 1));
        Assert.Equal((1, 1), At(1800));
        Assert.Equal((11, -1), At(3500));
        Assert.Equal(new[] { 800 }, xtf.GetCountDownTime()[17]);
        Assert.Equal(new[] { "0|200", "1700|2000" }, xtf.GetVerseTime2());
        Assert.Equal(-1, xtf.GetLineIndexByTime(1800));
        Assert.Equal(1, xtf.GetNearLineIndex(1800));

        void Progress(float expected, int t) => Assert.Equal(expected, xtf.GetProgress(t), 0.01f);
        // Progress: the sung part of the line by text width, "ab " (3 characters) of "ab cd" (5).
        Progress(30, 1150);
        Progress(80, 1450);
        // After a line: once 100 (the wipe completes), then -1 (nothing to wipe).
        Progress(100, 1800);
        Progress(-1, 1800);
        Progress(25, 2100);
        // The last syllable before a non-lyric event: over 95 % of it counts as the whole line.
        Progress(100, 2395);
        // After the last lyric the line stays full until the song's end, then nothing.
        Assert.Equal((2400, 3000), (xtf.GetLyricsLastTime(), xtf.GetSongLastTime()));
        Progress(100, 2700);
        Progress(0, 3500);
        // The line's text at a time: the last line's from its start on.
        Assert.Equal("ef", xtf.GetLineTextByTime(2100));
    }

    [Fact]
    public void Lyrics_ALineOf50SyllablesWithQuoteAndBackslash_WipesAndListsAsJson()
    {
        Microsoft.Maui.WinUIHost.SetUpThread();
        // One line of 50 one-character syllables, 100 ms each from 1000 ms: a quote, 48 a's and a backslash.
        var syllables = new[] { "\"" }.Concat(Enumerable.Repeat("a", 48)).Append("\\").ToArray();
        var text = string.Concat(syllables);
        var events = Enumerable.Range(0, 50).Select(j => $"{{\"id\":0,\"start_time\":{1000 + 100 * j},\"end_time\":{1100 + 100 * j},\"line_number\":0,\"index_of_line\":{j}}}");
        var xtf = new ObreTo.Lyrics.XTF($$"""
            {"line_size":1,"is_japan_song":false,"song_info":{"singer":"s","composer":"c","title1":"t","writer":"w"},
             "lyric_lines":[{"start_time":1000,"end_time":6000,"line_number":0,"gasa":{{JsonSerializer.Serialize(text)}},"gasa2":"","syllables":{{JsonSerializer.Serialize(syllables)}}}],
             "event_list":[{"id":10,"start_time":0},{{string.Join(",", events)}},{"id":11,"start_time":7000}],"verse_start_points":[0]}
            """, HostLabel(), null);

        // Half of the last syllable sung: 49.5 of 50 characters wiped.
        Assert.Equal(99f, xtf.GetProgress(5950), 0.01f);
        var lines = JsonDocument.Parse(xtf.GetLyricLines()).RootElement.GetProperty("lyric_lines");
        Assert.Equal(text, lines[0].GetProperty("gasa").GetString());
    }

    [Fact]
    public void LyricLabel_AddedToAParent_KeepsItsBoundLyric()
    {
        Microsoft.Maui.WinUIHost.SetUpThread();
        var source = new Label { Text = "창가에 빗소리가 내려와" };
        var lyric = new ObreTo.Controls.LyricLabelGV();
        lyric.SetBinding(ObreTo.Controls.LyricLabelGV.LyricProperty, new Binding(nameof(Label.Text), source: source));
        new Grid().Add(lyric);
        Assert.Equal("창가에 빗소리가 내려와", source.Text);
        Assert.Equal("창가에 빗소리가 내려와", ((ObreTo.Controls.LyricLabelDrawable)lyric.Drawable).StrLyric);
    }

    [Fact]
    public void Score_DigitsAndCommentFollowTheScore()
    {
        Environment.SetEnvironmentVariable("OBRETO_HOME", Directory.CreateTempSubdirectory("obreto-score").FullName);
        Microsoft.Maui.WinUIHost.SetUpThread();
        MauiProgram.CreateMauiApp();
        var player = MauiProgram._serviceProvider.GetRequiredService<MainPlayerViewModel>();
        string Digits() => ((FileImageSource)player.Img_digit1).File + " " + ((FileImageSource)player.Img_digit2).File;

        player.SetScore(85);
        Assert.True(player.IsSetScore);
        Assert.Equal("img_8.png img_5.png", Digits());
        Assert.Contains(player.Score_comment, new[] { "예사롭지 않은\n창법의 소유자!\n인정인정!", "세상에...\n노래방에 진심인 편인듯..!" });
        player.SetScore(7);
        Assert.Equal("img_0.png img_7.png", Digits());
        Assert.Contains(player.Score_comment, new[] { "혹시 인플루언서세요?\nTJ가 당신의 흥과 노래를\n구독했거든요.", "뭐야뭐야뭐야!\n눈 앞에 미러볼 떠다니는 듯한\n이 노래방 분위기!!" });
        player.SetScore(100);
        Assert.Equal("img_10.png img_0.png", Digits());
        Assert.Contains(player.Score_comment, new[] { "지금 이 분위기에\n거품이 좀 있네요?\n언-빌리버블-", "오 마이 갓!\n이거 완전 텐션\n장난 아니다!" });
    }

    [Fact]
    public void PlayInProcess_AnErrorAnswerIsNoDownload_SongEndAndNextSongRunOnTheUiThread()
    {
        Environment.SetEnvironmentVariable("OBRETO_HOME", Directory.CreateTempSubdirectory("obreto-playerA-").FullName);
        Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, server.BaseUrl);
        var queue = Microsoft.Maui.WinUIHost.SetUpThread();
        MauiProgram.CreateMauiApp();
        var services = MauiProgram._serviceProvider;
        var player = services.GetRequiredService<MainPlayerViewModel>();
        // Runs the UI thread's queue until done (15 s at most).
        void RunUntil(Func<bool> done) => queue.Run(Task.Run(async () => { for (var i = 0; i < 300 && !done(); i++) await Task.Delay(50); }));
        try
        {
            // A song the media host does not have: its 404 answer is no file, and both downloads say so.
            var missing = Path.Combine(FileSystem.AppDataDirectory, "missing.wav");
            Assert.False(player.getFileDownload(server.BaseUrl + "/media/1.wav", missing));
            Assert.False(UtilFuncs.FileDownload(server.BaseUrl + "/media/1.wav", missing));
            Assert.False(File.Exists(missing));

            // A paid user, signed in, plays a song with continuous play on.
            AppSettings.SessId = server.NewSession();
            AppSettings.PAIDUSER = true;
            var main = services.GetRequiredService<MainViewModel>();
            main.IsLogin = true;
            main.IsShowMainPlayer = true;
            player.HiddenLyricLabel = HostLabel();
            player.SongInfoNow = new SongInfoBase { Pro = 81001, Title = "창가의 빗소리" };
            player.IsContinuousPlay = true;
            var ui = Environment.CurrentManagedThreadId;
            var offUi = new List<string>();
            var plays = 0;
            player.FullLyricsCollection.CollectionChanged += (s, e) =>
            {
                if (Environment.CurrentManagedThreadId != ui)
                    offUi.Add("lyrics " + e.Action);
            };
            player.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(MainPlayerViewModel.IsBusy) || !player.IsBusy)
                    return;
                plays++;
                if (Environment.CurrentManagedThreadId != ui)
                    offUi.Add("play " + plays);
            };
            player.Play("");
            RunUntil(() => player.FullPlaySec > 0);

            // A song reserved; from near its end the song ends under the 30 ms timer, the countdown runs out and the
            // reserved song starts.
            services.GetRequiredService<MainSongListViewModel>().ReservedSongs.Add(new SongInfoLocal { Pro = 81066, Title = "불꽃처럼 뛰어" });
            player.DragStartPlaySec();
            player.CurrPlaySec = player.FullPlaySec - 300;
            player.DragCompletePlaySec();
            RunUntil(() => plays == 2 && !player.IsBusy);
            Assert.Equal(2, plays);
            Assert.Empty(offUi);
        }
        finally
        {
            player.Stop();
            AppSettings.PAIDUSER = false;
            AppSettings.SessId = string.Empty;
            Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, null);
        }
    }
}
