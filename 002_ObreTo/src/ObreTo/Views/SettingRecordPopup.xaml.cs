/*
 * Lets the user adjust a recorded voice take against the backing track, then preview or save the
 * mix. Audio moves through fixed files in the app data folder. The backing track mr.wav may be run
 * through one of four native effects into mre.wav, and the voice take voice.wav is volume-scaled
 * into voice2.wav. mergeAudio then mixes the backing (mre.wav when present, else mr.wav) with
 * voice2.wav into merge.wav using FFmpeg. The effect choice and sync offset live on the shared
 * MainPlayerViewModel, so every handler reads the same values.
 */
using CommunityToolkit.Maui.Views;
using System.Diagnostics;
using System.Text;
using ObreTo.Controls;
using ObreTo.Properties;
using ObreTo.Services;
using ObreTo.ViewModels;

namespace ObreTo.Views;

public partial class SettingRecordPopup : Popup
{
    /// <summary>
    /// micVol is a gain index from 0 to 10 used by gainAudio, where 5 means unchanged volume; nSync
    /// is the sync offset in milliseconds; nEffect is the effect number 0–4, where 0 means none.
    /// </summary>
    int micVol = 5, nSync, nEffect;
    /// <summary>
    /// Full paths of the work files, built once in the constructor and shared by every step.
    /// </summary>
    String DATAFILE_PATH,
        mrFile, mreFile, voiceFile, voice2File, mergeFile;

    private MainPlayerViewModel? MainPlayerViewModel { get; set; }
    private SettingService? settingService;

    /// <summary>
    /// Native engine that renders the effects, created once per popup.
    /// </summary>
    private AudioWrapper.SuperAudio? sa;

    public SettingRecordPopup()
    {
        InitializeComponent();

        MainPlayerViewModel = MauiProgram._serviceProvider.GetRequiredService<MainPlayerViewModel>();
        settingService = MauiProgram._serviceProvider.GetRequiredService<SettingService>();
        BindingContext = MainPlayerViewModel;
        Opened += SettingRecordPopup_Opened;

        DATAFILE_PATH = FileSystem.AppDataDirectory;
        mrFile = DATAFILE_PATH + @"\mr.wav";
        mreFile = DATAFILE_PATH + @"\mre.wav";
        voiceFile = DATAFILE_PATH + @"\voice.wav";
        voice2File = DATAFILE_PATH + @"\voice2.wav";
        mergeFile = DATAFILE_PATH + @"\merge.wav";

        // Stale mre.wav and merge.wav are removed because mergeAudio mixes mre.wav whenever it
        // exists, and would otherwise apply an effect the user did not pick this time.
        if (File.Exists(mreFile))
        {
            File.Delete(mreFile);
        }

        if (File.Exists(mergeFile))
        {
            File.Delete(mergeFile);
        }

        sa = new AudioWrapper.SuperAudio();
    }

    /// <summary>
    /// Runs the parameterless constructor first, then binds to the given view model in place of the
    /// one taken from the service provider.
    /// </summary>
    public SettingRecordPopup(MainPlayerViewModel bindingContext) : this()
    {
        micVol = 5;

        BindingContext = MainPlayerViewModel = bindingContext;
        Closed += SettingRecordPopup_Closed;
    }

    private void SettingRecordPopup_Closed(object? sender, CommunityToolkit.Maui.Core.PopupClosedEventArgs e)
    {
    }

    private void SettingRecordPopup_Opened(object? sender, CommunityToolkit.Maui.Core.PopupOpenedEventArgs e)
    {
        // Loads the play settings into the view model each time the popup opens.
        MainPlayerViewModel.LoadPlay_SettingAsync();
        
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        // Stops preview playback so it does not continue after the popup closes.
        mediaElement.Stop();
        CloseAsync();
    }

    /// <summary>
    /// Renders effect number nEffect from mr.wav into mre.wav through the engine; numbers outside
    /// 1–4 produce nothing.
    /// </summary>
    unsafe private void EffectAudio(int nEffect)
    {
        // The engine takes C strings, so each path is encoded as UTF-8 with a trailing NUL and
        // copied byte for byte into an sbyte array.
        byte[] inBytes = System.Text.Encoding.UTF8.GetBytes(mrFile + '\0');
        sbyte[] inPath = new sbyte[inBytes.Length];
        Buffer.BlockCopy(inBytes, 0, inPath, 0, inBytes.Length);

        byte[] outBytes = System.Text.Encoding.UTF8.GetBytes(mreFile + '\0');
        sbyte[] outPath = new sbyte[outBytes.Length];
        Buffer.BlockCopy(outBytes, 0, outPath, 0, outBytes.Length);

        // 엔진이 읽는 동안 경로 배열이 옮겨지지 않게 고정한다
        fixed (sbyte* pIn = inPath, pOut = outPath)
        {
            if (nEffect > 0)
            {
                switch (nEffect)
                {
                    default:
                        break;
                    case 1:
                        sa.Effect1(pIn, pOut);
                        break;
                    case 2:
                        sa.Effect2(pIn, pOut);
                        break;
                    case 3:
                        sa.Effect3(pIn, pOut);
                        break;
                    case 4:
                        sa.Effect4(pIn, pOut);
                        break;
                }
            }
        }
    }

