/*
 * Backs the main content view, which mostly forwards user choices as string messages on
 * WeakReferenceMessenger.Default. The token picks the channel (POPULAR, SEARCH, LEGEND or AI) and
 * the message carries the choice. Legend cards open a YoutubeToolkitDlg whose mode depends on the
 * login state of the MainViewModel binding context. Width changes switch the theme, legend and
 * song grids between two column counts around a width of 1300. Song taps work in two steps:
 * SfListView_ItemTapped disables the list and stores the item. The tap gesture that follows shows
 * the play control if that item is selected and then re-enables the list.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System;
using ObreTo.Controls;
using ObreTo.ViewModels;
using ObreTo.Views.PopupPage;
using Syncfusion.Maui.ListView;
using ObreTo.Models;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Views;

namespace ObreTo.Views
{
    public partial class MainContentView : ContentView
    {
        /// <summary>
        /// Set by SfListView_ItemTapped and cleared by TapGestureRecognizer_Tapped after each use.
        /// </summary>
        SongInfoBase touched_song = null;
        public MainContentView()
        {
            InitializeComponent();
            for(int i = 0; i < 7; i++)
            {
                // The seven chart buttons use the images img_chart_0.png to img_chart_6.png.
                string imgSource = string.Format("img_chart_{0}.png", i);
                ImageButton btn = new ImageButton() { Source = imgSource, WidthRequest = 168, BackgroundColor = Colors.Transparent };
                // Captured per iteration; e.g. the button at i = 2 sends "20" and the one at i = 0
                // sends "0", so receivers get the step as a string.
                int generation = i * 10;
                btn.Clicked += (object? s, EventArgs e) =>
                {
                    // Only recipients registered for the token "POPULAR" get this message.
                    WeakReferenceMessenger.Default.Send<string, string>(generation.ToString(), "POPULAR");
                };

                GenBtnPart.Add(btn);
            }
        }

        private void SingerBtn_Clicked(object sender, EventArgs e)
        {
            Button? button = sender as Button;
            if(button != null)
            {
                // The button's CommandParameter is sent as text under the SEARCH token.
                object para = button.CommandParameter;
                WeakReferenceMessenger.Default.Send<string, string>(para.ToString(), "SEARCH");
            }
        }

        private void PopularBtn_Clicked(object sender, EventArgs e)
        {
            // Uses the same POPULAR token as the chart buttons, with a fixed string instead of a
            // number.
            WeakReferenceMessenger.Default.Send<string, string>("전체", "POPULAR");
        }

        private void LegendPickBtn_Clicked(object sender, EventArgs e)
        {
            WeakReferenceMessenger.Default.Send<string, string>("PICK", "LEGEND");
        }

        private void LegendNowBtn_Clicked(object sender, EventArgs e)
        {
            WeakReferenceMessenger.Default.Send<string, string>("NOW", "LEGEND");
        }

        private void AIMore_Clicked(object sender, EventArgs e)
        {
            WeakReferenceMessenger.Default.Send<string, string>("MAIN", "AI");
        }

        private async void LegendItem_Clicked(object sender, EventArgs e)
        {
            ImageButton? imgBtn = sender as ImageButton;
            if(imgBtn != null)
            {
                Array10? item = imgBtn.CommandParameter as Array10;
                if(item != null)
                {
                    try
                    {
                        MainViewModel? vm = (BindingContext as MainViewModel);
                        if (vm != null)
                        {
                            // Logged-in users get the popup in NOW mode and others in PICK. No
                            // view model is passed, and nothing opens if the binding context is
                            // not a MainViewModel.
                            if (vm.IsLogin)
                            {
                                YoutubeToolkitDlg dlg = new YoutubeToolkitDlg(item, null, "NOW");
                                await App.Current.MainPage.ShowPopupAsync(dlg);
                            }
                            else
                            {
                                YoutubeToolkitDlg dlg = new YoutubeToolkitDlg(item, null, "PICK");
                                await App.Current.MainPage.ShowPopupAsync(dlg);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while building or showing the popup is shown to the user and
                        // logged instead of escaping the async void handler.
                        UtilFuncs.MessageBox(ex.Message);
                        MauiProgram.logger.Error(ex);
                    }
                }
            }
        }

        private void cvTheme_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if(propertyName.Equals("Width"))
            {
                CollectionView? view = sender as CollectionView;
                if(view != null)
                {
                    // Above 1300 wide the theme grid shows three columns, otherwise two; the span
                    // is changed on the existing layout object.
                    if(view.Width > 1300)
                    {
                        GridItemsLayout? gridItemsLayout = view.ItemsLayout as GridItemsLayout;
                        if (gridItemsLayout != null)
                        {
                            gridItemsLayout.Span = 3;
                        }
                    }
                    else
                    {
                        GridItemsLayout? gridItemsLayout = view.ItemsLayout as GridItemsLayout;
                        if (gridItemsLayout != null)
                        {
                            gridItemsLayout.Span = 2;
                        }
                    }
                }
            }
        }

        private void cvLegend_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if (propertyName.Equals("Width"))
            {
                CollectionView? view = sender as CollectionView;
                if (view != null)
                {
                    // Legend cards use one column more than themes: four above 1300 wide, three
                    // otherwise.
                    if (view.Width > 1300)
                    {
                        GridItemsLayout? gridItemsLayout = view.ItemsLayout as GridItemsLayout;
                        if (gridItemsLayout != null)
                        {
                            gridItemsLayout.Span = 4;
                        }
                    }
                    else
                    {
                        GridItemsLayout? gridItemsLayout = view.ItemsLayout as GridItemsLayout;
                        if (gridItemsLayout != null)
                        {
                            gridItemsLayout.Span = 3;
                        }
                    }
                }
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            try
            {
                Point? point = e.GetPosition(Application.Current.MainPage);
                SfListView? view = sender as SfListView;
                if (view != null)
                {
                    SongInfoBase? selected_song = view.SelectedItem as SongInfoBase;
                    // Both items must be non-null and share the same Pro for the play control to
                    // appear.
                    if (touched_song != null && selected_song != null && touched_song.Pro == selected_song.Pro)
                    {
                        MauiProgram._serviceProvider.GetRequiredService<MainPage>().ShowPlayCtrl(point.Value, selected_song);
                    }
                    // Undoes the disable from SfListView_ItemTapped, so the list accepts input
                    // again after each tap pair.
                    view.IsEnabled = true;
                }
                touched_song = null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void SfListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
        {
            try
            {
                SfListView? view = sender as SfListView;
                if (view != null)
                {
                    // Stays disabled until TapGestureRecognizer_Tapped re-enables it.
                    view.IsEnabled = false;
                    touched_song = e.DataItem as SongInfoBase;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void SfListView_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            try
            {
                SfListView? view = sender as SfListView;
                if (view != null)
                {
                    // The pattern match skips the flag when nothing is selected, while items
                    // leaving the selection are still cleared.
                    if (view.SelectedItem is SongInfoBase selected_song)
                        selected_song.Selected = true;
                    foreach (object item in e.RemovedItems)
                    {
                        (item as SongInfoBase).Selected = false;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void SfListView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                string propertyName = e.PropertyName;
                if(propertyName.Equals("Width"))
                {
                    SfListView? view = sender as SfListView;
                    if(view != null)
                    {
                        // A new GridLayout is built on each width change but assigned only when
                        // the current layout is a GridLayout with a different count; e.g. going
                        // from width 1400 to 1350 keeps the existing three-column layout.
                        GridLayout newGridLayout = new GridLayout();
                        if(view.Width > 1300)
                        {
                            newGridLayout.SpanCount = 3;
                        }
                        else
                        {
                            newGridLayout.SpanCount = 2;
                            // Only the narrow case changes scrolling; the wide case leaves
                            // IsScrollingEnabled as it is.
                            view.IsScrollingEnabled = false;
                        }

                        GridLayout? gridLayout = view.ItemsLayout as GridLayout;
                        if (gridLayout != null && gridLayout.SpanCount != newGridLayout.SpanCount)
                        {
                            view.ItemsLayout = newGridLayout;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Layout failures are logged and swallowed, so a resize does not throw.
                MauiProgram.logger.Error(ex);
            }
        }

        private async void Legend_Tapped(object sender, TappedEventArgs e)
        {
            Array10? item = e.Parameter as Array10;
            if (item != null)
            {
                try
                {
                    MainViewModel? vm = (BindingContext as MainViewModel);
                    if (vm != null)
                    {
                        // Makes the same login-based choice of NOW or PICK as LegendItem_Clicked,
                        // with the item taken from the tap parameter.
                        if (vm.IsLogin)
                        {
                            YoutubeToolkitDlg dlg = new YoutubeToolkitDlg(item, null, "NOW");
                            await App.Current.MainPage.ShowPopupAsync(dlg);
                        }
                        else
                        {
                            YoutubeToolkitDlg dlg = new YoutubeToolkitDlg(item, null, "PICK");
                            await App.Current.MainPage.ShowPopupAsync(dlg);
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    UtilFuncs.MessageBox(ex.Message);
                    MauiProgram.logger.Error(ex);
                }
            }
        }
    }
}
