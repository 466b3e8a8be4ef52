/*
 * Test page for the player view on Windows. It takes the MainPlayerViewModel from the service
 * provider as its binding context, gives it the camera view and the hidden lyric label, and sets
 * its flags from buttons to step through the pre-play, countdown, lyric and score states. Other
 * buttons change the page width inside its parent Grid, switching between 432 and the grid width
 * minus 430. The mini-player and full-screen buttons open a second window through MauiProgram,
 * minimize the main WinUI AppWindow, and restore it when that second window is destroyed.
 */
using AudioWrapper;
using Camera.MAUI;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using LitJson;
using Microsoft.Graphics.Canvas.Interop;
using Microsoft.Maui.Controls.Compatibility.Platform.UWP;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Handlers;
using Microsoft.UI.Windowing;
using Microsoft.VisualBasic;
using Mopups.Services;
using Newtonsoft.Json.Linq;
using Syncfusion.Maui.Popup;
using System.Text.Json;
using ObreTo.Models;
using ObreTo.ViewModels;
using ObreTo.Views.Converters;
using Window = Microsoft.Maui.Controls.Window;

namespace ObreTo.Views.Test;

public partial class PlayerViewTestPage : ContentPage
{
    private MainViewModel _mainviewModel;
    private MainPlayerViewModel _mainPlayerViewModel;
    private int run;
    /// <summary>
    /// Camera index read from the SELECTED_CAMERA setting when the page loads; it defaults to 0
    /// when the setting is absent.
    /// </summary>
    private int selCamera;
    private Services.SettingService settingService;

    public PlayerViewTestPage()
    {
        InitializeComponent();

        // The same view model instance serves both the XAML bindings and the code-behind, so flags
        // set below show up directly in the bound UI.
        BindingContext = _mainPlayerViewModel = MauiProgram._serviceProvider.GetRequiredService<MainPlayerViewModel>();

        // Subscribed before Loaded turns on AutoStartPreview, so the camera and microphone are
        // chosen as soon as the device list arrives.
        cameraView.CamerasLoaded += CameraView_CamerasLoaded;
        
        _mainPlayerViewModel.cameraView = cameraView;

        this.Loaded += PlayerView_Loaded;
    }

    /// <summary>
    /// When true, the setter hides both width buttons and the window controls. When false, it shows
    /// only the window controls and leaves the width buttons in their current state.
    /// </summary>
    public bool IsPlayerMode 
    {
        get => (bool)GetValue(IsPlayerModeProperty);
        set
        {
            if (value == true)
            {                
                btnPlayerExtend.IsVisible = false;
                btnPlayerReduce.IsVisible = false;
                this.WindowControls.IsVisible = false;
            }
            else
            {
                this.WindowControls.IsVisible = true;                
            }
            // SetValue runs after the visibility changes. The propertyChanged callback calls this
            // setter again with the same value, and the value is then unchanged, so the calls do
            // not loop.
            SetValue(IsPlayerModeProperty, value);
        }
    }

    public static readonly BindableProperty IsPlayerModeProperty =
        BindableProperty.Create(
            "IsPlayerMode",
            typeof(bool),
            typeof(PlayerView),
            false,
            propertyChanged: (bindable, oldValue, newValue) => ((PlayerViewTestPage)bindable).IsPlayerMode = (bool)newValue); // 바인딩으로 바뀐 값도 위 표시 처리를 거친다

    private async void PlayerView_Loaded(object sender, EventArgs e)
    {
        // Only a height strictly between 300 and 450 changes the width. For example, a height of
        // 400 sets WidthRequest to 540, while a height of 450 leaves it as it is.
        if(this.Height > 300 && this.Height < 450)
        {
            this.WidthRequest = 540;
        }
        _mainPlayerViewModel.HiddenLyricLabel = LyricHidden;
        settingService = MauiProgram._serviceProvider.GetRequiredService<Services.SettingService>();

        selCamera = await settingService.Get<int>("SELECTED_CAMERA", 0);
        // Preview auto-start is enabled only after the setting read has been awaited.
        cameraView.AutoStartPreview = true;
    }

