/*
 * Shows a popup of playback settings bound to the shared MainPlayerViewModel, which is either
 * resolved from the app's service provider or passed in by the caller. Two tab buttons switch
 * between song and general settings: the disabled one marks the active tab, and the song tab is
 * active when the popup opens. Each time a property changes while the popup has a parent, it
 * reloads the settings and copies the colours and gender into the controls. The gender buttons
 * write through the view model and then redraw from its SSet_Gender value.
 */
using ObreTo.Controls;
using ObreTo.ViewModels;
using CommunityToolkit.Maui.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Views;

namespace ObreTo.Views;

public partial class SettingPlayPopup : CommunityToolkit.Maui.Views.Popup
{
    MainPlayerViewModel MainPlayerViewModel { get; set; }

    public SettingPlayPopup()
    {
        InitializeComponent();

        BindingContext = MainPlayerViewModel = MauiProgram._serviceProvider.GetRequiredService<MainPlayerViewModel>();

        this.Opened += SettingPlayPopup_Opened;
        this.PropertyChanged += SettingPlayPopup_PropertyChanged;
    }

    /// <summary>
    /// Runs on any property change, but does work only once the popup is attached to a parent. A
    /// gender of 2 disables both gender buttons rather than showing either one as selected.
    /// </summary>
    private void SettingPlayPopup_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (this.Parent is not null)
        {
            MainPlayerViewModel.LoadPlay_SettingAsync();
            GBGColorBtn.SelectedColor = MainPlayerViewModel.GSet_BGColor;
            GLyricColorBtn.SelectedColor = MainPlayerViewModel.GSet_LyricColor;
            if (MainPlayerViewModel.SSet_Gender == 2)
            {
                btnMale.IsEnabled = false;
                btnFemale.IsEnabled = false;
            }
            else
            {
                GotoStateGenderBtn(MainPlayerViewModel.SSet_Gender);
            }

        }
    }

    public SettingPlayPopup(MainPlayerViewModel bindingContext)
    {
        InitializeComponent();

        BindingContext = MainPlayerViewModel = bindingContext;

        this.Opened += SettingPlayPopup_Opened;
        this.PropertyChanged += SettingPlayPopup_PropertyChanged;
    }

    private void SettingPlayPopup_Opened(object sender, PopupOpenedEventArgs e)
    {
        btnSongSetting.IsEnabled = false;
        btnGenSetting.IsEnabled = true;
    }

    /// <summary>
    /// Only 0 (female) and 1 (male) change the visual states. Any other value, such as 2, leaves
    /// both buttons as they are.
    /// </summary>
    void GotoStateGenderBtn(int gender)
    {
        switch (gender)
        {
            case 0:
                VisualStateManager.GoToState(btnMale, "UnSelected");
                VisualStateManager.GoToState(btnFemale, "Selected");
                break;
            case 1:
                VisualStateManager.GoToState(btnMale, "Selected");
                VisualStateManager.GoToState(btnFemale, "UnSelected");
                break;
        }
    }

    private void SettingPopup_Loaded(object sender, EventArgs e)
    {
        btnSongSetting.IsEnabled = false;
        btnGenSetting.IsEnabled = true;
    }

    private void btnSongSetting_Tapped(object sender, TappedEventArgs e)
    {
        btnSongSetting.IsEnabled = false;
        btnGenSetting.IsEnabled = true;
    }

    private void btnGenSetting_Tapped(object sender, TappedEventArgs e)
    {
        btnGenSetting.IsEnabled = false;
        btnSongSetting.IsEnabled = true;
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        this.CloseAsync();
    }

    /// <summary>
    /// The state is redrawn from SSet_Gender after the call, not from the value passed, so the
    /// buttons show whatever the view model kept.
    /// </summary>
    private void btnMale_Clicked(object sender, EventArgs e)
    {
        MainPlayerViewModel.GenderSetting(1);
        GotoStateGenderBtn(MainPlayerViewModel.SSet_Gender);
    }
    private void btnFemale_Clicked(object sender, EventArgs e)
    {
        MainPlayerViewModel.GenderSetting(0);
        GotoStateGenderBtn(MainPlayerViewModel.SSet_Gender);
    }

    /// <summary>
    /// Reapplies the visual states for the stored gender without changing it.
    /// </summary>
    private void btnInit_Clicked(object sender, EventArgs e)
    {
        GotoStateGenderBtn(MainPlayerViewModel.SSet_Gender);
    }
}
