/*
 * Age drop-down that closes all popups, calls SetReady(false), then sends the first two characters
 * of the clicked button's text on the "POPULAR" channel.
 */
using CommunityToolkit.Mvvm.Messaging;
using Mopups.Pages;
using Mopups.Services;

namespace ObreTo.Views.PopupPage;

public partial class DropDownPupupAge : Mopups.Pages.PopupPage
{
	public DropDownPupupAge(Point pos)
	{
		InitializeComponent();

		DropDownCtrl.Margin = new Thickness(pos.X, pos.Y, 0, 0);
	}

	private void Button_Clicked(object sender, EventArgs e)
	{
		var button = sender as Button;
		if (button != null)
		{
			// The button text needs at least two characters, or Substring throws.
			string val = button.Text.Substring(0, 2);
			MopupService.Instance.PopAllAsync(true);
			UtilFuncs.SetReady(false);
			WeakReferenceMessenger.Default.Send(val, "POPULAR");
		}
	}
}
