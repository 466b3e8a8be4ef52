/*
 * Plays a video in a web view popup and steps through the view model's TJLegendSubItems with Next
 * and Prev buttons. The current item lives in the video field. Each step finds its index, swaps in
 * the neighbour and calls SetVideo, which reloads the player and recomputes which buttons are
 * enabled. Opening dims the main page, and closing restores it.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Mopups.Pages;
using Mopups.Services;
using System;
using ObreTo.Models;
using ObreTo.ViewModels;

namespace ObreTo.Views.PopupPage;

public partial class YoutubeToolkitDlg : Popup
{
  private Array10 video;
  private LegendContentViewModel contentViewModel;
  public YoutubeToolkitDlg()
  {
    InitializeComponent();
    Size = new Size(880, 650);
  }

  public YoutubeToolkitDlg(Array10 video, LegendContentViewModel contentViewModel, string title = "PICK")
  {
    InitializeComponent();
    Size = new Size(880, 650);
    this.video = video;
    this.contentViewModel = contentViewModel;
    labelPickNow.Text = title;
    SetVideo(video);
		// Close_Clicked sets this back to 1 and re-enables the main page.
		Microsoft.Maui.Controls.Application.Current.MainPage.Opacity = 0.9;
	}
	private void SetVideo(Array10 video)
  {
    // The player page on the LoginUrl host gets the video id and device in its query string.
    webView.Source = string.Format(AppSettings.LoginUrl + "/yt_player.html?videoId="+ video.VideoId + "&device=PC");
    videoTitle.Text = video.Title;

		ResetNaviBtn();
  }
  private void Close_Clicked(object sender, EventArgs e)
  {
    // Blanking the source and reloading clears the player page before the popup closes.
    webView.Source = "";
    webView.Reload();
    Microsoft.Maui.Controls.Application.Current.MainPage.IsEnabled = true;
    Microsoft.Maui.Controls.Application.Current.MainPage.Opacity =1;
    Close();
  }

  private async void GoYouTube_Clicked(object sender, EventArgs e)
  {
		await Launcher.Default.OpenAsync("https://www.youtube.com/watch?v="+ video.VideoId);
  }

	private void ResetNaviBtn()
	{
    if (contentViewModel==null || contentViewModel.TJLegendSubItems.Count == 0)
    {
      GoNextBtn.IsEnabled = false;
      GoPrevBtn.IsEnabled = false;
      return;
    }
    GoNextBtn.IsEnabled = true;
    GoPrevBtn.IsEnabled = true;
    // With 3 items, index 0 disables Prev, and index 2 disables Next because 3 == 2 + 1. An item
    // missing from the list gives -1 and leaves both enabled.
    var index=contentViewModel.TJLegendSubItems.IndexOf(video);
    if(index==0)
    {
      GoPrevBtn.IsEnabled = false;
    }
    else if(contentViewModel.TJLegendSubItems.Count == index + 1)
    {
      GoNextBtn.IsEnabled = false;
    }
	}
  private void GoNextBtn_Clicked(object sender, EventArgs e)
  {
    if (!GoNextBtn.IsEnabled)
      return;
    if (contentViewModel == null || contentViewModel.TJLegendSubItems.Count == 0)
      return;
    var index = contentViewModel.TJLegendSubItems.IndexOf(video);
    // An index of -1 moves to the first item. On the last item there is no next, so only the
    // button is disabled.
    if(contentViewModel.TJLegendSubItems.Count > index+1)
    {
      video = contentViewModel.TJLegendSubItems[index + 1];
      SetVideo(video);
    }
    else
    {
      GoNextBtn.IsEnabled = false;
    }
  }
  private void GoPrevBtn_Clicked(object sender, EventArgs e)
  {
    if (!GoPrevBtn.IsEnabled)
      return;
    if (contentViewModel == null || contentViewModel.TJLegendSubItems.Count == 0)
      return;
    var index = contentViewModel.TJLegendSubItems.IndexOf(video);
    if(index>0)
    {
      video = contentViewModel.TJLegendSubItems[index - 1];
      SetVideo(video);
    }
    else
    {
      GoPrevBtn.IsEnabled = false;
    }
  }
}
