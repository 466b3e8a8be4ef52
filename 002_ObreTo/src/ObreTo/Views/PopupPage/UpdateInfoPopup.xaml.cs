using CommunityToolkit.Maui.Views;
using Windows.Globalization;
using Windows.Media.Playback;
using Windows.Storage.Streams;

namespace ObreTo.Views.PopupPage;

public partial class UpdateInfoPopup : Popup
{
	public UpdateInfoPopup()
	{
		InitializeComponent();
		Size = new Size(380, 230);
		Opened += UpdateInfoPopup_Opened;
	}

	private async void UpdateInfoPopup_Opened(object sender, CommunityToolkit.Maui.Core.PopupOpenedEventArgs e)
	{
		var r=await UtilFuncs.CheckVersionAsync();
		if (r.UpdateFlag.ToUpper().Equals("Y"))
		{
			btn_CloseEnd.IsVisible = true;
			btn_Close.IsVisible = false;
		}
		else
		{
			btn_Close.IsVisible = true;
			btn_CloseEnd.IsVisible = false;
		}
	}

	private async void btn_CloseClicked(object sender, EventArgs e)
	{
		await CloseAsync("btn_CloseClicked tapped");
	}

	private async void btn_CloseEndClicked(object sender, EventArgs e)
	{
		Microsoft.Maui.Controls.Application.Current.Quit();
	}

	private async void btnRestart_Clicked(object sender, EventArgs e)
	{
		RestartApp();
	}

	public async void RestartApp()
	{
		//start scheduled task
		using (var ts = new Microsoft.Win32.TaskScheduler.TaskService())
		{
			var td = ts.NewTask();
			td.RegistrationInfo.Description = "Restarting MAUI app";
			var updInfo=await UtilFuncs.CheckVersionAsync();
			string file = null;
#if DEBUG
            file = "Test";
#endif
            string fileName = FileSystem.AppDataDirectory + "\\CyroNoApp"+ file + ".appinstaller";
			if (UtilFuncs.FileDownload(updInfo.UpdateFileUrl, fileName))
			{
				td.Triggers.Add(new Microsoft.Win32.TaskScheduler.TimeTrigger() { StartBoundary = DateTime.Now.AddSeconds(2) });
				td.Actions.Add(new Microsoft.Win32.TaskScheduler.ExecAction("cmd.exe", "/c start \"\" \"" + fileName + "\"", null));
				ts.RootFolder.RegisterTaskDefinition("RestartMAUIApp", td);
			}

		}
        

		// Exit the current instance
		Microsoft.Maui.Controls.Application.Current.Quit();
	}

}
