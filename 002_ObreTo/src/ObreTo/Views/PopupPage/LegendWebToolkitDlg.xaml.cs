/*
 * Popup that plays a legend video fetched by the item's Seq through TJ401 and shows its counts and
 * comments, with previous/next navigation over the view model's list. The constructor that takes
 * an item stores it, stores the list and calls SetVideo. SetVideo fills the labels and heart icon,
 * starts playback and sets the arrow states. Recommending and commenting call TJ402 and TJ403,
 * then re-fetch through RefreshComment. Close stops the video and restores the main page's opacity
 * and enabled state.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Views;
using System.Collections.ObjectModel;
using ObreTo.Models;
using ObreTo.Services;
using ObreTo.ViewModels;

namespace ObreTo.Views.PopupPage;

public partial class LegendWebToolkitDlg : Popup
{
    #region Member Variables
    /// <summary>
    /// Current item. Its Seq is sent to TJ401, TJ402 and TJ403, and the navigation handlers replace
    /// it.
    /// </summary>
    LegendItem                              video;
    /// <summary>
    /// Shared reference to the view model's collection, and navigation relies on IndexOf finding
    /// the current item in it. Null when no view model is given, which disables both arrows.
    /// </summary>
    ObservableCollection<LegendItem>        _items = null;
    TJApiService                           apiService;
    #endregion
    #region Constructor
    /// <summary>
    /// Only wires the Opened and Closed handlers; no item or list is set and no content is fetched.
    /// </summary>
    public LegendWebToolkitDlg()
    {
        InitializeComponent();

        this.Size = new Size(880, 900);

        Opened += LegendToolkitDlg_Opened;
        Closed += LegendToolkitDlg_Closed;
        apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
    }

    private void LegendToolkitDlg_Closed(object? sender, PopupClosedEventArgs e)
    {
        
    }

    private void LegendToolkitDlg_Opened(object? sender, PopupOpenedEventArgs e)
    {
    }

    /// <summary>
    /// Dims the main page to 0.9 opacity, which Close_Clicked restores. SetVideo runs without being
    /// awaited, so the constructor returns before data arrives.
    /// </summary>
    public LegendWebToolkitDlg(LegendItem video, LegendContentViewModel contentViewModel)
    {
        InitializeComponent();

        this.Size = new Size(880, 920);

        apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
        this.video = video;
        if (contentViewModel != null)
            _items = contentViewModel.TJLegendChallengeItems;
        SetVideo(video);
        Application.Current.MainPage.Opacity = 0.9;
    }
    #endregion
    #region Private Functions
    /// <summary>
    /// Surrounds the load with SetReady(false) and SetReady(true). The true call sits after the
    /// catch and is reached even when a step throws; the error is logged and the later updates are
    /// skipped.
    /// </summary>
    private async void SetVideo(LegendItem video)
    {
        UtilFuncs.SetReady(false);
        try
        {
            Thread.Sleep(500);
            TJ401Result LegendResult = await apiService.GetTJ401ServiceAsync(video.Seq);

            // Only the first legend entry is used. If the list is empty, the previous values stay
            // on screen, but comments and arrows still refresh.
            if (LegendResult.Legends.Count > 0)
            {
                videoTitle.Text                = LegendResult.Legends[0].Title;
                lblCdate.Text                  = LegendResult.Legends[0].Cdate;
                lblRecommCnt.Text              = LegendResult.Legends[0].RecommCnt.ToString();
                lblReplyCnt.Text               = LegendResult.Legends[0].ReplyCnt.ToString();

                if (LegendResult.Legends[0].RecommYn == FsYn.Y)
                    btnRecomm.Source = ImageSource.FromFile("ic_heart_fill_14px.png");
                else
                    btnRecomm.Source = ImageSource.FromFile("ic_heart_outline.png");


                // Non-absolute or malformed URLs leave the media source unchanged and nothing is
                // played.
                if (Uri.IsWellFormedUriString(LegendResult.Legends[0].VideoUrl, UriKind.Absolute))
                {
                    mediaElement.Source = MediaSource.FromUri(LegendResult.Legends[0].VideoUrl);
                    mediaElement.Play();
                }
            }
            cvComment.ItemsSource = LegendResult.Comments;

            // The arrows depend on the current item's position, which changes on every navigation.
            ResetNaviBtn();
        }
        catch (Exception ex) 
        {
            MauiProgram.logger.Error(ex);
        }
        UtilFuncs.SetReady(true);
    }
    /// <summary>
    /// Fetches TJ401 again to refresh only the counts, the heart icon and the comments; the title
    /// and the video are not reloaded. A null result leaves the screen as is.
    /// </summary>
    private async void RefreshComment()
    {
        TJ401Result LegendResult = await apiService.GetTJ401ServiceAsync(video.Seq);
        if (LegendResult == null)
            return;

        if (LegendResult.Legends.Count > 0)
        {
            lblRecommCnt.Text = LegendResult.Legends[0].RecommCnt.ToString();
            lblReplyCnt.Text = LegendResult.Legends[0].ReplyCnt.ToString();
            if (LegendResult.Legends[0].RecommYn == FsYn.Y)
                btnRecomm.Source = ImageSource.FromFile("ic_heart_fill_14px.png");
            else
                btnRecomm.Source = ImageSource.FromFile("ic_heart_outline.png");
        }
        cvComment.ItemsSource = LegendResult.Comments;
    }
    /// <summary>
    /// CommentUP_Clicked calls this with null sender and args, so the body uses neither.
    /// </summary>
    private void Close_Clicked(object sender, EventArgs e)
    {
        mediaElement.Stop();
        Application.Current.MainPage.IsEnabled = true;
        Application.Current.MainPage.Opacity = 1.0;
        Close();
    }
    /// <summary>
    /// A user who is not logged in gets ReturnResultPopup. Only the "LOGIN" result closes this
    /// popup and calls Login; anything else does nothing further.
    /// </summary>
    async private void CommentUP_Clicked(object sender, EventArgs e)
    {
        var viewModel = MauiProgram._serviceProvider.GetRequiredService<MainViewModel>();

        if (!viewModel.IsLogin)   
        {
            var result = await Application.Current.MainPage.ShowPopupAsync(new ReturnResultPopup());
            if (result.Equals("LOGIN"))
            {
                Close_Clicked(null, null);
                viewModel.Login();
            }
        }
        else
            await CommentUp();
    }
    /// <summary>
    /// Goes straight to CommentUp, with no login check here.
    /// </summary>
    async private void CommentEntry_Completed(object sender, EventArgs e)
    {
        await CommentUp();
    }
    /// <summary>
    /// Empty or whitespace text returns without a call. On success the entry is cleared and the
    /// list is reloaded through RefreshComment, which is not awaited.
    /// </summary>
    async Task CommentUp()
    {
        var cmtText = CommentEntry.Text;

        if (string.IsNullOrWhiteSpace(cmtText))
            return;

        await apiService.GetTJ403ServiceAsync( video.Seq, cmtText);
        CommentEntry.Text = string.Empty;
        RefreshComment();
    }
    async private void btnRecomm_Clicked(object sender, EventArgs e)
    {
        await apiService.GetTJ402ServiceAsync(video.Seq);

        RefreshComment();
    }
    /// <summary>
    /// Trace with 4 items: index 0 turns off previous, index 3 turns off next, and indexes 1 and 2
    /// keep both on. A single item takes the index 0 branch, so next stays on until a tap disables
    /// it.
    /// </summary>
    void ResetNaviBtn()
    {
        if (_items == null || _items.Count == 0)
        {
            GoNextBtn.IsEnabled = false;
            GoPrevBtn.IsEnabled = false;
            return;
        }
        GoNextBtn.IsEnabled = true;
        GoPrevBtn.IsEnabled = true;

        var index = _items.IndexOf(video);
        if (index == 0)
        {
            GoPrevBtn.IsEnabled = false;
            return;
        }
        if (_items.Count == index + 1)
        {
            GoNextBtn.IsEnabled = false;
        }
    }
    private void GoNextBtn_Clicked(object sender, EventArgs e)
    {
        if (!GoNextBtn.IsEnabled)
            return;

        if (_items == null || _items.Count == 0)
            return;

        var index = _items.IndexOf(video);

        // An item missing from the list gives index -1, so this loads item 0.
        if (_items.Count > (index+1))
        {
            mediaElement.Stop();
            video = _items[index + 1];
            SetVideo(video);
            return;
        }
        GoNextBtn.IsEnabled = false;
    }

    private void GoPrevBtn_Clicked(object sender, EventArgs e)
    {
        if (!GoPrevBtn.IsEnabled)
            return;

        if (_items == null || _items.Count == 0)
            return;

        var index = _items.IndexOf(video);

        // Not entered for index 0 or -1; the button is disabled instead.
        if (index > 0)
        {
            mediaElement.Stop();
            video = _items[index - 1];
            SetVideo(video);
            return;
        }
        GoPrevBtn.IsEnabled = false;
    }
    #endregion
    #region MediaElement Functions

    private void mediaElement_MediaEnded(object? sender, EventArgs e)
    {
    }

    private void mediaElement_MediaFailed(object? sender, MediaFailedEventArgs e)
    {
    }

    private void mediaElement_StateChanged(object? sender, MediaStateChangedEventArgs e)
    {
    }

    private void mediaElement_PositionChanged(object? sender, MediaPositionChangedEventArgs e)
    {
    }

    private void mediaElement_MediaOpened(object? sender, EventArgs e)
    {
    }

    private async void sfPopupNeedLogin_Close(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Calls Login on MainViewModel while this popup stays open and the main page stays dimmed.
    /// </summary>
    private void Login_Clicked(object? sender, EventArgs e)
    {
        var viewModel = MauiProgram._serviceProvider.GetRequiredService<MainViewModel>();
        viewModel.Login();
    }
    #endregion
}
