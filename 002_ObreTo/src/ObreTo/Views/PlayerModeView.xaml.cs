/*
 * Code-behind for a lyric player panel on Windows. It binds to a MainPlayerViewModel taken from
 * MauiProgram's service provider and switches lyric label styles, font sizes and paddings between
 * normal, mini and max layouts. It opens separate mini and max player windows through MauiProgram,
 * keeps them in MauiProgram's static window fields, and restores the normal layout when one of
 * them is destroyed. On load it reads the saved camera index and then picks a camera and
 * microphone, enabling or disabling the record switches. The rest handles width toggling inside a
 * parent Grid, tooltips, volume, autotune and lyric-list scrolling.
 */
using Camera.MAUI;
using CommunityToolkit.Maui.Views;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using MvvmHelpers;
using Newtonsoft.Json.Linq;
using NLog;
using System.Text.Json;
using ObreTo.Models;
using ObreTo.Services;
using ObreTo.ViewModels;
using Windows.Media.Playback;
using Point = Microsoft.Maui.Graphics.Point;
using ObreTo.WinUI;
using ObreTo.Converters;

namespace ObreTo.Views;

/// <summary>
/// PlayerModeView Class
/// </summary>
public partial class PlayerModeView : ContentView
{
    /// <summary>
    /// get,set IsPlayerMode Property
    /// </summary>
    public static readonly BindableProperty IsPlayerModeProperty = BindableProperty.Create("IsPlayerMode", typeof(bool), typeof(PlayerView), false, BindingMode.TwoWay,
        propertyChanged: (bindable, oldValue, newValue) => ((PlayerModeView)bindable).IsPlayerMode = (bool)newValue); // 바인딩으로 바뀐 값도 아래 표시 처리를 거친다
    /// <summary>
    /// The setter is also reached from the propertyChanged callback. SetValue with an equal value
    /// raises no further change, so the callback and this setter do not loop. True hides the
    /// extend, reduce and window-control buttons; false shows only the window controls and leaves
    /// the extend and reduce buttons in whatever state they were in.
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
                WindowControls.IsVisible = false;
            }
            else
            {
                WindowControls.IsVisible = true;
            }
            SetValue(IsPlayerModeProperty, value);
        }
    }

    MainViewModel _mainviewModel;
    MainPlayerViewModel _mainPlayerViewModel;

    int run = 0;
    /// <summary>
    /// Index into cameraView.Cameras, read from the SELECTED_CAMERA setting in PlayerView_Loaded.
    /// It stays 0 until that read completes, so an earlier camera check picks the first camera.
    /// </summary>
    int selCamera = 0;
    SettingService settingService;
    
    /// <summary>
    /// PlayerModeView Constructor
    /// </summary>
	public PlayerModeView()
	{
		InitializeComponent();
        // The same view model instance is both the XAML binding context and the object every
        // handler here calls, so bindings and code-behind share one state.
        this.BindingContext = _mainPlayerViewModel = MauiProgram._serviceProvider.GetRequiredService<MainPlayerViewModel>();
        // Subscribed in the constructor so a camera list that arrives before or after Loaded still
        // triggers CheckCameraMic.
        cameraView.CamerasLoaded += CameraView_CamerasLoaded;
        this.Loaded += PlayerView_Loaded;
    }

    /// <summary>
    /// PlayerView_Loaded
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void PlayerView_Loaded(object? sender, EventArgs e)
    {
        // Both comparisons are always evaluated with the non-short-circuit &, which is harmless
        // for plain bools. For example, a height of 400 gives a width of 540, while a height of
        // exactly 300 or 450 leaves the width unchanged.
        if (this.Height > 300 & this.Height < 450)
        {
            this.WidthRequest = 540;
        }

        // Font sizes are reset to the normal 24 before ResetFullLyrics, so the rebuilt full-lyric
        // view uses the normal size.
        foreach (FullLyricLine line in _mainPlayerViewModel.FullLyricsCollection)
            line.FontSize = 24;
        _mainPlayerViewModel.ResetFullLyrics();

        // The view model gets a reference to the hidden lyric label first, and ChangeLabel is then
        // called on that same label.
        _mainPlayerViewModel.HiddenLyricLabel = LyricHidden;

        _mainPlayerViewModel.ChangeLabel(LyricHidden);

        settingService = MauiProgram._serviceProvider.GetRequiredService<SettingService>();
        // The await yields here, so a CamerasLoaded event can run CheckCameraMic with the old
        // index before this assignment. The check on the next line runs again with the saved
        // index.
        selCamera = await settingService.Get<int>("SELECTED_CAMERA", 0);
        CheckCameraMic();

        // Preview auto-start is turned on only after a camera has had the chance to be chosen by
        // the check above.
        cameraView.AutoStartPreview = true;
    }

    /// <summary>
    /// 카메라 로딩됐을때 이벤트
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CameraView_CamerasLoaded(object? sender, EventArgs e)
    {
        CheckCameraMic();
    }

    private void btnClose_Clicked(object? sender, EventArgs e)
    {
        
    }

    /// <summary>
    /// 사이즈 확장
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnPlayerExtend_Clicked(object? sender, EventArgs e)
    {
        // Width toggling only applies when the grandparent is a Grid; otherwise the click does
        // nothing.
        if (this.Parent.Parent is Grid)
        {
            // A width above 432 counts as expanded, so this branch collapses back to 432 and shows
            // the extend button again.
            if(this.WidthRequest > 432)
            {
                this.WidthRequest = 432;
                btnPlayerExtend.IsVisible = true;
                btnPlayerReduce.IsVisible = false;
            }
            else
            {
                // The expanded width is the parent grid width minus 430. For example, a 1600-wide
                // grid gives 1170. The SizeChanged handler added in ContentView_Loaded keeps this
                // in step when the grid resizes.
                var pWidth = (this.Parent.Parent as Grid).Width;
                this.WidthRequest = pWidth - 430;
                this.HorizontalOptions = LayoutOptions.Center;
                // The two assignments run back to back, so only End is in effect afterwards.
                this.HorizontalOptions = LayoutOptions.End;

                btnPlayerExtend.IsVisible = false;
                btnPlayerReduce.IsVisible = true;
            }   
        }
    }

    /// <summary>
    /// Normal UI State
    /// </summary>
    public void SetNormalUI()
    {
        // Normal layout uses 24-point full lyrics, the normal label styles and a 145 bottom
        // padding. Unlike SetMiniUI it does not change IsFullMode or the height of Lyric1Grid.
        foreach (FullLyricLine line in _mainPlayerViewModel.FullLyricsCollection)
            line.FontSize = 24;
        _mainPlayerViewModel.ResetFullLyrics();

        LyricHidden.SetDynamicResource(VisualElement.StyleProperty, "LyricNormalLabel");
        _mainPlayerViewModel.HiddenLyricLabel = LyricHidden;
        _mainPlayerViewModel.ChangeLabel(LyricHidden);

        Lyric1.SetDynamicResource(VisualElement.StyleProperty, "LyricNormalLabel");
        Lyric2.SetDynamicResource(VisualElement.StyleProperty, "LyricNormalLabel");
        RunLyric1.SetDynamicResource(VisualElement.StyleProperty, "LyricNormalLabel");
        RunLyric2.SetDynamicResource(VisualElement.StyleProperty, "LyricNormalLabel");
        Lyric1Pronounce.SetDynamicResource(VisualElement.StyleProperty, "LyricPronounNormalLabel");
        Lyric2Pronounce.SetDynamicResource(VisualElement.StyleProperty, "LyricPronounNormalLabel");

        LyricSongLabel.FontSize = 24;
        LyricTitleLabel.FontSize = 30;
        ComLabel.FontSize = 30;
        WordLabel.FontSize = 30;

        PlayCtrlPart.Padding = new Thickness(20, 0, 20, 0);
        PlayerViewMainBorder.Padding = new Thickness(0, 0, 0, 145);
    }

    /// <summary>
    /// Mini UI State
    /// </summary>
    public void SetMiniUI()
    {
        // Same styling as SetNormalUI, but it also clears IsFullMode and fixes Lyric1Grid at 200
        // high.
        _mainPlayerViewModel.IsFullMode = false;
        foreach (FullLyricLine line in _mainPlayerViewModel.FullLyricsCollection)
            line.FontSize = 24;
        _mainPlayerViewModel.ResetFullLyrics();

        LyricHidden.SetDynamicResource(VisualElement.StyleProperty, "LyricNormalLabel");
        _mainPlayerViewModel.HiddenLyricLabel = LyricHidden;
        _mainPlayerViewModel.ChangeLabel(LyricHidden);

        Lyric1.SetDynamicResource(VisualElement.StyleProperty, "LyricNormalLabel");
        Lyric2.SetDynamicResource(VisualElement.StyleProperty, "LyricNormalLabel");
        RunLyric1.SetDynamicResource(VisualElement.StyleProperty, "LyricNormalLabel");
        RunLyric2.SetDynamicResource(VisualElement.StyleProperty, "LyricNormalLabel");
        Lyric1Pronounce.SetDynamicResource(VisualElement.StyleProperty, "LyricPronounNormalLabel");
        Lyric2Pronounce.SetDynamicResource(VisualElement.StyleProperty, "LyricPronounNormalLabel");

        LyricSongLabel.FontSize = 24;
        LyricTitleLabel.FontSize = 30;
        ComLabel.FontSize = 30;
        WordLabel.FontSize = 30;

        PlayCtrlPart.Padding = new Thickness(20, 0, 20, 0);
        PlayerViewMainBorder.Padding = new Thickness(0, 0, 0, 145);
        Lyric1Grid.HeightRequest = 200;
    }

    /// <summary>
    /// Max UI State
    /// </summary>
    public void SetMaxUI()
    {
        // Max layout sets IsFullMode and uses larger sizes: 42 for full lyrics and the song label,
        // 50 for the title and the two labels, 20 padding all round, 195 bottom padding and a
        // 460-high Lyric1Grid.
        _mainPlayerViewModel.IsFullMode = true;
        foreach (FullLyricLine line in _mainPlayerViewModel.FullLyricsCollection)
            line.FontSize = 42;
        _mainPlayerViewModel.ResetFullLyrics();

        LyricHidden.SetDynamicResource(VisualElement.StyleProperty, "LyricMaxLabel");
        _mainPlayerViewModel.HiddenLyricLabel = LyricHidden;
        _mainPlayerViewModel.ChangeLabel(LyricHidden);

        Lyric1.SetDynamicResource(VisualElement.StyleProperty, "LyricMaxLabel");
        Lyric2.SetDynamicResource(VisualElement.StyleProperty, "LyricMaxLabel");
        RunLyric1.SetDynamicResource(VisualElement.StyleProperty, "LyricMaxLabel");
        RunLyric2.SetDynamicResource(VisualElement.StyleProperty, "LyricMaxLabel");
        Lyric1Pronounce.SetDynamicResource(VisualElement.StyleProperty, "LyricPronounMaxLabel");
        Lyric2Pronounce.SetDynamicResource(VisualElement.StyleProperty, "LyricPronounMaxLabel");

        LyricSongLabel.FontSize = 42;
        LyricTitleLabel.FontSize = 50;
        ComLabel.FontSize = 50;
        WordLabel.FontSize = 50;

        PlayCtrlPart.Padding = new Thickness(20);
        PlayerViewMainBorder.Padding = new Thickness(0, 0, 0, 195);
        Lyric1Grid.HeightRequest = 460;
    }

    Page currentMainPage { get; set; }

    /// <summary>
    /// 미니창 닫가 이벤트
    /// </summary>
    void WindowPlayer_Destroying(object? sender, EventArgs e)
    {
        // Handler for both the mini and the max window's Destroying event. It restyles the lyrics,
        // then SetNormalUI repeats that restyle and resets the other sizes. It also clears both
        // mode flags and restores row 2 to the 224 height that btnMinSize_Clicked shrank to 154.
        foreach (FullLyricLine line in _mainPlayerViewModel.FullLyricsCollection)
            line.FontSize = 24;
        _mainPlayerViewModel.ResetFullLyrics();

        LyricHidden.SetDynamicResource(VisualElement.StyleProperty, "LyricNormalLabel");
        _mainPlayerViewModel.HiddenLyricLabel = LyricHidden;
        _mainPlayerViewModel.ChangeLabel(LyricHidden);

        SetNormalUI();
        _mainPlayerViewModel.IsMiniMode = false;
        _mainPlayerViewModel.IsFullMode = false;

        PlayerGrid.RowDefinitions[2] = new RowDefinition() { Height = new GridLength(224) };
        // Both static references are cleared so later close calls in WinMain_Resumed and
        // NextPlay_Clicked skip windows that are already gone.
        MauiProgram._playerMinWindow = null;
        MauiProgram._playerMaxWindow = null;
    }

    /// <summary>
    /// 미니UI창 열기
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnMinSize_Clicked(object sender, EventArgs e)
    {
        // The new window replaces any reference already held in _playerMinWindow. Its Destroying
        // event is wired to restore this view when it closes.
        MauiProgram._playerMinWindow = MauiProgram.OpenMiniPlayerWindow();
        MauiProgram._playerMinWindow.Destroying += WindowPlayer_Destroying;
        PlayerGrid.RowDefinitions[2] = new RowDefinition() { Height = new GridLength(154) };
        _mainPlayerViewModel.IsMiniMode = true;

    }

    /// <summary>
    /// 최대UI창 열기
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnFullScreen_Clicked(object sender, EventArgs e)
    {
        // The max window gets the same Destroying cleanup. IsFullMode is not set here; SetMaxUI
        // sets it.
        MauiProgram._playerMaxWindow = MauiProgram.OpenMaxPlayerWindow();
        MauiProgram._playerMaxWindow.Destroying += WindowPlayer_Destroying;
        // The window is maximized only if a native AppWindow is found and its presenter is an
        // OverlappedPresenter; otherwise it keeps its default size.
        var nativeWindow = MauiProgram._playerMaxWindow.GetActiveAppWindow();
        if (nativeWindow != null)
        {
            if (nativeWindow.Presenter is OverlappedPresenter presenter)
            {
                presenter.Maximize();
            }
        }
    }

    void MinimizeMainWindow()
    {
        // GetParentWindow throws when the view is not attached to a Window, so reaching the next
        // line means a window was found.
        var window = GetParentWindow(this);
        if (window == null) return;
        var nativeWindow = window.Handler.PlatformView;
        var appwindow = GetAppWindow((nativeWindow as MauiWinUIWindow));

        window.Activated += WinMain_Activated;
        window.Resumed += WinMain_Resumed;
        // Minimizing only happens when the app window uses an OverlappedPresenter.
        if (appwindow.Presenter is OverlappedPresenter presenter)
        {
            presenter.Minimize();
        }
    }

    /// <summary>
    /// When the main window resumes, any open mini or max player window is closed. Closing it
    /// raises its Destroying handler, which resets the layout.
    /// </summary>
    private void WinMain_Resumed(object sender, EventArgs e)
    {
        if (MauiProgram._playerMinWindow != null)
            Application.Current.CloseWindow(MauiProgram._playerMinWindow);
        if (MauiProgram._playerMaxWindow != null)
            Application.Current.CloseWindow(MauiProgram._playerMaxWindow);
    }

    private void WinMain_Activated(object? sender, EventArgs e)
    {
      
    }

    /// <summary>
    /// Maximizes the window hosting this view through its native AppWindow, and does nothing if the
    /// presenter is not an OverlappedPresenter.
    /// </summary>
    void SetMaximize()
    {
        var window = GetParentWindow(this);
        if (window != null)
        {
            var nativeWindow = window.Handler.PlatformView;
            var appwindow = GetAppWindow((nativeWindow as MauiWinUIWindow));

            if (appwindow.Presenter is OverlappedPresenter presenter)
            {
                presenter.Maximize();
            }
        }
    }

    /// <summary>
    /// 현재 Control 의 Parent 윈도우 가져오기
    /// </summary>
    /// <param name="control"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public Window GetParentWindow(Element control)
    {
        // Walks up the Parent chain until it reaches a Window. A detached control ends the walk at
        // null and causes the exception below instead of a null return.
        while (control != null)
        {
            if (control is Window window)
                return window;
            control = control.Parent;
        }
        throw new InvalidOperationException("Current Control is not attached to any Window object.");
    }

    /// <summary>
    /// AppWindow 리턴하기
    /// </summary>
    /// <param name="window"></param>
    /// <returns></returns>
    AppWindow GetAppWindow(MauiWinUIWindow window)
    {
        // Converts the WinUI window to its native handle, then to a WindowId, and looks up the
        // AppWindow that exposes the presenter used for minimizing and maximizing.
        var handle = WinRT.Interop.WindowNative.GetWindowHandle(window);
        var id = Microsoft.UI.Win32Interop.GetWindowIdFromWindow(handle);
        return AppWindow.GetFromWindowId(id);
    }

    /// <summary>
    /// 마우스 위치 조정
    /// </summary>
    public Point CurrentPosition { get; private set; }

    /// <summary>
    /// 툴팁 마우스 위치 체크
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Setting_PointerEntered(object sender, Microsoft.Maui.Controls.PointerEventArgs e)
    {
        // The position is measured relative to the main page and is stored only when the platform
        // supplies one. The tooltip is shown either way.
        var position = e.GetPosition(Application.Current.MainPage);
        if (position.HasValue)
            CurrentPosition = position.Value;
        showTip(true);
    }

    /// <summary>
    /// 툴팁 show, hide
    /// </summary>
    /// <param name="visible"></param>
    private void showTip(bool visible)
    {
        TipCtrl.IsVisible = visible;
    }

    /// <summary>
    /// 툴팁 감추기
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Setting_PointerExited(object sender, Microsoft.Maui.Controls.PointerEventArgs e)
    {
        showTip(false);
    }

    /// <summary>
    /// 툴팁 커서 이동 이벤트
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Setting_PointerMoved(object sender, Microsoft.Maui.Controls.PointerEventArgs e)
    {

    }

    /// <summary>
    /// 마이크, 카메라 상태 확인
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ContentView_Loaded(object sender, EventArgs e)
    {
        // Resets the panel to its collapsed button state every time the view loads.
        btnPlayerExtend.IsVisible = true;
        btnPlayerReduce.IsVisible = false;

        if (this.Parent is not null)
        {
            if (this.Parent.Parent is not null)
            {
                if (this.Parent.Parent is Grid)
                {
                    Grid parentLayout = (this.Parent.Parent as Grid);
                    // The resize handler only acts while the panel is expanded (wider than 432),
                    // keeping it at the grid width minus 430. For example, a grid resized to 1800
                    // gives 1370. A collapsed panel stays at 432.
                    parentLayout.SizeChanged += (s,e) =>
                    {
                        if(this.WidthRequest>432)
                        {
                            this.WidthRequest = parentLayout.Width - 430;
                        }
                    };
                }
            }
        }

        // A third call site for the camera check, alongside the constructor's CamerasLoaded
        // handler and PlayerView_Loaded.
        CheckCameraMic();
    }

    /// <summary>
    /// It can run several times, from CamerasLoaded, PlayerView_Loaded and ContentView_Loaded, and
    /// re-selects the devices each time. For example, a saved index of 2 with only two cameras
    /// falls back to index 0.
    /// </summary>
    private void CheckCameraMic()
    {
        if (cameraView != null && cameraView.Cameras.Count > 0)
        {
            // 설정에서 고른 카메라 (고른 것이 없거나 목록에 없으면 첫 카메라)
            cameraView.Camera = cameraView.Cameras[selCamera > 0 && selCamera < cameraView.Cameras.Count ? selCamera : 0];

            // The first microphone is always used. Without one, both voice and video recording are
            // disabled.
            if (cameraView.Microphones.Count > 0)
            {
                cameraView.Microphone = cameraView.Microphones[0];
            }
            else
            {
                switchRecordVoice.IsEnabled = false;
                switchRecordVideo.IsEnabled = false;
            }
        }
        else
        {
            // Without any camera only video recording is disabled; the voice switch keeps its
            // state.
            switchRecordVideo.IsEnabled = false;
        }
    }

    /// <summary>
    /// 옵센 Popup 열기
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void btnSetting_Clicked(object sender, EventArgs e)
    {
        // Walks up from the clicked control and shows the popup on the ContentPage ancestor it
        // finds. After the popup closes, the walk continues up to the root.
        SettingPlayPopup settingpopup = new SettingPlayPopup();
        if (sender is Element ctrl)
            while (ctrl is not null)
            {
                if (ctrl is ContentPage page)
                {
                    await page.ShowPopupAsync(settingpopup);
                }
                ctrl = ctrl.Parent;
            }
    }

    private void BorderVolume_PointerEntered(object sender, Microsoft.Maui.Controls.PointerEventArgs e)
    {
        // The volume slider and its button are visible only while the pointer is over the volume
        // border.
        sliderVolume.IsVisible = true;
        btnVolumeDown.IsVisible = true;
    }

    private void BorderVolume_PointerExited(object sender, Microsoft.Maui.Controls.PointerEventArgs e)
    {
        sliderVolume.IsVisible = false;
        btnVolumeDown.IsVisible = false;
    }

    private void ContentView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        
    }

    private void sliderVolume_DragCompleted(object sender, EventArgs e)
    {
        // The volume is pushed to the view model only when a drag finishes, not while the slider
        // moves. The value is narrowed from double to float, and GetAudioVolume is then called on
        // the view model.
        _mainPlayerViewModel.SetAudioVolume((float)sliderVolume.Value);
        _mainPlayerViewModel.GetAudioVolume();
    }

    /// <summary>
    /// AutoTune ON
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btn_autotune_Pressed(object sender, EventArgs e)
    {
        // Pressed and Released act as a momentary switch: autotune is on only while the button is
        // held. Users who are not paid only see the lock icon, and SetAutoTune is never called for
        // them.
        if (_mainPlayerViewModel.IsPaidUser)
        {
            btn_autotune.Source = "ic_autotune_on.png";
            _mainPlayerViewModel.SetAutoTune(true);
        }
        else
        {
            btn_autotune.Source = "ic_autotune_lock.png";
        }
    }

    /// <summary>
    /// AutoTune OFF
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btn_autotune_Released(object sender, EventArgs e)
    {
        if (_mainPlayerViewModel.IsPaidUser)
        {
            btn_autotune.Source = "ic_autotune_off.png";
            _mainPlayerViewModel.SetAutoTune(false);
        }
        else
        {
            btn_autotune.Source = "ic_autotune_lock.png";
        }

    }

    /// <summary>
    /// Toggle state used only by btn_autotune_Clicked. The Pressed and Released handlers change
    /// autotune without updating it.
    /// </summary>
    bool bAutoTune = false;

    /// <summary>
    /// AutoTune ON OFF
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btn_autotune_Clicked(object sender, EventArgs e)
    {
        // Each click by a paid user flips bAutoTune and sends the new state to the view model with
        // the matching icon. For example, from false the first click turns autotune on and the
        // second turns it off.
        if (_mainPlayerViewModel.IsPaidUser)
        {
            if (bAutoTune)
            {
                btn_autotune.Source = "ic_autotune_off.png";
                _mainPlayerViewModel.SetAutoTune(false);
                bAutoTune = false;
            }
            else
            {
                btn_autotune.Source = "ic_autotune_on.png";
                _mainPlayerViewModel.SetAutoTune(true);
                bAutoTune = true;
            }
        }
        else
        {
            btn_autotune.Source = "ic_autotune_lock.png";
        }
    }

    private void btn_autotune_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        
    }

    private void LyricsList_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // When the selection changes, the list's CurrentItem is scrolled to the centre with
        // animation. A null CurrentItem is skipped.
        if (e.PropertyName == "SelectedItem")
        {
            if (LyricsList.CurrentItem != null)
            {
                LyricsList.ScrollTo(LyricsList.CurrentItem, ScrollToPosition.Center, true);
            }
        }
    }

    private void CenterGrid_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// 멜로디 듣기
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MrPlay_Tapped(object sender, TappedEventArgs e)
    {
        // The MR play command only runs when the tapped sender is a HorizontalStackLayout that is
        // enabled.
        var ctrl = sender as HorizontalStackLayout;
        if (ctrl is not null)
            if (ctrl.IsEnabled)
                _mainPlayerViewModel.PlayCommand.Execute("MR");
    }

    /// <summary>
    /// 전채가사 클릭시 이벤트
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void FullLyric_Tap(object sender, TappedEventArgs e)
    {
        // The tap parameter is unboxed as the lyric line index, so a null or non-int parameter
        // throws here.
        _mainPlayerViewModel.SetTimeByLineIndex((int)e.Parameter);
    }

    private void NextPlay_Clicked(object sender, EventArgs e)
    {
        // Only a button whose text is 닫기 acts. It closes the mini or max window whose mode flag is
        // set and whose reference is still held; other button texts do nothing here.
        var ctrl = sender as Button;
        if (ctrl is not null)
            if (ctrl.Text.Equals("닫기"))
            {
                if (_mainPlayerViewModel.IsMiniMode && MauiProgram._playerMinWindow != null)
                    Application.Current.CloseWindow(MauiProgram._playerMinWindow);
                if (_mainPlayerViewModel.IsFullMode && MauiProgram._playerMaxWindow != null)
                    Application.Current.CloseWindow(MauiProgram._playerMaxWindow);
            }
    }
}
