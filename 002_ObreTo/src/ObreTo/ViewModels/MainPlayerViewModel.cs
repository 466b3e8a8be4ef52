/*
 * Plays a karaoke song and keeps the lyrics and on-screen controls in step with it, using
 * SuperAudio for playback and XTFLib for timed lyric events. Playback starts in openFile, which is
 * reached from Play, PlayAgain or NextPlay: it fetches a signed URL, downloads the audio, opens
 * it, applies key, tempo and echo, and starts a 30 ms timer. Timer_Elapsed then reads the audio
 * position, asks XTFLib for the event at that time, updates the two alternating lyric lines and
 * their highlight widths, and counts scoring samples. Stop ends playback, turns those samples into
 * a score and, when songs are reserved, can start a five-second countdown that plays the next one.
 * Observable settings clamp their values in their change handlers and push them straight into the
 * audio engine.
 */
using AudioWrapper;
using Camera.MAUI;
using CommunityToolkit.Maui.Layouts;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Mopups.Interfaces;
using Mopups.Services;
using MvvmHelpers;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Timers;
using ObreTo.Lyrics;
using ObreTo.Models;
using ObreTo.Services;
using ObreTo.Views;
using ObreTo.Views.PopupPage;
using zillerTranslate;

namespace ObreTo.ViewModels;

public partial class MainPlayerViewModel : BaseViewModel
{
    /// <summary>
    /// Audio engine shared by every playback, seek, pitch, tempo, echo and volume call; it is
    /// created and initialised in the constructor.
    /// </summary>
    private SuperAudio sa;
    /// <summary>
    /// Lyric timing source: it gives lyric events, line text, verse times and line progress for the
    /// current audio position.
    /// </summary>
    private XTFLib xtfLib;
    /// <summary>
    /// Created on first use in pronounceKor and reused for every later line.
    /// </summary>
    private Translate zillerTrans;
    /// <summary>
    /// Semitone offset added to SSet_Key when the singer's gender differs from the song's: -5, 0 or
    /// +5, and reset to 0 on a song change unless the song is flagged for transform.
    /// </summary>
    private int GenderKey;
    /// <summary>
    /// Set by the verse jumps so the next timer tick redraws the lyric lines even when the line
    /// index has not changed.
    /// </summary>
    private bool bJump;
    /// <summary>
    /// Measured pixel widths of the two lyric lines; the highlight width is a percentage of these.
    /// </summary>
    private float current_lyric1label_width;
    private float current_lyric2label_width;
    private bool bSignalLamp;
    /// <summary>
    /// Countdown times read from XTFLib once the lyric file has finished loading.
    /// </summary>
    private Dictionary<int, List<int>> countDown;
    private string[] Verse2;

    /// <summary>
    /// Values of XTF.Event.id that Timer_Elapsed reacts to.
    /// </summary>
    private const int XTF_EVENT_EVENT_LYRIC = 0;
    private const int XTF_EVENT_EVENT_START = 1;
    private const int XTF_EVENT_EVENT_END = 2;
    private const int XTF_EVENT_SHOW_SONG_INFO = 8;
    private const int XTF_EVENT_HIDE_SONG_INFO = 9;
    private const int XTF_EVENT_START = 10;
    private const int XTF_EVENT_END = 11;
    /// <summary>
    /// Count-in events, fired in the order 4, 3, 2, 1 before a sung line.
    /// </summary>
    private const int XTF_EVENT_COUNT_4 = 20;
    private const int XTF_EVENT_COUNT_3 = 19;
    private const int XTF_EVENT_COUNT_2 = 18;
    private const int XTF_EVENT_COUNT_1 = 17;
    private const int XTF_EVENT_WOMAN_START = 32;
    private const int XTF_EVENT_MAN_START = 33;
    private const int XTF_EVENT_ALL_START = 34;
    private const int XTF_EVENT_WOMAN_END = 48;
    private const int XTF_EVENT_MAN_END = 49;
    private const int XTF_EVENT_ALL_END = 50;

    /// <summary>
    /// Runs Timer_Elapsed every 30 ms while a song plays; a new instance is created for each
    /// openFile.
    /// </summary>
    private System.Timers.Timer player_timer;
    /// <summary>
    /// One-second timer for the automatic next-song countdown started by Stop.
    /// </summary>
    private System.Timers.Timer wait_timer;
    private string DATAFILE_PATH;
    private string mrFile;
    private string voiceFile;
    private string mergeFile;
    private string videoFile;
    private int nScore;
    /// <summary>
    /// Scoring counters: nScoreCnt counts lyric ticks and nScore counts the ones where the voice
    /// level was above 3.
    /// </summary>
    private int nScoreCnt;
    /// <summary>
    /// Chooses MrPro over Pro as the song id in the download URL; Play sets it and openFile clears
    /// it after use.
    /// </summary>
    private bool useMrPro;
    private bool isJapanSong;
    /// <summary>
    /// Last event read from XTFLib, kept between timer ticks.
    /// </summary>
    private XTF.Event et;
    private int playing;
    private int nRecMode;
    /// <summary>
    /// True while the seek bar is being dragged, so UpdatePlayingTime does not overwrite the
    /// dragged position.
    /// </summary>
    private bool bDrag;
    private string _playButtonIcon;

    [ObservableProperty]
    private bool isSmallPlayer;
    [ObservableProperty]
    private bool isNowPlaying;
    [ObservableProperty]
    private bool isNowLyric;
    [ObservableProperty]
    private bool isCountDown4;
    [ObservableProperty]
    private bool isCountDown3;
    [ObservableProperty]
    private bool isCountDown2;
    [ObservableProperty]
    private bool isCountDown1;
    [ObservableProperty]
    private bool isPause;
    [ObservableProperty]
    private bool isPaidUser;
    [ObservableProperty]
    private bool hasCamera;
    [ObservableProperty]
    private bool hasMic;
    [ObservableProperty]
    private SongInfoBase songInfoNow;
    [ObservableProperty]
    private SongInfoBase songInfoPre;
    [ObservableProperty]
    private double fullPlaySec;
    [ObservableProperty]
    private double currPlaySec;
    [ObservableProperty]
    private double lyricLine1RunWidth;
    [ObservableProperty]
    private double lyricLine2RunWidth;

    private SettingService settingService;

    [ObservableProperty]
    private int sSet_Gender;
    [ObservableProperty]
    private int sSet_Key;
    [ObservableProperty]
    private int sSet_Temp;
    [ObservableProperty]
    private bool gSet_MyVoice;
    [ObservableProperty]
    private double sSet_Sync;
    [ObservableProperty]
    private int recordEffect;
    [ObservableProperty]
    private bool isRecordVoice;
    [ObservableProperty]
    private bool isRecordVideo;
    [ObservableProperty]
    private bool isFullLyric;
    [ObservableProperty]
    private bool isPronunciation;
    [ObservableProperty]
    private bool isPronunciationEnable;

    /// <summary>
    /// Pronunciation choice saved before a Japanese song forces pronunciation on, and restored for
    /// the next non-Japanese song.
    /// </summary>
    private bool IsPronunciationPre;

    [ObservableProperty]
    private bool isContinuousPlay;
    [ObservableProperty]
    private ImageSource img_digit1;
    [ObservableProperty]
    private string img_1Path;
    [ObservableProperty]
    private ImageSource img_digit2;
    [ObservableProperty]
    private bool isSetScore;
    [ObservableProperty]
    private string score_comment;
    [ObservableProperty]
    private bool isBusy;
    [ObservableProperty]
    private bool isMiniMode;
    [ObservableProperty]
    private bool isFullMode;
    [ObservableProperty]
    private bool isOpenNeedPaidMessagePlayerMode;

    /// <summary>
    /// Owner of the reserved-song queue; it is fetched from the service provider whenever it is
    /// null.
    /// </summary>
    private MainSongListViewModel mainSongListViewModel { get; set; }

    public CameraView cameraView { get; set; }

    /// <summary>
    /// Index of the line last drawn; -1 means nothing has been drawn since openFile.
    /// </summary>
    private string temp_prevLyric1 = string.Empty;
    private int temp_prevLineIdx = -1;
    private bool bLine1 = true;

    [ObservableProperty]
    private ObservableCollection<FullLyricLine> fullLyricsCollection = new ObservableCollection<FullLyricLine>();
    [ObservableProperty]
    private FullLyricLine currentLine = new FullLyricLine(0, string.Empty, 24);

