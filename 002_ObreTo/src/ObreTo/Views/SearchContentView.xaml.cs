/*
 * Runs the search panel: it makes its own view model as binding context, marks the active result
 * tab by disabling its button, and runs searches through the view model. A list tap opens the main
 * page's play control when the item recorded by ItemTapped matches the list's selected item.
 */
using Syncfusion.Maui.ListView;
using ObreTo.ViewModels;
using ObreTo.Models;
using ObreTo.Controls;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Graphics;
using Microsoft.Extensions.DependencyInjection;

namespace ObreTo.Views;

public partial class SearchContentView : ContentView
{
    private SearchContentViewModel viewModel;
    private SongInfoBase touched_song;
    public SearchContentView()
	{
		InitializeComponent();

        // The same view model instance serves the XAML bindings and the handlers below, which read
        // its counts.
        this.BindingContext = viewModel = new SearchContentViewModel();
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // A disabled button marks the chosen tab, so all five are re-enabled first and only the
        // sender ends up disabled.
        initTabButton();
        TabButtonSearch selected = sender as TabButtonSearch;
        if (selected != null)
        {
            selected.IsEnabled = false;
        }
    }

    private void initTabButton()
    {
        btnSearchTotal.IsEnabled = true;
        btnSearchPro.IsEnabled = true;
        btnSearchTitle.IsEnabled = true;
        btnSearchSong.IsEnabled = true;
        btnSearchPRS.IsEnabled = true;

    }
    internal async Task SearchSongAsync(String searchKeyword)
    {
        // Counts are zeroed before the await, so totals from the previous search are not shown
        // while this one runs.
        viewModel.TotalCount = viewModel.PRSCount = viewModel.TitleCount = viewModel.SongCount = 0;
        initTabButton();
        await viewModel.SearchSongAsync(searchKeyword);

        // The Total tab is marked only when results exist; with zero results every tab stays
        // enabled.
        if (viewModel.TotalCount > 0)
        {
            btnSearchTotal.IsEnabled = false;
        }
    }
    private void sfListTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        var position = e.GetPosition(Application.Current.MainPage).Value;
        SfListView listView = sender as SfListView;
        if(listView != null) {
            var song = listView.SelectedItem as SongInfoBase;
            // Items are matched by Pro rather than by reference; a null song or no recorded tap
            // shows nothing.
            if(touched_song != null && song != null && touched_song.Pro == song.Pro)
            {
                MauiProgram._serviceProvider.GetRequiredService<MainPage>().ShowPlayCtrl(position, song);
            }
        }
        // Cleared on every gesture tap, so a later tap needs a fresh ItemTapped before the play
        // control opens again.
        touched_song = null;
    }
    private void sflistview_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        touched_song = e.DataItem as SongInfoBase;
    }
    private void SfListView_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
    {
        SfListView lv = sender as SfListView;
        if (lv != null)
        {
            if (lv.SelectedItem is SongInfoBase song)
                song.Selected = true;
            // Keeps each item's Selected flag in step with the list, clearing it on items that
            // left the selection.
            foreach (var item in e.RemovedItems)
            {
                (item as SongInfoBase).Selected = false;
            }
        }
    }

    private async void RequestSong_Tapped(object sender, TappedEventArgs e)
    {
        await Launcher.OpenAsync("https://www.songrequest.example/request.asp");
    }
}
