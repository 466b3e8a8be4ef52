/*
 * Wraps one lyric document parsed from JSON with LitJson and answers time-based questions about it
 * for a sing-along display: which line is showing, which event is active, and how far across the
 * current line the highlight should reach. The constructor parses the text. ReCalcSyllables then
 * measures each line and each cumulative syllable prefix through a shared Label on the main
 * thread, and GetLast100 records where the lyrics and the song end. GetProgress combines the event
 * list with those widths and end times. It keeps fPrevPercent and nPrevEventIdx between calls, so
 * it expects to be polled with steadily advancing times.
 */
using CommunityToolkit.Mvvm.Messaging;
using LitJson;
using Microsoft.Maui.Graphics;
using Color = Microsoft.Maui.Graphics.Color;

namespace ObreTo.Lyrics;

public class XTF
{
    /// <summary>
    /// Field names of the lyric JSON; singer, composer, title1 and writer are looked up inside
    /// song_info, and the others read here sit at the top level.
    /// </summary>
    const String KEY_VERSION = "version";
    const String KEY_DATA_SIZE = "data_size";
    const String KEY_EVENT_SIZE = "event_size";
    const String KEY_LINE_SIZE = "line_size";
    const String KEY_IS_JAPAN_SONG = "is_japan_song";
    const String KEY_SONG_NUMBER = "song_num";
    const String KEY_SONG_INFO = "song_info";
    const String KEY_EQ = "EQ";
    const String KEY_GROUP = "group";
    const String KEY_GENRE = "genre";
    const String KEY_LYRIC_LINES = "lyric_lines";
    const String KEY_EVENT_LIST = "event_list";
    const String KEY_VERSE_POINTS = "verse_start_points";
    const String KEY_SONG_GENDER = "songGender";
    const String KEY_PITCH_MAN = "manKey";
    const String KEY_PITCH_WOMAN = "womanKey";
    const String KEY_TITLE1 = "title1";
    const String KEY_TITLE2 = "title2";
    const String KEY_SINGER = "singer";
    const String KEY_WRITER = "writer";
    const String KEY_COMPOSER = "composer";

    /// <summary>
    /// Parsed root object, which each query reads afresh; jSonAll keeps the raw text for
    /// GetJsonAll.
    /// </summary>
    JsonData data;
    string jSonAll;
    /// <summary>
    /// Per line and syllable, how many characters of gasa are covered through that syllable,
    /// counting one following space. The column after a line's last syllable holds 0, so each row
    /// is one wider than the most syllables any line has, and never narrower than 50.
    /// </summary>
    public int[,] cntSyllables;
    public int[] cntGasa;       // 가사의 문자 갯수
    /// <summary>
    /// Measured width of each line's whole gasa text; GetProgress divides by it to turn a highlight
    /// width into a percentage.
    /// </summary>
    public float[] lineWidth;
    /// <summary>
    /// Measured width of ssylaables at the same position, that is, of the line text from its start
    /// through the end of that syllable.
    /// </summary>
    public float[,] syllablesWidth;
    public string[,] ssylaables;
    /// <summary>
    /// Last value GetProgress returned, including its -1 and -2 results; the next call reads it to
    /// finish a line at 100 once the line has been left or nearly completed.
    /// </summary>
    public float fPrevPercent;
    /// <summary>
    /// Event-list index of the id-0 event that last contained the requested time in GetProgress; it
    /// is never reset, so in a gap it still refers to an earlier call.
    /// </summary>
    public int nPrevEventIdx;
    /// <summary>
    /// Both are filled by GetLast100 from the event list and stay 0 when no matching events are
    /// found.
    /// </summary>
    public int nLastLyricTime;      // 마지막 가사의 끝시간
    public int nLastSongTime;       // 음악의 끝부분 시간
    public Dictionary<int, List<int>> countDown;
    void WriteLog(String sMsg)
    {
    }