    /// <summary>
    /// Text of the current line and the next line, filled by Timer_Elapsed and placed into the two
    /// display slots by SetLines.
    /// </summary>
    private string lyric1 = "";
    private string lyric2 = "";
    private string lyricJap1 = "";
    private string lyricJap2 = "";
    /// <summary>
    /// Line of the last lyric event; while it stays -1, a start event draws the first lines.
    /// </summary>
    private int nLastLineNumber = -1;

    /// <summary>
    /// Caption of the next-song button; the close text set by Stop is also checked by NextPlay to
    /// close the player instead.
    /// </summary>
    [ObservableProperty]
    private string nextReservedSong = "다음곡 바로 재생";

    /// <summary>
    /// Maximum title length in the next-song caption; it drops to 8 in mini mode.
    /// </summary>
    private int _nextTitleSize = 14;
    /// <summary>
    /// Seconds left on the next-song countdown; it is reset to 5 whenever the countdown stops or
    /// starts.
    /// </summary>
    private int waitCount = 5;

    [ObservableProperty]
    private bool isNormalPlayer = true;
    [ObservableProperty]
    private bool isBeforeLyric = true;
    [ObservableProperty]
    private string playRunTime = "0:00";
    [ObservableProperty]
    private string playFullTime = "5:00";
    [ObservableProperty]
    private string lyricLine1 = string.Empty;
    [ObservableProperty]
    private string lyricLine1Pronounce = string.Empty;
    [ObservableProperty]
    private string lyricLine2 = string.Empty;
    [ObservableProperty]
    private string lyricLine2Pronounce = string.Empty;
    [ObservableProperty]
    private string selectedSongKey = string.Empty;
    [ObservableProperty]
    private int gSet_Echo = 3;
    [ObservableProperty]
    private int gSet_Mic = 5;
    [ObservableProperty]
    private bool gSet_Score = true;
    [ObservableProperty]
    private Color gSet_LyricColor = Colors.White;
    [ObservableProperty]
    private Color gSet_BGColor = Colors.Transparent;
    [ObservableProperty]
    private bool gSet_Intro = true;
    [ObservableProperty]
    private int volume = 50;

    /// <summary>
    /// Static, so the overlap guard and the line-parity flag are shared by every instance of this
    /// view model.
    /// </summary>
    private static bool _isRunning = false;
    private static readonly object _lockObject = new object();
    /// <summary>
    /// When true, SetLines adds one to the line index before its parity test, so the line that
    /// starts a count-in lands in the first display slot.
    /// </summary>
    private static bool bOdd = false;

    /// <summary>
    /// Builds the audio engine and file paths, subscribes to song-selection messages and loads
    /// saved settings; any exception is logged and rethrown.
    /// </summary>
    public MainPlayerViewModel()
    {
        try
        {
            sa = new SuperAudio();
            sa.InitLibrary();
            DATAFILE_PATH = FileSystem.AppDataDirectory;
            mrFile = DATAFILE_PATH + "\\mr.wav";
            voiceFile = DATAFILE_PATH + "\\voice.wav";
            mergeFile = DATAFILE_PATH + "\\merge.wav";
            videoFile = Path.Combine(DATAFILE_PATH, "record.mp4");

            // A SongInfoBase message selects that song; while a song plays, the user must confirm
            // first, and declining leaves everything as it was.
            WeakReferenceMessenger.Default.Register<SongInfoBase>(this, async (r, m) =>
            {
                if (IsNowPlaying)
                {
                    if (!await Application.Current.MainPage.DisplayAlert("", "재생 중인 노래를 중단 후\n선택하신 곡을 재생하시겠습니까?", "확인", "취소"))
                    {
                        return;
                    }
                }
                Stop();
                // Setting null first makes the next assignment raise a change even when the same
                // song is selected again.
                SongInfoNow = null;
                SongInfoNow = m;
                IsSetScore = false;
            });

            // A MainSongListViewModel message takes the head of its reserved queue as the song to
            // play; the queue must not be empty.
            WeakReferenceMessenger.Default.Register<MainSongListViewModel>(this, async (r, m) =>
            {
                if (IsNowPlaying)
                {
                    if (!await Application.Current.MainPage.DisplayAlert("", "재생 중인 노래를 중단 후\n선택하신 곡을 재생하시겠습니까?", "확인", "취소"))
                    {
                        return;
                    }
                }
                Stop();
                SongInfoNow = null;
                mainSongListViewModel = m;
                SongInfoNow = (SongInfoBase)mainSongListViewModel.ReservedSongs[0];
            });

            settingService = MauiProgram._serviceProvider.GetRequiredService<SettingService>();
            // Not awaited, so the saved settings are applied after the constructor has returned.
            LoadPlay_SettingAsync();
            mainSongListViewModel = MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();
            Img_digit1 = ImageSource.FromFile("img_0.png");
            Img_digit2 = ImageSource.FromFile("img_0.png");
            xtfLib = new XTFLib();
        }
        catch (Exception ex)
        {
            MauiProgram.logger.Error(ex);
            throw;
        }
    }

    public string MergeFile
    {
        get { return mergeFile; }
    }

    /// <summary>
    /// Called by XTFLib while the lyric file loads; only the "done" message is handled, which fills
    /// the full-lyric list and reads the verse and countdown data.
    /// </summary>
    private void fCallback(string msg)
    {
        if (msg.Equals("done"))
        {
            xtfLib.GetLyricLines();
            xtfLib.GetSinger();
            string[] fullLyrics = xtfLib.GetFullLyrics();
            FullLyricsCollection.Clear();
            for (int i = 0; i < fullLyrics.Length; i++)
            {
                // 42-point text in full mode and 24-point otherwise, the same rule as
                // ResetFullLyrics.
                int fontSize = 24;
                if (IsFullMode)
                {
                    fontSize = 42;
                }
                FullLyricsCollection.Add(new FullLyricLine(i, fullLyrics[i], fontSize));
            }
            xtfLib.GetVerseTime();
            Verse2 = xtfLib.GetVerseTime2();
            xtfLib.GetLineTextByTime(12345);
            xtfLib.GetLineTextByIndex(1);
            xtfLib.GetLineIndexByTime(4546);
            countDown = xtfLib.GetCountDownTime();
            xtfLib.GetProgress(5000);
            xtfLib.GetSongLastTime();
            xtfLib.GetLyricsLastTime();
            xtfLib.GetLineIndexByTime(24163);
            xtfLib.GetEvent(158770);
            // Japanese songs force pronunciation on and lock the toggle; the earlier choice is
            // kept in IsPronunciationPre and put back for the next non-Japanese song.
            isJapanSong = xtfLib.IsJapanSong();
            if (isJapanSong)
            {
                IsPronunciationPre = IsPronunciation;
                IsPronunciation = true;
                IsPronunciationEnable = false;
                return;
            }
            IsPronunciation = IsPronunciationPre;
            IsPronunciationEnable = true;
        }
    }

    /// <summary>
    /// Hands the label to XTFLib, then measures both lyric lines again so the highlight widths
    /// match the new label.
    /// </summary>
    public void ChangeLabel(Label label)
    {
        if (xtfLib != null)
        {
            xtfLib.ChangeLabel(label);
            UpdateLabelWidth();
        }
    }

    /// <summary>
    /// Async void, so the widths change after the caller has returned.
    /// </summary>
    private async void UpdateLabelWidth()
    {
        if (xtfLib != null && xtfLib.xtf != null)
        {
            current_lyric1label_width = await xtfLib.xtf.GetTextWidthAsync(LyricLine1);
            current_lyric2label_width = await xtfLib.xtf.GetTextWidthAsync(LyricLine2);
        }
    }

    /// <summary>
    /// Rebuilds the full-lyric list with the current mode's font size; it does nothing when XTFLib
    /// has no lyrics.
    /// </summary>
    public void ResetFullLyrics()
    {
        string[] fullLyrics = xtfLib.GetFullLyrics();
        if (fullLyrics == null)
        {
            return;
        }
        FullLyricsCollection.Clear();
        for (int i = 0; i < fullLyrics.Length; i++)
        {
            int fontSize = 24;
            if (IsFullMode)
            {
                fontSize = 42;
            }
            FullLyricsCollection.Add(new FullLyricLine(i, fullLyrics[i], fontSize));
        }
    }

