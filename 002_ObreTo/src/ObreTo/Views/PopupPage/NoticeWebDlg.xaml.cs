/*
 * Notice popup: when it opens, it fetches the TJ860 result and shows its ImgUrl in a web view.
 * Tapping the notice opens a link built from that result. The date button stores the current time
 * under "CheckNotice" through SettingService before closing.
 */
using System;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics;
using ObreTo.Models;
using ObreTo.Services;

namespace ObreTo.Views.PopupPage;

public partial class NoticeWebDlg : Popup
{
	public NoticeWebDlg()
	{
		InitializeComponent();
        this.Size = new Size(424, 597);
        this.Opened += NoticeWebDlg_Opened;
    }
    /// <summary>
    /// Set only by the Opened handler; stays null until the fetch returns, so earlier taps do
    /// nothing.
    /// </summary>
    TJ860Result  tJ860Result;
    private async void NoticeWebDlg_Opened(object? sender, PopupOpenedEventArgs e)
    {
        var tjApiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
        if (tjApiService != null)
        {
            tJ860Result = await tjApiService.GetTJ860ServiceAsync();
            if (tJ860Result != null)
            {
                EventWebView.Source = tJ860Result.ImgUrl;
            }
        }
    }

    async private void btn_CloseClicked(object sender, EventArgs e)
    {
        await CloseAsync("Close button tapped");
    }
    /// <summary>
    /// Saves DateTime.Now under the key "CheckNotice" and then closes with the result "Close".
    /// </summary>
    async private void btnCheckDate_Clicked(object sender, EventArgs e)
    {
        var settingSvc = MauiProgram._serviceProvider.GetRequiredService<SettingService>();
        await settingSvc.Save<DateTime>("CheckNotice", DateTime.Now);
        await CloseAsync("Close");
    }

    /// <summary>
    /// Opens MoveUrl when it starts with "http". Otherwise it builds the event list link from
    /// EnType and EventSeq.
    /// </summary>
    async private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        if (tJ860Result == null)
            return;

        var SpecialUrl = "https://www.songstore.example/enList.jsp?specId=11&gubun=WINDOWS";
        // An empty MoveUrl, or one such as a relative path that lacks an http prefix, takes the
        // built-link branch.
        if (string.IsNullOrEmpty(tJ860Result.MoveUrl) || !tJ860Result.MoveUrl.StartsWith("http"))
        {
            // 상세이벤트 리스트로 이동
            await Launcher.OpenAsync(string.Format(SpecialUrl + "&enType={0}&eventSeq={1}", tJ860Result.EnType, tJ860Result.EventSeq));
        }
        else
        {
            await Launcher.OpenAsync(tJ860Result.MoveUrl);
        }
    }
}
