/*
 * Loads stored settings into the popup's controls when it opens, lets the user edit them, and
 * writes them back through the shared SettingService only when Save is tapped. The constructor
 * wires the Opened and CamerasLoaded events, so LoadSetting runs on open while the camera list
 * fills in on its own through CamerasLoaded. The start mode lives in a field fed by the radio
 * group, and the camera choice is stored as a picker index. Closing any other way discards every
 * edit.
 */
using CommunityToolkit.Maui.Storage;
using Camera.MAUI;
using Syncfusion.Maui.Buttons;
using static Microsoft.Maui.Controls.Page;
using Microsoft.Extensions.DependencyInjection;
using ObreTo.Services;
using ObreTo.Views.PopupPage;
using CommunityToolkit.Maui.Views;
using AudioWrapper;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;

namespace ObreTo.Views;

public partial class SettingMainToolkitDlg : CommunityToolkit.Maui.Views.Popup
{
    /// <summary>
    /// Resolved once in the constructor; every read and write goes through it with a string key and
    /// a default for missing values.
    /// </summary>
    SettingService settingService;    
    private SettingSpeakerMicVM speakervm;
    private System.Timers.Timer player_timer;
    private SettingSpeakerMicVM micvm; 
    /// <summary>
    /// Set from storage in LoadSetting and from the radio item text, then saved as is, so the radio
    /// texts must match the switch cases in LoadSetting.
    /// </summary>
    private string _selStartMode = "기본";
    public SettingMainToolkitDlg()
	{
        InitializeComponent();

        // The camera list arrives through this event, so the camera picker is filled only in its
        // handler.
        cameraView.CamerasLoaded += CameraView_CamerasLoaded;
        this.Opened += SettingMainToolkitDlg_Opened;

        // Makes the camera view the default binding source for the popup; the mic and speaker
        // buttons below override it with their own view models.
        this.BindingContext = cameraView;

        settingService = MauiProgram._serviceProvider.GetRequiredService<SettingService>();

        // Separate instances, so the mic and speaker buttons each track their own IsRunning.
        micvm = new SettingSpeakerMicVM();
        sfBtnMic.BindingContext = micvm;

        speakervm = new SettingSpeakerMicVM();
        sfBtnSpeak.BindingContext = speakervm;
    }

    /// <summary>
    /// Runs without being awaited from the Opened handler, so the controls fill in after Opened has
    /// already returned and the preview flag is set.
    /// </summary>
    private async void LoadSetting()
    {
        sliderSpeakerVolume.Value = await settingService.Get<double>("SPEAKER_VOLUME", 50);
        sliderMicVolume.Value = await settingService.Get<double>("MIC_VOLUME", 50);

        OpenMentSwitch.IsOn = await settingService.Get<bool>("OPEN_MENT", true);
        CloseMentSwitch.IsOn = await settingService.Get<bool>("CLOSE_MENT", true);

        // Creates the folder if it is missing, so the shown path exists; an existing folder is
        // left as it is.
        var selectedFolder = await settingService.Get("SELECTED_FOLDER", UtilFuncs.RecSavedPath);
        Directory.CreateDirectory(selectedFolder);

        // folderPath 텍스트 박스에 경로 표시
        PickedFolder.Text = selectedFolder;

        // Uses whatever camera list exists at open time; CamerasLoaded repeats these checks when
        // the list arrives.
        if (cameraView.Cameras.Count < 2)
        {
            cameraPicker.IsEnabled = false;
        }
        if(cameraView.Cameras.Count < 1)
        {
            cb_HD.IsEnabled = false;
            cb_Resolution.IsEnabled = false;
        }

        // A stored value that matches no case checks no button, but it stays in _selStartMode and
        // is saved back unchanged.
        _selStartMode = await settingService.Get("START_MODE", "기본");

        switch(_selStartMode)
        {
            case "기본":
                BtnBasic.IsChecked = true;
                break;
            case "확장":
                BtnExtend.IsChecked = true;
                break;
            case "미니":
                BtnMini.IsChecked = true;
                break;
            case "전체":
                BtnFull.IsChecked = true;
                break;
        }
    }