    int prevCallTime = 0;
    /// <summary>
    /// Measures text by placing it in the shared canvas Label and asking for the label's desired
    /// size within its maximum width and height. This runs on the main thread because it touches a
    /// UI element. The label keeps the last measured string as its Text.
    /// </summary>
    public async Task<float> GetTextWidthAsync(string text)
    {
        float returnWidth = 0f;
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            canvas.Text = text;
            var size = canvas.Measure(canvas.MaximumWidthRequest, canvas.MaximumHeightRequest);
            returnWidth = (float)size.Width;
        });
        return returnWidth;
    }

    /// <summary>
    /// Label used only as a measuring tool by GetTextWidthAsync; replacing it changes every width,
    /// which is why XTFLib.ChangeLabel re-runs ReCalcSyllables after swapping it.
    /// </summary>
    public Label canvas;
    public IFont font;

    /// <summary>
    /// Throws if str is not valid JSON. ReCalcSyllables is started without being awaited: its
    /// arrays are allocated before its first await, so they exist when the constructor returns, but
    /// the widths fill in only as each main-thread measurement completes.
    /// </summary>
    public XTF(String str, Label canvas, IFont font)
    {
        jSonAll = str;
        data = JsonMapper.ToObject(str);
        this.canvas = canvas;
        this.font = font;

        ReCalcSyllables();
        GetLast100();
    }

    public string GetSinger()
    {
        // Reads song_info.singer with no placeholder, unlike GetSongInfo.
        return (string)data[KEY_SONG_INFO][KEY_SINGER];
    }

    public bool IsJapanSong()
    {
        return (bool)data[KEY_IS_JAPAN_SONG];
    }

    /// <summary>
    /// Copies singer, composer, title1 and writer from song_info into a new dictionary keyed by
    /// those JSON names, putting a one-letter placeholder in place of any value whose cast gives
    /// null.
    /// </summary>
    public Dictionary<string, string> GetSongInfo()
    {
        var ret = new Dictionary<string, string>();
        var song_info = data[KEY_SONG_INFO];

        string s = null;
        
        s = (string)song_info[KEY_SINGER];
        if (s == null) { s = "s"; }
        ret.Add(KEY_SINGER, s);

        s = (string)song_info[KEY_COMPOSER];
        if (s == null) { s = "c"; }
        ret.Add(KEY_COMPOSER, s);

        s = (string)song_info[KEY_TITLE1];
        if (s == null) { s = "t"; }
        ret.Add(KEY_TITLE1, s);

        s = (string)song_info[KEY_WRITER];
        if (s == null) { s = "w"; }
        ret.Add(KEY_WRITER, s);

        return ret;
    }

    /// <summary>
    /// Returns the gasa text of line nIdx, or an empty string when nIdx is negative or not below
    /// the line count.
    /// </summary>
    public string GetLineTextByIndex(int nIdx)
    {
        if (nIdx < 0)
            return "";

        JsonData lyrics = data[KEY_LYRIC_LINES];

        if (lyrics.Count > nIdx)
        {
            return (string)lyrics[nIdx]["gasa"];
        }

        return "";
    }

    /// <summary>
    /// Same range rules as GetLineTextByIndex, but returns the line's gasa2 field.
    /// </summary>
    public string GetLineJapTextByIndex(int nIdx)
    {
        if (nIdx < 0)
            return "";

        JsonData lyrics = data[KEY_LYRIC_LINES];

        if (lyrics.Count > nIdx)
        {
            return (string)lyrics[nIdx]["gasa2"];
        }

        return "";
    }

    public string GetLineTextByTime(int nTime)
    {
        int nStartTime = 0;
        JsonData before = null;
        JsonData lyrics = data[KEY_LYRIC_LINES];
        for (int i = 0; i < lyrics.Count; i++)
        {
            JsonData line = lyrics[i];
            // Despite its name this is the current line's start, which closes the window opened by
            // the previous line's start held in nStartTime.
            int nEndTime = (int)line["start_time"];
            if ((nStartTime <= nTime) && (nEndTime > nTime))
            {
                if (before != null)
                {
                    return (string)before["gasa"];
                }
                return (string)line["gasa"];
            }
            nStartTime = nEndTime;
            before = line;
        }

        // 마지막 줄 시작 이후
        if (before != null)
        {
            return (string)before["gasa"];
        }
        return "";
    }

    /// <summary>
    /// Returns the first line whose start_time..end_time range contains nTime, both ends inclusive,
    /// or -1 when nTime falls before, between or after all lines.
    /// </summary>
    public int GetLineIndexByTime(int nTime)
    {
        JsonData lyrics = data[KEY_LYRIC_LINES];
        for (int i = 0; i < lyrics.Count; i++)
        {
            JsonData line = lyrics[i];
            int nStartTime = (int)line["start_time"];
            int nEndTime = (int)line["end_time"];
            if ((nStartTime <= nTime) && (nEndTime >= nTime))
            {
                return i;
            }
        }

        return -1;
    }

    public int GetLineTimeByIndex(int nIndex)
    {
        return (int)data[KEY_LYRIC_LINES][nIndex]["start_time"];
    }

    /// <summary>
    /// Like GetLineIndexByTime, but a time in no line's range falls through to the first line that
    /// starts after it, so a gap maps to the upcoming line; -1 comes back only when nPos is past
    /// the last start and outside every range.
    /// </summary>
    public int GetNearLineIndex(int nPos)
    {
        JsonData lyrics = data[KEY_LYRIC_LINES];
        int i = 0;
        for (i = 0; i < lyrics.Count; i++)
        {
            JsonData line = lyrics[i];
            int nStartTime = (int)line["start_time"];
            int nEndTime = (int)line["end_time"];
            if ((nStartTime <= nPos) && (nEndTime >= nPos))
            {
                return i;
            }
        }

        if (i == lyrics.Count)
        {
            for (i = 0; i < lyrics.Count; i++)
            {
                JsonData line = lyrics[i];
                int nStartTime = (int)line["start_time"];
                if (nStartTime > nPos)
                {
                    return i;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// One entry per lyric line, the gasa text in list order.
    /// </summary>
    public String[] GetFullLyrics()
    {
        String[] lyrics;
        JsonData j = data[KEY_LYRIC_LINES];
        lyrics = new String[j.Count];

        for (int i = 0; i < j.Count; i++)
        {
            JsonData li = j[i];
            lyrics[i] = (string)li["gasa"];
        }

        return lyrics;
    }

    /// <summary>
    /// Each line's start_time as a decimal string, parallel to GetFullLyrics.
    /// </summary>
    public String[] GetFullLyricsTime()
    {
        string[] lyricsTime;
        JsonData j = data[KEY_LYRIC_LINES];
        lyricsTime = new string[j.Count];

        for (int i = 0; i < j.Count; i++)
        {
            JsonData li = j[i];

            int nStartTime = (int)li["start_time"];

            lyricsTime[i] = nStartTime.ToString();
        }

        return lyricsTime;
    }

    /// <summary>
    /// Copies the verse_start_points array as integers.
    /// </summary>
    public int[] GetVerseTime()
    {
        int[] retMap;
        JsonData j = data[KEY_VERSE_POINTS];
        retMap = new int[j.Count];

        for (int i = 0; i < j.Count; i++)
        {
            retMap[i] = (int)j[i];
        }

        return retMap;
    }

    /// <summary>
    /// Pairs each verse start with the start of the first event, in list order, that begins
    /// strictly after it and has id 0 or 17 to 20, formatted as "verse|event". Example: verse 12000
    /// and a matching event at 15000 give "12000|15000". A verse with no such later event leaves a
    /// null entry.
    /// </summary>
    public string[] GetVerseTime2()
    {
        JsonData event_list = data[KEY_EVENT_LIST];

        var verse = GetVerseTime();
        string[] startTimeLong = new string[verse.Length];

        for (int i = 0; i < verse.Length; i++)
        {
            for (int j = 0; j < event_list.Count; j++)
            {
                JsonData _event = event_list[j];
                var event_start_time = (int)_event["start_time"];
                if (verse[i] < event_start_time)
                {
                    var id = (int)_event["id"];
                    if ((id >= 17 && id <= 20) || id == 0)
                    {
                        string sValue = string.Format("{0}|{1}", verse[i], event_start_time);
                        startTimeLong[i] = sValue;
                        break;
                    }
                }
            }
        }

        return startTimeLong;
    }

    /// <summary>
    /// Groups the start times of events with ids 17, 18, 19 and 20 into one list per id, keeping
    /// event-list order.
    /// </summary>
    public Dictionary<int, List<int>> GetCountDownTime()
    {
        Dictionary<int, List<int>> retMap = new Dictionary<int, List<int>>();
        List<int> v1 = new List<int>();
        List<int> v2 = new List<int>();
        List<int> v3 = new List<int>();
        List<int> v4 = new List<int>();

        JsonData j = data[KEY_EVENT_LIST];
        for (int i = 0; i < j.Count; i++)
        {
            JsonData li = j[i];
            int nType = (int)li["id"];
            if ((nType >= 17) && (nType <= 20))
            {
                int nStartTime = (int)li["start_time"];
                switch (nType)
                {
                    case 17:
                        v1.Add(nStartTime);
                        break;
                    case 18:
                        v2.Add(nStartTime);
                        break;
                    case 19:
                        v3.Add(nStartTime);
                        break;
                    case 20:
                        v4.Add(nStartTime);
                        break;
                }
            }
        }

        // All four keys are added even when a list is empty, so callers can index by any of these
        // ids.
        retMap.Add(17, v1);
        retMap.Add(18, v2);
        retMap.Add(19, v3);
        retMap.Add(20, v4);

        return retMap;
    }

    public string GetJsonAll()
    {
        if (jSonAll != null)
            return jSonAll;

        return "";
    }

    /// <summary>
    /// Fills the per-line arrays that GetProgress reads: character counts, cumulative syllable text
    /// and measured widths. It is async void, so callers cannot await it. Lines are measured in
    /// turn, awaiting one main-thread measurement at a time. Calling it again replaces every array
    /// with a new one before measuring.
    /// </summary>
    public async void ReCalcSyllables()
    {
        JsonData lines = data[KEY_LYRIC_LINES];
        // 한 줄의 음절 수(+끝 표시 1칸)가 50을 넘으면 그만큼 늘림
        int maxSyllables = 50;
        // Scans all lines first so the arrays fit the longest syllable list plus its end marker.
        for (int i = 0; i < lines.Count; i++)
            maxSyllables = Math.Max(maxSyllables, lines[i]["syllables"].Count + 1);
        cntSyllables = new int[lines.Count, maxSyllables];
        cntGasa = new int[lines.Count];
        lineWidth = new float[lines.Count];
        syllablesWidth = new float[lines.Count, maxSyllables];
        ssylaables = new string[lines.Count, maxSyllables];
        for (int i = 0; i < lines.Count; i++)
        {
            JsonData line = lines[i];
            if (line["gasa"] == null)
                WriteLog("gasa Null");

            // Whole-line width, which counts as 100% of the line in GetProgress.
            lineWidth[i] = await GetTextWidthAsync((string)line["gasa"]);
            int totLength = ((string)line["gasa"]).Length;
            cntGasa[i] = totLength;
            // Characters of the line, used to look at the character right after each syllable.
            char[] cGasa = ((string)line["gasa"]).ToCharArray();

            if (line["syllables"] == null)
                WriteLog("syllables Null");

            if (line["syllables"].Count == 0)
                WriteLog("syllables 0");

            int nSyllables = line["syllables"].Count;
            JsonData syllable = line["syllables"];

            int cntMultyChar = 0;
            string sMutyStr = "";
            for (int j = 0; j < nSyllables; j++)
            {
                int nCurLength = ((string)syllable[j]).Length;
                cntMultyChar += nCurLength;
                sMutyStr += syllable[j].ToString();

                // When the character right after the syllables so far is a space, it is counted
                // and added to this syllable's prefix, so the highlight spans the gap between
                // words. Example: gasa "ab cd" with syllables a, b, c, d gives counts 1, 3, 4, 5
                // and prefixes "a", "ab ", "ab c", "ab cd". The bounds check stops the lookup
                // after the final character.
                if ((totLength > cntMultyChar) && (cGasa[cntMultyChar] == ' '))
                {
                    cntMultyChar++;
                    sMutyStr += " ";
                }

                ssylaables[i,j] = sMutyStr;
                cntSyllables[i, j] = cntMultyChar;
            } 
            // End marker in the spare column after the last syllable.
            cntSyllables[i, nSyllables] = 0;

            // Second pass measures each prefix, so syllablesWidth[i, j] is how far the highlight
            // reaches once syllable j is finished.
            for (int j = 0; j < nSyllables; j++)
            {
                syllablesWidth[i, j] = await GetTextWidthAsync(ssylaables[i, j]);
            }
        }
    }

    /// <summary>
    /// Returns the line containing nTime, scanning in order over line_size lines taken from the
    /// top-level field rather than the array length. Ranges are inclusive, and the last line
    /// matches any time from its start onward. A time before a later line's start stops the scan
    /// with -1, so times before the first line or between lines give -1.
    /// </summary>
    private int getCurrentLineIndex(int nTime)
    {
        int line_size = (int)data[KEY_LINE_SIZE];
        JsonData lyrics = data[KEY_LYRIC_LINES];

        int nLineIndex = -1;
        for (int i = 0; i < line_size; i++)
        {
            JsonData line = lyrics[i];
            int nStartTime = (int)line["start_time"];
            int nEndTime = (int)line["end_time"];

            if (i == (line_size - 1))
            {
                if (nTime >= nStartTime)
                    nLineIndex = i;
            }
            else
            {
                if (nTime >= nStartTime && nTime <= nEndTime)
                {
                    nLineIndex = i;
                    break;
                }
                else if (nTime < nStartTime)
                    break;
            }
        }

        return nLineIndex;
    }

    /// <summary>
    /// Walks the event list from the end toward the front. Each id-11 event met sets nLastSongTime
    /// to its start. Once one has been found, the first id-0 event met sets nLastLyricTime to its
    /// end_time and stops the walk. Example: events ending with (id 0, end 180000) then (id 11,
    /// start 190000) give 190000 and 180000.
    /// </summary>
    private void GetLast100()
    {
        JsonData evt = data[KEY_EVENT_LIST];
        for (int j = evt.Count - 1; j > 0; j--)
        {
            JsonData _event = evt[j];
            int nType = (int)_event["id"];
            if (nType == 11)
                nLastSongTime = (int)_event["start_time"];

            if (nLastSongTime > 0 && nType == 0)
            {
                nLastLyricTime = (int)_event["end_time"];
                return;
            }
        }
    }

    public int GetSongLastTime()
    {
        return nLastSongTime;
    }

    public int GetLyricsLastTime()
    {
        return nLastLyricTime;
    }

    /// <summary>
    /// Rebuilds a reduced JSON text listing start_time, line_number, gasa and end_time of every
    /// line, by string concatenation rather than through LitJson. A comma follows each entry whose
    /// position plus one differs from the top-level line_size, so line_size is expected to equal
    /// the number of lines.
    /// </summary>
    public string GetLyricLines()
    {
        int line_size = (int)data[KEY_LINE_SIZE];
        JsonData lyrics = data[KEY_LYRIC_LINES];

        string strRet = "{\"lyric_lines\":[";
        for (int i = 0; i < lyrics.Count; i++)
        {
            JsonData line = lyrics[i];
            string nStartTime = ((int)line["start_time"]).ToString();
            string nEndTime = ((int)line["end_time"]).ToString();
            // Escapes backslashes first and quotes second, so the backslashes added for quotes are
            // not doubled again; other characters are copied unchanged.
            string strGasa = ((string)line["gasa"]).Replace("\\", "\\\\").Replace("\"", "\\\"");
            string nLineNum = ((int)line["line_number"]).ToString();
            strRet += "{\"start_time\":" + nStartTime + ", \"line_number\":" + nLineNum + ", \"gasa\":\"" + strGasa + "\", \"end_time\":" + nEndTime + "}";
            if (i + 1 != line_size)
                strRet += ",";
        }

        strRet += "]}";

        return strRet;
    }

    /// <summary>
    /// True when t lies in s..e, both ends included.
    /// </summary>
    private bool IsBetween(int s, int e, int t)
    {
        return (s <= t) && (t <= e);
    }

    /// <summary>
    /// Result of an event lookup: the event's id and its line_number, with -1 in a field meaning
    /// there is none.
    /// </summary>
    public class Event
    {
        public int id { get; set; }
        public int line { get; set; }
    }

    /// <summary>
    /// Binary search over the event list for an index i with start(i) &lt;= nTime &lt;= start(i+1),
    /// moving nMin or nMax to one past the midpoint each step. It returns id and line -1 when the
    /// midpoint reaches index 0 or runs past the end. Landing on the final event returns that
    /// event's id with line -1, or id -2 if nTime is before its start. XTFLib looks events up
    /// through GetEvent2 instead.
    /// </summary>
    public Event GetEvent(int nTime)
    {
        JsonData evt = data[KEY_EVENT_LIST];
        int nMin = 0;
        int nMax = evt.Count;
        int ret = -1;

        while (ret == -1)
        {
            if ((nMin >= nMax) && (nMin != -1) && (nMax != -1))
                ret = nMin;

            int i = (nMin + nMax) / 2;

            if (i >= evt.Count)
                return new Event { id = -1, line = -1 };

            int t1 = (int)evt[i]["start_time"];

            if (i == 0)
                return new Event { id = -1, line = -1 };

            if (i + 1 == evt.Count)
            {
                //return 최고값, -1                
                Event retEvent = new Event();
                JsonData cur = evt[i];
                retEvent.id = (int)cur["id"];
                retEvent.line = -1;

                if ((nTime < (int)cur["start_time"]))
                    retEvent.id = -2;

                return retEvent;
            }

            var t2 = (int)evt[i + 1]["start_time"];
            if (IsBetween(t1, t2, nTime))
            {
                ret = i;
            }
            else
            {
                if (t1 > nTime)
                {
                    nMax = i = i - 1;
                }
                else if (t2 < nTime)
                {
                    nMin = i = i + 1;
                }
            }
        }

        JsonData match = evt[ret];
        Event _ret = new Event();
        _ret.id = (int)match["id"];
        // Events with more than two fields are taken to carry line_number; shorter ones report
        // line -1.
        if (match.Count > 2)
        {
            _ret.line = (int)match["line_number"];
        }
        else
        {
            _ret.line = -1;
        }

        return _ret;
    }

    /// <summary>
    /// Linear lookup over start times in ascending order: returns the first event i with start(i)
    /// &lt;= nTime &lt;= start(i+1), so a time exactly on a boundary picks the earlier event. The
    /// final event matches only when nTime is strictly after its start. No match, such as a time
    /// before the first event or an empty list, gives id and line -1.
    /// </summary>
    public Event GetEvent2(int nTime)
    {
        JsonData evt = data[KEY_EVENT_LIST];
        int min = 0;
        int max = evt.Count;
        int ret = -1;
        for (int i = min; i < max; i++)
        {
            var start = (int)evt[i]["start_time"];
            if (i == (max - 1))
            {
                if (nTime > start)
                {
                    ret = i;
                    break;
                }
            }
            else
            {
                var next = (int)evt[i + 1]["start_time"];
                if (IsBetween(start, next, nTime))
                {
                    ret = i;
                    break;
                }
            }
        }
        if (ret == -1)
        {
            return new Event { id = -1, line = -1 };
        }

        JsonData match = evt[ret];
        Event _ret = new Event();
        _ret.id = (int)match["id"];
        if (match.Count > 2)
        {
            _ret.line = (int)match["line_number"];
        }
        else
        {
            _ret.line = -1;
        }
        return _ret;
    }

    public int nPrevCallTime;
    /// <summary>
    /// Returns how far, as a percentage of the current line's width, the highlight should reach at
    /// nTime, or a special value. These are -1 outside every line, -2 in a pause not inside one
    /// line's syllables, 0 after the song end, and 100 to finish a line. It finds the line, then
    /// the id-0 event covering nTime, then interpolates between the widths of the text before and
    /// through that syllable. Results depend on the previous call through fPrevPercent and
    /// nPrevEventIdx.
    /// </summary>
    public float GetProgress(int nTime)
    {
        int ltime_start = 0;
        int ltime_end = 0;
        int ltime_record_start = 0;
        int ltime_record_end = 0;
        int ltime_line_end = 0;
        int lnumberofline = 0;
        int lindexofline = 0;
        bool blineContinue = true;
        float retVal = 0;

        JsonData evt = data[KEY_EVENT_LIST];
        int index = getCurrentLineIndex(nTime);
        // Outside every line: a line that was partly highlighted last time is reported once as 100
        // so it finishes, and later calls get -1.
        if (index == -1)
        {
            if (fPrevPercent > 0 && fPrevPercent < 100)
            {
                fPrevPercent = 100;
                return 100;
            }

            fPrevPercent = -1;
            return -1;
        }

        // After the last lyric ends but before the song ends the display stays full; past the song
        // end it drops to 0. Both checks rely on GetLast100 having found the end times.
        if (nTime > nLastLyricTime && nTime <= nLastSongTime)
        {
            fPrevPercent = 100;
            return 100;
        }
        else if (nTime > nLastSongTime)
        {
            fPrevPercent = 0;
            return 0;
        }

        // Binary search for an event whose span contains nTime: an id-0 event spans start_time to
        // end_time, and any other event covers only its start instant.
        int min = 0;
        int ret = -1;
        int max = evt.Count;
        while (ret == -1)
        {
            if ((min >= max) && (min != -1) && (max != -1))
                ret = min;

            int i = (min + max) / 2;
            JsonData val = evt[i];

            int _nTime = (int)val["start_time"];

            int _nEndTime;
            if (!val["id"].ToString().Equals("0"))
            {
                JsonData val_before = evt[i - 1];
                _nEndTime = (int)val["start_time"];
            }
            else
            {
                _nEndTime = (int)val["end_time"];
            }

            if (IsBetween(_nTime, _nEndTime, nTime))
            {
                ret = i;
            }
            else
            {
                if (_nTime > nTime)
                {
                    max = i = i - 1;
                }
                else if (_nEndTime < nTime)
                {
                    min = i = i + 1;
                }
            }
        }

        int max2 = evt.Count;
        int time_val = 0;
        int bef_index = 0;
        // From the found event onward, only id-0 events of the current line are considered. The
        // one containing nTime supplies the syllable's times and its index_of_line, and its index
        // is kept in bef_index and nPrevEventIdx. The scan stops at the first such event that
        // starts after nTime, remembered in time_val.
        for (int i = ret; i < max2; i++)
        {
            JsonData val = evt[i];
            int id = (int)val["id"];
            if (id != 0)
                continue;

            ltime_start = (int)val["start_time"];
            ltime_end = (int)val["end_time"];

            lnumberofline = (int)val["line_number"];
            if (index != lnumberofline)
                continue;

            if ((nTime >= ltime_start) && (nTime <= ltime_end))
            {
                lindexofline = (int)val["index_of_line"];
                blineContinue = true;
                ltime_record_start = ltime_start;
                ltime_record_end = ltime_end;
                nPrevEventIdx = bef_index = i;
            }
            else
            {
                if (blineContinue)
                {
                    if ((int)val["line_number"] == index)
                    {
                        ltime_line_end = (int)val["end_time"];
                    }
                    else
                    {
                        blineContinue = false;
                        break;
                    }
                }
            }

            if (nTime < ltime_start)
            {
                time_val = i;
                break;
            }
        }

        // No syllable contains nTime (bef_index stays 0): if the previous result was above 90 and
        // nTime has passed the end of the syllable recorded earlier, the line is completed at 100
        // and fPrevPercent goes back to 0.
        if (bef_index == 0 && nPrevEventIdx > 0 && fPrevPercent > 90)
        {
            JsonData event100 = evt[nPrevEventIdx];
            if (nTime > ((int)event100["end_time"]))
            {
                retVal = 100;
                fPrevPercent = 0;
                return retVal;
            }
        }

        // Otherwise, in a pause before the next syllable, the result is -2 when no later syllable
        // of this line was found, or when the event just before that syllable has a different
        // line_number. If neither holds, nTime is moved to that syllable's start, so the result
        // works out to the width of the text before it.
        if (bef_index == 0)
        {
            if (time_val == 0)
                return -2;

            var val_start = evt[time_val - 1];
            var val_end = evt[time_val];
            if (!val_start["line_number"].Equals(val_end["line_number"]))
            {
                fPrevPercent = -2;
                return -2;
            }

            ltime_record_start = (int)val_end["start_time"];
            ltime_record_end = (int)val_end["end_time"];
            lindexofline = (int)val_end["index_of_line"];
            nTime = ltime_record_start;
        }

        if (ltime_line_end == 0)
            ltime_line_end = ltime_record_end;

        var startTime = (int)data[KEY_LYRIC_LINES][index]["start_time"];
        float cWidth1 = 0;
        float cWidth2 = 0;
        // cWidth1 is the width through the previous syllable (0 for the first syllable) and
        // cWidth2 the width through the current one.
        if (lindexofline != 0)
            cWidth1 = syllablesWidth[index, lindexofline - 1];

        cWidth2 = syllablesWidth[index, lindexofline];
        // Integer percentage of the way through the syllable, then scaled between the two widths.
        // Example: syllable 1000 to 1400, nTime 1100, cWidth1 80, cWidth2 120, lineWidth 200 give
        // cPercent 25, then 25 × 40 / 100 + 80 = 90, and 90 / 200 × 100 = 45.
        int cPercent = (nTime - ltime_record_start) * 100 / (ltime_record_end - ltime_record_start);
        retVal = ((cPercent * (cWidth2 - cWidth1) / 100) + cWidth1) / lineWidth[index] * 100;
        // Snaps to 100 near the end of a line in two cases: the next event is a syllable of
        // another line starting within 40 time units, or the next event is not a syllable and this
        // one is more than 95% done.
        if (bef_index > 0 && bef_index + 1 < max2)
        {
            JsonData next = evt[bef_index + 1];
            int nextType = (int)next["id"];
            if (nextType == 0)
            {
                if ((int)next["line_number"] != index && nTime + 40 > ((int)next["start_time"]))
                    retVal = 100;
            }
            else if (nextType != 0 && cPercent > 95)
            {
                retVal = 100;
            }
        }

        fPrevPercent = retVal;
        return retVal;
    }
}
