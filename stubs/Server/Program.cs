// Stand-in for the karaoke services the app reaches: the gateway (POST /ProcessPcGateway.tjc, every specId),
// the media host (/getSignedUrl.asp, a WAV per song), the lyrics host (/xtf_parser_key.jsp, XTF JSON) and the
// sign-in portal (/Main.tjc?mp=login redirects with a new sessId, /yt_player.html names the video it plays). One HTTP
// server on 127.0.0.1 that computes every answer from data.json and the state it keeps per session (folders,
// favourites, play log, recommends), in the state file when one is given, so that it outlasts a restart.
// Billing answers unpaid.
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Server;

public record Song(int Pro, string Title, string Singer, string Word, string Com, string Genre, int Month, int Pop,
    string Key, int Gender, string Mr, bool Prs, int Sec, string[] Lyrics, string[] Reading);
public record Theme(int Seq, string Name, bool Featured, int[] Songs);
public record Comment(string Nickname, string Text);
public record Legend(int Seq, string Title, string Nickname, int Pro, string Date, int Recomm, bool Pick, List<Comment> Comments);
public record Video(string VideoId, string Title, string Date, bool Pick);
public record Notice(string Seq, string EnType, string Title, string Text, string MoveUrl);
public record Data(string AppsVersion, string UpdateFlag, Notice Notice, List<Song> Songs, List<Theme> Themes,
    List<Legend> Legends, List<Video> Youtube);
public record State(Dictionary<string, Session> Sessions, int FolderSeq);

public class Folder { public string Seq, Title; public List<Fav> Songs = new(); }
public class Fav { public int Pro, Tempo, Gender, Pitch; }
public record Play(int Pro, string Gubun, DateTime At);
public class Session
{
    public string Id, Nick, Os, Ver;
    public int No;
    public List<Folder> Folders = new();
    public List<Play> Plays = new();
    public HashSet<int> Recommended = new();
}

public class Program
{
    const string DefaultFolder = "나의 애창곡";
    static readonly JsonSerializerOptions Out = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonSerializerOptions Kept = new() { IncludeFields = true };
    static readonly string[] NeedSession = { "6", "99", "997", "201", "202", "203", "204", "205", "206", "299", "303", "311", "312", "398", "399", "402", "403" };

    readonly Data data;
    readonly string stateFile;
    readonly Dictionary<string, Session> sessions = new();
    int folderSeq;
    string saved;

    Program(Data data, string stateFile)
    {
        this.data = data;
        this.stateFile = stateFile;
        if (File.Exists(stateFile))
        {
            var state = JsonSerializer.Deserialize<State>(saved = File.ReadAllText(stateFile), Kept);
            (sessions, folderSeq) = (state.Sessions, state.FolderSeq);
        }
    }

    public static void Main(string[] args) => Start(args).WaitForShutdown();