    private void CameraView_CamerasLoaded(object sender, EventArgs e)
    {
        if (cameraView != null)
        {
            // The first camera is used, and the first microphone only when a camera exists. With
            // no cameras, neither is set.
            if (cameraView.Cameras.Count > 0)
            {
                cameraView.Camera = cameraView.Cameras[0];
                if (cameraView.Microphones.Count > 0)
                    cameraView.Microphone = cameraView.Microphones[0];
            }
        }
    }
    private void btnClose_Clicked(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Toggles between a collapsed width and an expanded width, and does nothing unless the
    /// grandparent is a Grid. An unset WidthRequest is -1, so the first click expands. For example,
    /// a grid 1600 wide gives 1600 - 430 = 1170.
    /// </summary>
    private void btnPlayerExtend_Clicked(object sender, EventArgs e)
    {
        if (this.Parent.Parent is Grid)
        {
            if (this.WidthRequest > 432.0)
            {
                this.WidthRequest = 432.0;
                btnPlayerExtend.IsVisible = true;
                btnPlayerReduce.IsVisible = false;
            }
            else
            {
                double width = (this.Parent.Parent as Grid).Width;
                this.WidthRequest = width - 430.0;
                btnPlayerExtend.IsVisible = false;
                btnPlayerReduce.IsVisible = true;
            }
        }
    }
    /// <summary>
    /// Stored at page level so that the Destroying handlers of the mini and full-screen windows can
    /// restore the main window later.
    /// </summary>
    private Page currentMainPage { get; set; }

    private AppWindow mainWindow { get; set; }

    private void btnMinSize_Clicked(object sender, EventArgs e)
    {
        var window = GetParentWindow(this);

        if (window == null) return;

        var miniPlayer = MauiProgram.OpenMiniPlayerWindow();
        // The handler reads mainWindow only when it fires, so it uses the value assigned a few
        // lines below, not the value the field holds now.
        miniPlayer.Destroying += (s,ep)=>{
			if(this.mainWindow.Presenter is OverlappedPresenter presenter)
			{
				presenter.Restore();
			}
		};
        
        var nativeWindow = window.Handler.PlatformView;
        // The MAUI Window's platform view is converted to a WinUI AppWindow so that its
        // OverlappedPresenter can minimize it.
        mainWindow = this.GetAppWindow((nativeWindow as Microsoft.Maui.MauiWinUIWindow));

        if (this.mainWindow.Presenter is OverlappedPresenter mainPresenter)
        {
            mainPresenter.Minimize();
        }
    }

    private void btnFullScreen_Clicked(object sender, EventArgs e)
    {
        var orgWindow = GetParentWindow(this);
        if (orgWindow == null) return;

        var maxWindow = MauiProgram.OpenMaxPlayerWindow();
        // The new window is maximized only when its AppWindow resolves and uses an overlapped
        // presenter.
        var appWindow = ObreTo.WinUI.WindowHelpers.GetActiveAppWindow(maxWindow);
        if(appWindow != null)
        {
            if(appWindow.Presenter is OverlappedPresenter presenter)
            {
                presenter.Maximize();
            }
        }

        maxWindow.Destroying += (s, ep) => {
            if (this.mainWindow.Presenter is OverlappedPresenter presenter)
            {
                presenter.Restore();
            }
        };

        var nativeWindow = orgWindow.Handler.PlatformView;
        // Overwrites the shared field. Whichever window closes last restores the window held here
        // at that moment.
        this.mainWindow = this.GetAppWindow((nativeWindow as Microsoft.Maui.MauiWinUIWindow));

        if (this.mainWindow.Presenter is OverlappedPresenter mainPresenter)
        {
            mainPresenter.Minimize();
        }
    }

    private void SetMaximize()
    {
        var window = GetParentWindow(this);

        if (window != null)
        {
            var nativeWindow = window.Handler.PlatformView;
            // Uses a local variable, so the mainWindow field is left unchanged.
            var mainWindow = this.GetAppWindow((nativeWindow as Microsoft.Maui.MauiWinUIWindow));
            if (mainWindow.Presenter is OverlappedPresenter mainPresenter)
            {
                mainPresenter.Maximize();
            }
        }
    }

    /// <summary>
    /// Walks up the Parent chain to the nearest Window. When it reaches the top without finding
    /// one, it throws instead of returning null.
    /// </summary>
    public Window GetParentWindow(Element control)
    { 
        Element current = control;

        while (current != null)
        {
            if (current is Window window)
            {
                return window;
            }
            current = current.Parent;
        }
        throw new InvalidOperationException("Current Control is not attached to any Window object.");
    }

    private AppWindow GetAppWindow(Microsoft.Maui.MauiWinUIWindow window)
    {
        // Bridges WinUI to the Windowing API: the HWND gives a WindowId, and the WindowId gives
        // the AppWindow.
        nint hWnd = WinRT.Interop.WindowNative.GetWindowHandle(window);
        var windowId = Microsoft.UI.Win32Interop.GetWindowIdFromWindow(hWnd);
        return Microsoft.UI.Windowing.AppWindow.GetFromWindowId(windowId);
    }

    public Point CurrentPosition { get; private set; }

    private void Setting_PointerEntered(object sender, PointerEventArgs e)
    {
        // The position is taken relative to the MainPage. When it is null, CurrentPosition keeps
        // its previous value, and the tip is still shown.
        var position = e.GetPosition(Application.Current.MainPage);
        if (position != null)
        {
            this.CurrentPosition = position.Value;

        }
        this.showTip(true);
    }

    private void showTip(bool visible)
    {
        this.TipCtrl.IsVisible = visible;
    }

    private void Setting_PointerExited(object sender, PointerEventArgs e)
    {
        this.showTip(false);
    }

    private void Setting_PointerMoved(object sender, PointerEventArgs e)
    {
    }

    private void ContentView_Loaded(object sender, EventArgs e)
    {
        // Resets the page to the collapsed-button state, matching the first extend click.
        this.btnPlayerExtend.IsVisible = true;
        this.btnPlayerReduce.IsVisible = false;

        // 너비를 조절해서 플레이어 창위치 조절.
        if (this.Parent != null && this.Parent.Parent != null && this.Parent.Parent is Grid)
        {
            var parent = this.Parent.Parent as Grid;
            // Only an expanded page follows grid resizes and keeps the 430 gap. A collapsed page
            // stays at 432.
            parent.SizeChanged += (s, e) => {
                if (this.WidthRequest > 432.0)
                {
                    var width = parent.Width;
                    this.WidthRequest = width - 430.0;
                }
            };
        }        
    }

    private void btnSetting_Clicked(object sender, EventArgs e)
    {
        UtilFuncs.ShowPlayerSettingPopup();
    }

    private void BorderVolume_PointerEntered(object sender, PointerEventArgs e)
    {
        this.sliderVolume.IsVisible = true;
        this.btnVolumeDown.IsVisible = true;
    }

    private void BorderVolume_PointerExited(object sender, PointerEventArgs e)
    {
        this.sliderVolume.IsVisible = false;
        this.btnVolumeDown.IsVisible = false;
    }

    private void ContentView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
    }

