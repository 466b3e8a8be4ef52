/*
 * Genre drop-down that makes one button per Constants.GenreText value. A click maps the button
 * text back to its key and sends that key on the "POPULAR" channel.
 */
using CommunityToolkit.Mvvm.Messaging;
using Mopups.Pages;
using Mopups.Services;

namespace ObreTo.Views.PopupPage;

public partial class DropDownPupupGenre : Mopups.Pages.PopupPage
{
	public DropDownPupupGenre(Point pos)
	{
		InitializeComponent();

		DropDownCtrl.Margin = new Thickness(pos.X, pos.Y, 0, 0);

		foreach (var item in Constants.GenreText)
		{
			var btn = new Button() { Text = item.Value };
			btn.Clicked += Button_Clicked;
			DropDownCtrl.Add(btn);
		}
	}

	private void Button_Clicked(object sender, EventArgs e)
	{
		var button = sender as Button;
		if (button != null)
		{
			// "B" is sent when no genre text matches the button.
			string val = "B";
			foreach (var item in Constants.GenreText)
			{
				if (item.Value.Equals(button.Text))
				{
					val = item.Key;
					// If two entries share the same text, the first key found wins.
					break;
				}
			}
			MopupService.Instance.PopAllAsync(true);
			UtilFuncs.SetReady(false);
			WeakReferenceMessenger.Default.Send(val, "POPULAR");
		}
	}
}
