/*
 * Builds a row of six month tabs, newest first, and handles taps on a song list. Tapping a tab
 * clears the view model's TJLatestItems, requests data for that tab's yyyyMM and leaves only that
 * tab disabled, so the disabled tab marks the active month. For songs, SfListView_ItemTapped
 * stores the tapped item. The tap gesture handler that runs after it opens the play control only
 * when that item matches the list's selection, and then clears the stored item.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.ListView;
using ObreTo;
using ObreTo.Controls;
using ObreTo.Models;
using ObreTo.ViewModels;

namespace ObreTo.Views
{
    public partial class LatestContentView : ContentView
    {
        /// <summary>
        /// Item recorded by SfListView_ItemTapped, then read and reset to null by
        /// TapGestureRecognizer_Tapped.
        /// </summary>
        SongInfoBase touched_song = null;

        public LatestContentView()
        {
            InitializeComponent();
            DateTime today = DateTime.Now;
            for (int i = 0; i < 6; i++)
            {
                YYYYMMButton btn = new YYYYMMButton();
                btn.CommingMonth = today.Month.ToString() + "월";
                btn.CommingYear = today.Year.ToString() + "년";
                // Declared inside the loop so each tap command captures its own month; e.g. the
                // button at i = 2 requests the month two before the current one.
                string current_yyyymm = today.ToString("yyyyMM");

                btn.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command<object>(obj =>
                    {
                        MainViewModel? viewmodel = (this.BindingContext as MainViewModel);
                        if (viewmodel != null)
                        {
                            viewmodel.IsReady = false;

                            viewmodel.TJLatestItems.Clear();
                            viewmodel.GetLatestData(current_yyyymm);
                        }

                        if (obj is YYYYMMButton)
                        {
                            YYYYMMButton btn = obj as YYYYMMButton;
                            // All tabs are re-enabled first and only then is the tapped one
                            // disabled, so it ends up the only disabled tab.
                            EnableYYYYMMBtn();
                            btn.IsEnabled = false;
                        }
                    }),
                    CommandParameter = btn
                });
                tabMonthGrid.Add(btn, i, 0);
                // The first tab, the current month, starts disabled as the active one.
                if (i == 0)
                {
                    btn.IsEnabled = false;
                }
                today = today.AddMonths(-1);
            }
        }

        /// <summary>
        /// Children of tabMonthGrid that are not YYYYMMButton are skipped.
        /// </summary>
        void EnableYYYYMMBtn()
        {
            foreach (IView view in tabMonthGrid.Children)
            {
                YYYYMMButton? button = (view as YYYYMMButton);
                if (button != null)
                {
                    button.IsEnabled = true;
                }
            }
        }

        private void cvLatestSongs_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if (sender is Microsoft.Maui.Controls.CollectionView)
            {
                if(propertyName.Equals("Width"))
                {

                }
            }
        }

        private void this_SizeChanged(object sender, EventArgs e)
        {
        }

        private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            // The position is taken relative to the main page so the play control can be placed at
            // the tap point.
            Point? point = e.GetPosition(Application.Current.MainPage);
            SfListView? view = sender as SfListView;
            if (view != null)
            {
                SongInfoBase? selected_song = view.SelectedItem as SongInfoBase;
                // Items are compared by Pro, so the control opens only when the item tapped just
                // before is the list's selected item.
                if(touched_song != null && touched_song.Pro == selected_song.Pro)
                {
                    MauiProgram._serviceProvider.GetRequiredService<MainPage>().ShowPlayCtrl(point.Value, selected_song);
                }
            }
            // Cleared on every call, so a later gesture with no fresh ItemTapped shows nothing.
            touched_song = null;
        }

        private void SfListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
        {
            touched_song = e.DataItem as SongInfoBase;
        }

        private void SfListView_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // Keeps each song's Selected flag in step with the list: it is set on the new
            // selection and cleared on the items leaving it.
            SfListView? view = sender as SfListView;
            if (view != null)
            {
                (view.SelectedItem as SongInfoBase).Selected = true;
                foreach (object item in e.RemovedItems)
                {
                    (item as SongInfoBase).Selected = false;
                }
            }
        }
    }
}