    /// <summary>
    /// Reads every value from the controls at save time, so only their final state is kept.
    /// </summary>
    async Task SaveSetting()
    {
        await settingService.Save("SPEAKER_VOLUME", sliderSpeakerVolume.Value);
        await settingService.Save("MIC_VOLUME", sliderMicVolume.Value);

        await settingService.Save("OPEN_MENT", OpenMentSwitch.IsOn);
        await settingService.Save("CLOSE_MENT", CloseMentSwitch.IsOn);
        await settingService.Save("SELECTED_FOLDER", PickedFolder.Text);

        // Stored as an index into the loaded camera list; it is -1 when nothing is selected.
        await settingService.Save("SELECTED_CAMERA", cameraPicker.SelectedIndex);
        await settingService.Save("START_MODE", _selStartMode);
    }

    private async void CameraView_CamerasLoaded(object sender, EventArgs e)
	{
        // With no camera, only the no-camera button is shown and the picker stays empty.
        if(cameraView.Cameras.Count < 1)
        {
            btn_nocam.IsVisible = true;
            return; 
        }

        btn_nocam.IsVisible = false;
        // LoadSetting disables these when the popup opens before the list arrives; the checks
        // below and the selected camera's resolutions decide again.
        cameraPicker.IsEnabled = true;
        cb_HD.IsEnabled = true;
        cb_Resolution.IsEnabled = true;

        cameraPicker.ItemsSource = cameraView.Cameras;

        // Setting the index raises SelectedIndexChanged, whose handler assigns the chosen camera
        // to the view.
        cameraPicker.SelectedIndex = await settingService.Get<int>("SELECTED_CAMERA", 0);

        if (cameraView.Cameras.Count < 2)
        {
            cameraPicker.IsEnabled = false;
        }
        if (cameraView.Cameras.Count < 1)
        {
            cb_HD.IsEnabled = false;
            cb_Resolution.IsEnabled = false;
        }
    }

    /// <summary>
    /// The disabled tab button marks the section that is showing; the camera section is active on
    /// open.
    /// </summary>
    private void SettingMainToolkitDlg_Opened(object sender, CommunityToolkit.Maui.Core.PopupOpenedEventArgs e)
    {
        btnCameraSetting.IsEnabled = false;
        btnEtcSetting.IsEnabled = true;

        LoadSetting();

        cameraView.AutoStartPreview = true;
    }

    private void btnRecordSetting_Tapped(object sender, TappedEventArgs e)
    {
        // Same tab rule as the other tab handlers: disable the tapped tab and enable the other
        // two.
        btnCameraSetting.IsEnabled = true;
        btnRecordSetting.IsEnabled = false;
        btnEtcSetting.IsEnabled= true;
    }

    private void btnCameraSetting_Tapped(object sender, TappedEventArgs e)
    {
        btnCameraSetting.IsEnabled = false;
        btnRecordSetting.IsEnabled = true;
        btnEtcSetting.IsEnabled = true;

        cameraView.AutoStartPreview = true;
    }

    private void btnEtcSetting_Tapped(object sender, TappedEventArgs e)
    {
        btnCameraSetting.IsEnabled = true;
        btnRecordSetting.IsEnabled = true;
        btnEtcSetting.IsEnabled = false;
    }

