/*
 * Test page that shows the ffmpeg path from Constants, marked Yes or No by whether that file
 * exists.
 */
namespace ObreTo.Views.Test;

public partial class FFMpegTestPage : ContentPage
{
	public FFMpegTestPage()
	{
		InitializeComponent();
	}

    private async void ContentPage_Loaded(object sender, EventArgs e)
    {
		var path = Constants.GetFfmpegFile();
		// The label shows the path in both branches, so the result names the file that was
		// checked.
		if (File.Exists(path))
		{
			label.Text = $"{path} - Yes";
		}
		else
		{
			label.Text = $"{path} - No";
		}
    }
}
