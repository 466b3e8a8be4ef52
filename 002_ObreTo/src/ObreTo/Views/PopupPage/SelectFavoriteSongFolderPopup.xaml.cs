/*
 * Lets the user pick a favorite-song folder and closes with that folder's Seq as the popup result,
 * or with null when nothing is selected or the close button is pressed. The folder list lives on
 * the shared MainSongListViewModel, which is also the binding context. It is loaded on first open
 * and refetched after each add or rename. Adding and renaming share one form: the buttons set
 * fsSeqLabel (null for a new folder), hide the list and dim and disable MainGrid until the form's
 * save or close handler restores them. A drag reorder is saved only when OK is pressed.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Mopups.Services;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.ListView;
using System;
using System.Collections.Generic;
using System.Linq;
using ObreTo.Models;
using ObreTo.Services;
using ObreTo.ViewModels;

namespace ObreTo.Views.PopupPage;

public partial class SelectFavoriteSongFolderPopup : Popup
{
	private MainSongListViewModel mainSongListViewModel;
	/// <summary>
	/// Set when a drag ends in a drop, so BtnOk_Clicked knows the order changed and must be saved
	/// before closing.
	/// </summary>
	bool _folderDragging = false;

	public SelectFavoriteSongFolderPopup()
	{
		InitializeComponent();

		// Kept in a field so the handlers can reach FavoriteFolders without casting
		// BindingContext.
		BindingContext =mainSongListViewModel= MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();
		Size = new Size(600, 300);
		Opened += SelectFavoriteSongFolderPopup_Opened;
	}

	private void SelectFavoriteSongFolderPopup_Opened(object sender, PopupOpenedEventArgs e)
	{
		// Fetches only when the list is empty, so a reopened popup reuses folders that are already
		// loaded.
		if (mainSongListViewModel.FavoriteFolders.Count < 1)
		{
			mainSongListViewModel.GetFavoriteSongFolders();
		}
	}

	private async void BtnOk_Clicked(object sender, EventArgs e)
	{
		//save sort		
		if (_folderDragging)
		{
			// The order is saved before closing so the caller sees the new sort, and the flag is
			// then cleared so a second OK does not save again.
			await mainSongListViewModel.SetFavoriteFoldersSort();
			_folderDragging = false;
		}

		if (cvFavoriteFolders.SelectedItem != null)
		{
			var folder = cvFavoriteFolders.SelectedItem as FavoriteFolder;
			if (folder != null)
			{
				// The caller receives this Seq as the popup result.
				await CloseAsync(folder.Seq);
			}
		}
		else
		{
			await CloseAsync(null);
		}
	}

	private async void BtnClose_Clicked(object sender, EventArgs e)
	{
		await CloseAsync(null);
	}

	private async void BtnDel_Clicked(object sender, EventArgs e)
	{
		var btn = sender as ImageButton;
		if (btn == null) return;
		var folder = btn.CommandParameter as FavoriteFolder;
		// The folder with this fixed title cannot be deleted, and the rename handler skips it the
		// same way.
		if (folder == null || folder.Title.Equals("나의 애창곡"))
		{
			return;
		}
		try
		{
			if (await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("", "해당 목록에 등록된 애창곡이\n모두 삭제 됩니다.\n폴더를 삭제하시겠습니까?", "삭제", "취소"))
			{
				TJApiService apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
				var r = await apiService.DelFavoriteSongFoloderAsync(folder);
				if (r)
				{
					// The folder is removed from the local list only after the API reports
					// success, so no reload is needed.
					mainSongListViewModel.FavoriteFolders.Remove(folder);
					UtilFuncs.ToastShow(folder.Title + " 폴더가 삭제되었습니다.");
				}
			}
		}
		catch (Exception ex)
		{
			MauiProgram.logger.Debug(ex);
			UtilFuncs.ToastShow("폴더 삭제 중 오류가 발생했습니다.");
		}
	}

	private void BtnMod_Clicked(object sender, EventArgs e)
	{
		var btn = sender as ImageButton;
		if (btn != null)
		{
			var folder = btn.CommandParameter as FavoriteFolder;
			if (folder != null)
			{
				if (folder.Title.Equals("나의 애창곡"))
				{
					return;
				}
				// Storing the Seq puts the shared form into rename mode, and BtnModFolder_Clicked
				// reads it back to find the folder.
				fsSeqLabel.Text = folder.Seq;
				AddFolderName.Text = folder.Title;
				cvFavoriteFolders.IsVisible=false;
				MainGrid.Opacity = 0.3;
				MainGrid.IsEnabled = false;
				dataFormTitle.Text = "애창곡 폴더 수정";
			}
		}
	}

	private async void cvFavoriteFolders_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
	{
	}

	private async void cbFavoriteFolders_SelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
	{
	}

	private void BtnAdd_Clicked(object sender, EventArgs e)
	{
		// A cleared Seq marks the shared form as adding a new folder.
		fsSeqLabel.Text = null;
		AddFolderName.Text = null;
		cvFavoriteFolders.IsVisible=false;
		MainGrid.Opacity = 0.3;
		MainGrid.IsEnabled = false;
		dataFormTitle.Text = "애창곡 폴더 추가";
	}

	private async void BtnAddFolder_Clicked(object sender, EventArgs e)
	{
		if (string.IsNullOrEmpty(AddFolderName.Text))
		{
			UtilFuncs.ToastShow("폴더명을 넣어주세요.");
		}
		else
		{
			TJApiService apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
			var r = await apiService.AddFavoriteSongFoloderAsync(new FavoriteFolder(AddFolderName.Text));
			if (r)
			{
				// On success the list is refetched instead of having the folder inserted locally.
				mainSongListViewModel.GetFavoriteSongFolders();
			}
			else
			{
				UtilFuncs.MessageBox(apiService.GetLastResponse().ReturnMsg);
			}
			// The form closes and its fields reset whether or not the call succeeded.
			cvFavoriteFolders.IsVisible = true;
			MainGrid.Opacity = 1;
			MainGrid.IsEnabled = true;
			fsSeqLabel.Text = null;
			AddFolderName.Text = null;
		}
	}

	private async void BtnModFolder_Clicked(object sender, EventArgs e)
	{
		if (string.IsNullOrEmpty(AddFolderName.Text))
		{
			UtilFuncs.ToastShow("폴더명을 넣어주세요.");
		}
		else
		{

			TJApiService apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
			FavoriteFolder folder = new FavoriteFolder();
			folder.Title = AddFolderName.Text;
			// The Seq stored by BtnMod_Clicked identifies the folder to rename.
			folder.Seq = fsSeqLabel.Text;
			var r = await apiService.UpdFavoriteSongFoloderAsync(folder);
			if (r)
			{
				mainSongListViewModel.GetFavoriteSongFolders();
				UtilFuncs.ToastShow(folder.Title + " 폴더가 변경 되었습니다.");
			}
			else
			{
				UtilFuncs.MessageBox(apiService.GetLastResponse().ReturnMsg);
			}
			fsSeqLabel.Text = null;
			AddFolderName.Text = null;
			cvFavoriteFolders.IsVisible = true;
			MainGrid.Opacity = 1;
			MainGrid.IsEnabled = true;
		}
	}

	private void BtnCloseFolder_Clicked(object sender, EventArgs e)
	{
		// Closes the form without saving, and the typed name stays until the add or rename button
		// sets it again.
		cvFavoriteFolders.IsVisible = true;
		MainGrid.Opacity = 1;
		MainGrid.IsEnabled = true;
	}

	private void cvFavoriteFolders_ItemDragging(object sender, ItemDraggingEventArgs e)
	{
		// Only a completed drop counts, and other drag actions leave the flag unchanged.
		if (e.Action== DragAction.Drop)
		{
			_folderDragging = true;
		}
	}
}
