/*
 * A view that shows the reserved-song list from a MainSongListViewModel, read lazily from
 * BindingContext and cached in a field. Selecting rows in cvReserved shows the PlayCtrlPart panel
 * and sets a summary label. Actions on the selection can give songs priority, play one, or delete
 * them in the database and reload the list. Any handler that needs the view model returns quietly
 * if BindingContext is still null.
 */
using System;
using System.Collections.Generic;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Media;


using ObreTo.ViewModels;
using static Syncfusion.Maui.ListView.ListViewSelectionController;
using Microsoft.Maui.Controls.PlatformConfiguration.GTKSpecific;
using Mopups.Services;
using Syncfusion.Maui.ListView;
using ObreTo.Models;

namespace ObreTo.Views;

public partial class ListReservedSong : ContentView
{
	public ListReservedSong()
	{
		this.InitializeComponent();
	}

	/// <summary>
	/// Set the first time a handler finds it null, and never re-read after that, so a later
	/// BindingContext change is not picked up.
	/// </summary>
	MainSongListViewModel mainSongListViewModel;
	/// <summary>
	/// Reloads the reserved songs through the view model and hides the selection panel.
	/// </summary>
	internal void RefreshData()
	{
		if (mainSongListViewModel == null)
		{
			// A null BindingContext stays null and causes an early return, but a BindingContext of
			// another type makes this cast throw.
			mainSongListViewModel = (MainSongListViewModel)BindingContext;
			
			if(mainSongListViewModel == null) return;
		}

		mainSongListViewModel.GetReservedSongs();

		this.PlayCtrlPart.IsVisible = false;
    }

    private async void ReservePriority_Tapped(object sender, TappedEventArgs e)
    {
        // Each selected item is saved with bPriority first and only deleted in a second pass,
        // after every save has finished.
        List<SongInfoLocal> songList = new();
        foreach (SongInfoLocal item in cvReserved.SelectedItems)
        {
			songList.Add(item);
            await UtilFuncs.dBService.SaveItem(item, bPriority: true);  //우선예약으로 추가
        }

        foreach(SongInfoLocal item in songList)
        {
            await UtilFuncs.dBService.DeleteItemAsync(item);      //선택된 것 숨김들 삭제
        }

        if (mainSongListViewModel == null)
        {
            mainSongListViewModel = (MainSongListViewModel)BindingContext;

            if (mainSongListViewModel == null) return;
        }

        // Reloads the list so the prioritized songs show up after the deletes.
        mainSongListViewModel.GetReservedSongs();
        UtilFuncs.ToastShow("우선예약되었습니다.");
    }

    private void PlayStart_Tapped(object sender, TappedEventArgs e)
    {
        if (mainSongListViewModel == null)
        {
            mainSongListViewModel = (MainSongListViewModel)BindingContext;

            if (mainSongListViewModel == null) return;
        }

		// An explicit selection wins over list order. With three reserved songs and none selected,
		// ReservedSongs[0] plays; with two selected, only SelectedItems[0] plays.
		if (mainSongListViewModel.ReservedSongs.Count > 0)
		{
			SongInfoLocal songInfo;
			if (cvReserved.SelectedItems.Count > 0)
			{
				songInfo = (SongInfoLocal)cvReserved.SelectedItems[0];
			}
			else
			{
				songInfo = mainSongListViewModel.ReservedSongs[0];
			}
			
			if(songInfo != null)
			{
				// The song leaves the reserved list before the player opens.
				mainSongListViewModel.DelReservedSong(songInfo);
                PlayCtrlPart.IsVisible = false;

				UtilFuncs.ShowPlayer(songInfo);
            }

            return;
		}
        else
        {
			UtilFuncs.MessageBox("예약곡이 없습니다.");
        }
    }

    private async void DelReserveSongs_Tapped(object sender, TappedEventArgs e)
    {
		// IDs are collected first and then deleted one at a time, with a reload after each delete,
		// so three selected songs cause three reloads.
		List<int> songList = new();
        foreach (SongInfoLocal? item in cvReserved.SelectedItems)
        {
            songList.Add(item.ID);
        }

        foreach (int id in songList)
        {
	        await UtilFuncs.dBService.DeleteItemAsync(id);
	        RefreshData();
        }
    }

    private void DragGestureRecognizer_DragStarting(object sender, DragStartingEventArgs e)
    {
        e.Data.Text = "이동....";
	}

    private void DropGestureRecognizer_DragOver(object sender, DragEventArgs e)
    {
        e.Data.Text = "DropGestureRecognizer_DragOver....";
    }

    private void StartAll_Clicked(object sender, EventArgs e)
    {
        if (mainSongListViewModel == null)
        {
            mainSongListViewModel = (MainSongListViewModel)BindingContext;

            if (mainSongListViewModel == null) return;
        }

        // Raises a change notification named "EmptyResevedList" on this view.
        OnPropertyChanged("EmptyResevedList");

        if (mainSongListViewModel.ReservedSongs.Count > 0)
        {
	        // Unlike PlayStart_Tapped, this ignores the selection and always plays the head of the
	        // list. The reference is kept before DelReservedSong removes it.
	        SongInfoBase? songInfo = mainSongListViewModel.ReservedSongs[0];
	        mainSongListViewModel.DelReservedSong(mainSongListViewModel.ReservedSongs[0]);
	        PlayCtrlPart.IsVisible = false;

	        UtilFuncs.ShowPlayer(songInfo);
	        return;
        }
        else
        {
	        UtilFuncs.MessageBox("예약곡이 없습니다.");

        };
    }


    private void cvReserved_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
    {
        if (cvReserved != null)
        {
            if (cvReserved.SelectedItems != null)
            {
                if (PlayCtrlPart != null)
                {
                    // Copies the list's selection changes into each model's Selected flag, setting
                    // added items and clearing removed ones.
                    for (int i = 0; i < e.AddedItems.Count; i++)
                    {
                        (e.AddedItems[i] as SongInfoLocal).Selected = true;
                    }
                    for (int i = 0; i < e.RemovedItems.Count; i++)
                    {
                        (e.RemovedItems[i] as SongInfoLocal).Selected = false;
                    }
                    if (this.cvReserved.SelectedItems.Count > 0)
                    {
                        PlayCtrlPart.IsVisible = true;

                        SongInfoLocal selectedSong = (SongInfoLocal)this.cvReserved.SelectedItems[0];
                        // The label shows the first selected title, plus a count suffix for the
                        // rest. With three songs selected it reads the title followed by " 외 2곡".
                        this.lbSelectSongs.Text = string.Format(selectedSong.Title ?? "");
                        if (cvReserved.SelectedItems.Count > 1)
                            lbSelectSongs.Text += string.Format($" 외 {cvReserved.SelectedItems.Count - 1}곡");
                    }
                    else//선택된 곡이 없으면
                    {
                        PlayCtrlPart.IsVisible = false;
                    }
                }
            }
        }
    }
	/// <summary>
	/// Clears each model's Selected flag before emptying the list's own selection.
	/// </summary>
	internal void DeSellectAll()
	{
		foreach (SongInfoLocal? item in cvReserved.SelectedItems)
		{
			item.Selected = false;
		}
		cvReserved.SelectedItems.Clear();

	}

    /// <summary>
    /// Only the model flags are cleared here; SelectedItems keeps its contents during the drag.
    /// </summary>
    private void cvReserved_ItemDragging(object sender, ItemDraggingEventArgs e)
    {
        foreach (SongInfoLocal? item in cvReserved.SelectedItems)
        {
            item.Selected = false;
        }
    }
}
