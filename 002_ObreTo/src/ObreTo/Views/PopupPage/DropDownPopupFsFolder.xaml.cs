/*
 * Shows a drop-down of favourite folders at a given position. The constructor builds one tappable
 * label per folder from the view model's FavoriteFolders, so folders added later appear only when
 * a new popup is created. Choosing a folder sets SelectedFavoriteFolder, loads its songs and
 * closes every Mopups page.
 */
using Mopups.Pages;
using Mopups.Services;
using ObreTo.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace ObreTo.Views.PopupPage;

public partial class DropDownPopupFsFolder : Mopups.Pages.PopupPage
{
	public DropDownPopupFsFolder(Point pos)
	{
		InitializeComponent();

		// pos becomes the top-left margin, so the list opens at that point.
		DropDownCtrl.Margin = new Thickness(pos.X, pos.Y, 0, 0);

		var vm = MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();
		foreach (var item in vm.FavoriteFolders)
		{
			var label = new Label() { Text = item.Title };
			var tap = new TapGestureRecognizer();
			tap.Tapped += Tap_Tapped;
			// The folder rides on CommandParameter and reaches Tap_Tapped through e.Parameter.
			tap.CommandParameter = item;
			label.GestureRecognizers.Add(tap);

			DropDownCtrlLayout.Add(label);
		}
	}

	private void Tap_Tapped(object sender, TappedEventArgs e)
	{
		var folder = e.Parameter as Models.FavoriteFolder;
		if (folder is not null)
		{
			var vm = MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();
			vm.SelectedFavoriteFolder = folder;
			vm.GetFavoriteSongs(folder);
		}

		// All popups close even when the parameter is not a folder.
		MopupService.Instance.PopAllAsync(true);
	}

	private void Button_Clicked(object sender, EventArgs e)
	{
		var button = sender as Button;
		if (button != null)
		{
			var fav = button.CommandParameter as Models.FavoriteFolder;
			if (fav != null)
			{
				var vm = MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();
				vm.SelectedFavoriteFolder = fav;
				vm.GetFavoriteSongs(fav);
			}

			MopupService.Instance.PopAllAsync(true);
		}
	}

	private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
	{
	}
}
