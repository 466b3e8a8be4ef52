/*
 * Code-behind for a view that lists recently sung songs in an SfListView and offers play, reserve
 * and add-to-favorites actions on the selection. It follows the same pattern as the favorites
 * view. A selection change updates each item's Selected flag and shows PlayCtrlPart with a summary
 * label. The view model is cached from BindingContext on first use. Each action ends with
 * DeSellectAll, which here also hides the panel.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Maui.ListView;
using ObreTo.Models;
using ObreTo.Services;
using ObreTo.ViewModels;

namespace ObreTo.Views;

public partial class ListRecentSong : ContentView
{
    /// <summary>
    /// Filled from BindingContext on first use. Handlers return early if the context is still
    /// unset.
    /// </summary>
    MainSongListViewModel mainSongListViewModel;

    public ListRecentSong()
	{
		InitializeComponent();
    }

    void PlayStart(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        if (mainSongListViewModel is null)
        {
            mainSongListViewModel = (MainSongListViewModel)this.BindingContext;
            if (mainSongListViewModel is null) return;
        }
        // Plays the first selected item when the recent list is not empty. The selection is
        // cleared either way.
        if (mainSongListViewModel.SonginfoRecent.Count > 0)
        {
            UtilFuncs.ShowPlayer((SongInfoBase)cvRecentSong.SelectedItems[0]);
        }
        DeSellectAll();
    }

    void Reservation(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        // Each selected song is saved through dBService with false as the second argument. The
        // reserved list is then reloaded and a toast confirms the reservation.
        foreach (var item in cvRecentSong.SelectedItems.Cast<SongInfoBase>())
        {
            UtilFuncs.dBService.SaveItem(item, false);
        }

        if (mainSongListViewModel is null)
        {
            mainSongListViewModel = (MainSongListViewModel)this.BindingContext;
            if (mainSongListViewModel is null) return;
        }

        mainSongListViewModel.GetReservedSongs();
        UtilFuncs.ToastShow("예약되었습니다.");
        DeSellectAll();
    }

    async void AddFavorite(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        TJApiService apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
        if (mainSongListViewModel is null)
        {
            mainSongListViewModel = (MainSongListViewModel)this.BindingContext;
            if (mainSongListViewModel is null) return;
        }
        // Only the first selected song is added to favorites, together with its own tempo, pitch
        // and gender values.
        var song = (SongInfoBase)cvRecentSong.SelectedItems[0];
        if (song != null)
        {
            await apiService.AddFavoriteSongAsync(song, song.Tempo, song.Pitch, song.Gender);
        }
        DeSellectAll();
    }

    /// <summary>
    /// Recomputes the panel and its summary label from the current selection without changing which
    /// items are selected.
    /// </summary>
    void SelectAll_Clicked(System.Object sender, System.EventArgs e)
    {
        if (cvRecentSong.SelectedItems.Count > 0)
        {
            PlayCtrlPart.IsVisible = true;
            var item = (SongInfoBase)cvRecentSong.SelectedItems[0];
            lbSelectSongs.Text = $"{item.Title}";
            if (cvRecentSong.SelectedItems.Count > 1)
                lbSelectSongs.Text += $" 외 {cvRecentSong.SelectedItems.Count - 1}곡";
        }
        else
        {
            PlayCtrlPart.IsVisible = false;
        }
    }

    /// <summary>
    /// Reloads recent songs through the BindingContext view model and hides the action panel.
    /// </summary>
    internal void RefreshData()
    {
        MainSongListViewModel viewModel = (MainSongListViewModel)this.BindingContext;
        viewModel.GetRecentSongs();
        PlayCtrlPart.IsVisible = false;
    }

    /// <summary>
    /// Updates each song's Selected flag to match the selection, then builds the label. For
    /// example, two selected songs show the first title followed by " 외 1곡".
    /// </summary>
    void cvRecentSong_SelectionChanged(System.Object sender, Syncfusion.Maui.ListView.ItemSelectionChangedEventArgs e)
    {
        if (cvRecentSong != null && cvRecentSong.SelectedItems != null && PlayCtrlPart != null)
        {
            for (int i = 0; i < e.AddedItems.Count; i++)
            {
                SongInfoBase song = e.AddedItems[i] as SongInfoBase;

                song.Selected = true;
            }
            for (int i = 0; i < e.RemovedItems.Count; i++)
            {
                SongInfoBase song = e.RemovedItems[i] as SongInfoBase;

                song.Selected = false;
            }

            if (cvRecentSong.SelectedItems.Count > 0)
            {
                PlayCtrlPart.IsVisible = true;
                var item = (SongInfoBase)cvRecentSong.SelectedItems[0];
                lbSelectSongs.Text = $"{item.Title}";
                if (cvRecentSong.SelectedItems.Count > 1)
                    lbSelectSongs.Text += $" 외 {cvRecentSong.SelectedItems.Count - 1}곡";
            }
            else
            {
                PlayCtrlPart.IsVisible = false;
            }
        }
    }

    /// <summary>
    /// Clears the item flags and the list selection, then hides the panel, so callers do not need
    /// to hide it.
    /// </summary>
    internal void DeSellectAll()
    {
        foreach (SongInfoBase item in cvRecentSong.SelectedItems)
        {
            item.Selected = false;
        }
        cvRecentSong.SelectedItems.Clear();
        PlayCtrlPart.IsVisible = false;
    }
}