    private void Autotune_PointerExited(object sender, PointerEventArgs e)
    {
    }

    private void Autotune_PointerPressed(object sender, PointerEventArgs e)
    {
    }

    private void sliderVolume_DragCompleted(object sender, EventArgs e)
    {
        // The volume is sent once, when dragging finishes, not on every slider value change. The
        // double value is cast to float.
        _mainPlayerViewModel.SetAudioVolume((float)sliderVolume.Value);
    }

    private void btn_autotune_Pressed(object sender, EventArgs e)
    {
        // The image swaps only while the button is held; Released restores the normal image.
        btn_autotune.Source = "btn_autotune_lock.png";
    }

    private void btn_autotune_Released(object sender, EventArgs e)
    {
        btn_autotune.Source = "btn_autotune.png";
    }

    private void btn_autotune_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {

    }

    private void LyricsList_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "SelectedItem")
        {
            // Centers the selected lyric using CurrentItem, with animation, each time SelectedItem
            // changes.
            if (LyricsList.CurrentItem != null)
            {
                LyricsList.ScrollTo(LyricsList.CurrentItem, Microsoft.Maui.Controls.ScrollToPosition.Center, animated: true);
            }
        }
    }

    private void initTest()
    {
        // Fills a fixed sample song and makes it the view model's current song for the pre-play
        // screen.
        SongInfoBase testSong = new SongInfoBase();

        testSong.Ago = null;
        testSong.Basekey = "F";
        testSong.Com = "박재정,박현중";
        testSong.CommingDate = null;
        testSong.Flag = "";
        testSong.FsYn = FsYn.N;
        testSong.Gender = 1;
        testSong.Mr = FsYn.Y;
        testSong.MrPro = "83490_3";
        testSong.Orgkey = "F";
        testSong.Pitch = 0;
        testSong.Pro = 83490;
        testSong.Selected = false;
        testSong.Song = "박재정";
        testSong.Tempo = 0;
        testSong.Title = "헤어지자말해요";
        testSong.TransformYn = FsYn.N;
        testSong.Word = "박재정";

        _mainPlayerViewModel.SongInfoNow = testSong;
    }

    private void ShowCamera_Clicked(object sender, EventArgs e)
    {
        // The message is only informational. The recording flag is toggled whether or not playback
        // is active.
        if (_mainPlayerViewModel.IsNowPlaying ==false)
        {
            UtilFuncs.MessageBox("재생상태에서 카메라뷰 활성화됨.");
        }

        _mainPlayerViewModel.IsRecordVideo = !_mainPlayerViewModel.IsRecordVideo;
    }

    private void ShowPrePlay_Clicked(object sender, EventArgs e)
    {
        // Loads the sample song, then clears both the playing and the score flags to show the
        // state before playback.
        initTest();

        _mainPlayerViewModel.IsNowPlaying = false;
        _mainPlayerViewModel.IsSetScore = false;
    }

    private void ShowPlayStart_Clicked(object sender, EventArgs e)
    {
        _mainPlayerViewModel.IsNowPlaying = true;
        // Playback starts in the before-lyric state. The countdown and lyric buttons move it on
        // from there.
        _mainPlayerViewModel.IsBeforeLyric = true;
    }

    private void ShowCompo_Clicked(object sender, EventArgs e)
    {
        if (_mainPlayerViewModel.IsNowPlaying == false)
        {
            UtilFuncs.MessageBox("재생상태에서 작사/작곡 가능.");
        }

        // Only warns when not playing, and sets the flag anyway.
        _mainPlayerViewModel.IsBeforeLyric = true;
    }

    private void ShowCountDown_Clicked(object sender, EventArgs e)
    {
        if (_mainPlayerViewModel.IsNowPlaying == false)
        {
            UtilFuncs.MessageBox("재생상태에서 카운트다운 가능.");
        }

        // Leaves the before-lyric state, turns on the first countdown, and fills two sample lyric
        // lines.
        _mainPlayerViewModel.IsBeforeLyric = false;
        _mainPlayerViewModel.IsCountDown1 = true;
        _mainPlayerViewModel.LyricLine1 = "가사 첫줄....잘뵈나.ㅎㅎㅎㅎ";
        _mainPlayerViewModel.LyricLine2 = "가사 두번째줄....잘뵈나.ㅎㅎㅎㅎ";
    }

    private void ShowLyric_Clicked(object sender, EventArgs e)
    {
        if (_mainPlayerViewModel.IsNowPlaying == false)
        {
            UtilFuncs.MessageBox("재생상태에서 가사 가능.");
        }

        // Turns the countdown off and replaces the first line, so the lyric display can be checked
        // after the countdown.
        _mainPlayerViewModel.IsCountDown1 = false;
        _mainPlayerViewModel.LyricLine1 = "카운트 다운 끝나고 가사보기";
        _mainPlayerViewModel.LyricLine2 = "가사 두번째줄....잘뵈나.ㅎㅎㅎㅎ";
    }

    private void ShowScore_Clicked(object sender, EventArgs e)
    {
        // Playback is stopped before the score flag is set, so the score view appears in a
        // non-playing state.
        _mainPlayerViewModel.IsNowPlaying = false;
        _mainPlayerViewModel.IsSetScore = true;
    }
}
