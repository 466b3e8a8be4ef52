/*
 * Small helpers used by the player: cutting a title to a length, and keeping the camera view's
 * chosen camera and microphone set from its device lists.
 */
using Camera.MAUI;

namespace ObreTo;

public static class ExtensionMethodes
{
    /// <summary>
    /// "Hello world" cut to 5 gives "Hello"; null or shorter text is returned as it is.
    /// </summary>
    public static string Truncate(this string value, int maxLength)
    {
        if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
        {
            return value;
        }
        return value.Substring(0, maxLength);
    }

    /// <summary>
    /// Picks the first camera and microphone of the lists when none is chosen or the chosen one is
    /// gone; a missing view is ignored.
    /// </summary>
    public static void RefreshDevices(this CameraView cameraView)
    {
        if (cameraView == null)
        {
            return;
        }
        if (!cameraView.Cameras.Contains(cameraView.Camera))
        {
            cameraView.Camera = cameraView.Cameras.FirstOrDefault();
        }
        if (!cameraView.Microphones.Contains(cameraView.Microphone))
        {
            cameraView.Microphone = cameraView.Microphones.FirstOrDefault();
        }
    }
}