    /// <summary>
    /// Sends the play log with gubun "E" when the song's Mr value is E and "B" otherwise; the await
    /// result is not used.
    /// </summary>
    private async void sendPlayLog(SongInfoBase songInfo)
    {
        TJApiService apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
        string gubun = "B";
        if (songInfo.Mr.Equals(FsYn.E))
        {
            gubun = "E";
        }
        await apiService.GetTJ399ServiceAsync(songInfo.Pro, gubun);
    }

    /// <summary>
    /// Blocks the caller until GetSignedDownloadUrlAsync finishes on a pool thread, then rethrows
    /// any failure.
    /// </summary>
    public string GetSignedDownloadUrl()
    {
        try
        {
            return Task.Run(() => GetSignedDownloadUrlAsync()).GetAwaiter().GetResult();
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Builds the request from the song id and a gubun code (B by default, E or P from Mr), then
    /// reads the "url" field of the JSON reply.
    /// </summary>
    public async Task<string> GetSignedDownloadUrlAsync()
    {
        string gubun = "B";
        // Example: with useMrPro set, MrPro is sent as pro; otherwise the numeric Pro is turned
        // into text.
        string pro = useMrPro ? SongInfoNow.MrPro : SongInfoNow.Pro.ToString();
        if (SongInfoNow.Mr.Equals(FsYn.E))
        {
            gubun = "E";
        }
        if (SongInfoNow.Mr.Equals(FsYn.P))
        {
            gubun = "P";
        }
        string domain = AppSettings.MediaUrl;
        string path = "/getSignedUrl.asp";
        string requestUrl = $"{domain}{path}?pro={pro}&gubun={gubun}";
        Console.WriteLine("signed request = " + requestUrl);

        // The token source cancels the request after 5000 ms.
        using (HttpClient httpClient = new HttpClient())
        using (System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource(5000))
        {
            HttpResponseMessage response = await httpClient.GetAsync(requestUrl, cts.Token);
            response.EnsureSuccessStatusCode();
            using (JsonDocument document = JsonDocument.Parse(await response.Content.ReadAsStringAsync()))
            {
                if (!document.RootElement.TryGetProperty("url", out JsonElement urlElement))
                {
                    throw new Exception("Invalid JSON: url key not found");
                }
                string url = urlElement.GetString();
                // An absolute URL is returned unchanged; a relative one is appended to MediaUrl,
                // so "/a.mp3" becomes MediaUrl plus "/a.mp3".
                if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    return url;
                }
                return domain + url;
            }
        }
    }

    /// <summary>
    /// Seeks to 300 ms before the start of line nIndex, so playback resumes just ahead of that
    /// line.
    /// </summary>
    public void SetTimeByLineIndex(int nIndex)
    {
        int lineTime = xtfLib.GetLineTimeByIndex(nIndex);
        if (sa == null)
        {
            return;
        }
        sa.SetPositionMs(lineTime - 300);
    }

    /// <summary>
    /// Starts playback of the song in SongInfoNow from url: it downloads the file, opens it in the
    /// audio engine, applies the current settings, loads the lyrics and starts the tick timer.
    /// IsBusy is cleared on every exit path by the finally block.
    /// </summary>
    private unsafe void openFile(string url)
    {
        try
        {
            MauiProgram.logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name + "===================");
            if (SongInfoNow == null)
            {
                UtilFuncs.MessageBox("곡을 확인해주세요.");
                return;
            }
            IsSetScore = false;
            // If the audio engine reports state 1, it is stopped and no file is opened.
            if (sa.onUserInterfaceUpdate() == 1)
            {
                sa.SetStop();
                return;
            }
            string pro = useMrPro ? SongInfoNow.MrPro : SongInfoNow.Pro.ToString();
            string mrPath = FileSystem.AppDataDirectory + "\\mr.mp3";
            MauiProgram.logger.Debug(mrPath + " 다운로드");
            if (!getFileDownload(url, mrPath))
            {
                return;
            }
            // The engine expects a zero-terminated byte path, so the UTF-8 bytes end in a 0 and
            // are copied into an sbyte array that can be pinned.
            byte[] pathBytes = Encoding.UTF8.GetBytes(mrPath + "\0");
            sbyte[] pathSBytes = new sbyte[pathBytes.Length];
            Buffer.BlockCopy(pathBytes, 0, pathSBytes, 0, pathBytes.Length);
            MauiProgram.logger.Debug("xtfLib 생성");
            if (xtfLib == null)
            {
                xtfLib = new XTFLib();
            }
            sendPlayLog(SongInfoNow);
            MauiProgram.logger.Debug("sa.OpenFile");
            // Recording starts before the file is opened so the video begins with the music.
            if (IsRecordVideo)
            {
                StartRecording(SongInfoNow);
            }
            fixed (sbyte* pathPtr = pathSBytes)
            {
                sa.OpenFile(pathPtr);
            }
            // Example: key +2 with a gender offset of -5 sends (2 - 5) * 100 = -300.
            sa.SetPitch((SSet_Key + GenderKey) * 100);
            sa.SetEcho(GSet_Echo);
            // Tempo is 1 plus a tenth per step; SSet_Temp of -3 gives 0.7 and +6 gives 1.6.
            float tempo = 1f + SSet_Temp / 10f;
            sa.SetTempo(tempo);
            SetMicVol();
            LyricLine1RunWidth = 0d;
            sa.SetHeadsetState(GSet_MyVoice ? 1 : 0);
            Microsoft.Maui.Graphics.Font font = default(Microsoft.Maui.Graphics.Font);
            // fCallback fills the full-lyric list once XTFLib has finished loading.
            xtfLib.SetXtf(pro, HiddenLyricLabel, font, fCallback, SongInfoNow.Mr.Equals(FsYn.E));
            sa.Play();
            // Each play gets a new 30 ms timer, and Stop halts it.
            player_timer = new System.Timers.Timer();
            player_timer.Interval = 30d;
            player_timer.Elapsed += Timer_Elapsed;
            player_timer.Start();
            IsNowPlaying = true;
            IsBeforeLyric = true;
            ClearAll();
            nScore = 0;
            nScoreCnt = 0;
            temp_prevLineIdx = -1;
            // The MR choice applies to this one play only.
            useMrPro = false;
        }
        catch (Exception ex)
        {
            MauiProgram.logger.Error(ex);
            throw;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Returns the first verse start later than the current position, or -1 when none is left or
    /// either engine is null.
    /// </summary>
    private int GetNextVerseTime()
    {
        if (sa == null)
        {
            return -1;
        }
        if (xtfLib == null)
        {
            return -1;
        }
        int position = sa.GetPositionMs();
        int[] verseTimes = xtfLib.GetVerseTime();
        for (int i = 0; i < verseTimes.Length; i++)
        {
            if (verseTimes[i] > position)
            {
                return verseTimes[i];
            }
        }
        return -1;
    }

    /// <summary>
    /// Records only when a camera is loaded; the file always goes into the app data folder under
    /// the name from GetRecordFileName.
    /// </summary>
    private async void StartRecording(SongInfoBase songInfo)
    {
        string fileName = GetRecordFileName(songInfo);
        if (cameraView != null && cameraView.Camera != null && cameraView.IsLoaded)
        {
            string folder = FileSystem.AppDataDirectory;
            await cameraView.StartRecordingAsync(System.IO.Path.Combine(folder, fileName), default);
        }
    }

    private async void StopRecording()
    {
        if (cameraView != null && cameraView.Camera != null)
        {
            await cameraView.StopRecordingAsync();
        }
    }

    private string GetRecordFileName(SongInfoBase songInfo)
    {
        return "record.mp4";
    }

    /// <summary>
    /// Runs on a timer thread every 30 ms. It stops the song when the engine reports state 2, then
    /// reads the event at the current position and uses it to drive the count-in flags, scoring,
    /// line display and highlight width.
    /// </summary>
    private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
    {
        // State 2 means the song has ended; the stop runs on the UI thread, and IsNowPlaying makes
        // later ticks that also see state 2 do nothing.
        int state = sa.onUserInterfaceUpdate();
        if (playing != state)
        {
            if (state == 2)
            {
                // 곡 끝: UI 스레드에서 한 번만 정지 (겹친 틱은 IsNowPlaying으로 건너뜀)
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (!IsNowPlaying)
                    {
                        return;
                    }
                    IsBeforeLyric = true;
                    if (IsRecordVideo)
                    {
                        StopRecording();
                    }
                    Stop();
                });
            }
        }

        // A tick that starts while the previous tick is still running returns at once; the finally
        // block frees the guard on every path past this point.
        lock (_lockObject)
        {
            if (_isRunning)
            {
                Console.WriteLine("Timer callback skipped.");
                return;
            }
            _isRunning = true;
        }

        int nPos = 0;
        try
        {
            nPos = sa.GetPositionMs();
            sa.GetDurationMs();
            UpdatePlayingTime();
            et = xtfLib.GetEvent(nPos);
            int lineIndex = et.line;
            lyric1 = xtfLib.GetLineTextByIndex(lineIndex);
            // At line index 0 the next line is not read, so lyric2 keeps its earlier text.
            if (lineIndex > 0)
            {
                lyric2 = xtfLib.GetLineTextByIndex(lineIndex + 1);
            }
            if (isJapanSong)
            {
                lyricJap1 = xtfLib.GetLineJapTextByIndex(lineIndex);
                if (lineIndex > 0)
                {
                    lyricJap2 = xtfLib.GetLineJapTextByIndex(lineIndex + 1);
                }
            }

            // Lyric events add scoring samples, end events clear the display, and count-in events
            // return before the highlight code runs.
            switch (et.id)
            {
                case XTF_EVENT_EVENT_LYRIC:
                    IsCountDown1 = false;
                    IsCountDown2 = false;
                    IsCountDown3 = false;
                    IsCountDown4 = false;
                    IsBeforeLyric = false;
                    nLastLineNumber = et.line;
                    // A sample counts toward the score only when the voice level is above 3.
                    if (sa.GetVoiceDb() > 3)
                    {
                        nScore++;
                    }
                    nScoreCnt++;
                    break;
                case XTF_EVENT_EVENT_END:
                    ClearAll();
                    break;
                // The start event draws the first lines only if no lyric event has been seen since
                // the last reset.
                case XTF_EVENT_START:
                    if (nLastLineNumber == -1)
                    {
                        IsBeforeLyric = false;
                        SetLines(et, bOdd);
                    }
                    break;
                case XTF_EVENT_END:
                    IsCountDown1 = false;
                    IsCountDown2 = false;
                    IsCountDown3 = false;
                    IsCountDown4 = false;
                    IsBeforeLyric = false;
                    ClearAll();
                    break;
                // On count 4 the lines for the coming line are drawn; with no line in the event,
                // the nearest line to the position is used, and its parity sets bOdd.
                case XTF_EVENT_COUNT_4:
                    IsBeforeLyric = false;
                    IsCountDown4 = true;
                    if (et.line == -1)
                    {
                        et.line = xtfLib.GetNearLineIndex(nPos);
                        lyric1 = xtfLib.GetLineTextByIndex(et.line);
                        lyric2 = xtfLib.GetLineTextByIndex(et.line + 1);
                    }
                    bOdd = et.line % 2 == 1;
                    SetLines(et, bOdd);
                    return;
                case XTF_EVENT_COUNT_3:
                    IsBeforeLyric = false;
                    IsCountDown3 = true;
                    return;
                case XTF_EVENT_COUNT_2:
                    IsBeforeLyric = false;
                    IsCountDown2 = true;
                    return;
                case XTF_EVENT_COUNT_1:
                    IsBeforeLyric = false;
                    IsCountDown1 = true;
                    return;
            }

            // Redraws only when the line index changes or a jump was made, then measures the new
            // text so the highlight can scale to it.
            int curLine = lineIndex;
            if (temp_prevLineIdx != curLine || bJump)
            {
                bJump = false;
                // When the index falls back to 0 from a later line, the tick returns without
                // redrawing.
                if (curLine < temp_prevLineIdx && curLine == 0)
                {
                    return;
                }
                if (et.id == XTF_EVENT_END)
                {
                    return;
                }
                LyricLine1RunWidth = 0d;
                LyricLine2RunWidth = 0d;
                temp_prevLineIdx = curLine;
                SetLines(et, bOdd);
                current_lyric1label_width = await xtfLib.xtf.GetTextWidthAsync(LyricLine1);
                current_lyric2label_width = await xtfLib.xtf.GetTextWidthAsync(LyricLine2);
            }

            // Highlights the sung part of whichever slot holds the current line and clears the
            // other slot's highlight.
            if (curLine >= 0)
            {
                float progress = xtfLib.GetProgress(nPos);
                // The same parity shift as SetLines, so the highlight follows the slot that the
                // text was put into.
                if (bOdd)
                {
                    curLine++;
                }
                if (curLine % 2 == 0)
                {
                    // Example: a 400-pixel line at 25 percent gives 100; values at or below 0 or
                    // at or above the full width give the full width.
                    float width1 = current_lyric1label_width * progress / 100f;
                    if (width1 > 0f && width1 < current_lyric1label_width)
                    {
                        LyricLine1RunWidth = width1;
                    }
                    else
                    {
                        LyricLine1RunWidth = current_lyric1label_width;
                    }
                    LyricLine2RunWidth = 0d;
                    return;
                }
                float width2 = current_lyric2label_width * progress / 100f;
                if (width2 > 0f && width2 < current_lyric2label_width)
                {
                    LyricLine2RunWidth = width2;
                }
                else
                {
                    LyricLine2RunWidth = current_lyric2label_width;
                }
                LyricLine1RunWidth = 0d;
            }
        }
        finally
        {
            lock (_lockObject)
            {
                _isRunning = false;
            }
        }
    }

