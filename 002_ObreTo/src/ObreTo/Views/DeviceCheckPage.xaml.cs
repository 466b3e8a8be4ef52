/*
 * Fills the deviceInfo label with facts about the display and the device when the page is built. A
 * button click takes a photo with the camera and copies it into the app cache directory. The page
 * stores nothing else and does no other work with the photo.
 */
using System.Text;

namespace ObreTo.Views;

public partial class DeviceCheckPage : ContentPage
{
	public DeviceCheckPage()
	{
		InitializeComponent();

        var builder = new StringBuilder();

        builder.AppendLine($"Pixel width: {DeviceDisplay.Current.MainDisplayInfo.Width} / Pixel Height: {DeviceDisplay.Current.MainDisplayInfo.Height}");
        builder.AppendLine($"Density: {DeviceDisplay.Current.MainDisplayInfo.Density}");
        builder.AppendLine($"Orientation: {DeviceDisplay.Current.MainDisplayInfo.Orientation}");
        builder.AppendLine($"Rotation: {DeviceDisplay.Current.MainDisplayInfo.Rotation}");
        builder.AppendLine($"Refresh Rate: {DeviceDisplay.Current.MainDisplayInfo.RefreshRate}");
        builder.AppendLine($"Model: {DeviceInfo.Current.Model}");
        builder.AppendLine($"Manufacturer: {DeviceInfo.Current.Manufacturer}");
        builder.AppendLine($"Name: {DeviceInfo.Current.Name}");
        builder.AppendLine($"OS Version: {DeviceInfo.Current.VersionString}");
        builder.AppendLine($"Idiom: {DeviceInfo.Current.Idiom}");
        builder.AppendLine($"Platform: {DeviceInfo.Current.Platform}");
        // Only DeviceType.Virtual counts as virtual; Physical and any other value are shown as
        // false.
        bool isVirtual = DeviceInfo.Current.DeviceType switch
        {
            DeviceType.Virtual => true,
            DeviceType.Physical => false,
            _ => false,
        };
        builder.AppendLine($"Virtual device? {isVirtual}");

        deviceInfo.Text = builder.ToString();
    }
    /// <summary>
    /// Because this is async void, the click handler cannot await it, and any exception other than
    /// PermissionException is not caught here.
    /// </summary>
    public async void TakePhoto()
    {
        // On devices that cannot capture, the click does nothing.
        if (MediaPicker.Default.IsCaptureSupported)
        {
            FileResult photo;
            try
            {
                photo = await MediaPicker.Default.CapturePhotoAsync();
            }
            catch (PermissionException ex)
            {
                UtilFuncs.MessageBox(ex.Message);
                return;
            }

            // When the result is null, nothing is written.
            if (photo != null)
            {
                // save the file into local storage
                string localFilePath = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

                using Stream sourceStream = await photo.OpenReadAsync();
                using FileStream localFileStream = File.OpenWrite(localFilePath);

                // The file is named after the captured photo's own file name, so a photo with the
                // same name is written to the same cache path.
                await sourceStream.CopyToAsync(localFileStream);
            }
        }
    }
    private void Button_Clicked(object sender, EventArgs e)
    {
        TakePhoto();
    }
}