    private void btnPreview_Clicked(object sender, EventArgs e)
    {
        btnPreview.IsVisible = false;
        PreviewPart.IsVisible = true;

        // Slider value to gain index by truncation: 73 becomes 7, which gainAudio maps to 2.5
        // times.
        micVol = (int)(sliderMicVolume.Value / 10);

        // SSet_Sync is scaled by 1000, so 0.4 becomes 400 ms.
        nSync = (int)(MainPlayerViewModel.SSet_Sync * 1000);
        // At index 5 the gain would be 1.0, so the take is copied instead of being re-encoded
        // through FFmpeg.
        if (micVol != 5)
        {
            gainAudio(voiceFile, voice2File, micVol);
        }
        else
        {
            System.IO.File.Copy(voiceFile, voice2File, true);
        }

        // Mixes with whatever effect file exists now; playback then starts from the view model's
        // MergeFile.
        mergeAudio(nSync);
        try
        {
            mediaElement.ShouldAutoPlay = true;
            mediaElement.Source = MainPlayerViewModel.MergeFile;
        }
        catch (Exception ex)
        {
            MauiProgram.logger.Error(ex);
        }
    }

    private void PreviewClose_Clicked(object sender, EventArgs e)
    {
        // Brings back the preview button and stops playback.
        btnPreview.IsVisible = true;
        PreviewPart.IsVisible = false;
        mediaElement.Stop();
    }

    private void btnInit_Clicked(object sender, EventArgs e)
    {
        // Back to defaults: slider 50 gives index 5 (unity gain), sync 0 and no effect, and
        // mre.wav is deleted so the next merge uses the plain backing track.
        resetButton();
        sliderMicVolume.Value = 50;
        stepperSync.Value = 0;
        micVol = 5;
        nSync = 0;

        MainPlayerViewModel.RecordEffect = 0;
        if (File.Exists(mreFile))
        {
            File.Delete(mreFile);
        }
    }

    async private void btnOk_Clicked(object sender, EventArgs e)
    {
        // The save folder comes from the SELECTED_FOLDER setting, with RecSavedPath as the
        // default, and is created if missing.
        string savedPath = await settingService.Get("SELECTED_FOLDER", UtilFuncs.RecSavedPath);
        if (!Directory.Exists(savedPath))
        {
            Directory.CreateDirectory(savedPath);
        }
        // The file name is built from the current song's Title, Song and Pro values.
        string savedFile = Path.Combine(savedPath, UtilFuncs.MakeRecFileName(MainPlayerViewModel.SongInfoNow.Title, MainPlayerViewModel.SongInfoNow.Song, MainPlayerViewModel.SongInfoNow.Pro.ToString(), false));
        micVol = (int)(sliderMicVolume.Value / 10);

        // Gain runs when the volume differs from unity or voice2.wav is absent; otherwise the raw
        // take is copied over voice2.wav.
        if (micVol != 5 || !File.Exists(voice2File))
        {
            gainAudio(voiceFile, voice2File, micVol);
        }
        else
        {
            System.IO.File.Copy(voiceFile, voice2File, true);
        }

        // 미리듣기 뒤에 볼륨, 이펙트, 싱크가 바뀌었을 수 있으니 미리듣기 파일을 쓰지 않고 다시 합친다
        nSync = (int)(MainPlayerViewModel.SSet_Sync * 1000);
        mergeAudio(nSync);

        // Overwrites any file of the same name in the save folder; merge.wav is gone afterwards.
        System.IO.File.Move(mergeFile, savedFile, true);
        UtilFuncs.ToastShow("저장이 완료 되었습니다." + savedPath + "에서 확인 가능합니다.");
        CloseAsync();
    }