    /// <summary>
    /// Sets the seek-bar position and length in milliseconds and their mm:ss labels; it does
    /// nothing while dragging.
    /// </summary>
    private void UpdatePlayingTime()
    {
        if (bDrag)
        {
            return;
        }
        int position = sa.GetPositionMs();
        int duration = sa.GetDurationMs();
        CurrPlaySec = position;
        FullPlaySec = duration;
        TimeSpan time = TimeSpan.FromMilliseconds(position);
        CurrPlaySec = position;
        PlayRunTime = time.ToString("mm\\:ss");
        time = TimeSpan.FromMilliseconds(duration);
        PlayFullTime = time.ToString("mm\\:ss");
    }

    /// <summary>
    /// Downloads url into fileName, replacing any earlier file; it returns false on a failed status
    /// or any exception, and otherwise returns whether the file now exists.
    /// </summary>
    public bool getFileDownload(string url, string fileName)
    {
        try
        {
            // Only the part before "?" is logged, so the signed query is left out of the log.
            MauiProgram.logger.Debug("url : " + url?.Split('?')[0]);
            MauiProgram.logger.Debug("fileName : " + fileName);
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
                MauiProgram.logger.Debug("Delete : " + fileName);
            }
            HttpClient client = new HttpClient();
            HttpResponseMessage response = client.GetAsync(url).Result;
            if (!response.IsSuccessStatusCode)
            {
                return false;
            }
            File.WriteAllBytes(fileName, response.Content.ReadAsByteArrayAsync().Result);
            bool exists = File.Exists(fileName);
            MauiProgram.logger.Debug("getFileDownload return : " + exists.ToString());
            return exists;
        }
        catch (Exception ex)
        {
            MauiProgram.logger.Error(ex);
            MauiProgram.logger.Debug("getFileDownload error : " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Converts a lyric line to its pronunciation text through the Translate library; it returns an
    /// empty string for blank input and null when the call does not return 0.
    /// </summary>
    private unsafe string pronounceKor(string szIn)
    {
        if (string.IsNullOrWhiteSpace(szIn))
        {
            return string.Empty;
        }
        if (zillerTrans == null)
        {
            zillerTrans = new Translate();
        }
        // The line is zero-terminated in UTF-8, then converted to the code page registered below
        // before being pinned for the native call.
        byte[] input = Encoding.UTF8.GetBytes(szIn + "\0");
        byte[] output = new byte[512];
        int codePage = 51949;
        // CodePagesEncodingProvider has to be registered before .NET can fetch a legacy code page
        // such as this one.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Encoding eucKr = Encoding.GetEncoding(codePage);
        fixed (byte* inPtr = Encoding.Convert(Encoding.UTF8, eucKr, input))
        {
            fixed (byte* outPtr = output)
            {
                // The result is read as UTF-8 up to the first zero byte of the 512-byte buffer.
                if (zillerTrans.AssistLyric((sbyte*)inPtr, (sbyte*)outPtr) == 0)
                {
                    return Encoding.UTF8.GetString(output, 0, Array.IndexOf(output, (byte)0));
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Places lyric1 and lyric2 into the two display slots with their pronunciation lines, and
    /// marks the matching line in the full-lyric list.
    /// </summary>
    public void SetLines(XTF.Event et, bool bOdd)
    {
        if (isJapanSong)
        {
            lyricJap1 = xtfLib.GetLineJapTextByIndex(et.line);
            lyricJap2 = xtfLib.GetLineJapTextByIndex(et.line + 1);
        }
        if (bOdd)
        {
            et.line++;
        }
        if (et.line % 2 == 0)
        {
            LyricLine1 = lyric1;
            LyricLine2 = lyric2;
            if (isJapanSong)
            {
                LyricLine1Pronounce = lyricJap1;
                LyricLine2Pronounce = lyricJap2;
            }
            else
            {
                LyricLine1Pronounce = pronounceKor(lyric1);
                LyricLine2Pronounce = pronounceKor(lyric2);
            }
        }
        else
        {
            LyricLine1 = lyric2;
            LyricLine2 = lyric1;
            if (isJapanSong)
            {
                LyricLine1Pronounce = lyricJap2;
                LyricLine2Pronounce = lyricJap1;
            }
            else
            {
                LyricLine1Pronounce = pronounceKor(lyric2);
                LyricLine2Pronounce = pronounceKor(lyric1);
            }
        }
        // Only an index inside the full-lyric list becomes CurrentLine.
        if (et.line > -1 && FullLyricsCollection.Count > et.line)
        {
            CurrentLine = FullLyricsCollection[et.line];
        }
    }

    /// <summary>
    /// Empties every lyric string and resets bOdd, so the next count-in sets the parity again.
    /// </summary>
    public void ClearAll()
    {
        LyricLine1 = "";
        LyricLine2 = "";
        LyricLine1Pronounce = "";
        LyricLine2Pronounce = "";
        lyricJap1 = "";
        lyricJap2 = "";
        IsFullLyric = false;
        lyric1 = "";
        lyric2 = "";
        bOdd = false;
    }

    /// <summary>
    /// Pauses the audio while the seek bar is dragged; this is not allowed while recording.
    /// </summary>
    [RelayCommand]
    public void DragStartPlaySec()
    {
        if (IsRecordVideo || IsRecordVoice)
        {
            return;
        }
        bDrag = true;
        sa.Pause();
    }

    /// <summary>
    /// Seeks to the dropped position and resumes unless the user had paused, so a paused song stays
    /// paused after the seek.
    /// </summary>
    [RelayCommand]
    public void DragCompletePlaySec()
    {
        if (IsRecordVideo || IsRecordVoice)
        {
            return;
        }
        sa.SetPositionMs((int)CurrPlaySec);
        bDrag = false;
        if (!IsPause)
        {
            sa.Play();
        }
    }

    /// <summary>
    /// Effect 1 turns the voice effect on and 0 turns it off.
    /// </summary>
    public void SetAutoTune(bool bTune)
    {
        if (bTune)
        {
            sa.SetVoiceEffect(1);
            return;
        }
        sa.SetVoiceEffect(0);
    }

    public void SetAudioVolume(float fVol)
    {
        if (sa != null)
        {
            sa.SetAudioVolume(fVol, true);
        }
    }

    /// <summary>
    /// The second argument picks the channel: true reads the music volume and false reads the mic
    /// volume.
    /// </summary>
    public unsafe float GetAudioVolume()
    {
        float vol = 0f;
        if (sa != null)
        {
            sa.GetAudioVolume(&vol, true);
        }
        return vol;
    }

    public unsafe float GetMicVolume()
    {
        float vol = 0f;
        if (sa != null)
        {
            sa.GetAudioVolume(&vol, false);
        }
        return vol;
    }

    public Label HiddenLyricLabel { get; set; }

    /// <summary>
    /// Restarts the current song after checking that the player is shown, that the session is valid
    /// and that the user has paid. A URL failure is only logged, and openFile is still called with
    /// a null url.
    /// </summary>
    [RelayCommand]
    public async void PlayAgain()
    {
        Analytics.TrackEvent("PlayAgain-" + SongInfoNow.Title);
        MauiProgram.logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name);
        MainViewModel mainViewModel = MauiProgram._serviceProvider.GetRequiredService<MainViewModel>();
        if (!mainViewModel.IsShowMainPlayer)
        {
            return;
        }
        if (!await mainViewModel.CheckSessionIdAsync())
        {
            return;
        }
        // Non-paying users get the paid-user message: the player's own copy in full or mini mode,
        // and the main view's copy otherwise.
        if (!IsPaidUser)
        {
            if (IsFullMode || IsMiniMode)
            {
                IsOpenNeedPaidMessagePlayerMode = true;
            }
            else
            {
                mainViewModel.IsOpenNeedPaidMessage = true;
            }
            return;
        }
        IsBusy = true;
        string url = null;
        try
        {
            url = GetSignedDownloadUrl();
            Console.WriteLine("FINAL URL = " + url?.Split('?')[0]);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Signed URL 생성 실패: " + ex.Message);
        }
        openFile(url);
    }

    [RelayCommand]
    public async void NextPlay()
    {
        Analytics.TrackEvent("NextPlay-" + SongInfoNow.Title);
        MauiProgram.logger.Debug("NextPlay()");
        MauiProgram._serviceProvider.GetRequiredService<MainViewModel>();
        if (mainSongListViewModel == null)
        {
            mainSongListViewModel = MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();
        }
        if (NextReservedSong == "닫기" || mainSongListViewModel.ReservedSongs.Count < 1)
        {
            ClosePlayer();
            return;
        }
        IsSetScore = false;
        SongInfoNow = (SongInfoBase)mainSongListViewModel.ReservedSongs[0];
        await mainSongListViewModel.DelReservedSong(mainSongListViewModel.ReservedSongs[0]);
        // Only a running countdown starts playback here; otherwise the song is only selected.
        if (wait_timer != null && wait_timer.Enabled)
        {
            wait_timer.Stop();
            waitCount = 5;
            Play("");
        }
    }

    [RelayCommand]
    public async void Play(string MR = "")
    {
        Analytics.TrackEvent("Play-" + SongInfoNow.Title);
        MauiProgram.logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name);
        MainViewModel mainViewModel = MauiProgram._serviceProvider.GetRequiredService<MainViewModel>();
        if (!await mainViewModel.CheckSessionIdAsync())
        {
            return;
        }
        if (!IsPaidUser)
        {
            if (!await mainViewModel.CheckPaidUserAsync())
            {
                if (IsFullMode || IsMiniMode)
                {
                    if (Application.Current.Windows.Count > 1)
                    {
                        NeedPaidMsgPopup popup = new NeedPaidMsgPopup();
                        Application.Current.Windows[1].Page.ShowPopup(popup);
                    }
                }
                else
                {
                    mainViewModel.IsOpenNeedPaidMessage = true;
                }
                return;
            }
        }
        if (MR != null && MR.Equals("MR"))
        {
            if (SongInfoNow.Mr.Equals(FsYn.N))
            {
                return;
            }
        }
        useMrPro = MR != null && MR.Equals("MR") && !SongInfoNow.Mr.Equals(FsYn.P);
        IsBusy = true;
        if (mainSongListViewModel == null)
        {
            mainSongListViewModel = MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();
        }
        // SongInfoPre is set by Stop, so playing the same song again moves on to the next reserved
        // song, or replays it when the queue is empty.
        if (SongInfoPre != null && SongInfoNow.Equals(SongInfoPre))
        {
            if (mainSongListViewModel.ReservedSongs.Count < 1)
            {
                PlayAgain();
                return;
            }
            SongInfoNow = (SongInfoBase)mainSongListViewModel.ReservedSongs[0];
            mainSongListViewModel.DelReservedSong(mainSongListViewModel.ReservedSongs[0]);
        }
        string url = null;
        try
        {
            url = GetSignedDownloadUrl();
            Console.WriteLine("FINAL URL = " + url?.Split('?')[0]);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Signed URL 생성 실패: " + ex.Message);
        }
        openFile(url);
    }

    public string PlayButtonIcon
    {
        get { return _playButtonIcon; }
        set
        {
            _playButtonIcon = value;
            OnPropertyChanged("PlayButtonIcon");
        }
    }

    [RelayCommand]
    public void Pause()
    {
        if (IsNowPlaying)
        {
            if (IsPause)
            {
                sa.Play();
                IsPause = false;
                return;
            }
            sa.Pause();
            IsPause = true;
        }
    }

    [RelayCommand]
    public void Stop()
    {
        MauiProgram.logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name);
        if (IsNowPlaying)
        {
            sa.SetStop();
            player_timer.Stop();
            IsNowPlaying = false;
        }
        if (wait_timer != null && wait_timer.Enabled)
        {
            wait_timer.Stop();
        }
        // Remembered so Play can tell that the same song was picked again.
        SongInfoPre = SongInfoNow;
        IsFullLyric = false;
        FullLyricsCollection.Clear();
        // Score is the percentage of loud samples; for example 30 of 40 gives 30 * 100 / 40 = 75,
        // and no samples gives 0.
        if (nScoreCnt > 0)
        {
            if (nScore < 1)
            {
                SetScore(0);
            }
            else
            {
                SetScore(nScore * 100 / nScoreCnt);
            }
        }
        else
        {
            SetScore(0);
        }
        if (mainSongListViewModel == null)
        {
            mainSongListViewModel = MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();
        }
        // With a reserved song the caption shows its shortened title; with none the caption
        // becomes the close text and the play icon is removed.
        if (mainSongListViewModel.ReservedSongs.Count > 0)
        {
            if (IsMiniMode)
            {
                _nextTitleSize = 8;
            }
            string title = ExtensionMethodes.Truncate(mainSongListViewModel.ReservedSongs[0].Title, _nextTitleSize);
            NextReservedSong = title + " 시작";
            if (IsRecordVideo || IsRecordVoice)
            {
                return;
            }
            if (!MauiProgram._serviceProvider.GetRequiredService<MainViewModel>().IsShowMainPlayer)
            {
                return;
            }
            // The countdown needs a score to have been set, so it starts only after a play that
            // reached Stop; recording and a hidden player skip it.
            if (IsContinuousPlay && IsSetScore)
            {
                MauiProgram.logger.Debug("Timer Start");
                waitCount = 5;
                NextReservedSong = $"{title} {waitCount}";
                wait_timer = new System.Timers.Timer();
                wait_timer.Interval = 1000d;
                wait_timer.Elapsed += NextPlay_Elapsed;
                wait_timer.Start();
            }
            else
            {
                MauiProgram.logger.Debug("Timer Error");
            }
            PlayButtonIcon = "ic_play_p.png";
            return;
        }
        NextReservedSong = "닫기";
        PlayButtonIcon = null;
    }

    /// <summary>
    /// Each one-second tick decreases the count and shows it after the title; at 0 the timer stops
    /// and Play runs on the UI thread, so the next song starts on the fifth tick.
    /// </summary>
    private void NextPlay_Elapsed(object sender, ElapsedEventArgs e)
    {
        if (wait_timer.Enabled)
        {
            MauiProgram.logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name);
            MauiProgram.logger.Debug("==================== wait_timer Interval :" + wait_timer.Interval.ToString());
            waitCount--;
            if (IsMiniMode)
            {
                _nextTitleSize = 8;
            }
            string title = ExtensionMethodes.Truncate(mainSongListViewModel.ReservedSongs[0].Title, _nextTitleSize);
            NextReservedSong = $"{title} {waitCount}";
            MauiProgram.logger.Debug(NextReservedSong);
            if (wait_timer != null && waitCount < 1)
            {
                wait_timer.Stop();
                MauiProgram.logger.Debug("wait_timer.Stop()");
                waitCount = 5;
                MainThread.BeginInvokeOnMainThread(() => Play(""));
            }
        }
    }

    [RelayCommand]
    public async void ClosePlayer()
    {
        MauiProgram.logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name);
        if (IsNowPlaying)
        {
            string message = "재생 중인 노래를 중단하시겠습니까?";
            if (IsRecordVideo)
            {
                message = "녹화를 중단하시겠습니까?";
            }
            if (IsRecordVoice)
            {
                message = "녹음을 중단하시겠습니까?";
            }
            if (!await Application.Current.MainPage.DisplayAlert("", message, "확인", "취소"))
            {
                return;
            }
        }
        MauiProgram._serviceProvider.GetRequiredService<MainViewModel>().IsShowMainPlayer = false;
        Stop();
    }

    [RelayCommand]
    public void GenderSetting(int gender)
    {
        // Example: a song with Gender 0 sung by gender 1 gets GenderKey -5, and a song with Gender
        // 1 sung by gender 0 gets +5.
        if (SongInfoNow.Gender == 2)
        {
            SSet_Gender = 2;
            return;
        }
        if (gender == 1)
        {
            SSet_Gender = 1;
            GenderKey = SongInfoNow.Gender == 1 ? 0 : -5;
        }
        else
        {
            SSet_Gender = 0;
            GenderKey = SongInfoNow.Gender == 0 ? 0 : 5;
        }
        SSet_Key = 0;
        SelectedSongKey = "";
        sa.SetPitch(GenderKey * 100);
    }

    [RelayCommand]
    public void ResetSettingS()
    {
        SSet_Gender = SongInfoNow.Gender;
        GenderKey = 0;
        SelectedSongKey = SongInfoNow.Orgkey;
        SSet_Key = 0;
        SSet_Temp = SongInfoNow.Tempo;
        sa.SetPitch(SSet_Key * 100);
        float tempo = 1f + SSet_Temp / 10f;
        sa.SetTempo(tempo);
        SetMicVol();
    }

    [RelayCommand]
    public void ResetSettingG()
    {
        GSet_Echo = 3;
        GSet_Mic = 5;
        GSet_MyVoice = false;
        GSet_Score = true;
        GSet_LyricColor = Colors.White;
        GSet_BGColor = Colors.Transparent;
        sa.SetEcho(GSet_Echo);
        SetMicVol();
    }

    [RelayCommand]
    public async Task SaveSetting()
    {
        await SavePlay_SettingAsync();
    }

    [RelayCommand]
    public async void AddFavoriteSong()
    {
        TJApiService apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
        bool result = false;
        if (SongInfoNow.FsYn == FsYn.Y)
        {
            result = await apiService.UpdFavoriteSongAsync(SongInfoNow, SSet_Temp, SSet_Key, SSet_Gender, "");
        }
        else
        {
            result = await apiService.AddFavoriteSongAsync(SongInfoNow, SSet_Temp, SSet_Key, SSet_Gender, "");
        }
        if (result)
        {
            mainSongListViewModel.GetFavoriteSongs();
        }
    }

    /// <summary>
    /// Reads saved player settings, using the given defaults for missing keys; pronunciation is not
    /// read while a Japanese song is loaded.
    /// </summary>
    public async Task LoadPlay_SettingAsync()
    {
        GSet_Echo = await settingService.Get<int>("GSet_Echo", 3);
        GSet_Mic = await settingService.Get<int>("GSet_Mic", 5);
        GSet_MyVoice = await settingService.Get<bool>("GSet_MyVoice", true);
        GSet_Score = await settingService.Get<bool>("GSet_Score", true);
        string lyricColor = await settingService.Get<string>("GSet_LyricColor", UtilFuncs.ConvertColorToString(Colors.White));
        GSet_LyricColor = UtilFuncs.ConvertStringToColor(lyricColor);
        string bgColor = await settingService.Get<string>("GSet_BGColor", UtilFuncs.ConvertColorToString(Colors.Transparent));
        GSet_BGColor = UtilFuncs.ConvertStringToColor(bgColor);
        Volume = await settingService.Get<int>("Volume", 50);
        if (!isJapanSong)
        {
            IsPronunciation = await settingService.Get<bool>("IsPronunciation", false);
        }
        IsContinuousPlay = await settingService.Get<bool>("IsContinuousPlay", false);
    }

    /// <summary>
    /// Writes the global settings under the same keys that LoadPlay_SettingAsync reads.
    /// </summary>
    private async Task SavePlay_SettingAsync()
    {
        await settingService.Save<int>("GSet_Echo", GSet_Echo);
        await settingService.Save<int>("GSet_Mic", GSet_Mic);
        await settingService.Save<bool>("GSet_MyVoice", GSet_MyVoice);
        await settingService.Save<bool>("GSet_Score", GSet_Score);
        await settingService.Save<string>("GSet_LyricColor", UtilFuncs.ConvertColorToString(GSet_LyricColor));
        await settingService.Save<string>("GSet_BGColor", UtilFuncs.ConvertColorToString(GSet_BGColor));
        await settingService.Save<bool>("GSet_Intro", GSet_Intro);
    }

    private void SetMicVol()
    {
    }

    [RelayCommand]
    private void VolumeUp()
    {
        if (Volume + 5 > 99)
        {
            Volume = 100;
            return;
        }
        Volume += 5;
    }

    [RelayCommand]
    private void VolumeDown()
    {
        if (Volume - 5 < 0)
        {
            Volume = 0;
            return;
        }
        Volume -= 5;
    }

    [RelayCommand]
    private void FullLyric()
    {
        IsFullLyric = !IsFullLyric;
    }

    [RelayCommand]
    private async void Pronunciation()
    {
        IsPronunciation = !IsPronunciation;
        await settingService.Save<bool>("IsPronunciation", IsPronunciation);
    }

    [RelayCommand]
    private void JumpInterlude()
    {
        if (IsRecordVideo || IsRecordVoice)
        {
            UtilFuncs.ToastShow("녹음/녹화 중에는 절간 점프를 할 수 없습니다.");
            return;
        }
        if (sa == null)
        {
            return;
        }
        // A result of -1, or any time not above 0, means there is no later verse, so only a toast
        // is shown.
        int nextTime = GetNextVerseTime();
        if (nextTime > 0)
        {
            ClearAll();
            sa.SetPositionMs(nextTime);
            bJump = true;
            XTF.Event jumpEvent = xtfLib.GetEvent(nextTime);
            SetLines(jumpEvent, bOdd);
            UpdateLabelWidth();
            LyricLine1RunWidth = 0d;
            LyricLine2RunWidth = 0d;
            return;
        }
        UtilFuncs.ToastShow("다음 간주/절이 없습니다.");
    }

    [RelayCommand]
    private void JumpVerse()
    {
        if (IsRecordVideo || IsRecordVoice)
        {
            UtilFuncs.ToastShow("녹음/녹화 중에는 절간 점프를 할 수 없습니다.");
            return;
        }
        if (sa == null)
        {
            return;
        }
        int nextTime = GetNextVerseTime();
        if (nextTime > 0)
        {
            sa.SetPositionMs(nextTime);
            bJump = true;
            XTF.Event jumpEvent = xtfLib.GetEvent(nextTime);
            SetLines(jumpEvent, bOdd);
            UpdateLabelWidth();
            LyricLine1RunWidth = 0d;
            LyricLine2RunWidth = 0d;
            return;
        }
        UtilFuncs.ToastShow("다음 간주/절이 없습니다.");
    }

    /// <summary>
    /// Shows the score as two digit images and picks one of two comments for the score band, then
    /// sets IsSetScore so Stop may start the next-song countdown.
    /// </summary>
    public void SetScore(int score)
    {
        string[] comments = new string[]
        {
            "지금 이 분위기에\n거품이 좀 있네요?\n언-빌리버블-",
            "오 마이 갓!\n이거 완전 텐션\n장난 아니다!",
            "예사롭지 않은\n창법의 소유자!\n인정인정!",
            "세상에...\n노래방에 진심인 편인듯..!",
            "목소리에서도\n향이 나네요?\n노래실력이 너무 내 취향",
            "지금 이 텐션으로\n지구뿌셔!\n우주뿌셔!!!",
            "노래방을 흔드는 솜씨가\n마치 비행기같네요?\n타고.남",
            "이 공간을\n뒤집어놓으셨다!\n뿌이뿌이뿌이~!!",
            "지금 우리의 텐션,\n뭔가 허전하네요.\n명불허전!",
            "세상에...\n노래방에 진심인 편인듯..!",
            "포브스 선정 TJ에서\n제일 흥많은 사람 1위로\n뽑히셨습니다!",
            "주변이 노래방 같아진\n이 분위기, 오히려 좋아!",
            "흥 돋을 때마다\n이마를 쳤더니 거북목이\n완치되어버렸지뭐에요!",
            "짜란다짜란다짜란다!\n너무 칭찬해!",
            "뿌이뿌이뿌이~!!\n이 분위기 이어서\n한 곡 더!",
            "윙윙~주변에\n벌 날아다닌거 아세요?\n완전 꿀보이스로 노래불러서..!",
            "혹시 인플루언서세요?\nTJ가 당신의 흥과 노래를\n구독했거든요.",
            "뭐야뭐야뭐야!\n눈 앞에 미러볼 떠다니는 듯한\n이 노래방 분위기!!"
        };
        // 0 or less shows 0 and 0, and above 99 shows the img_10 image with a 0; for example 100
        // shows img_10 and img_0.
        if (score <= 0)
        {
            Img_digit1 = ImageSource.FromFile("img_0.png");
            Img_digit2 = ImageSource.FromFile("img_0.png");
        }
        else if (score > 99)
        {
            Img_digit1 = ImageSource.FromFile("img_10.png");
            Img_digit2 = ImageSource.FromFile("img_0.png");
        }
        else
        {
            // Example: 7 formats as "07", giving img_0 and img_7.
            string digits = score.ToString("D2");
            Img_digit1 = ImageSource.FromFile($"img_{digits[0]}.png");
            Img_digit2 = ImageSource.FromFile($"img_{digits[1]}.png");
        }
        // pick is 0 or 1, picking one of the two comments in each band.
        int pick = new Random().Next(10) % 2;
        // Bands of ten points go from the end of the array toward its start; for example 75 falls
        // in the 70 to 80 band and uses comments[4] or comments[5].
        if (score >= 0 && score <= 20)
        {
            Score_comment = comments[16 + pick];
        }
        else if (score > 20 && score <= 30)
        {
            Score_comment = comments[14 + pick];
        }
        else if (score > 30 && score <= 40)
        {
            Score_comment = comments[12 + pick];
        }
        else if (score > 40 && score <= 50)
        {
            Score_comment = comments[10 + pick];
        }
        else if (score > 50 && score <= 60)
        {
            Score_comment = comments[8 + pick];
        }
        else if (score > 60 && score <= 70)
        {
            Score_comment = comments[6 + pick];
        }
        else if (score > 70 && score <= 80)
        {
            Score_comment = comments[4 + pick];
        }
        else if (score > 80 && score <= 90)
        {
            Score_comment = comments[2 + pick];
        }
        else if (score > 90 && score <= 100)
        {
            Score_comment = comments[pick];
        }
        IsSetScore = true;
    }

    /// <summary>
    /// For video, mixes the voice into the MR track and joins it with the recorded video in the
    /// chosen folder; otherwise it opens the record settings popup. The button is enabled again at
    /// the end.
    /// </summary>
    private async Task PerformSaveAsync(Button btn)
    {
        if (IsRecordVideo)
        {
            UtilFuncs.ToastShow("녹화 영상을 저장 중입니다....");
            string folder = await settingService.Get<string>("SELECTED_FOLDER", UtilFuncs.RecSavedPath);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string savePath = Path.Combine(folder, UtilFuncs.MakeRecFileName(SongInfoNow.Title, SongInfoNow.Song, SongInfoNow.Pro.ToString(), true));
            mergeAudio(0);
            mergeAV(mergeFile, videoFile, savePath);
            UtilFuncs.ToastShow("저장이 완료 되었습니다." + folder + "에서 확인 가능합니다.");
        }
        else
        {
            SettingRecordPopup settingpopup = new SettingRecordPopup();
            Element ctrl = btn;
            if (ctrl != null)
            {
                // Walks up from the button through every parent and shows the popup on each
                // ContentPage it meets.
                while (ctrl != null)
                {
                    if (ctrl is ContentPage page)
                    {
                        await page.ShowPopupAsync(settingpopup);
                    }
                    ctrl = ctrl.Parent;
                }
            }
        }
        if (btn != null)
        {
            btn.IsEnabled = true;
        }
    }

    [RelayCommand]
    public async void RecordSave(Button btn)
    {
        if (btn != null)
        {
            btn.IsEnabled = false;
        }
        if (wait_timer != null && wait_timer.Enabled)
        {
            wait_timer.Stop();
        }
        if (Application.Current.MainPage.BindingContext is MainViewModel mainViewModel)
        {
            if (await mainViewModel.ShowPopupAsync("\n\n본 파일은 개인적 목적 외\n사용이 불가합니다\n", false) == "YES")
            {
                await PerformSaveAsync(btn);
                return;
            }
        }
        if (btn != null)
        {
            btn.IsEnabled = true;
        }
    }

    /// <summary>
    /// Wraps a command-line argument in quotes and escapes inner quotes; null becomes an empty
    /// quoted string, and a"b becomes "a\"b".
    /// </summary>
    private static string QuoteArg(string value)
    {
        return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
    }

    /// <summary>
    /// Mixes the MR file and the voice file into mergeFile; nMS is put after "00:00:00." as the
    /// voice input's start offset, and duration=first keeps the MR length.
    /// </summary>
    private async void mergeAudio(int nMS)
    {
        UtilFuncs.FFmpegExecute("-y -i " + QuoteArg(mrFile) + " -ss 00:00:00." + nMS.ToString() + " -i " + QuoteArg(voiceFile) + " -filter_complex amix=inputs=2:duration=first:dropout_transition=2 " + QuoteArg(mergeFile));
    }

    /// <summary>
    /// Copies the video stream from video, encodes the audio from audio as AAC and writes the
    /// result to merge, overwriting any existing file.
    /// </summary>
    private async void mergeAV(string audio, string video, string merge)
    {
        UtilFuncs.FFmpegExecute("-i " + QuoteArg(video) + " -i " + QuoteArg(audio) + " -c:v copy -c:a aac -strict experimental -map 0:v:0 -map 1:a:0  -y " + QuoteArg(merge));
    }

    [RelayCommand]
    public void MainMessagePopupClose()
    {
        IsOpenNeedPaidMessagePlayerMode = false;
    }

    [RelayCommand]
    public async void ShopOpen()
    {
        if (await MauiProgram._serviceProvider.GetRequiredService<MainViewModel>().CheckSessionIdAsync())
        {
            await Launcher.OpenAsync("https://www.shop.example/Main.tjc?mp=shop_1&accessSessId=" + AppSettings.SessId + "&accessRoute=WINDOWS");
            IsOpenNeedPaidMessagePlayerMode = false;
        }
    }

    partial void OnIsNowPlayingChanged(bool value)
    {
    }

    /// <summary>
    /// IsNowLyric always mirrors the opposite of IsBeforeLyric.
    /// </summary>
    partial void OnIsBeforeLyricChanged(bool value)
    {
        IsNowLyric = !IsBeforeLyric;
    }

    /// <summary>
    /// Once lyrics have started, turning on one count-in flag turns the other three off, so one
    /// count image shows at a time.
    /// </summary>
    partial void OnIsCountDown4Changed(bool value)
    {
        if (value && !IsBeforeLyric)
        {
            IsCountDown3 = !value;
            IsCountDown2 = !value;
            IsCountDown1 = !value;
        }
    }

    partial void OnIsCountDown3Changed(bool value)
    {
        if (value && !IsBeforeLyric)
        {
            IsCountDown4 = !value;
            IsCountDown2 = !value;
            IsCountDown1 = !value;
        }
    }

    partial void OnIsCountDown2Changed(bool value)
    {
        if (value && !IsBeforeLyric)
        {
            IsCountDown3 = !value;
            IsCountDown4 = !value;
            IsCountDown1 = !value;
        }
    }

    partial void OnIsCountDown1Changed(bool value)
    {
        if (value && !IsBeforeLyric)
        {
            IsCountDown3 = !value;
            IsCountDown2 = !value;
            IsCountDown4 = !value;
        }
    }

    /// <summary>
    /// On a song change, clears the record modes, refreshes the device flags, and loads the song's
    /// key, tempo and gender into the settings and the audio engine.
    /// </summary>
    partial void OnSongInfoNowChanged(SongInfoBase oldValue, SongInfoBase newValue)
    {
        MauiProgram.logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name + "=======================");
        if (oldValue != null)
        {
            MauiProgram.logger.Debug("OldValue : " + oldValue.Title);
        }
        if (newValue != null)
        {
            MauiProgram.logger.Debug("NewValue : " + newValue.Title);
        }
        MauiProgram.logger.Debug("==============================================");
        IsRecordVideo = false;
        IsRecordVoice = false;
        ExtensionMethodes.RefreshDevices(cameraView);
        if (cameraView != null)
        {
            HasCamera = cameraView.Cameras.Count > 0;
            HasMic = cameraView.Microphones.Count > 0;
        }
        NextReservedSong = "다음곡 바로 재생";
        IsFullLyric = false;
        IsPaidUser = AppSettings.PAIDUSER;
        if (SongInfoNow == null)
        {
            return;
        }
        SelectedSongKey = SongInfoNow.Basekey;
        SSet_Key = SongInfoNow.Pitch;
        SSet_Temp = SongInfoNow.Tempo;
        SSet_Gender = SongInfoNow.Gender;
        GenderKey = 0;
        // Songs flagged for transform start in the other gender; for example Gender 0 becomes 1
        // with GenderKey -5, and the key label is computed with offset 0.
        if (SongInfoNow.TransformYn == FsYn.Y)
        {
            if (SongInfoNow.Gender == 0)
            {
                SSet_Gender = 1;
                GenderKey = -5;
            }
            else
            {
                SSet_Gender = 0;
                GenderKey = 5;
            }
            SelectedSongKey = UtilFuncs.DecisionPitch(SongInfoNow.Basekey, 0);
        }
        else
        {
            SelectedSongKey = UtilFuncs.DecisionPitch(SongInfoNow.Basekey, SSet_Key + GenderKey);
        }
        sa.SetPitch((SSet_Key + GenderKey) * 100);
        sa.SetEcho(GSet_Echo);
        float tempo = 1f + SSet_Temp / 10f;
        sa.SetTempo(tempo);
    }

