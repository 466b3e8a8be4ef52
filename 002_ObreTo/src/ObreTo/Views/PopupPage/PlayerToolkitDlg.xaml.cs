/*
 * A popup dialog plays a recorded file from disk and shows its title, song, date and time. The
 * dialog's size and player height depend on the file extension. While the dialog is open the main
 * page is dimmed, and the Close handler restores it.
 */
using CommunityToolkit.Maui.Views;
using ObreTo.Models;
using static ObreTo.UtilFuncs;

namespace ObreTo.Views.PopupPage;

public partial class PlayerToolkitDlg : Popup
{
    RecordFileInfo video;
	public PlayerToolkitDlg()
	{
        InitializeComponent();
        this.Size = new Size(750, 500);
    }
    public PlayerToolkitDlg(RecordFileInfo video)
    {
        InitializeComponent();
        // The comparison is ordinal and case-sensitive, so ".MP4" takes the shorter 250-high
        // layout.
        if (video.FileExt.Equals(".mp4")) 
        {
            mediaElement.HeightRequest = 365;
            this.Size = new Size(750, 500);
        }
        else
        {
            mediaElement.HeightRequest = 100;
            this.Size = new Size(750, 250);
        }
        this.video = video;
        SetVideo(video);
        Application.Current.MainPage.Opacity = 0.9;
    }
    private void SetVideo(RecordFileInfo video)
    {
        UtilFuncs.SetReady(false);
        // If the file is missing, nothing is loaded, but ready is still set back to true.
        if (File.Exists(video.FullPath))
        {
            this.mediaElement.Source = video.FullPath;
            this.mediaElement.ShouldAutoPlay = true;

            this.videoTitle.Text = video.Title;
            this.videoSong.Text = video.Song;
            this.lblCdate.Text = video.CreatedDate;
            this.lblCtime.Text = video.CreateTime;
        }
        UtilFuncs.SetReady(true);
    }

    /// <summary>
    /// Stops playback before closing so audio does not continue after the dialog is gone.
    /// </summary>
    private void Close_Clicked(object sender, EventArgs e)
    {
        mediaElement.Stop();
        Application.Current.MainPage.IsEnabled = true;
        Application.Current.MainPage.Opacity = 1;
        Close();
    }
}
