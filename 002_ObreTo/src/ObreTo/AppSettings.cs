/*
 * Settings held for the running app: the signed-in session and paid flag, the local database, and
 * the URL of each remote host. A host URL is its literal unless the environment setting
 * OBRETO_BASE_URL (e.g. http://127.0.0.1:5080) is given; that base then replaces the scheme, host
 * and port of every host URL, so one local server can stand in for all of them.
 */
using SQLite;

namespace ObreTo;

public static class AppSettings
{
    public const string BaseUrlVariable = "OBRETO_BASE_URL";

    public static string SessId { get; set; } = string.Empty;
    public static bool PAIDUSER { get; set; } = false;

    public static string DatabasePath => Path.Combine(FileSystem.AppDataDirectory, "ObreTo.db3");
    public const SQLiteOpenFlags Flags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache;

    /// <summary>TJ gateway (TJApiService).</summary>
    public static string GatewayUrl => HostUrl("https://www.karaoke-gateway.example");
    /// <summary>Signed media URLs and song files (MainPlayerViewModel).</summary>
    public static string MediaUrl => HostUrl("http://media.example");
    /// <summary>XTF lyrics (XTFLib).</summary>
    public static string LyricsUrl => HostUrl("http://lyrics.example:8888");
    /// <summary>Sign-in portal shown in the login dialog (TJLoginDlg), and its YouTube player page (YoutubeToolkitDlg).</summary>
    public static string LoginUrl => HostUrl("https://www.karaoke-portal.example");

    /// <summary>
    /// With OBRETO_BASE_URL=http://127.0.0.1:5080, "http://lyrics.example:8888" gives "http://127.0.0.1:5080".
    /// </summary>
    public static string HostUrl(string url)
    {
        string baseUrl = Environment.GetEnvironmentVariable(BaseUrlVariable);
        if (string.IsNullOrEmpty(baseUrl))
        {
            return url;
        }
        return new Uri(baseUrl).GetLeftPart(UriPartial.Authority) + new Uri(url).AbsolutePath.TrimEnd('/');
    }
}
