/*
 * Hosts the legend screen with its own LegendContentViewModel and manages the width of the
 * btnLegendInfo button. The button has a full form (width 181, caption, image spacing 10) and a
 * compact form (width 44, no caption, spacing 0). The code tells the two forms apart by a
 * WidthRequest of 44. The compact form is used only while the legend tab is selected and the grid
 * is at most 1050 wide. Switching to PICK or NOW, or widening past 1050, restores the full form.
 * Tapped items open popups that receive the same view model.
 */
using CommunityToolkit.Maui.Views;
using Mopups.Services;
using System.Windows.Input;
using ObreTo.Models;
using ObreTo.ViewModels;
using ObreTo.Views.PopupPage;

namespace ObreTo.Views
{
    public partial class LegendContentView : ContentView
    {
        /// <summary>
        /// Also set as BindingContext in the constructor, so the bindings and the popups share one
        /// instance.
        /// </summary>
        public LegendContentViewModel contentViewModel = null;
        public LegendContentView()
        {
            InitializeComponent();
            BindingContext = contentViewModel = new LegendContentViewModel();
        }

        /// <summary>
        /// Restores the full button before switching, since the compact form belongs only to the
        /// legend tab.
        /// </summary>
        internal void SetPICK()
        {
            RestoreLegendInfo();
            this.contentViewModel.SelectPICKCommand.Execute(this);
        }

        internal void SetNow()
        {
            RestoreLegendInfo();
            this.contentViewModel.SelectNOWCommand.Execute(this);
        }

        internal void SetLegend()
        {
            // Selects the tab first and then collapses or restores the button by the current
            // width.
            this.contentViewModel.SelectLegendCommand.Execute(this);
            CheckCollapseLegendInfo();
        }

        private async void YoutubeView_Tapped(object sender, TappedEventArgs e)
        {
            Array10? item = e.Parameter as Array10;
            if (item != null)
            {
                string tjtype = "PICK";
                // If NOW is not selected, the dialog gets PICK.
                if(contentViewModel.SelNOW)
                {
                    tjtype = "NOW";
                }

                YoutubeToolkitDlg dlg = new YoutubeToolkitDlg(item, contentViewModel, tjtype);

                await App.Current.MainPage.ShowPopupAsync(dlg);
            }
        }

        private async void LegendView_Tapped(object sender, TappedEventArgs e)
        {
            LegendItem? item = e.Parameter as LegendItem;
            if (item != null)
            {
                LegendToolkitDlg? dlg = new LegendToolkitDlg(item, contentViewModel);

                await App.Current.MainPage.ShowPopupAsync(dlg);
            }
        }

        /// <summary>
        /// Both handlers open an external web page through the system launcher and differ only in
        /// the spec id they request.
        /// </summary>
        async void btnChallengeLegend(object sender, EventArgs e) => await Launcher.OpenAsync("http://portal.example:8652/ProcessGateway.do?specId=1");
        async void btnWhatChallengeLegend(object sender, EventArgs e) => await Launcher.OpenAsync("http://portal.example:8652/ProcessGateway.do?specId=0");

        private void Drop_Tapped(object sender, TappedEventArgs e)
        {
            VisualElement? view = sender as VisualElement;
            if(view != null)
            {
                // Places the popup just under the tapped element, at the same X and at Y plus the
                // element's height.
                Point parentTopLeft = view.GetPositionOnPage();
                DropDownPupupSort dlg = new DropDownPupupSort(new Point(parentTopLeft.X, parentTopLeft.Y + view.Height));
                // Pushed without awaiting, so the handler returns while the popup opens.
                MopupService.Instance.PushAsync(dlg);
            }
        }

        private void Grid_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if(propertyName.Equals("Width"))
            {
                Grid? rootgrid = sender as Grid;
                if (rootgrid != null)
                {
                    // Example: at width 1000 with the legend tab selected the button collapses to
                    // 44; at 1100 it is restored whatever tab is active.
                    if(rootgrid.Width > 1050)
                    {
                        RestoreLegendInfo();
                    }
                    else
                    {
                        if(contentViewModel.SelLegend)
                        {
                            btnLegendInfo.WidthRequest = 44;
                            btnLegendInfo.Text = "";
                            btnLegendInfo.ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0);
                        }
                        else
                        {
                            RestoreLegendInfo();
                        }
                    }
                }
            }
        }

        private void RestoreLegendInfo()
        {
            // Acts only on the compact form, so any other WidthRequest is left untouched.
            if (btnLegendInfo.WidthRequest == 44)
            {
                btnLegendInfo.WidthRequest = 181;
                btnLegendInfo.Text = "노래방레전드란?";
                btnLegendInfo.ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 10);
            }
        }

        private void SelectLegend_Tapped(object sender, TappedEventArgs e)
        {
            CheckCollapseLegendInfo();
        }

        private void CheckCollapseLegendInfo()
        {
            // Reads LegendMainGrid's current width rather than an event sender, so it can run from
            // SetLegend or from a tap.
            if (LegendMainGrid.Width > 1050)
            {
                RestoreLegendInfo();
            }
            else
            {
                btnLegendInfo.WidthRequest = 44;
                btnLegendInfo.Text = "";
                btnLegendInfo.ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0);
            }
        }

        private void SelectedPICK_Tapped(object sender, TappedEventArgs e)
        {
            RestoreLegendInfo();
        }
    }
}
