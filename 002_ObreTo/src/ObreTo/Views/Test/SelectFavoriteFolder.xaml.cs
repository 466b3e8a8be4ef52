/*
 * Manages saved favourite-song folders on a page bound to MainSongListViewModel, which is resolved
 * from MauiProgram._serviceProvider. Adding and renaming share one edit form. BtnAdd_Clicked or
 * BtnMod_Clicked hides the folder list and dims and disables MainGrid. BtnAddFolder_Clicked or
 * BtnModFolder_Clicked then calls the API, reloads the folders on success, restores the list and
 * grid, and clears the form. fsSeqLabel carries the Seq of the folder being renamed from
 * BtnMod_Clicked to BtnModFolder_Clicked. Deleting skips the form and removes the item locally.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Maui.Inputs;
using ObreTo.Models;
using ObreTo.Services;
using ObreTo.ViewModels;

namespace ObreTo.Views.Test;

public partial class SelectFavoriteFolder : ContentPage
{
	private MainSongListViewModel mainSongListViewModel;

	public SelectFavoriteFolder()
	{
		InitializeComponent();

		// The resolved view model is kept in a field so the handlers can reach FavoriteFolders and
		// reload it.
		BindingContext = mainSongListViewModel = MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();
		AppSettings.SessId = "??";
		mainSongListViewModel.mainViewModel.IsLogin = true;

		// Fills FavoriteFolders when the page is built, before the user touches anything.
		mainSongListViewModel.GetFavoriteSongFolders();
	}

	private async void BtnDel_Clicked(object sender, EventArgs e)
	{
		var folderItem = sender as ImageButton;
		if (folderItem != null)
		{
			var folder = folderItem.CommandParameter as FavoriteFolder;
			if (folder != null)
			{
				var apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
				// The local item is removed only when the API reports success. On failure the list
				// stays unchanged and no message is shown.
				if (await apiService.DelFavoriteSongFoloderAsync(folder))
				{
					mainSongListViewModel.FavoriteFolders.Remove(folder);
					UtilFuncs.ToastShow(folder.Title + " 폴더가 삭제되었습니다.");
				}
			}
		}
	}

	private void BtnMod_Clicked(object sender, EventArgs e)
	{
		var folderItem = sender as ImageButton;
		if (folderItem != null)
		{
			var folder = folderItem.CommandParameter as FavoriteFolder;
			if (folder != null)
			{
				// The label holds the Seq so BtnModFolder_Clicked can send it. The entry is
				// prefilled with the current title.
				fsSeqLabel.Text = folder.Seq;
				AddFolderName.Text = folder.Title;
				cvFavoriteFolders.IsVisible = false;
				MainGrid.Opacity = 0.3;
				MainGrid.IsEnabled = false;
			}
		}
	}

	private void BtnOk_Clicked(object sender, EventArgs e)
	{

	}

	private async void cvFavoriteFolders_SelectionChanged(object sender, Syncfusion.Maui.ListView.ItemSelectionChangedEventArgs e)
	{

		if (e.AddedItems.Count > 0)
		{
			var folder = e.AddedItems[0] as FavoriteFolder;
		}
	}
	
	private async void cbFavoriteFolders_SelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
	{
		var folder = (object)e.CurrentSelection as FavoriteFolder;
	}
	
	private void Button_Clicked(object sender, EventArgs e)
	{
		mainSongListViewModel.GetFavoriteSongFolders();
	}

	private void BtnAdd_Clicked(object sender, EventArgs e)
	{
		cvFavoriteFolders.IsVisible = false;
		MainGrid.Opacity = 0.3;
		MainGrid.IsEnabled = false;
	}

	private async void BtnAddFolder_Clicked(object sender, EventArgs e)
	{
		// A null or empty name leaves the form open and stops before any API call.
		if (string.IsNullOrEmpty(AddFolderName.Text))
		{
			UtilFuncs.ToastShow("폴더명을 넣어주세요.");
			return;
		}

		var apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
		// On success the whole folder list is reloaded from the service. On failure the last
		// response's ReturnMsg is shown.
		if (await apiService.AddFavoriteSongFoloderAsync(new FavoriteFolder(AddFolderName.Text)))
			mainSongListViewModel.GetFavoriteSongFolders();
		else
			UtilFuncs.MessageBox(apiService.GetLastResponse().ReturnMsg);

		// The form closes and resets whether the add succeeded or failed.
		cvFavoriteFolders.IsVisible = true;
		MainGrid.Opacity = 1;
		MainGrid.IsEnabled = true;
		fsSeqLabel.Text = null;
		AddFolderName.Text = null;
	}

	private async void BtnModFolder_Clicked(object sender, EventArgs e)
	{
		if (string.IsNullOrEmpty(AddFolderName.Text))
		{
			UtilFuncs.ToastShow("폴더명을 넣어주세요.");
			return;
		}

		var apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
		// Only Title and Seq are filled in, and both come from the form rather than from the list
		// item.
		var folder = new FavoriteFolder();
		folder.Title = AddFolderName.Text;
		folder.Seq = fsSeqLabel.Text;
		if (await apiService.UpdFavoriteSongFoloderAsync(folder))
		{
			mainSongListViewModel.GetFavoriteSongFolders();
			UtilFuncs.ToastShow(folder.Title + " 폴더가 변경 되었습니다.");
		}
		else
		{
			UtilFuncs.MessageBox(apiService.GetLastResponse().ReturnMsg);
		}

		// The form is reset after both outcomes, so a failed rename must be typed again.
		fsSeqLabel.Text = null;
		AddFolderName.Text = null;
		cvFavoriteFolders.IsVisible = true;
		MainGrid.Opacity = 1;
		MainGrid.IsEnabled = true;
	}
}
