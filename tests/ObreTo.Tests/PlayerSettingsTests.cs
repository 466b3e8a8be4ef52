/*
 * Tests the player and settings screens in two ways. AppConsole runs start the app already signed
 * in from a preferences file written beforehand. In-process tests build MauiProgram's services on
 * the test thread and drive MainPlayerViewModel, views and NativeAudio's static state directly.
 * Start encrypts a fresh server session into preferences.json with today's notice check, so the
 * app opens straight on MainPage; paid cases go through StandInServer.PaidFront. Preference reads
 * saved values back from that file, Stepper reads a stepper's value by its position among the
 * rendered lines, and OpenSong searches a title and starts it from the song popup.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using AudioWrapper;
using Microsoft.Extensions.DependencyInjection;
using ObreTo.Models;
using ObreTo.ViewModels;
using ObreTo.Views;
using Xunit;

namespace ObreTo.Tests;

/// <summary>
/// Jobs E3 (song settings), E4 (mini and full player windows), E5 (recording) and F1 (app settings), run through the
/// real start against the stand-in server; then the rules they rest on, through the app's own view models and views.
/// </summary>
public class PlayerSettingsTests : IClassFixture<StandInServer>
{
    /// <summary>
    /// Shared by every test in the class through IClassFixture; each Start asks it for a new
    /// session.
    /// </summary>
    readonly StandInServer server;

    public PlayerSettingsTests(StandInServer server) => this.server = server;

    /// <summary>
    /// The app started signed in (the session stored as the login stores it; the day's notice already seen), against
    /// the stand-in server or, for a paid user, a front for it (StandInServer.PaidFront) at <paramref name="baseUrl"/>.
    /// </summary>
    AppConsole Start(string baseUrl = null, Dictionary<string, string> environment = null, string folder = null)
    {
        // A session the server already knows, stored encrypted under SESSION as the login stores
        // it, so no login dialog is needed.
        var session = server.NewSession();
        var root = Directory.CreateTempSubdirectory("obreto-playerB").FullName;
        var data = Directory.CreateDirectory(Path.Combine(root, "home", "data")).FullName;
        // CheckNotice set to now marks the day's notice as seen, so the start goes straight to
        // MainPage.
        var preferences = new Dictionary<string, object> { ["SESSION"] = StringCipher.Encrypt(session), ["CheckNotice"] = DateTime.Now };
        if (folder != null)
            preferences["SELECTED_FOLDER"] = folder;
        // The preferences object is written under the same top-level key that Preference reads
        // back.
        File.WriteAllText(Path.Combine(data, "preferences.json"), JsonSerializer.Serialize(new Dictionary<string, object> { [""] = preferences }));
        // The app gets its own root, and its home data folder is the one written above; baseUrl
        // defaults to the fixture's server.
        var app = new AppConsole(root, baseUrl ?? server.BaseUrl, environment);
        // If MainPage never appears, the app is disposed before failing, because the caller never
        // receives it to dispose.
        if (!app.WaitFor("[window 1] page: MainPage"))
        {
            app.Dispose();
            Assert.Fail("the app did not start: " + string.Join("\n", app.Output));
        }
        // Signed in from the stored session: the top bar shows the nickname.
        Assert.Contains(ShowUntil(app, "Label \"노래손님"), l => l.Contains("Label \"노래손님"));
        return app;
    }

    /// <summary>
    /// Reads the file the app writes, so assertions see what was saved rather than values in
    /// memory; GetProperty throws KeyNotFoundException if the key was never saved.
    /// </summary>
    static JsonElement Preference(AppConsole app, string key) =>
        JsonDocument.Parse(File.ReadAllText(Path.Combine(app.Root, "home", "data", "preferences.json"))).RootElement.GetProperty("").GetProperty(key);

    /// <summary>Shows until a line matches (the 30 ms player timer moves the screen on its own).</summary>
    static List<string> ShowUntil(AppConsole app, string pattern, int tries = 40)
    {
        // Shows up to tries + 1 screens with a wait 500 command between them, so the default 40
        // waits about 20 s. The last screen is returned even when nothing matched, which leaves
        // the caller's assertion to fail.
        for (var i = 0; ; i++)
        {
            var shown = app.Show();
            if (shown.Any(l => Regex.IsMatch(l, pattern)) || i == tries)
                return shown;
            app.Send("wait 500");
        }
    }

    /// <summary>The value a stepper shows: the label between its minus and plus buttons.</summary>
    static string Stepper(List<string> shown, string name) =>
        shown[shown.FindLastIndex(l => l.Trim() == name) + 2].Trim();

    /// <summary>A song from the search pane, taken to the player through the song popup's Start.</summary>
    static void OpenSong(AppConsole app, string search)
    {
        app.Send("tap SearchBtn");
        app.Send("type fsEntryCoreControl " + search);
        app.Send("enter fsEntryCoreControl");
        // Exactly one search result is required, so row 0 selected next is the song searched for.
        Assert.Contains(ShowUntil(app, "SfListView #sflistview \\[1 items\\]"), l => l.Contains("SfListView #sflistview [1 items]"));
        app.Send("select sflistview 0");
        app.Send("tap 시작");
    }

    [Fact]
    public void SongSettings_KeyTempoGenderGeneralVolumePronunciationLyricsAndFavourite()
    {
        // PaidFront makes this user a paid one; it is disposed after the app because using
        // declarations dispose in reverse order.
        using var front = StandInServer.PaidFront(server.BaseUrl);
        using var app = Start(front.Urls.First());
        OpenSong(app, "창가의 빗소리");
        app.Send("tap btnPlay");
        // Waiting for a lyric row shows that playback has started before pronunciation and full
        // lyrics are switched on.
        ShowUntil(app, "Label #Lyric1 \"");
        app.Send("tap btnPronunciation");
        app.Send("tap btnFullLyric");
        var shown = app.Show("tap btnVolumeUp");
        Assert.Contains(shown, l => Regex.IsMatch(l, "^ *Label #Lyric1Pronounce \"[a-z ]+\"$"));
        Assert.Contains(shown, l => l.Trim() == "SfListView #LyricsList [6 items]");
        // One Volume Up tap leaves the slider at 55, the value later found saved as Volume.
        Assert.Contains(shown, l => l.Trim() == "Slider #sliderVolume at 55 of 100 width 150");

        app.Send("tap btnSetting");
        // Eight taps on the key's plus stop at the clamp of 7, as the in-process test below shows
        // for a value of 9.
        for (var i = 0; i < 8; i++)
            app.Send("tap btnPlus");
        // btnMinus 1 is the tempo stepper's minus; seven taps stop at its floor of -6.
        for (var i = 0; i < 7; i++)
            app.Send("tap btnMinus 1");
        shown = app.Show("tap btnPlus 2");
        Assert.Equal("Label \"7\"", Stepper(shown, "FsStepper #stepperKey"));
        Assert.Equal("Label \"-6\"", Stepper(shown, "FsStepper #stepperTempo"));
        // Picking a gender sets the key rather than adding to it, so the key stepper reads 0 below
        // instead of 7.
        app.Send("tap btnMale");
        app.Send("tap btnMinus 3");
        app.Send("tap Switch");
        app.Send("tap GLyricColorBtn");
        app.Send("tap Border 2");
        app.Send("tap GBGColorBtn");
        shown = app.Show("tap Border 3");
        Assert.Equal("Label \"0\"", Stepper(shown, "FsStepper #stepperKey"));
        // Closed by a tap outside, the colour popups leave the colours chosen before.
        app.Send("tap GLyricColorBtn");
        app.Send("key FsColorPickerToolkit Escape");
        app.Send("tap GBGColorBtn");
        app.Send("key FsBGColorPickerToolkit Escape");
        // Reset puts the tempo back from -6 to 0.
        shown = app.Show("tap Reset");
        Assert.Equal("Label \"0\"", Stepper(shown, "FsStepper #stepperTempo"));
        app.Send("tap Save");
        app.Send("tap Add to favorites");
        Assert.True(app.WaitFor("[toast] '나의 애창곡'에 추가되었습니다."));
        // Save wrote the volume raised earlier and the general settings changed above. The colours
        // are the ones picked before the popups closed with Escape.
        Assert.Equal(55, Preference(app, "Volume").GetInt32());
        Assert.Equal(4, Preference(app, "GSet_Echo").GetInt32());
        Assert.Equal(4, Preference(app, "GSet_Mic").GetInt32());
        Assert.False(Preference(app, "GSet_MyVoice").GetBoolean());
        Assert.Equal("#CBE3FF", Preference(app, "GSet_LyricColor").GetString());
        Assert.Equal("#A66571", Preference(app, "GSet_BGColor").GetString());

        // A Japanese song: the pronunciation line is the lyrics' own reading and cannot be turned off.
        app.Send("tap X");
        // Playback is stopped before another song is opened from search.
        app.Send("tap btnStop");
        OpenSong(app, "夕焼け");
        app.Send("tap btnPlay");
        shown = ShowUntil(app, "Label #Lyric1Pronounce \"");
        // For this song the pronunciation row shows Hangul, not the Latin letters checked for the
        // first song, and its button is disabled.
        Assert.Contains(shown, l => Regex.IsMatch(l, "^ *Label #Lyric1Pronounce \"[가-힣 ]+\"$"));
        Assert.Contains(shown, l => l.Trim() == "Button #btnPronunciation \"발음\" disabled");
        Assert.Equal(0, app.Exit());
    }

    [Fact]
    public void PlayerWindows_MiniClosesBackAndFullOpensMaximized()
    {
        // Unpaid for the mini window: the front answers billing as the stand-in does while it refuses "billing".
        var refused = new[] { "billing" };
        // The refused array is handed to PaidFront, and the test later changes its element rather
        // than replacing the array.
        using var front = StandInServer.PaidFront(server.BaseUrl, refused);
        using var app = Start(front.Urls.First());
        OpenSong(app, "달빛 정류장");
        app.Send("tap btnMinSize");
        Assert.True(app.WaitFor("[window 2] page: PlayerPage"));
        var shown = app.Show();
        // Lines after the window 2 header belong to the second window, so the Skip checks look
        // only at the mini player.
        var second = shown.FindIndex(l => l.StartsWith("window 2:"));
        Assert.DoesNotContain(shown, l => l.Contains("PlayerView #MainPlayer"));
        Assert.Contains(shown.Skip(second), l => l.Trim() == "PlayerModeView #playerView");
        Assert.Contains(shown.Skip(second), l => l.Trim() == "Label #LyricTitleLabel \"달빛 정류장\"");
        Assert.DoesNotContain(shown.Skip(second), l => l.Contains("#btnMinSize"));

        // Unpaid: Play in the player window shows the need-paid popup over it, and nothing plays.
        app.Send("tap btnPlay");
        Assert.True(app.WaitFor("[popup] opened: NeedPaidMsgPopup"));
        app.Send("key NeedPaidMsgPopup Escape");
        app.Send("tap btnStop");
        app.Send("tap btnNextPlay");
        // Stop, then Next, closes the player window, which the console reports as closed.
        Assert.True(app.WaitFor("[window] closed: PlayerPage"));

        // Setting the element keeps the same array instance that was handed to PaidFront; the next
        // Play checks billing again.
        refused[0] = "";
        // Paid now (Play checks billing again): the song plays on in the full window, and while "너의 이름을 불러 본다"
        // is sung in row 2 (8.9-12.8 s), its wipe grows there.
        OpenSong(app, "창가의 빗소리");
        app.Send("tap btnPlay");
        app.Send("tap btnFullScreen");
        Assert.True(app.WaitFor("[window 2] page: PlayerPage"));
        shown = app.Show();
        Assert.Contains("window 2: Maximized", shown);
        string[] rows = { "Label #Lyric1 \"젖은 거리 위로 걸어가\"", "Label #Lyric2 \"너의 이름을 불러 본다\"" };
        // Sung holds while both rows still show these lyrics; sampling stops when either changes
        // or after 8 samples.
        bool Sung(List<string> trimmed) => rows.All(trimmed.Contains);
        var wipes = new List<double>();
        for (var trimmed = PlayerTests.ShowUntil(app, null, rows); Sung(trimmed) && wipes.Count < 8; trimmed = PlayerTests.Shown(app))
            wipes.Add(PlayerTests.Wipe(trimmed));
        // Consecutive samples are paired, and at least one positive width must be followed by a
        // larger one, which shows the wipe growing.
        Assert.True(wipes.Zip(wipes.Skip(1)).Any(w => w.First > 0 && w.Second > w.First), "wipe widths: " + string.Join(", ", wipes));

        // A player page made without a mode loads too.
        app.Send("open PlayerPage");
        Assert.True(app.WaitFor("] opened: PlayerPage"));
        Assert.DoesNotContain(app.Output, l => l.StartsWith("[error]"));
        Assert.Equal(0, app.Exit());
    }

    [Fact]
    public void Recording_VideoMergedAndVoiceMixedIntoTheChosenFolder()
    {
        var folder = Directory.CreateTempSubdirectory("obreto-playerB-rec").FullName;
        using var front = StandInServer.PaidFront(server.BaseUrl);
        using var app = Start(front.Urls.First(), folder: folder);
        // The shortest song, at the highest tempo, recorded with the camera to its end.
        OpenSong(app, "반짝 반짝 스텝");
        app.Send("tap btnSetting");
        // btnPlus 1 is the tempo stepper's plus, the same stepper lowered earlier with btnMinus 1.
        for (var i = 0; i < 6; i++)
            app.Send("tap btnPlus 1");
        app.Send("tap X");
        app.Send("tap switchRecordVideo");
        app.Send("tap btnPlay");
        // Up to 60 tries, about 30 s, for the next button to read its close label, which shows the
        // song has ended.
        Assert.Contains(ShowUntil(app, "btnNextPlay \"닫기\"", 60), l => l.Contains("btnNextPlay \"닫기\""));
        // Saved once the camera has finished its file, as a user sees the recording stop.
        var recorded = Path.Combine(app.Root, "home", "data", "record.mp4");
        // Polls up to 100 times at 100 ms for record.mp4, so the save does not start before the
        // camera has written its file.
        for (var i = 0; i < 100 && !File.Exists(recorded); i++)
            Thread.Sleep(100);
        app.Send("tap btnRecordSave");
        app.Send("tap 확인");
        Assert.True(app.WaitFor("[toast] 저장이 완료 되었습니다."));
        var video = Assert.Single(Directory.GetFiles(folder, "*.mp4"));
        // The title's spaces become hyphens ("반짝 반짝 스텝" to "반짝-반짝-스텝"), followed by the singer,
        // the song number 81105 and trailing digits.
        Assert.Matches(@"_반짝-반짝-스텝_하람_81105_\d+\.mp4$", video);

        // Voice only: the save opens the mix popup (effect, mic level, sync, preview) and saves the mix.
        app.Send("tap switchRecordVoice");
        app.Send("tap btnPlay");
        ShowUntil(app, "Label #Lyric1 \"");
        app.Send("tap btnRecordSave");
        app.Send("tap 확인");
        Assert.True(app.WaitFor("[popup] opened: SettingRecordPopup"));
        app.Send("tap btnEffect2");
        app.Send("drag sliderMicVolume 80");
        app.Send("tap btnPlus");
        app.Send("tap btnPreview");
        var shown = app.Show();
        Assert.Contains(shown, l => l.Trim() == "FsStepperF #stepperSync");
        Assert.Contains(shown, l => l.Trim() == "MediaElement #mediaElement");
        // The preview has built the effect track mre.wav in the app's data folder.
        Assert.True(File.Exists(Path.Combine(app.Root, "home", "data\\mre.wav")));
        // Reset drops the effect's track; an effect picked after the preview is in the saved mix.
        var preview = File.ReadAllBytes(Path.Combine(app.Root, "home", "data\\merge.wav"));
        app.Show("tap btnInit");
        // Reset deletes the effect track, so the effect picked next has to be built again for the
        // save.
        Assert.False(File.Exists(Path.Combine(app.Root, "home", "data\\mre.wav")));
        app.Send("tap btnEffect3");
        app.Send("tap btnOk");
        Assert.True(app.WaitFor("[popup] closed: SettingRecordPopup"));
        var voice = Assert.Single(Directory.GetFiles(folder, "*.mp3"));
        Assert.True(new FileInfo(voice).Length > 44);
        // The saved voice file must differ from the preview because effect 3 was chosen after it.
        Assert.NotEqual(preview, File.ReadAllBytes(voice));

        // The popup made with the player's view model (as the console opens it) applies an effect and saves too.
        app.Send("open SettingRecordPopup");
        app.Send("tap btnEffect1");
        app.Send("tap btnOk");
        Assert.True(app.WaitFor("[popup] closed: SettingRecordPopup"));
        Assert.DoesNotContain(app.Output, l => l.StartsWith("[error]"));
        Assert.Equal(0, app.Exit());
    }

    [Fact]
    public void AppSettings_VolumesAnnouncementsFolderCameraResolutionStartModeSavedAndReset()
    {
        var picked = Directory.CreateTempSubdirectory("obreto-playerB-pick").FullName;
        // OBRETO_PICK_FOLDER gives the folder picker its answer, so btnPickFolder fills the entry
        // with this folder.
        using var app = Start(environment: new Dictionary<string, string> { ["OBRETO_PICK_FOLDER"] = picked });
        app.Send("tap btnMenu");
        app.Send("tap menuSetting");
        app.Send("tap btnSpeakerVolumeUp");
        app.Send("tap btnMicVolumeDown");
        app.Send("tap OpenMentSwitch");
        app.Send("tap btnPickFolder");
        app.Send("tap cb_Resolution");
        app.Send("tap BtnMini");
        var shown = app.Show();
        Assert.Contains(shown, l => l.Trim() == "Picker #cameraPicker [1 items] selected \"Stand-in camera\"");
        Assert.Contains(shown, l => l.Trim() == "SfCheckBox #cb_Resolution \"미리보기 크게\" [x]");
        Assert.Contains(shown, l => l.Trim() == "Slider #sliderSpeakerVolume at 55 of 100");
        Assert.Contains(shown, l => l.Trim() == $"Entry #PickedFolder \"{picked}\" width 300");
        app.Send("tap btnSave");
        Assert.True(app.WaitFor("[popup] closed: SettingMainToolkitDlg"));
        // The saved speaker and mic volumes match the slider moves made above: one step up, one
        // step down.
        Assert.Equal(55, Preference(app, "SPEAKER_VOLUME").GetDouble());
        Assert.Equal(45, Preference(app, "MIC_VOLUME").GetDouble());
        Assert.False(Preference(app, "OPEN_MENT").GetBoolean());
        Assert.Equal(picked, Preference(app, "SELECTED_FOLDER").GetString());
        // Index 0 is the only camera in the picker.
        Assert.Equal(0, Preference(app, "SELECTED_CAMERA").GetInt32());
        Assert.Equal("미니", Preference(app, "START_MODE").GetString());

        // Opened again it shows what was saved; the folder reset is kept only by Save.
        app.Send("tap btnMenu");
        app.Send("tap menuSetting");
        // Reset changes what is shown but not what is saved; closing without Save leaves the
        // picked folder in preferences.
        shown = app.Show("tap btnReset");
        Assert.Contains(shown, l => l.Trim() == "SfRadioButton #BtnMini \"미니\" (x)");
        // The reset folder is Velmora under the root's user folder, the path the final Save then
        // stores.
        Assert.Contains(shown, l => l.Trim() == $"Entry #PickedFolder \"{Path.Combine(app.Root, "user")}\\Velmora\" width 300");
        app.Send("tap btnClose");
        Assert.True(app.WaitFor("[popup] closed: SettingMainToolkitDlg"));
        Assert.Equal(picked, Preference(app, "SELECTED_FOLDER").GetString());
        app.Send("tap btnMenu");
        app.Send("tap menuSetting");
        app.Send("tap btnReset");
        app.Send("tap btnSave");
        Assert.True(app.WaitFor("[popup] closed: SettingMainToolkitDlg"));
        Assert.EndsWith("\\Velmora", Preference(app, "SELECTED_FOLDER").GetString());
        Assert.Equal(0, app.Exit());
    }

    [Fact]
    public void NoCamera_SettingsOfferTheHelpAndTheVideoSwitchIsOff()
    {
        // With OBRETO_NO_CAMERA set, the console reports that the video switch is disabled instead
        // of tapping it.
        using var app = Start(environment: new Dictionary<string, string> { ["OBRETO_NO_CAMERA"] = "1" });
        OpenSong(app, "창가의 빗소리");
        app.Send("tap switchRecordVideo");
        Assert.True(app.WaitFor("[console] switchRecordVideo is disabled"));
        app.Send("tap btnMenu");
        app.Send("tap menuSetting");
        app.Send("tap btn_nocam");
        Assert.True(app.WaitFor("[popup] opened: NoCameraPopup"));
        Assert.Equal(0, app.Exit());
    }

    /// <summary>The app's services built in this process, on this thread as its UI thread.</summary>
    internal static IServiceProvider InProcess()
    {
        // A new temporary home on each call, so saved settings from other tests are not loaded.
        Environment.SetEnvironmentVariable("OBRETO_HOME", Directory.CreateTempSubdirectory("obreto-playerB").FullName);
        // The returned queue is not used; the thread only needs to be the app's UI thread.
        Microsoft.Maui.WinUIHost.SetUpThread();
        MauiProgram.CreateMauiApp();
        // CreateMauiApp fills _serviceProvider, so it is read only after the call.
        return MauiProgram._serviceProvider;
    }

    [Fact]
    public void KeyTempoGender_ClampedAndTheGenderKeySetNotAddedUp()
    {
        var player = InProcess().GetRequiredService<MainPlayerViewModel>();
        player.SongInfoNow = new SongInfoBase { Title = "여자 노래", Gender = 0, Basekey = "C" };

        // 9 is clamped to 7, and the pitch is 100 per key step: 7 gives 700.
        player.SSet_Key = 9;
        Assert.Equal(7, player.SSet_Key);
        Assert.Equal(700, NativeAudio.pitch);

        // The song is female (Gender 0) and gender 1 is chosen twice. The key goes to 0 and the
        // pitch stays at -500 rather than -1000, so the gender offset is set each time, not added.
        player.GenderSetting(1);
        player.GenderSetting(1);
        Assert.Equal(0, player.SSet_Key);
        Assert.Equal(-500, NativeAudio.pitch);
        // Choosing the song's own gender removes the offset, so the pitch is 0.
        player.GenderSetting(0);
        Assert.Equal(0, NativeAudio.pitch);

        player.GenderSetting(1);
        // After ResetSettingS, key 1 gives pitch 100, so the reset also dropped the gender offset
        // set just before.
        player.ResetSettingS();
        player.SSet_Key = 1;
        Assert.Equal(100, NativeAudio.pitch);

        // -8 is clamped to -6, which sets NativeAudio.tempo to 0.4 within three decimals.
        player.SSet_Temp = -8;
        Assert.Equal(-6, player.SSet_Temp);
        Assert.Equal(0.4f, NativeAudio.tempo, 3);
    }

    [Fact]
    public void AutoTune_OnlyForPaidUsers()
    {
        var player = InProcess().GetRequiredService<MainPlayerViewModel>();
        var view = new PlayerView();
        var button = view.FindByName<ImageButton>("btn_autotune");
        // Raises pressed, released and clicked in the order a real tap produces them.
        void Press()
        {
            ((IButton)button).Pressed();
            ((IButton)button).Released();
            ((IButton)button).Clicked();
        }
        try
        {
            // PAIDUSER is static state of the app, so the finally block sets it back to false for
            // the other tests.
            AppSettings.PAIDUSER = false;
            player.SongInfoNow = new SongInfoBase { Title = "무료" };
            Press();
            Assert.Equal("ic_autotune_lock.png", ((FileImageSource)button.Source).File);
            Assert.False(NativeAudio.voiceEffectEnabled);

            AppSettings.PAIDUSER = true;
            player.SongInfoNow = new SongInfoBase { Title = "유료" };
            Press();
            Assert.Equal("ic_autotune_on.png", ((FileImageSource)button.Source).File);
            Assert.True(NativeAudio.voiceEffectEnabled);
        }
        finally
        {
            AppSettings.PAIDUSER = false;
        }
    }

    [Fact]
    public async Task GeneralSettings_SavedLoadedAndReset()
    {
        var player = InProcess().GetRequiredService<MainPlayerViewModel>();
        player.GSet_Echo = 9;
        player.GSet_MyVoice = false;
        // Echo is saved as 9 and reads back as 7, and the load also pushes 7 into
        // NativeAudio.echo.
        await player.SaveSetting();

        player.GSet_Echo = 1;
        player.GSet_MyVoice = true;
        await player.LoadPlay_SettingAsync();
        Assert.Equal(7, player.GSet_Echo);
        Assert.Equal(7, NativeAudio.echo);
        Assert.False(player.GSet_MyVoice);

        player.GSet_LyricColor = Colors.Red;
        // ResetSettingG sets echo to 3 in NativeAudio and the lyric colour back to white.
        player.ResetSettingG();
        Assert.Equal(3, NativeAudio.echo);
        Assert.Equal(Colors.White, player.GSet_LyricColor);
    }

    [Fact]
    public void PlayerModeAndSongSettings_SetUpThroughTheBindablePropertyAndTheViewModelConstructor()
    {
        var player = InProcess().GetRequiredService<MainPlayerViewModel>();
        var view = new PlayerModeView();
        // Setting IsPlayerModeProperty directly, not through a binding, must still hide the window
        // controls; the test page below is checked the same way.
        view.SetValue(PlayerModeView.IsPlayerModeProperty, true);
        Assert.False(view.FindByName<HorizontalStackLayout>("WindowControls").IsVisible);
        var page = new ObreTo.Views.Test.PlayerViewTestPage();
        page.SetValue(ObreTo.Views.Test.PlayerViewTestPage.IsPlayerModeProperty, true);
        Assert.False(page.FindByName<HorizontalStackLayout>("WindowControls").IsVisible);

        // Shown over a page, the song settings popup made with the view model sets its gender buttons up.
        player.SSet_Gender = 2;
        var popup = new SettingPlayPopup(player);
        popup.Parent = new ContentPage();
        Assert.False(popup.FindByName<Button>("btnMale").IsEnabled);
    }

    [Fact]
    public void EntryCore_HandlerDisconnectedAsWhenItsPageCloses()
    {
        InProcess();
        var entry = new ObreTo.Controls.FsEntryCore();
        // Disconnecting the handler must leave the entry with no handler, as it does when its page
        // closes.
        entry.Handler = new Microsoft.Maui.HostHandler();
        entry.Handler.DisconnectHandler();
        Assert.Null(entry.Handler);
    }

    [Fact]
    public void RecordingFileName_ReadBackAsTitleSingerAndNumber()
    {
        // Spaces and underscores become hyphens and the dot is kept: "Mr. Lonely_2" becomes
        // "Mr.-Lonely-2" and "A B" becomes "A-B". With false as the last argument the name ends in
        // .mp3, after a date and time prefix.
        var name = UtilFuncs.MakeRecFileName("Mr. Lonely_2", "A B", "81001", false);
        Assert.Matches(@"^\d\d\.\d\d\.\d\d_\d\d\.\d\d_Mr\.-Lonely-2_A-B_81001_\d{1,2}\.mp3$", name);
        var file = Path.Combine(Directory.CreateTempSubdirectory("obreto-playerB").FullName, name);
        File.WriteAllText(file, "");

        var info = new RecordFileInfo(file);

        Assert.Equal("Mr.-Lonely-2", info.Title);
        Assert.Equal("A-B", info.Song);
        Assert.Equal("81001", info.MR);
        // name[9..14] is the five characters after the "dd.dd.dd_" date part, the time written as
        // hh.mm; ParseFileName returns it with a colon, so "12.34" becomes "12:34".
        Assert.Equal(name[9..14].Replace('.', ':'), UtilFuncs.ParseFileName(Path.GetFileNameWithoutExtension(name))["time"]);
        // A file name without the recording pattern leaves Title null.
        Assert.Null(new RecordFileInfo(Path.Combine(Path.GetDirectoryName(file), "voice.wav")).Title);
    }
}
