/*
 * Code-behind for a MAUI page whose button opens a SettingRecordPopup over the application's
 * current main page.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;

namespace ObreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingDlgCheckPage : ContentPage
    {
        public SettingDlgCheckPage()
        {
            InitializeComponent();
        }
        private void btnClose_Clicked(object sender, TappedEventArgs e)
        {
        }
        private void btnClose_Clicked(object sender, EventArgs e)
        {
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            SettingRecordPopup recordPopup = new();
            // The await lets the popup show without blocking the UI thread, and the handler
            // resumes only after the popup is dismissed; the handler is async void because event
            // handlers must return void.
            await Application.Current.MainPage.ShowPopupAsync(recordPopup);
        }
    }
}