    /// <summary>
    /// Keeps the key in -7 to 7; setting the clamped value runs this handler again, which then
    /// applies that value.
    /// </summary>
    partial void OnSSet_KeyChanged(int value)
    {
        if (value > 7)
        {
            SSet_Key = 7;
            value = 7;
        }
        else if (value < -7)
        {
            SSet_Key = -7;
            value = -7;
        }
        sa.SetPitch((SSet_Key + GenderKey) * 100);
        SelectedSongKey = UtilFuncs.DecisionPitch(SongInfoNow.Basekey, value);
    }

    /// <summary>
    /// Keeps tempo steps in -6 to 6, so the engine tempo stays between 0.4 and 1.6.
    /// </summary>
    partial void OnSSet_TempChanged(int value)
    {
        if (value > 6)
        {
            SSet_Temp = 6;
        }
        else if (value < -6)
        {
            SSet_Temp = -6;
        }
        float tempo = 1f + SSet_Temp / 10f;
        sa.SetTempo(tempo);
    }

    /// <summary>
    /// Echo is kept in 0 to 7 and mic level in 0 to 10 before they are applied.
    /// </summary>
    partial void OnGSet_EchoChanged(int value)
    {
        if (value > 7)
        {
            GSet_Echo = 7;
        }
        else if (value < 0)
        {
            GSet_Echo = 0;
        }
        sa.SetEcho(GSet_Echo);
    }