    private void cameraPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Only a CameraInfo item switches the camera. A camera with fewer than two resolutions
        // disables both size checkboxes; one with more enables them.
        if (cameraPicker.SelectedItem != null)
        {
            if (cameraPicker.SelectedItem is CameraInfo selectedCamera)
            {
                cameraView.Camera = selectedCamera;
                if(selectedCamera.AvailableResolutions.Count < 2)
                {
                    cb_HD.IsEnabled = false;
                    cb_Resolution.IsEnabled = false;
                }
                else
                {
                    cb_HD.IsEnabled = true;
                    cb_Resolution.IsEnabled = true;
                }
            }
        }
    }

    async void OnPickFolder_Clicked(object sender, EventArgs e)
    {
        var folderPickerInstance = new FolderPickerImplementation();

        try
        {
            // The picker starts at the stored folder, not at the path now in the text box.
            var defaultFolderPath = await settingService.Get("SELECTED_FOLDER", UtilFuncs.RecSavedPath);
            
            var result = await folderPickerInstance.PickAsync(defaultFolderPath, CancellationToken.None);
            // A cancelled or failed pick throws here, is logged below, and leaves the text box as
            // it was.
            result.EnsureSuccess();

            // 폴더 선택 결과 확인
            var selectedFolder = result.Folder;

            // Only a non-blank path replaces the text; it is stored only on Save.
            if (!string.IsNullOrWhiteSpace(selectedFolder.Path))
            {
                PickedFolder.Text = selectedFolder.Path;
            }
        }
        catch (Exception ex)
        {
            MauiProgram.logger.Error(ex);
        }
    }

    private async void btnClose_Clicked(object sender, EventArgs e)
    {
        // Closes without saving, so edits made in the popup are lost.
        await this.CloseAsync("Close button tapped");
    }

    private void btnReset_Clicked(object sender, EventArgs e)
    {
        // Changes only the text box; the stored folder changes on Save.
        PickedFolder.Text = UtilFuncs.RecSavedPath;
    }

    private async void btnSave_Clicked(object sender, EventArgs e)
    {
        await SaveSetting();
        await this.CloseAsync("Save button tapped");
    }

    private void btnMicVolumeDown_Clicked(object sender, EventArgs e)
    {
        AdjustVolume(sliderMicVolume, -5);
    }

    private void btnMicVolumeUp_Clicked(object sender, EventArgs e)
    {
        AdjustVolume(sliderMicVolume, 5);
    }

    private void btnSpeakerVolumeDown_Clicked(object sender, EventArgs e)
    {
        AdjustVolume(sliderSpeakerVolume, -5);
    }

    private void btnSpeakerVolumeUp_Clicked(object sender, EventArgs e)
    {
        AdjustVolume(sliderSpeakerVolume, 5);
    }

    /// <summary>
    /// Clamps the result to 0–100. Any result below 5 becomes 0, so 8 minus 5 gives 0, not 3, while
    /// 7 plus 5 gives 12.
    /// </summary>
    private void AdjustVolume(Slider slider, double increment)
    {
        double newValue = slider.Value + increment;
        if (newValue < 5)
        {
            slider.Value = 0;
        }
        else if(newValue > 100)
        {
            slider.Value = 100;
        }
        else
        {
            slider.Value = newValue;
        }
    }

    private void sfBtnSpeak_Clicked(object sender, EventArgs e)
    {
    }

    private void sfBtnMic_Clicked(object sender, EventArgs e)
    {
    }

    private void sliderSpeakerVolume_DragCompleted(object sender, EventArgs e)
    {
    }

    private void sliderMicVolume_DragCompleted(object sender, EventArgs e)
    {
    }

    // 이벤트 핸들러
    private void btn_nocam_Tapped(object sender, TappedEventArgs e)
    {
        // Opens the explanation popup only while no camera is found.
        if (cameraView.Cameras.Count > 0)
            return;

        // The popup task is not awaited, and its result is ignored.
        ShowNoCameraPopupAsync();
    }

    private async Task<object?> ShowNoCameraPopupAsync()
    {
        var popup = new NoCameraPopup();
        return await Microsoft.Maui.Controls.Application.Current.MainPage.ShowPopupAsync(popup);
    }
    private void cb_Resolution_CheckedChanged(object sender, Microsoft.Maui.Controls.CheckedChangedEventArgs e)
    {
       // Sets a fixed 240 by 160 preview size whenever the box changes.
       cameraView.HeightRequest = 160;
       cameraView.WidthRequest = 240;
    }

    private void cb_HD_CheckedChanged(object sender, Microsoft.Maui.Controls.CheckedChangedEventArgs e)
    {
    }

    private void cb_Resolution_StateChanged(object sender, StateChangedEventArgs e)
    {
        // Checked widens the preview to 280 and unchecked sets it back to 240; the height is left
        // alone.
        if (e.IsChecked == true)
        {
            if (cameraView != null)
            {
                cameraView.WidthRequest = 280;
            }
        }
        else if (e.IsChecked == false)
        {
            if (cameraView != null)
            {
                cameraView.WidthRequest = 240;
            }
        }
    }
    private void cb_HD_StateChanged(object sender, StateChangedEventArgs e)
    {
    }

    private void SfRadioGroup_CheckedChanged(object sender, Syncfusion.Maui.Buttons.CheckedChangedEventArgs e)
    {
        // The chosen item's text becomes the start mode and is saved on Save.
        _selStartMode = e.CurrentItem.Text;
    }
}

public partial class SettingSpeakerMicVM : ObservableObject
{
    /// <summary>
    /// Generates an IsRunning property with change notification, bound by the mic and speaker
    /// buttons.
    /// </summary>
    [ObservableProperty]
    private bool isRunning;
}
