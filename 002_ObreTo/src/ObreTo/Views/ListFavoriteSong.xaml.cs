/*
 * Code-behind for a view that lists favorite songs in a Syncfusion SfListView and lets the user
 * play, reserve or delete the selected entries. When the selection changes, each item's Selected
 * flag is updated to match, and the PlayCtrlPart panel appears with a label summarising the
 * selection. The action handlers then clear the selection and hide that panel. Most handlers take
 * the view model from BindingContext once and keep it in mainSongListViewModel. Deletions go
 * through TJApiService, resolved from MauiProgram's service provider, and the view model reloads
 * favorites after each successful delete.
 */
using System;
using System.Linq;
using CommunityToolkit.Maui.Markup;
using Microsoft.Extensions.DependencyInjection;
using ObreTo.Models;
using ObreTo.Services;
using ObreTo.ViewModels;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.Popup;

namespace ObreTo.Views;

public partial class ListFavoriteSong : ContentView
{
    /// <summary>
    /// Stays null until a handler first reads BindingContext. Each handler checks it again and
    /// returns early if the context is still unset.
    /// </summary>
    MainSongListViewModel mainSongListViewModel;
    public ListFavoriteSong()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Reads BindingContext directly instead of the cached field, reloads the favorite folders and
    /// hides the action panel.
    /// </summary>
    internal void RefreshData()
    {
        MainSongListViewModel viewModel = (MainSongListViewModel)this.BindingContext;
        viewModel.GetFavoriteSongFolders();
        PlayCtrlPart.IsVisible = false;
    }

