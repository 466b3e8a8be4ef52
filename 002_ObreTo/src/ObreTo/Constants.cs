/*
 * App-wide constants: the Korean label of each genre code the server sends (in menu order), and
 * where ffmpeg is found.
 */
using ObreTo.Properties;

namespace ObreTo;

public static class Constants
{
    public static readonly Dictionary<string, string> GenreText = new Dictionary<string, string>
    {
        { "B", Resources.str_b },
        { "D", Resources.str_d },
        { "T", Resources.str_t },
        { "RH", Resources.str_rh },
        { "RB", Resources.str_rb },
        { "R", Resources.str_r },
        { "I", Resources.str_i },
        { "F", Resources.str_f },
        { "O", Resources.str_o },
        { "E", Resources.str_e },
        { "DM", Resources.str_dm },
        { "CO", Resources.str_co },
        { "POP", Resources.str_pop },
        { "JPOP", Resources.str_jpop },
    };

    /// <summary>
    /// The ffmpeg.exe shipped in Platforms\Windows on Windows; elsewhere the ffmpeg found on the PATH.
    /// </summary>
    public static string GetFfmpegFile()
    {
        if (OperatingSystem.IsWindows())
        {
            return Path.Combine(AppContext.BaseDirectory, "Platforms", "Windows", "ffmpeg.exe");
        }
        return Environment.GetEnvironmentVariable("PATH")?.Split(Path.PathSeparator).Select(dir => Path.Combine(dir, "ffmpeg")).FirstOrDefault(File.Exists) ?? "ffmpeg";
    }
}