    /// <summary>
    /// Returns all four effect buttons to their unselected look: transparent background, black text
    /// and the plain icon.
    /// </summary>
    void resetEffectButton()
    {
        this.btnEffect1.BackgroundColor = Colors.Transparent;
        this.btnEffect1.ImageSource = "ic_cave.png";
        this.btnEffect1.TextColor = Colors.Black;

        this.btnEffect2.BackgroundColor = Colors.Transparent;
        this.btnEffect2.ImageSource = "ic_concert.png";
        this.btnEffect2.TextColor = Colors.Black;

        this.btnEffect3.BackgroundColor = Colors.Transparent;
        this.btnEffect3.ImageSource = "ic_karaoke.png";
        this.btnEffect3.TextColor = Colors.Black;

        this.btnEffect4.BackgroundColor = Colors.Transparent;
        this.btnEffect4.ImageSource = "ic_record_studio.png";
        this.btnEffect4.TextColor = Colors.Black;
    }

    /// <summary>
    /// Toggles an effect. Buttons are matched by their localized text: tapping the active effect
    /// turns it off, and tapping any other selects it. The first and third buttons use values 1 and
    /// 3, the second uses 4 and the fourth uses 2; EffectAudio calls the engine method with that
    /// number.
    /// </summary>
    private void btnEffect_Clicked(object sender, EventArgs e)
    {
        if (sender is Button button)
        {
            // Clears every highlight and nEffect so only the tapped button can end up highlighted;
            // the previous choice is then read back from the view model.
            resetButton();

            // Example: RecordEffect is 1 and the first button is tapped, so nEffect becomes 0, the
            // button stays plain and mre.wav is deleted below.
            nEffect = MainPlayerViewModel.RecordEffect;
            if (button.Text.Equals(Properties.Resources.str_effect1))
            {
                if (nEffect == 1)
                {
                    nEffect = 0; //CAVE 이펙트
                }
                else
                {
                    nEffect = 1; //CAVE 이펙트
                }

                if (nEffect == 1)
                {
                    button.BackgroundColor = Color.FromRgba("#F23568");
                    button.ImageSource = "ic_cave_w.png";
                    button.TextColor = Colors.White;
                }
            }
            else if (button.Text.Equals(Properties.Resources.str_effect2))
            {
                if (nEffect == 4)
                {
                    nEffect = 0; //콘서트 이펙트
                }
                else
                {
                    nEffect = 4; //콘서트 이펙트
                }
                if (nEffect == 4)
                {
                    button.BackgroundColor = Color.FromRgba("#F23568");
                    button.ImageSource = "ic_concert_w.png";
                    button.TextColor = Colors.White;
                }
            }
            else if (button.Text.Equals(Properties.Resources.str_effect3))
            {
                if (nEffect == 3)
                {
                    nEffect = 0; //KARAOKE 이펙트
                }
                else
                {
                    nEffect = 3; //KARAOKE 이펙트
                }
                if (nEffect == 3)
                {
                    button.BackgroundColor = Color.FromRgba("#F23568");
                    button.ImageSource = "ic_karaoke_w.png";
                    button.TextColor = Colors.White;
                }
            }
            else if (button.Text.Equals(Properties.Resources.str_effect4))
            {
                //레코드 스튜디오
                if (nEffect == 2)
                {
                    nEffect = 0;
                }
                else
                {
                    nEffect = 2;
                }
                if (nEffect == 2)
                {
                    button.BackgroundColor = Color.FromRgba("#F23568");
                    button.ImageSource = "ic_record_studio_w.png";
                    button.TextColor = Colors.White;
                }
            }

            // Kept on the view model so the next tap can tell whether this effect is already
            // active.
            MainPlayerViewModel.RecordEffect = nEffect;

            // With an effect, mre.wav is rendered again right away; with none it is deleted so
            // mergeAudio falls back to mr.wav.
            if (nEffect > 0)
            {
                EffectAudio(nEffect);
            }
            else
            {
                if (File.Exists(mreFile))
                {
                    File.Delete(mreFile);
                }
            }
        }
    }

    /// <summary>
    /// Re-enables the four effect buttons and clears their highlight and nEffect; RecordEffect on
    /// the view model is left as it is.
    /// </summary>
    void resetButton()
    {
        this.btnEffect1.IsEnabled = true; 
        this.btnEffect2.IsEnabled = true; 
        this.btnEffect3.IsEnabled = true; 
        this.btnEffect4.IsEnabled = true;

        resetEffectButton();
        nEffect = 0;
    }

    private void sliderMicVolume_DragCompleted(object sender, EventArgs e)
    {
    }

    private static string Execute(string exePath, string parameters)
    {
        String output = string.Empty;
        using (Process proc = new Process())
        {
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = parameters;
            proc.Start();
            proc.WaitForExit();
            output = proc.StandardOutput.ReadToEnd();
        }
        return output;
    }

