/*
 * Fixed 350 by 200 popup with two actions: close, or open the shop page in the system browser with
 * AppSettings.SessId and a WINDOWS route added to the query string, then close.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Graphics;
using System;
using Application = Microsoft.Maui.Controls.Application;

namespace ObreTo.Views.PopupPage;

public partial class NeedPaidMsgPopup : Popup
{
	#region Member Variables
	#endregion
	#region Constructor
	public NeedPaidMsgPopup()
	{
		InitializeComponent();

        Size = new Size(350, 200);
    }
	#endregion
	private async void btn_CloseClicked(object sender, EventArgs e)
	{
		await CloseAsync("Close button tapped");
	}
    async private void btnShop_Clicked(object sender, EventArgs e)
    {
        // The session id is appended without encoding; the popup closes after the browser launch
        // is awaited.
        await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync("https://www.songstore.example/Main.tjc?mp=shop_1&accessSessId=" + AppSettings.SessId + "&accessRoute=WINDOWS");
        await CloseAsync("Close button tapped");

    }
}
