// Stand-in for Camera.MAUI's CameraView: one stand-in camera and one microphone, listed as the view is built
// (CamerasLoaded follows), and a recording that ffmpeg (when on the PATH) writes as a test-pattern video as long as the recording.
// With OBRETO_NO_CAMERA set, it stands for a machine without a camera: only the microphone is listed.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Camera.MAUI;

public class CameraInfo
{
    public string Name { get; init; }
    public List<Size> AvailableResolutions { get; init; }
    public override string ToString() => Name;
}

public class MicrophoneInfo
{
    public string Name { get; init; }
    public override string ToString() => Name;
}

public class CameraView : View
{
    private string recordPath;
    private Size recordSize;
    private long recordStart;

    public CameraView()
    {
        // As on the platform, the devices are listed by the time anything looks at the view (its Loaded comes early
        // here); CamerasLoaded comes after the constructor (and the page's subscriptions) have run.
        LoadDevices();
        Microsoft.Maui.Dispatching.Dispatcher.GetForCurrentThread()?.Dispatch(() => CamerasLoaded?.Invoke(this, EventArgs.Empty));
    }

    public event EventHandler CamerasLoaded;

    public ObservableCollection<CameraInfo> Cameras { get; } = new();
    public ObservableCollection<MicrophoneInfo> Microphones { get; } = new();
    public CameraInfo Camera { get; set; }
    public MicrophoneInfo Microphone { get; set; }
    public bool AutoStartPreview { get; set; }

    /// <summary>True once the devices are listed.</summary>
    public new bool IsLoaded { get; private set; }

    private void LoadDevices()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("OBRETO_NO_CAMERA")))
            Cameras.Add(new CameraInfo { Name = "Stand-in camera", AvailableResolutions = new() { new Size(640, 480), new Size(1280, 720) } });
        Microphones.Add(new MicrophoneInfo { Name = "Stand-in microphone" });
        IsLoaded = true;
    }

    // There is no screen to preview on.
    public Task StartCameraAsync() => Task.CompletedTask;
    public Task StopCameraAsync() => Task.CompletedTask;

    public Task StartRecordingAsync(string file, Size Resolution = default)
    {
        recordPath = file;
        recordSize = Resolution.Width > 0 ? Resolution : Camera.AvailableResolutions[0];
        recordStart = Stopwatch.GetTimestamp();
        return Task.CompletedTask;
    }

    public async Task StopRecordingAsync()
    {
        if (recordPath == null)
        {
            return;
        }
        double seconds = Math.Max(0.1, Stopwatch.GetElapsedTime(recordStart).TotalSeconds);
        string file = recordPath;
        recordPath = null;
        try
        {
            // Written beside the file and moved in when complete, as a camera finishes its file when recording stops.
            string part = file + ".part";
            using var ffmpeg = Process.Start("ffmpeg", new[] { "-y", "-loglevel", "error", "-f", "lavfi", "-i",
                FormattableString.Invariant($"testsrc=duration={seconds:0.###}:size={recordSize.Width}x{recordSize.Height}:rate=15"), "-pix_fmt", "yuv420p", "-f", "mp4", part });
            await ffmpeg.WaitForExitAsync();
            if (ffmpeg.ExitCode == 0)
                File.Move(part, file, true);
        }
        catch (Win32Exception)
        {
            Trace.WriteLine("no ffmpeg on the PATH: " + file + " not written", "Camera.MAUI");
        }
    }
}