    /// <summary>
    /// Mixes the backing track and voice2.wav into merge.wav, shifting the voice by half of the
    /// offset nMS.
    /// </summary>
    async void mergeAudio(int nMS)
    {
        String inFile;

        if (File.Exists(mreFile))
        {
            inFile = mreFile;
        }
        else
        {
            inFile = mrFile;
        }

        String strTime = null;
        // Only half the offset is used, as an absolute value: nMS of -400 gives 200 ms, written as
        // 00:00:00.200.
        long startTime = Math.Abs(nMS / 2);
        // convert time to string
        strTime = TimeSpan.FromMilliseconds(startTime).ToString(@"hh\:mm\:ss\.fff");

        String arguments = "-y" +
            " -i \"" + inFile + "\"" +
            " -i \"" + voice2File + "\"";

        // For a negative offset, -ss follows both inputs, so FFmpeg treats it as an output option
        // and drops the start of the mixed result.
        if (nMS < 0)
        {
            arguments = arguments +
                " -ss " + strTime +
                " -filter_complex amix=inputs=2:duration=first:dropout_transition=2" +
                " \"" + mergeFile + "\"";
        }
        else
        {
            // For a zero or positive offset, -ss comes before the voice input, so FFmpeg seeks
            // into voice2.wav and the voice starts earlier against the backing.
            arguments = "-y" +
                " -i \"" + inFile + "\"" +
                " -ss " + strTime +
                " -i \"" + voice2File + "\"";
            // amix with duration=first keeps the length of the backing track; dropout_transition
            // gives the seconds over which volume is renormalized when an input ends.
            arguments = arguments +
                " -filter_complex amix=inputs=2:duration=first:dropout_transition=2" +
                " \"" + mergeFile + "\"";
        }

        UtilFuncs.FFmpegExecute(arguments);
    }

    /// <summary>
    /// Writes Out as In scaled by the gain for index nVol: 0–4 map to 0.1–0.9, 5 to 1.0 and 6–10 to
    /// 2.0–4.0, and any other index keeps 1.0.
    /// </summary>
    async void gainAudio(String In, String Out, int nVol)
    {
        //볼륨 0.1 ~ 4.0 , 1.0 이 1배
        String strVol = "1.0";

        switch (nVol)
        {
            case 0:
                strVol = "0.1";
                break;
            case 1:
                strVol = "0.3";
                break;
            case 2:
                strVol = "0.5";
                break;
            case 3:
                strVol = "0.7";
                break;
            case 4:
                strVol = "0.9";
                break;
            case 5:
                strVol = "1.0";
                break;
            case 6:
                strVol = "2.0";
                break;
            case 7:
                strVol = "2.5";
                break;
            case 8:
                strVol = "3.0";
                break;
            case 9:
                strVol = "3.5";
                break;
            case 10:
                strVol = "4.0";
                break;
            default:
                break;
        }

        UtilFuncs.FFmpegExecute("-y -i \"" + In + "\"" +
            " -filter:a \"volume=" + strVol + "\"" +
            " \"" + Out + "\"");
    }

    private void mediaElement_MediaOpened(object sender, EventArgs e)
    {
    }

    private void mediaElement_MediaEnded(object sender, EventArgs e)
    {
    }

    private void mediaElement_StateChanged(object sender, CommunityToolkit.Maui.Core.Primitives.MediaStateChangedEventArgs e)
    {
        MauiProgram.logger.Info("Media State Changed. Old State: {PreviousState}, New State: {NewState}", e.PreviousState, e.NewState);
    }

    private void mediaElement_PositionChanged(object sender, CommunityToolkit.Maui.Core.Primitives.MediaPositionChangedEventArgs e)
    {
        // The preview slider is a seek bar in seconds; its maximum comes from the media duration
        // below.
        this.sliderPreviewVol.Value = e.Position.TotalSeconds;
    }

    private void mediaElement_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == MediaElement.DurationProperty.PropertyName)
        {
            MauiProgram.logger.Info("Duration: {newDuration}", mediaElement.Duration);
            sliderPreviewVol.Maximum = mediaElement.Duration.TotalSeconds;
        }
    }

    private void sliderPreviewVol_DragStarted(object sender, EventArgs e)
    {
        // Pausing stops position updates from resetting the slider while it is being dragged.
        this.mediaElement.Pause();
    }

    private void sliderPreviewVol_DragCompleted(object sender, EventArgs e)
    {
        ArgumentNullException.ThrowIfNull(sender);

        var val = ((Slider)sender).Value;

        // Seeks to where the thumb was released, then resumes playback.
        this.mediaElement.SeekTo(TimeSpan.FromSeconds(val));
        this.mediaElement.Play();
    }

    private void btnEffect1_Tapped(object sender, TappedEventArgs e)
    {

    }
}