    /// <summary>
    /// Starts the server on 127.0.0.1, port args[0] (0 = a free one), data file args[1] or data.json beside it, and
    /// the sessions' state in file args[2] (loaded now, written on change), else in memory only.
    /// </summary>
    public static WebApplication Start(string[] args)
    {
        var file = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.json");
        var p = new Program(JsonSerializer.Deserialize<Data>(File.ReadAllText(file), new JsonSerializerOptions { PropertyNameCaseInsensitive = true }),
            args.Length > 2 ? args[2] : null);
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        var app = builder.Build();
        app.Urls.Add("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "5080"));

        app.MapPost("/ProcessPcGateway.tjc", async (HttpRequest r) =>
        {
            JsonElement q;
            try { q = JsonDocument.Parse(await new StreamReader(r.Body).ReadToEndAsync()).RootElement; }
            catch (JsonException) { q = default; }
            if (q.ValueKind != JsonValueKind.Object)
                return Json(Env("false", "잘못된 요청입니다."));
            lock (p) return Json(p.Saved(p.Gateway(q, Base(r))));
        });
        app.MapGet("/getSignedUrl.asp", (HttpRequest r) => p.Find(r.Query["pro"]) is Song s
            ? Json(D("url", $"/media/{s.Pro}.wav")) : Results.NotFound());
        app.MapGet("/media/{name}", (string name) => p.Find(Path.GetFileNameWithoutExtension(name)) is Song s
            ? Results.Bytes(Wav(s), "audio/wav") : Results.NotFound());
        app.MapGet("/xtf_parser_key.jsp", (HttpRequest r) => p.Find(r.Query["pro"]) is { Lyrics.Length: > 0 } s
            ? Json(Xtf(s)) : Results.Content("-E no lyrics for song " + r.Query["pro"], "text/plain; charset=utf-8", null, 404));
        app.MapGet("/Main.tjc", (HttpRequest r) =>
        {
            if (r.Query["mp"] != "login")
                return Results.NotFound();
            lock (p) return Results.Redirect(Base(r) + "/login/done?sessId=" + p.Saved(p.Issue()));
        });
        app.MapGet("/login/done", (HttpRequest r) => Html("로그인", "로그인되었습니다. sessId=" + r.Query["sessId"]));
        app.MapGet("/yt_player.html", (HttpRequest r) => Html("YouTube", "videoId=" + r.Query["videoId"]));
        app.MapGet("/notice/{page}", (string page) => page == p.data.Notice.Seq + ".html"
            ? Html(p.data.Notice.Title, p.data.Notice.Text) : Results.NotFound());
        app.MapGet("/img/{name}", (string name) => Results.Bytes(Png(name), "image/png"));
        app.MapGet("/update/{name}", (HttpRequest r, string name) => Results.Content(
            $"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<AppInstaller xmlns=\"http://schemas.microsoft.com/appx/appinstaller/2018\" " +
            $"Version=\"{p.data.AppsVersion}\" Uri=\"{Base(r)}/update/{name}\">\n  <MainPackage Name=\"ObreTo\" " +
            $"Version=\"{p.data.AppsVersion}\" Publisher=\"CN=ObreTo\" Uri=\"{Base(r)}/update/ObreTo.msix\" />\n</AppInstaller>\n",
            "application/appinstaller"));
        app.Start();
        Console.WriteLine("Server listening on " + string.Join(", ", app.Urls));
        return app;
    }

    string Issue()
    {
        var s = new Session { Id = "S-" + Guid.NewGuid().ToString("N")[..16], No = sessions.Count + 1 };
        s.Nick = "노래손님" + s.No;
        sessions[s.Id] = s;
        return s.Id;
    }

    /// <summary>Writes the sessions to the state file, when one is given and they changed; passes on what the call answered.</summary>
    T Saved<T>(T answer)
    {
        var state = stateFile == null ? null : JsonSerializer.Serialize(new State(sessions, folderSeq), Kept);
        if (state != saved)
            File.WriteAllText(stateFile, saved = state);
        return answer;
    }

    object Gateway(JsonElement q, string host)
    {
        string F(string k) => q.TryGetProperty(k, out var v) ? v.ToString() : null;
        int N(string k, int d) => int.TryParse(F(k), out var n) ? n : d;
        string spec = F("specId");
        sessions.TryGetValue(F("sessId") ?? "", out var ss);
        if (NeedSession.Contains(spec) && ss == null)
            return Env("false", "로그인 정보가 올바르지 않습니다.");
        int page = Math.Max(1, N("pageNo", 1)), rows = Math.Max(1, N("rowCnt", 1000));
        List<T> Page<T>(IEnumerable<T> l) => l.Skip((page - 1) * rows).Take(rows).ToList();
        List<Dictionary<string, object>> Rows(IEnumerable<Song> l) => Page(l).Select(s => Row(s, ss)).ToList();
        List<Dictionary<string, object>> Counted(IEnumerable<Song> l) => Rows(l).Select(r => With(r, "TotalCnt", l.Count())).ToList();
        object OrEmpty(List<Dictionary<string, object>> l) => l.Count == 0 ? Env("empty", "목록이 없습니다.") : Ok(l);
        var song = Find(F("pro"));
        var folder = ss?.Folders.FirstOrDefault(f => f.Seq == F("fsSeq"));
        var legend = data.Legends.FirstOrDefault(l => l.Seq.ToString() == F("seq"));
        switch (spec)
        {
            case "6":
                return Ok(L(D("CustNo", (1000 + ss.No).ToString(), "NickName", ss.Nick, "CustName", ss.Nick, "CustId", "guest" + ss.No,
                    "PhoneNum", "", "AgreeYn", "Y", "AgreeDate", "", "EmailAddr", "", "AuthType", "WEB",
                    "RemainDay", 0, "AutoSettleSts", "N", "Isinapp", "N")));
            case "99":
                return Ok(L(D("Title", "이용권이 없습니다")));
            case "997":
            case "299" when ss.Folders.Count > 0:
                return Ok();
            case "299":
                ss.Folders.Add(new Folder { Seq = (++folderSeq).ToString(), Title = DefaultFolder });
                return Ok();
            case "999":
                return Ok(L(D("AppsVersion", data.AppsVersion, "UpdateFlag", data.UpdateFlag, "UpdateFileUrl", host + "/update/ObreTo.appinstaller")));
            case "860":
                return Ok(L(D("ImgUrl", $"{host}/notice/{data.Notice.Seq}.html", "MoveUrl", data.Notice.MoveUrl,
                    "EventSeq", data.Notice.Seq, "EnType", data.Notice.EnType)));
            case "200":
                var tastes = Tastes(ss).Take(3).ToList();
                var mine = ss?.Plays.Count > 0 ? Recommend(ss) : [];
                return Ok(L(),
                    Rows((ss?.Plays.Count > 0 ? mine : data.Songs.OrderByDescending(s => s.Month).ThenByDescending(s => s.Pop)).Take(10)),
                    Rows(Recent(ss).Take(10)),
                    Rows(mine.Take(10)),
                    tastes.Select((t, i) => With(Row(ss.Plays.Select(x => ByPro(x.Pro)).Where(s => s.Genre == t.G).GroupBy(s => s)
                            .OrderByDescending(g => g.Count()).First().Key, ss),
                        "Taste", t.G, "Tp", (t.N * 100 / ss.Plays.Count).ToString(), "Rn", (i + 1).ToString())).ToList(),
                    data.Songs.GroupBy(s => s.Singer).OrderByDescending(g => g.Sum(s => s.Pop)).Take(8).Select(g => D("Singer", g.Key)).ToList(),
                    Rows(Popular().Take(10)),
                    new[] { 10, 20, 30, 40, 50, 60 }.Select(a => D("Age", a, "AgType", "ALL" + a)).ToList(),
                    data.Themes.Select(t => ThemeRow(t, host, "ThemeName")).ToList(),
                    Rows(Popular().OrderByDescending(s => sessions.Values.Sum(x => x.Plays.Count(y => y.Pro == s.Pro && y.At > DateTime.Now.AddDays(-1)))).Take(10)),
                    Videos("NOW", host).Take(10).ToList());
            case "101":
                var w = (F("searchWord") ?? "").Replace(" ", "");
                if (w == "")
                    return Env("false", "검색어를 입력해 주세요.");
                bool Has(string x) => x.Replace(" ", "").Contains(w, StringComparison.OrdinalIgnoreCase);
                var all = Popular().Where(s => Has(s.Title) || Has(s.Singer) || Has(s.Pro.ToString())).ToList();
                return Ok(Counted(all), Counted(all.Where(s => Has(s.Title))), Counted(all.Where(s => Has(s.Singer))),
                    Counted(all.Where(s => Has(s.Pro.ToString()))), Counted(all.Where(s => s.Prs)));
            case "201":
                return Ok(Rows(Recent(ss)));
            case "202":
                return ss.Folders.Count == 0 ? Ok() : Ok(ss.Folders.Select((f, i) => D("Seq", f.Seq, "Title", f.Title, "SortNum", i + 1)).ToList());
            case "203":
                return FolderOp(ss, F("flag"), folder, (F("title") ?? "").Trim());
            case "204":
                if (folder == null)
                    return Env("false", "폴더를 찾을 수 없습니다.");
                return Ok(Page(folder.Songs).Select(x => With(Row(ByPro(x.Pro), ss), "Tempo", x.Tempo, "Pitch", x.Pitch,
                    "TransformYn", ByPro(x.Pro).Gender != 2 && x.Gender != ByPro(x.Pro).Gender ? "Y" : "N",
                    "FsYn", "Y", "FsSeq", folder.Seq, "TotalCnt", folder.Songs.Count)).ToList());
            case "205":
                if (folder == null || song == null)
                    return Env("false", folder == null ? "폴더를 찾을 수 없습니다." : "곡을 찾을 수 없습니다.");
                var fav = folder.Songs.FirstOrDefault(x => x.Pro == song.Pro);
                string flag = F("flag");
                if (flag != "ADD" && flag != "DEL" && flag != "UPD")
                    return Env("false", "알 수 없는 flag 입니다.");
                if (flag == "ADD" == (fav != null))
                    return Env("false", fav != null ? "이미 애창곡에 있는 곡입니다." : "애창곡에 없는 곡입니다.");
                if (flag == "DEL")
                {
                    folder.Songs.Remove(fav);
                    return Env("true", "애창곡에서 삭제되었습니다.");
                }
                if (fav == null)
                    folder.Songs.Add(fav = new Fav { Pro = song.Pro });
                (fav.Tempo, fav.Gender, fav.Pitch) = (N("tempo", 0), N("gender", song.Gender), N("pitch", 0));
                return Env("true", flag == "ADD" ? $"'{folder.Title}'에 추가되었습니다." : "애창곡 설정이 저장되었습니다.");
            case "206":
                var seqs = (F("fsSeqArr") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                if (seqs.Length == 0 || seqs.Distinct().Count() != seqs.Length || seqs.Any(x => ss.Folders.All(f => f.Seq != x)))
                    return Env("false", "폴더 순서가 올바르지 않습니다.");
                ss.Folders = seqs.Select(x => ss.Folders.First(f => f.Seq == x)).Concat(ss.Folders.Where(f => !seqs.Contains(f.Seq))).ToList();
                return Env("true", "폴더 순서가 저장되었습니다.");
            case "300":
                var lt = F("listType");
                return Ok(Rows(lt == "GS" ? Popular().Where(s => s.Genre == (F("genre") ?? "B").ToUpper())
                    : lt == "PRS" ? Popular().Where(s => s.Prs) : ByAge(F("agType"))));
            case "311":
                var top = Tastes(ss).Select(t => t.G).Concat(data.Songs.GroupBy(s => s.Genre).OrderByDescending(g => g.Sum(s => s.Pop)).Select(g => g.Key))
                    .Distinct().Take(3);
                return Ok(L(), Rows(Recommend(ss).Take(10)), top.Select((g, i) =>
                {
                    int n = ss.Plays.Count(x => ByPro(x.Pro).Genre == g);
                    return D("Taste", g, "Tp", (n * 100 / Math.Max(1, ss.Plays.Count)).ToString(), "Rn", i + 1, "TCnt", n,
                        "Songlist", Popular().Where(s => s.Genre == g).OrderByDescending(s => Plays(ss, s)).Select((s, k) =>
                            With(Row(s, ss), "Rn", k + 1, "PlayCnt", Plays(ss, s))).ToList());
                }).ToList(), Rows(Week(ss)), Rows(Popular().Where(s => s.Month / 100 == DateTime.Now.Year - 1)));
            case "312":
                return OrEmpty(ss.Plays.Count == 0 ? [] : Rows(Recommend(ss)));
            case "303":
                return OrEmpty(Rows(Week(ss)));
            case "304":
                return Ok(data.Themes.Where(t => t.Featured).Concat(data.Themes).Select(t => ThemeRow(t, host, "ThemeTitle")).ToList());
            case "305":
                var theme = data.Themes.FirstOrDefault(t => t.Seq.ToString() == F("seq"));
                return theme == null ? Env("false", "테마를 찾을 수 없습니다.") : Ok(Rows(theme.Songs.Select(ByPro)));
            case "310":
                return Ok(Rows(Popular().Where(s => s.Month.ToString() == F("yyyymm"))));
            case "398":
                (ss.Os, ss.Ver) = (F("os"), F("ver"));
                return Ok();
            case "399":
                if (song == null)
                    return Env("false", "곡을 찾을 수 없습니다.");
                ss.Plays.Add(new Play(song.Pro, F("gubun") ?? "B", DateTime.Now));
                return Ok();
            case "400":
                var legends = F("listType") == "PICK" ? data.Legends.Where(l => l.Pick).OrderByDescending(Recomms)
                    : data.Legends.OrderByDescending(l => l.Date, StringComparer.Ordinal);
                return Ok(Page(legends).Select(l => D("RecommCnt", Recomms(l), "Title", l.Title, "Nickname", l.Nickname, "Seq", l.Seq,
                    "Thumbnail", $"{host}/img/legend{l.Seq}.png")).ToList());
            case "401":
                if (legend == null)
                    return Env("false", "영상을 찾을 수 없습니다.");
                return Ok(L(D("Seq", legend.Seq, "VideoUrl", $"{host}/media/{legend.Pro}.wav", "Title", legend.Title, "Nickname", legend.Nickname,
                        "Cdate", legend.Date, "RecommCnt", Recomms(legend), "RecommYn", ss?.Recommended.Contains(legend.Seq) == true ? "Y" : "N",
                        "ReplyCnt", legend.Comments.Count)),
                    legend.Comments.Select((c, i) => D("Profile", $"{host}/img/profile{i}.png", "Comment", c.Text, "Nickname", c.Nickname)).ToList());
            case "402":
                if (legend == null || !ss.Recommended.Add(legend.Seq))
                    return Env("false", legend == null ? "영상을 찾을 수 없습니다." : "이미 추천한 영상입니다.");
                return Env("true", "추천했습니다.");
            case "403":
                var text = F("contents")?.Trim();
                if (legend == null || string.IsNullOrEmpty(text))
                    return Env("false", legend == null ? "영상을 찾을 수 없습니다." : "댓글 내용을 입력해 주세요.");
                legend.Comments.Insert(0, new Comment(ss.Nick, text));
                return Env("true", "댓글을 등록했습니다.");
            case "410":
                return Ok(Page(Videos(F("listType"), host)));
            default:
                return Env("false", "알 수 없는 specId 입니다: " + spec);
        }
    }

    object FolderOp(Session ss, string flag, Folder f, string title)
    {
        if (flag != "ADD" && flag != "DEL" && flag != "UPD")
            return Env("false", "알 수 없는 flag 입니다.");
        if (flag != "ADD" && f == null)
            return Env("false", "폴더를 찾을 수 없습니다.");
        if (flag != "ADD" && f.Title == DefaultFolder)
            return Env("false", flag == "DEL" ? "기본 폴더는 삭제할 수 없습니다." : "기본 폴더는 이름을 바꿀 수 없습니다.");
        if (flag == "DEL")
        {
            ss.Folders.Remove(f);
            return Env("true", "폴더가 삭제되었습니다.");
        }
        if (title == "" || ss.Folders.Any(x => x.Title == title && x != f))
            return Env("false", title == "" ? "폴더 이름을 입력해 주세요." : "같은 이름의 폴더가 있습니다.");
        if (flag == "UPD")
            f.Title = title;
        else
            ss.Folders.Add(new Folder { Seq = (++folderSeq).ToString(), Title = title });
        return Env("true", flag == "UPD" ? "폴더 이름을 바꿨습니다." : "폴더를 추가했습니다.");
    }

    Song ByPro(int pro) => data.Songs.First(s => s.Pro == pro);

    /// <summary>The song of a number as the app sends it: "81001", or an MR number such as "81001_1".</summary>
    Song Find(string pro) => int.TryParse(pro?.Split('_')[0], out var n) ? data.Songs.FirstOrDefault(s => s.Pro == n) : null;

    IEnumerable<Song> Popular() => data.Songs.OrderByDescending(s => s.Pop);

    /// <summary>Generation chart: songs near the years when that age group was young (years counted back from the newest song).</summary>
    IEnumerable<Song> ByAge(string agType)
    {
        if (!int.TryParse(agType?.Length > 3 ? agType[3..] : "", out var age))
            return Popular();
        int year = data.Songs.Max(s => s.Month) / 100 - (age - 10);
        return Popular().OrderByDescending(s => s.Pop - 3 * Math.Abs(s.Month / 100 - year));
    }

    IEnumerable<Song> Recent(Session ss) => ss == null ? [] : ss.Plays.AsEnumerable().Reverse().Select(x => x.Pro).Distinct().Select(ByPro);

    IEnumerable<Song> Week(Session ss) => ss.Plays.Where(x => x.At > DateTime.Now.AddDays(-7)).GroupBy(x => x.Pro)
        .OrderByDescending(g => g.Count()).ThenByDescending(g => g.Max(x => x.At)).Select(g => ByPro(g.Key));

    static int Plays(Session ss, Song s) => ss.Plays.Count(x => x.Pro == s.Pro);

    /// <summary>Genres of the session's play log, most played first.</summary>
    IEnumerable<(string G, int N)> Tastes(Session ss) => ss == null ? [] : ss.Plays.GroupBy(x => ByPro(x.Pro).Genre)
        .Select(g => (g.Key, g.Count())).OrderByDescending(t => t.Item2).ThenBy(t => t.Key, StringComparer.Ordinal);

    /// <summary>Songs not played yet, those of the three most played genres first, each by popularity.</summary>
    IEnumerable<Song> Recommend(Session ss)
    {
        var genres = Tastes(ss).Take(3).Select(t => t.G).ToList();
        return Popular().Where(s => Plays(ss, s) == 0).OrderByDescending(s => genres.Contains(s.Genre));
    }

    int Recomms(Legend l) => l.Recomm + sessions.Values.Count(s => s.Recommended.Contains(l.Seq));

    Dictionary<string, object> ThemeRow(Theme t, string host, string nameKey) => D("Seq", t.Seq, nameKey, t.Name,
        "ImgUrl", $"{host}/img/theme{t.Seq}.png", "Title", ByPro(t.Songs[0]).Title, "Song", ByPro(t.Songs[0]).Singer);

    IEnumerable<Dictionary<string, object>> Videos(string listType, string host) => data.Youtube
        .Where(v => listType != "PICK" || v.Pick).OrderByDescending(v => v.Date, StringComparer.Ordinal)
        .Select(v => D("VideoId", v.VideoId, "Thumbnail", $"{host}/img/yt_{v.VideoId}.png", "Title", v.Title));

    static Dictionary<string, object> Row(Song s, Session ss)
    {
        var f = ss?.Folders.FirstOrDefault(x => x.Songs.Any(y => y.Pro == s.Pro));
        return D("Pro", s.Pro, "Title", s.Title, "Song", s.Singer, "Word", s.Word, "Com", s.Com, "Tempo", 0, "Gender", s.Gender,
            "Basekey", s.Key, "Orgkey", s.Key, "Pitch", 0, "Flag", "", "FsYn", f == null ? "N" : "Y", "Mr", s.Mr,
            "MrPro", s.Mr == "N" ? "" : s.Pro + "_1", "Ago", "", "CommingDate", $"{s.Month / 100}.{s.Month % 100:00}",
            "TransformYn", "N", "FsSeq", f?.Seq ?? "");
    }

    /// <summary>XTF lyrics: one or two verses (start point, countdown 20..17, lines), each syllable an id 0 event.</summary>
    static Dictionary<string, object> Xtf(Song s)
    {
        int n = s.Lyrics.Length, li = 0, t = 2400;
        int[] verses = n > 4 ? [(n + 1) / 2, n / 2] : [n];
        int slot = (s.Sec * 1000 - 5500 - (verses.Length - 1) * 2900) / n;
        var events = new List<object>();
        var lines = new List<object>();
        var points = new List<int>();
        void E(int id, int at, int line = -1) => events.Add(line < 0 ? D("id", id, "start_time", at) : D("id", id, "start_time", at, "line_number", line));
        E(10, 0);
        E(8, 300);
        E(9, 2200);
        foreach (var count in verses)
        {
            points.Add(t);
            E(1, t, li);
            for (int k = 0; k < 4; k++)
                E(20 - k, t + 600 + 500 * k);
            t += 2600;
            for (int end = li + count; li < end; li++, t += slot)
            {
                var words = s.Lyrics[li].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var syllables = words.SelectMany(x => x.All(char.IsAscii) ? [x] : x.Select(c => c.ToString())).ToList();
                int d = (slot - 200) / syllables.Count;
                for (int k = 0; k < syllables.Count; k++)
                    events.Add(D("id", 0, "start_time", t + k * d, "end_time", t + (k + 1) * d, "line_number", li, "index_of_line", k));
                lines.Add(D("start_time", t, "end_time", t + syllables.Count * d, "line_number", li, "gasa", string.Join(" ", words),
                    "gasa2", s.Reading?[li] ?? "", "syllables", syllables));
            }
            E(2, t);
            t += 300;
        }
        E(11, s.Sec * 1000);
        return D("version", "1.0", "song_num", s.Pro, "line_size", n, "event_size", events.Count, "is_japan_song", s.Genre == "JPOP",
            "genre", s.Genre, "songGender", s.Gender, "manKey", s.Key, "womanKey", s.Key,
            "song_info", D("singer", s.Singer, "composer", s.Com, "title1", s.Title, "title2", "", "writer", s.Word),
            "lyric_lines", lines, "event_list", events, "verse_start_points", points);
    }

    /// <summary>16 kHz 16-bit mono PCM: a quiet tone melody, one note per half second, as long as the song.</summary>
    static byte[] Wav(Song s)
    {
        const int rate = 16000, beat = rate / 2;
        int n = s.Sec * rate;
        int[] scale = [0, 2, 4, 7, 9, 12];
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write("RIFF"u8);
        w.Write(36 + n * 2);
        w.Write("WAVEfmt "u8);
        w.Write(16);
        w.Write((short)1);
        w.Write((short)1);
        w.Write(rate);
        w.Write(rate * 2);
        w.Write((short)2);
        w.Write((short)16);
        w.Write("data"u8);
        w.Write(n * 2);
        for (int i = 0; i < n; i++)
        {
            double f = 220 * Math.Pow(2, scale[(s.Pro + i / beat * 5) % scale.Length] / 12.0);
            double fade = Math.Min(1, Math.Min(i % beat, beat - i % beat) / 400.0);
            w.Write((short)(2000 * fade * Math.Sin(2 * Math.PI * f * i / rate)));
        }
        return ms.ToArray();
    }

    /// <summary>A 16x16 placeholder PNG of one colour taken from the name.</summary>
    static byte[] Png(string name)
    {
        uint h = name.Aggregate(2166136261u, (a, c) => (a ^ c) * 16777619u);
        var raw = new byte[16 * 49];
        for (int i = 0; i < raw.Length; i++)
            raw[i] = i % 49 == 0 ? (byte)0 : (byte)(h >> (8 * ((i % 49 - 1) % 3)));
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal))
            zs.Write(raw);
        var png = new MemoryStream();
        png.Write([137, 80, 78, 71, 13, 10, 26, 10]);
        void Chunk(string type, byte[] d)
        {
            byte[] td = [.. Encoding.ASCII.GetBytes(type), .. d];
            png.Write(BigEndian(d.Length));
            png.Write(td);
            png.Write(BigEndian((int)Crc(td)));
        }
        Chunk("IHDR", [0, 0, 0, 16, 0, 0, 0, 16, 8, 2, 0, 0, 0]);
        Chunk("IDAT", z.ToArray());
        Chunk("IEND", []);
        return png.ToArray();
    }