    void PlayStart_Tapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        if (mainSongListViewModel is null)
        {
            mainSongListViewModel = (MainSongListViewModel)this.BindingContext;
            if (mainSongListViewModel is null) return;
        }
        // With no favorites at all, a message box says there are none. With favorites but nothing
        // selected, the tap does nothing.
        if (mainSongListViewModel.Songinfofavorite.Count > 0)
        {
            if(cvFavoriteSongs.SelectedItems.Count>0)
            {
                // Only the first non-null selected song is played; the break stops the loop even
                // when several songs are selected.
                foreach (var item in cvFavoriteSongs.SelectedItems.Cast<SongInfoFavorite>())
                {
                    if (item != null) 
                    {
                        UtilFuncs.ShowPlayer(item);
                        DeSellectAll();
                        PlayCtrlPart.IsVisible = false;
                        break;
                    }
                }
            }
            
        }
        else
        {
            UtilFuncs.MessageBox("애창곡이 없습니다.");
        }
    }

    void Reserve_Tapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        // Each selected song is saved through dBService with false as the second argument.
        // Afterwards the view model reloads the reserved list and a toast confirms the
        // reservation.
        foreach (var item in cvFavoriteSongs.SelectedItems.Cast<SongInfoFavorite>())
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
        PlayCtrlPart.IsVisible = false;
    }

    async void Del_Tapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        TJApiService apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();

        if (mainSongListViewModel is null)
        {
            mainSongListViewModel = (MainSongListViewModel)this.BindingContext;
            if (mainSongListViewModel is null) return;
        }

        // Copies the selection into a fixed list, so the loop below does not iterate SelectedItems
        // while items are removed from the bound collection.
        List<SongInfoFavorite> favoriteSongList = new List<SongInfoFavorite>();
        foreach (SongInfoFavorite item in cvFavoriteSongs.SelectedItems.Cast<SongInfoFavorite>())
        {
            favoriteSongList.Add(item);
        }

        foreach (SongInfoFavorite item in favoriteSongList)
        {
            // A song is removed locally only when the API reports the delete succeeded; songs
            // whose delete failed stay in the list.
            if (await apiService.DelFavoriteSongAsync(item))
            {
                mainSongListViewModel.Songinfofavorite.Remove(item);
                mainSongListViewModel.GetFavoriteSongs();
                PlayCtrlPart.IsVisible = false;
            }
        }
    }

    async void DelAll_Clicked(System.Object sender, System.EventArgs e)
    {
        TJApiService apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
        MainSongListViewModel viewModel = (MainSongListViewModel)this.BindingContext;
        // ToList takes a snapshot of the favorites. Each delete is awaited in turn, its result is
        // ignored, and the list is reloaded once at the end.
        foreach (SongInfoFavorite item in viewModel.Songinfofavorite.ToList())
        {
            await apiService.DelFavoriteSongAsync(item);
        }
        viewModel.GetFavoriteSongs();
    }

    void cvFavoriteSongs_SelectionChanged(System.Object sender, Syncfusion.Maui.ListView.ItemSelectionChangedEventArgs e)
    { 
        // Does nothing unless the list, its selection collection and the panel all exist.
        if (cvFavoriteSongs != null && cvFavoriteSongs.SelectedItems!=null && PlayCtrlPart!=null)
        {
            // Keeps each item's Selected flag in step with the list selection, so that
            // DeSellectAll can reset the flags later.
            for (int i = 0; i < e.AddedItems.Count; i++)
            {
                SongInfoFavorite song = e.AddedItems[i] as SongInfoFavorite;

                song.Selected = true;
            }
            for (int i = 0; i < e.RemovedItems.Count; i++)
            {
                SongInfoFavorite song = e.RemovedItems[i] as SongInfoFavorite;

                song.Selected = false;
            }

            if (cvFavoriteSongs.SelectedItems.Count > 0)
            {
                PlayCtrlPart.IsVisible = true;
                var item = (SongInfoFavorite)cvFavoriteSongs.SelectedItems[0];
                // The label shows the first title plus a count of the others. For example, three
                // selected songs with the first titled "A" give "A 외 2곡".
                lbSelectSongs.Text = $"{item.Title}";
                if (cvFavoriteSongs.SelectedItems.Count > 1)
                    lbSelectSongs.Text += $" 외 {cvFavoriteSongs.SelectedItems.Count - 1}곡";
            }
            else
            {
                PlayCtrlPart.IsVisible = false;
            }
        }        
    }

    async void EditBtn_Clicked(System.Object sender, System.EventArgs e)
    {
        var result = await UtilFuncs.ShowSelectFavoriteFolderPopup();

        // Returns only when the popup gives a non-null result whose text is blank. A null or
        // non-blank result falls through and reloads the folders.
        if (result !=null && string.IsNullOrWhiteSpace(result.ToString()) )
        {
            return;
        }

        if (mainSongListViewModel is null)
        {
            mainSongListViewModel = (MainSongListViewModel)this.BindingContext;
            if (mainSongListViewModel is null) return;
        }

        mainSongListViewModel.GetFavoriteSongFolders();
    }

    void Drop_Tapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        VisualElement ve = sender as VisualElement;

        if (ve != null)
        {
            // Opens the dropdown just below the tapped element. For example, an element at page
            // Y=100 with height 40 opens the popup at Y=140.
            var parentPoint = UtilFuncs.GetPositionOnPage(ve);

            var ddp = new Views.PopupPage.DropDownPopupFsFolder(new Point(parentPoint.X, parentPoint.Y + ve.Height));

            Mopups.Services.MopupService.Instance.PushAsync(ddp);
        }
    }

    void cvFavoriteSongs_PropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName== "IsFocused")
        {
            SfListView control = sender as SfListView;

            if( control != null)
            {
                if (control.IsFocused)
                    return;

                foreach (SongInfoFavorite item in control.SelectedItems)
                {
                }
                
            }
        }
    }

    /// <summary>
    /// Resets every item's Selected flag before clearing the list selection. It does not hide the
    /// panel, so callers do that themselves.
    /// </summary>
    internal void DeSellectAll()
    {
        foreach (SongInfoFavorite item in cvFavoriteSongs.SelectedItems)
        {
            item.Selected = false;
        }
        cvFavoriteSongs.SelectedItems.Clear();
    }
}
