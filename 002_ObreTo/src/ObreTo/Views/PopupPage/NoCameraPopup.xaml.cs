/*
 * Fixed 472 by 224 popup that either closes with a fixed result string or opens a support page in
 * the system browser. Tapping outside returns a different fixed string.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Graphics;
using System;

namespace ObreTo.Views.PopupPage;

public partial class NoCameraPopup : Popup
{
	#region Member Variables

	#endregion
	#region Constructor
	public NoCameraPopup()
	{
		InitializeComponent();

		Size = new Size(472, 224);
		ResultWhenUserTapsOutsideOfPopup = "User Tapped Outside of Popup";

        Opened += NoCameraPopup_Opened;
        Closed += NoCameraPopup_Closed;
    }

	private void NoCameraPopup_Closed(object sender, PopupClosedEventArgs e)
	{
	}

	private void NoCameraPopup_Opened(object sender, PopupOpenedEventArgs e)
	{
    }

    #endregion
    async private void btn_CloseClicked(object sender, EventArgs e)
	{
		await CloseAsync("Close button tapped");
	}
	async private void btn_inquireClicked(object sender, EventArgs e)
	{
		// Unlike the close button, this leaves the popup open after launching the browser.
		await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync("https://www.songstore.example/Main.tjc?mp=footer_cs_2");
	}
}