    partial void OnGSet_MicChanged(int value)
    {
        if (value > 10)
        {
            GSet_Mic = 10;
        }
        else if (value < 0)
        {
            GSet_Mic = 0;
        }
        SetMicVol();
    }

    partial void OnGSet_MyVoiceChanged(bool value)
    {
        sa.SetHeadsetState(GSet_MyVoice ? 1 : 0);
    }

    partial void OnGSet_ScoreChanged(bool value)
    {
    }

    /// <summary>
    /// Sync is held in -2 to 2.
    /// </summary>
    partial void OnSSet_SyncChanged(double value)
    {
        if (value > 2d)
        {
            SSet_Sync = 2d;
            return;
        }
        if (value < -2d)
        {
            SSet_Sync = -2d;
        }
    }

    /// <summary>
    /// Voice and video recording exclude each other: turning one on turns the other off.
    /// </summary>
    partial void OnIsRecordVoiceChanged(bool value)
    {
        if (value)
        {
            IsRecordVideo = false;
        }
    }

    partial void OnIsRecordVideoChanged(bool value)
    {
        if (value)
        {
            IsRecordVoice = false;
        }
    }

    /// <summary>
    /// Volume and continuous-play changes are saved as soon as they are made; the save is not
    /// awaited.
    /// </summary>
    partial void OnVolumeChanged(int value)
    {
        settingService.Save<int>("Volume", Volume);
    }

    partial void OnIsContinuousPlayChanged(bool value)
    {
        settingService.Save<bool>("IsContinuousPlay", IsContinuousPlay);
    }

    partial void OnIsSetScoreChanged(bool value)
    {
    }

    partial void OnIsMiniModeChanged(bool value)
    {
    }
}
