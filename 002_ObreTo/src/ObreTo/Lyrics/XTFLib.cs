/*
 * Loads a lyric document over HTTP and exposes the XTF queries behind null checks for screens that
 * may ask before anything has loaded. SetXtf builds the request URL and fetches the body
 * synchronously. MyCallback then either clears xtf and reports "error", or builds a new XTF and
 * reports "done" through the Hit delegate. Most wrappers return "", -1, false or null while xtf is
 * null. GetVerseTime, GetVerseTime2, GetProgress, GetSongLastTime and GetLyricsLastTime call
 * through directly and need a loaded document.
 */
using Microsoft.Maui.Graphics;
using System.Text;
using static ObreTo.Lyrics.XTF;

namespace ObreTo.Lyrics;

internal class XTFLib
{
    public XTF xtf;
    public delegate void Del(string msg);
    /// <summary>
    /// Callback passed to SetXtf; receives "done" or "error".
    /// </summary>
    public Del Hit;
    public Label canvas;
    public IFont font;

    void Load(string str, Label canvas, IFont font)
    {
        xtf = new XTF(str, canvas, font);
    }

    /// <summary>
    /// A body whose second character is "E" is treated as an error reply: the loaded document is
    /// dropped and Hit gets "error". An empty or null body produces no callback at all.
    /// </summary>
    void MyCallback(string strJson)
    {
        if (!string.IsNullOrEmpty(strJson))
        {
            if (strJson.Substring(1, 1).Equals("E"))
            {
                int length = strJson.Length;
                string errorMsg = strJson.Substring(2, length - 2);
                xtf = null;
                Hit.Invoke("error");
                return;
            }

            // The two-character sequence backslash-t is replaced by a space before parsing, so tab
            // escapes inside strings come out as spaces.
            if (strJson.Contains("\\t"))
            {
                strJson = strJson.Replace("\\t", " ");
            }

            Load(strJson, canvas, font);
            Hit.Invoke("done");
        }
    }

    /// <summary>
    /// Blocks the calling thread on .Result until the whole body is read, then decodes it as UTF-8.
    /// A failed request throws from here, wrapped in an AggregateException.
    /// </summary>
    void ReadFromHttp(string url)
    {
        HttpClient httpClient = new HttpClient();
        var byteArray = httpClient.GetAsync(url).Result.Content.ReadAsByteArrayAsync().Result;
        var s = ByteArrayToString(byteArray);
        MyCallback(s);
    }

    static string ByteArrayToString(byte[] byteArray)
    { 
        return Encoding.UTF8.GetString(byteArray);
    }

    /// <summary>
    /// gubun is "P" when bPractice is set and "B" otherwise, and pro is appended to the query
    /// string as given. Canvas and font are stored before the fetch because MyCallback passes them
    /// to the new XTF.
    /// </summary>
    public void SetXtf(string pro, Label canvas, IFont font, Del callback, bool bPractice)
    {
        Hit = callback;
        var s = bPractice ? "P" : "B";
        string URL = AppSettings.LyricsUrl + "/xtf_parser_key.jsp?" +
            "pro=" + pro + "&" +
            "gubun=" + s;

        this.canvas = canvas;
        this.font = font;
        ReadFromHttp(URL);
    }

    string GetJsonAll()
    {
        if (xtf == null)
            return "";

        return xtf.GetJsonAll();
    }

    public string GetSinger()
    {
        if (xtf == null)
        {
            return "";
        }

        return xtf.GetSinger();
    }

    public bool IsJapanSong()
    {
        if (xtf == null)
        {
            return false;
        }

        return xtf.IsJapanSong();
    }

    public Dictionary<string, string> GetSongInfo()
    {
        if (xtf == null)
        {
            return null;
        }

        return xtf.GetSongInfo();
    }

    public string GetLineTextByIndex(int nIdx)
    {
        if (xtf == null)
        {
            return "";
        }

        return xtf.GetLineTextByIndex(nIdx);
    }

    public string GetLineJapTextByIndex(int nIdx)
    {
        if (xtf == null)
        {
            return "";
        }

        return xtf.GetLineJapTextByIndex(nIdx);
    }

    public string GetLineTextByTime(int nTime)
    {
        if (xtf == null)
        {
            return "";
        }

        return xtf.GetLineTextByTime(nTime);
    }

    public int GetLineIndexByTime(int nTime)
    {
        if(xtf == null)
            return -1;

        return xtf.GetLineIndexByTime(nTime);
    }

    public int GetLineTimeByIndex(int nIndex)
    {
        if(xtf == null)
            return -1;

        return xtf.GetLineTimeByIndex(nIndex);
    }

    public int GetNearLineIndex(int nPos)
    {
        if(xtf == null)
            return -1;

        return xtf.GetNearLineIndex(nPos);
    }

    public string[] GetFullLyrics()
    {
        if(xtf == null)
            return null;

        return xtf.GetFullLyrics();
    }

    public string[] GetFullLyricsTime()
    {
        if (xtf == null)
            return null;

        return xtf.GetFullLyricsTime();
    }

    public int[] GetVerseTime()
    {
        return xtf.GetVerseTime();
    }

    public string[] GetVerseTime2()
    {
        return xtf.GetVerseTime2();
    }

    public Dictionary<int, List<int>> GetCountDownTime()
    {
        if (xtf == null)
            return null;

        return xtf.GetCountDownTime();
    }

    public float GetProgress(int nTime)
    {
        return xtf.GetProgress(nTime);
    }

    /// <summary>
    /// Uses XTF's linear GetEvent2 lookup.
    /// </summary>
    public XTF.Event GetEvent(int nTime)
    {
        if (xtf == null)
            return new XTF.Event { id = -1, line = -1 };

        return xtf.GetEvent2(nTime);
    }

    public int GetSongLastTime()
    {
        return xtf.GetSongLastTime();
    }

    public int GetLyricsLastTime()
    {
        return xtf.GetLyricsLastTime();
    }

    public string GetLyricLines()
    {
        if(xtf == null)
            return "";

        return xtf.GetLyricLines();
    }

    /// <summary>
    /// Points the loaded document at a new measuring label and starts re-measuring; ReCalcSyllables
    /// is not awaited, so this returns before the new widths are ready.
    /// </summary>
    public async void ChangeLabel(Label label)
    { 
        if(xtf != null)
        {
            xtf.canvas = label;
            xtf.ReCalcSyllables();
        }
    }
}
