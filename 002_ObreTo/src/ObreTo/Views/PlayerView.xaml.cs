using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Maui.Views;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;

using System.ComponentModel;
using ObreTo.ViewModels;
using ObreTo.Models;
using ObreTo.Extensions;
using ObreTo.Services;
using ObreTo.Common;
using Camera.MAUI;

using MauiApp = Microsoft.Maui.Controls.Application;
using Grid = Microsoft.Maui.Controls.Grid;
using Microsoft.UI.Xaml.Input;


namespace ObreTo.Views;
public partial class PlayerView : ContentView
{
    public static readonly BindableProperty IsPlayerModeProperty = BindableProperty.Create(
              propertyName: nameof(IsPlayerMode),
              returnType: typeof(bool),
              declaringType: typeof(PlayerView),
              defaultValue: false,
              defaultBindingMode: BindingMode.OneWay,
              propertyChanged: (bindable, oldValue, newValue) => ((PlayerView)bindable).IsPlayerMode = (bool)newValue); // 바인딩으로 바뀐 값도 아래 표시 처리를 거친다

    public bool IsPlayerMode
    {
        get => (bool)GetValue(IsPlayerModeProperty);
        set
        {
            if (value)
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

    private MainPlayerViewModel? _mainPlayerViewModel;
    int run = 0;
    int selCamera = 0;
    private SettingService settingService;

    public PlayerView()
    {
        InitializeComponent();
        BindingContext = _mainPlayerViewModel = MauiProgram._serviceProvider.GetRequiredService<MainPlayerViewModel>();
        cameraView.CamerasLoaded += CameraView_CamerasLoaded;

        _mainPlayerViewModel.cameraView = cameraView;

        Loaded += PlayerView_Loaded;
    }

    async private void PlayerView_Loaded(object? sender, EventArgs e)
    {
        if (0 < this.Height)
        {
            if (300 < this.Height && this.Height < 450) this.WidthRequest = 540;
        }
        _mainPlayerViewModel.HiddenLyricLabel = LyricHidden;

        settingService = MauiProgram._serviceProvider.GetRequiredService<SettingService>();
        selCamera = await settingService.Get(Setting.SELECTED_CAMERA.ToString(), 0);
        CheckCameraMic();
        cameraView.AutoStartPreview = true;
#if WINDOWS
        Microsoft.UI.Xaml.UIElement? nativeView = this.Handler?.PlatformView as Microsoft.UI.Xaml.UIElement;
        if (nativeView != null)
        {
            nativeView.KeyDown += NativeView_KeyDown;
            nativeView.KeyUp += NativeView_KeyUp;
        }
#endif
    }

    private void NativeView_KeyUp(object sender, KeyRoutedEventArgs e)
    {
    }

    private void NativeView_KeyDown(object sender, KeyRoutedEventArgs e)
    {
    }

    private void CameraView_CamerasLoaded(object? sender, EventArgs e)
    {
        CheckCameraMic();
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
    }

    private void btnPlayerExtend_Clicked(object sender, EventArgs e)
    {
        if (this.Parent.Parent is Grid)
        {
            if (this.WidthRequest > 432)
            {
                this.WidthRequest = 432;
                btnPlayerExtend.IsVisible = true;
                btnPlayerReduce.IsVisible = false;
            }
            else
            {
                var parentWidth = (this.Parent.Parent as Grid).Width;
                this.WidthRequest = parentWidth - 430;
                this.HorizontalOptions = LayoutOptions.Center;
                this.HorizontalOptions = LayoutOptions.End;
                btnPlayerExtend.IsVisible = false;
                btnPlayerReduce.IsVisible = true;
            }

        }

    }

    public void SetNormalUI()
    {
        foreach (FullLyricLine item in _mainPlayerViewModel.FullLyricsCollection)
        {
            item.FontSize = 24;
        }
        _mainPlayerViewModel.ResetFullLyrics();
        LyricHidden.SetDynamicResource(Label.StyleProperty, "LyricNormalLabel");
        _mainPlayerViewModel.HiddenLyricLabel = LyricHidden;
        _mainPlayerViewModel.ChangeLabel(LyricHidden);
        Lyric1.SetDynamicResource(Label.StyleProperty, "LyricNormalLabel");
        Lyric2.SetDynamicResource(Label.StyleProperty, "LyricNormalLabel");
        RunLyric1.SetDynamicResource(Label.StyleProperty, "LyricNormalLabel");
        RunLyric2.SetDynamicResource(Label.StyleProperty, "LyricNormalLabel");
        Lyric1Pronounce.SetDynamicResource(Label.StyleProperty, "LyricPronounNormalLabel");
        Lyric2Pronounce.SetDynamicResource(Label.StyleProperty, "LyricPronounNormalLabel");

        LyricSongLabel.FontSize = 24;
        LyricTitleLabel.FontSize = 30;
        ComLabel.FontSize = 30;
        WordLabel.FontSize = 30;

        PlayCtrlPart.Padding = new Thickness(20, 0, 20, 0);
        PlayerViewMainBorder.Padding = new Thickness(0, 0, 0, 145);

    }

    public void SetMiniUI()
    {
        Lyric1.SetDynamicResource(Label.StyleProperty, "LyricNormalLabel");
        Lyric2.SetDynamicResource(Label.StyleProperty, "LyricNormalLabel");
        RunLyric1.SetDynamicResource(Label.StyleProperty, "LyricNormalLabel");
        RunLyric2.SetDynamicResource(Label.StyleProperty, "LyricNormalLabel");
        Lyric1Pronounce.SetDynamicResource(Label.StyleProperty, "LyricPronounNormalLabel");
        Lyric2Pronounce.SetDynamicResource(Label.StyleProperty, "LyricPronounNormalLabel");

        PlayCtrlPart.Padding = new Thickness(20, 0, 20, 0);

    }

    public void SetMaxUI()
    {
        Lyric1.SetDynamicResource(Label.StyleProperty, "LyricMaxLabel");
        Lyric2.SetDynamicResource(Label.StyleProperty, "LyricMaxLabel");
        RunLyric1.SetDynamicResource(Label.StyleProperty, "LyricMaxLabel");
        RunLyric2.SetDynamicResource(Label.StyleProperty, "LyricMaxLabel");
        Lyric1Pronounce.SetDynamicResource(Label.StyleProperty, "LyricPronounMaxLabel");
        Lyric2Pronounce.SetDynamicResource(Label.StyleProperty, "LyricPronounMaxLabel");

        PlayCtrlPart.Padding = new Thickness(20);

    }

    Page currentMainPage { get; set; }

    private async void WindowPlayer_Destroying(object? sender, EventArgs e)
    {
        _mainPlayerViewModel.IsMiniMode = false;
        _mainPlayerViewModel.IsFullMode = false;
        if (_mainPlayerViewModel.IsNowPlaying)
        {
            MauiProgram._serviceProvider.GetRequiredService<MainViewModel>().IsShowMainPlayer = true;
        }
        if (cameraView != null && cameraView.Cameras.Count>0)
        {
            await cameraView.StopCameraAsync();
            await cameraView.StartCameraAsync();
        }

        PlayerGrid.RowDefinitions[2] = new RowDefinition(224);

        foreach (FullLyricLine item in _mainPlayerViewModel.FullLyricsCollection)
        {
            item.FontSize = 24;
        }
        _mainPlayerViewModel.ResetFullLyrics();
        LyricHidden.SetDynamicResource(Label.StyleProperty, "LyricNormalLabel");
        _mainPlayerViewModel.HiddenLyricLabel = LyricHidden;
        _mainPlayerViewModel.ChangeLabel(LyricHidden);
        MauiProgram._playerMaxWindow = null;
        MauiProgram._playerMinWindow = null;
    }
    private void btnMinSize_Clicked(object sender, EventArgs e)
    {

        MauiProgram._serviceProvider.GetRequiredService<MainViewModel>().IsShowMainPlayer = false;
        MauiProgram._playerMinWindow = MauiProgram.OpenMiniPlayerWindow();
        MauiProgram._playerMinWindow.Destroying += WindowPlayer_Destroying;

        PlayerGrid.RowDefinitions[2] = new RowDefinition(154);
        _mainPlayerViewModel.IsFullMode = false;
        _mainPlayerViewModel.IsMiniMode = true;

    }
    private void btnFullScreen_Clicked(object sender, EventArgs e)
    {
        MauiProgram._serviceProvider.GetRequiredService<MainViewModel>().IsShowMainPlayer = false;
        _mainPlayerViewModel.IsMiniMode = false;
        _mainPlayerViewModel.IsFullMode = true;
        MauiProgram._playerMaxWindow = MauiProgram.OpenMaxPlayerWindow();
        MauiProgram._playerMaxWindow.Destroying += WindowPlayer_Destroying;


    }
    private void MinimizeMainWindow()
    {
        var parentWindow = GetParentWindow(this);
        if (parentWindow == null) return;
        //실제 Application의 window는 MauiWinUIWindow로 그에 대한 핸들을 얻고서 AppWindow 를 얻을 수 있다.
        var mauiwindow = parentWindow.Handler.PlatformView;
        var appwindow = GetAppWindow((MauiWinUIWindow)mauiwindow);

        parentWindow.Activated += WinMain_Activated;
        parentWindow.Resumed += WinMain_Resumed;


    }

    private void WinMain_Resumed(object? sender, EventArgs e)
    {

        if (MauiProgram._playerMinWindow != null) MauiApp.Current.CloseWindow(MauiProgram._playerMinWindow);
        if (MauiProgram._playerMaxWindow != null) MauiApp.Current.CloseWindow(MauiProgram._playerMaxWindow);
    }

    private void WinMain_Activated(object? sender, EventArgs e)
    {
    }

    private void SetMaximize()
    {
        var parentWindow = GetParentWindow(this);
        if (parentWindow != null)
        {
            //실제 Application의 window는 MauiWinUIWindow로 그에 대한 핸들을 얻고서 AppWindow 를 얻을 수 있다.
            var mauiwindow = parentWindow.Handler.PlatformView;
            var appwindow = GetAppWindow((MauiWinUIWindow)mauiwindow);

            var presenter = appwindow.Presenter as Microsoft.UI.Windowing.OverlappedPresenter;
            presenter?.Maximize();

        }

    }

    public Window GetParentWindow(Element control)
    {
        while (control != null)
        {
            if (control is Window window)
            {
                return window;
            }
            control = control.Parent;
        }

        // 만약 부모 컨트롤이 Window 객체를 찾을 수 없다면 에러 발생
        throw new InvalidOperationException("Current Control is not attached to any Window object.");
    }


    private Microsoft.UI.Windowing.AppWindow GetAppWindow(MauiWinUIWindow window)
    {
        return Microsoft.UI.Windowing.AppWindow.GetFromWindowId(
            Microsoft.UI.Win32Interop.GetWindowIdFromWindow(
                WinRT.Interop.WindowNative.GetWindowHandle(window)));


    }

    public Point CurrentPosition { get; private set; }
    private void Setting_PointerEntered(object? sender, PointerEventArgs e)
    {
        var p = e.GetPosition(MauiApp.Current.MainPage);
        if (p.HasValue) CurrentPosition = p.Value;

        showTip(true);

    }
    private void showTip(bool visible)
    {
        TipCtrl.IsVisible = visible;
    }

    private void Setting_PointerExited(object? sender, PointerEventArgs e)
    {
        showTip(false);
    }

    private void Setting_PointerMoved(object? sender, PointerEventArgs e)
    {
    }

    private void ContentView_Loaded(object? sender, EventArgs e)
    {

        btnPlayerExtend.IsVisible = true;
        btnPlayerReduce.IsVisible = false;
        if (this.Parent != null && this.Parent.Parent != null && this.Parent.Parent is Grid)
        {
            var root = this.Parent.Parent as Grid;
            root.SizeChanged += (object? sender, EventArgs e) =>
            {
                if (this.WidthRequest > 432)
                {
                    var parentWidth = root.Width;
                    this.WidthRequest = parentWidth - 430;
                }
            };
        }

        CheckCameraMic();
    }


    private void CheckCameraMic()
    {
        if (cameraView != null && cameraView.Cameras.Count > 0)
        {

            // 설정에서 고른 카메라 (고른 것이 없거나 목록에 없으면 첫 카메라)
            cameraView.Camera = cameraView.Cameras[selCamera > 0 && selCamera < cameraView.Cameras.Count ? selCamera : 0];
            if (cameraView.Microphones.Count > 0)
            {
                cameraView.Microphone = this.cameraView.Microphones[0];
            }
            else
            {
                switchRecordVoice.IsEnabled = false;
                switchRecordVideo.IsEnabled = false;
            }
        }
        else
        {
            switchRecordVideo.IsEnabled = false;
        }
    }

    private async void btnSetting_Clicked(object sender, EventArgs e)
    {
        var settingpopup = new SettingPlayPopup();

        Element? ctrl = sender as Element;
        if (ctrl != null)
        {
            while (ctrl != null)
            {
                if (ctrl is ContentPage) await ((ContentPage)ctrl).ShowPopupAsync(settingpopup);

                ctrl = ctrl.Parent;

            }
        }
    }

    private void BorderVolume_PointerEntered(object sender, PointerEventArgs e)
    {
        sliderVolume.IsVisible = true;
        btnVolumeDown.IsVisible = true;
    }

    private void BorderVolume_PointerExited(object sender, PointerEventArgs e)
    {
        sliderVolume.IsVisible = false;
        btnVolumeDown.IsVisible = false;
    }

    private void ContentView_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }



    private void sliderVolume_DragCompleted(object sender, EventArgs e)
    {
        _mainPlayerViewModel.SetAudioVolume((float)sliderVolume.Value);
        _mainPlayerViewModel.GetAudioVolume();
    }


    private bool bAutoTune = false;
    private void btn_autotune_Pressed(object sender, EventArgs e)
    {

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

    private void btn_autotune_Clicked(object sender, EventArgs e)
    {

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

    private void btn_autotune_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {

    }

    private void LyricsList_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "SelectedItem")
        {
            if (LyricsList.CurrentItem != null)
            {
                LyricsList.ScrollTo(LyricsList.CurrentItem, ScrollToPosition.Center, true);
            }

        }
    }

    private void CenterGrid_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName.Equals("Width"))
        {
            if (this.CenterGrid.Width > 400)
            {
                if (cameraView.Parent.Id != CameraPart2Border.Id)
                {

                    CameraPart1Border.Content = null;
                    CameraPart2Border.Content = cameraView;
                }
            }
            else
            {
                if (cameraView.Parent.Id != CameraPart1Border.Id)
                {
                    CameraPart2Border.Content = null;
                    CameraPart1Border.Content = cameraView;
                }
            }

        }
    }

    private void MrPlay_Tapped(object? sender, TappedEventArgs e)
    {
        var ctrl = sender as HorizontalStackLayout;
        if (ctrl != null && ctrl.IsEnabled)
        {
            _mainPlayerViewModel.PlayCommand.Execute("MR");
        }
    }

    private void FullLyric_Tap(object? sender, TappedEventArgs e)
    {
        _mainPlayerViewModel.SetTimeByLineIndex((int)e.Parameter);

    }

    private void NextPlay_Clicked(object sender, EventArgs e)
    {
        if (sender is Button btn &&
            btn.Text.Equals("닫기"))
        {
            if (_mainPlayerViewModel.IsMiniMode)
            {

                if (MauiProgram._playerMinWindow != null)
                    MauiApp.Current.CloseWindow(MauiProgram._playerMinWindow);

                if (MauiProgram._playerMaxWindow != null)
                    MauiApp.Current.CloseWindow(MauiProgram._playerMaxWindow);
            }


        }
    }

}
