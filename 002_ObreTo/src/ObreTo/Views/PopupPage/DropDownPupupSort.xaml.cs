/*
 * Sort drop-down that closes all popups, calls SetReady(false), and sends the clicked button's
 * text unchanged on the "LEGENDSORT" channel.
 */
using Mopups.Pages;
using Mopups.Services;
using CommunityToolkit.Mvvm.Messaging;

namespace ObreTo.Views.PopupPage;

public partial class DropDownPupupSort : Mopups.Pages.PopupPage
{
	public DropDownPupupSort(Point pos)
	{
		InitializeComponent();

		DropDownCtrl.Margin = new Thickness(pos.X, pos.Y, 0, 0);
	}

	private void Button_Clicked(object sender, EventArgs e)
	{
		var button = sender as Button;
		if (button != null)
		{
			var msg = button.Text;
			MopupService.Instance.PopAllAsync(true);
			UtilFuncs.SetReady(false);
			WeakReferenceMessenger.Default.Send(msg, "LEGENDSORT");
		}
	}
}
