/*
 * Shows a fixed-size popup that writes the app version into labelVersion each time it opens. It
 * has a close button and a shop button, and both close the popup with the same result string.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using SharpHook;
using ObreTo.ModalPage;

namespace ObreTo.Views.PopupPage;

public partial class AppInfoPopup : CommunityToolkit.Maui.Views.Popup
{
	private TaskPoolGlobalHook hook;

	public AppInfoPopup()
	{
		InitializeComponent();

		// The popup is fixed at 380 by 230 units.
		Size = new Size(380, 230);

		this.Opened += AppInfoPopup_Opened;
	}

	private async void AppInfoPopup_Opened(object sender, PopupOpenedEventArgs e)
	{
		labelVersion.Text = $"버전 {AppInfo.VersionString}";
	}

	private async void OnKeyPressed(object sender, KeyboardHookEventArgs e)
	{
	}

	private async void btn_CloseClicked(object sender, EventArgs e)
	{
		await base.CloseAsync("Close button tapped");
	}

	private async void btnShop_Clicked(object sender, EventArgs e)
	{
		// Opens the shop page in the system browser with AppSettings.SessId in the query, then
		// closes the popup.
		await Launcher.OpenAsync("https://www.shop.example/Main.html?mp=shop_1&accessSessId=" + AppSettings.SessId + "&accessRoute=WINDOWS");
		await base.CloseAsync("Close button tapped");
	}
}