    static byte[] BigEndian(int v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];

    static uint Crc(byte[] d)
    {
        uint c = ~0u;
        foreach (var b in d)
        {
            c ^= b;
            for (int k = 0; k < 8; k++)
                c = (c >> 1) ^ (0xEDB88320u & (0u - (c & 1)));
        }
        return ~c;
    }

    static string Base(HttpRequest r) => $"{r.Scheme}://{r.Host}";

    static IResult Json(object o) => Results.Content(JsonSerializer.Serialize(o, Out), "application/json; charset=utf-8");

    static IResult Html(string title, string body) => Results.Content(
        $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(title)}</title></head>" +
        $"<body><h1>{WebUtility.HtmlEncode(title)}</h1><p>{WebUtility.HtmlEncode(body)}</p></body></html>", "text/html; charset=utf-8");

    static Dictionary<string, object> Env(string code, string msg, params object[] result) => D("ReturnCode", code, "ReturnMsg", msg, "Result", result);

    static Dictionary<string, object> Ok(params object[] result) => Env("true", "", result);

    static List<object> L(params object[] rows) => rows.ToList();

    static Dictionary<string, object> D(params object[] kv)
    {
        var d = new Dictionary<string, object>();
        for (int i = 0; i < kv.Length; i += 2)
            d[(string)kv[i]] = kv[i + 1];
        return d;
    }

    static Dictionary<string, object> With(Dictionary<string, object> d, params object[] kv)
    {
        foreach (var x in D(kv))
            d[x.Key] = x.Value;
        return d;
    }
}
