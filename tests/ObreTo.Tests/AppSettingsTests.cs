/*
 * Checks how the base-URL environment variable rewrites every service host, and that StringCipher
 * round-trips stored session text while turning text it did not produce into an empty string.
 */
using Xunit;

namespace ObreTo.Tests;

public class AppSettingsTests
{
    [Fact]
    public void HostUrl_BaseUrlSetting_ReplacesSchemeHostAndPortOfEveryHost()
    {
        // The variable is process-wide, so its earlier value is saved here and put back in
        // finally, leaving later tests as they were.
        var before = Environment.GetEnvironmentVariable(AppSettings.BaseUrlVariable);
        try
        {
            Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, null);
            Assert.Equal("http://lyrics.example:8888", AppSettings.LyricsUrl);

            Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, "http://127.0.0.1:5080/");
            Assert.Equal("http://127.0.0.1:5080", AppSettings.LyricsUrl);
            Assert.Equal("http://127.0.0.1:5080", AppSettings.GatewayUrl);
            Assert.Equal("http://127.0.0.1:5080/app", AppSettings.HostUrl("https://www.example:443/app/"));
        }
        finally
        {
            Environment.SetEnvironmentVariable(AppSettings.BaseUrlVariable, before);
        }
    }

    [Fact]
    public void StringCipher_StoredSession_RoundTripsAndForeignTextGivesEmpty()
    {
        var stored = StringCipher.Encrypt("S1-세션");

        Assert.NotEqual("S1-세션", stored);
        Assert.Equal("S1-세션", StringCipher.Decrypt(stored));
        // Decrypt returns an empty string, not an exception, for text that is not Base64 and for
        // valid Base64 of 8 or 32 bytes it never encrypted.
        Assert.Equal(string.Empty, StringCipher.Decrypt("not base64!"));
        Assert.Equal(string.Empty, StringCipher.Decrypt(Convert.ToBase64String(new byte[8])));
        Assert.Equal(string.Empty, StringCipher.Decrypt(Convert.ToBase64String(new byte[32])));
    }
}
