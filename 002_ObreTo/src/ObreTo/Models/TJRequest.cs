/*
 * Data shapes for JSON exchanged with a web service through Newtonsoft.Json: one request object
 * whose fields are all strings, and response wrappers carrying a ReturnCode, a ReturnMsg and a
 * Result. The typed responses hold their rows as a list of lists, and the remaining classes are
 * the row shapes placed inside them.
 */
using Newtonsoft.Json;

namespace ObreTo.Models;

/// <summary>
/// Every property except specId has NullValueHandling.Ignore, so only the fields that are set
/// appear in the serialized JSON; specId is always written, as null when unset.
/// </summary>
public class TJRequest
{
    public string specId { get; set; }
    [JsonProperty("sessId", NullValueHandling = NullValueHandling.Ignore)]
    public string sessId { get; set; }
	[JsonProperty("gubun", NullValueHandling = NullValueHandling.Ignore)]
	public string gubun { get; set; }
    [JsonProperty("listType", NullValueHandling = NullValueHandling.Ignore)]
    public string listType { get; set; }
    [JsonProperty("genre", NullValueHandling = NullValueHandling.Ignore)]
    public string genre { get; set; }
	[JsonProperty("agType", NullValueHandling = NullValueHandling.Ignore)]
	public string agType { get; set; }
    [JsonProperty("mrType", NullValueHandling = NullValueHandling.Ignore)]
    public string mrType { get; set; }
	[JsonProperty("pageNo", NullValueHandling = NullValueHandling.Ignore)]
	public string pageNo { get; set; }
	[JsonProperty("rowCnt", NullValueHandling = NullValueHandling.Ignore)]
	public string rowCnt { get; set; }
	[JsonProperty("yyyymm", NullValueHandling = NullValueHandling.Ignore)]
	public string yyyymm { get; set; }
	[JsonProperty("pro", NullValueHandling = NullValueHandling.Ignore)]
	public string pro { get; set; }
	[JsonProperty("flag", NullValueHandling = NullValueHandling.Ignore)]
	public string flag { get; set; }
    [JsonProperty("tempo", NullValueHandling = NullValueHandling.Ignore)]
    public string tempo { get; set; }
	[JsonProperty("gender", NullValueHandling = NullValueHandling.Ignore)]
	public string gender { get; set; }
	[JsonProperty("basekey", NullValueHandling = NullValueHandling.Ignore)]
	public string basekey { get; set; }
	[JsonProperty("orgkey", NullValueHandling = NullValueHandling.Ignore)]
	public string orgkey { get; set; }
	[JsonProperty("pitch", NullValueHandling = NullValueHandling.Ignore)]
	public string pitch { get; set; }
	[JsonProperty("seq", NullValueHandling = NullValueHandling.Ignore)]
	public string seq { get; set; }
	[JsonProperty("searchWord", NullValueHandling = NullValueHandling.Ignore)]
	public string searchWord { get; set; }
	[JsonProperty("fsSeq", NullValueHandling = NullValueHandling.Ignore)]
	public string fsSeq { get; set; }
    [JsonProperty("fsSeqArr", NullValueHandling = NullValueHandling.Ignore)]
    public string fsSeqArr { get; set; }
	[JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
	public string title { get; set; }
	[JsonProperty("contents", NullValueHandling = NullValueHandling.Ignore)]
	public string contents { get; set; }
	[JsonProperty("os", NullValueHandling = NullValueHandling.Ignore)]
	public string os { get; set; }
	[JsonProperty("ver", NullValueHandling = NullValueHandling.Ignore)]
	public string ver { get; set; }
}

/// <summary>
/// TJ201, TJ202 and TJ204 are fixed versions of TJResponse&lt;T&gt; for SongInfoBase,
/// FavoriteFolder and SongInfoFavorite rows. They use public fields, which Newtonsoft.Json binds
/// like properties.
/// </summary>
public class TJ201
{
	public string ReturnCode;
	public string ReturnMsg;
    public List<List<SongInfoBase>> Result;
}
public class TJ202
{
    public string ReturnCode;
    public string ReturnMsg;
    public List<List<FavoriteFolder>> Result;
}
/// <summary>
/// Strings default to empty and SortNum to 0, so a folder built here, or deserialized without those
/// fields, has no null text.
/// </summary>
public class FavoriteFolder
{
    public string Seq { get; set; } = "";
    public string Title { get; set; } = "";

    /// <summary>
    /// Newtonsoft.Json uses the public parameterless constructor when one exists; the other
    /// constructor sets only Title and leaves Seq empty.
    /// </summary>
    public FavoriteFolder() { }
    public FavoriteFolder(string title)
    {
        Title = title;
    }

    public int SortNum { get; set; } = 0;
}
public class TJ204
{
    public string ReturnCode;
    public string ReturnMsg;
    public List<List<SongInfoFavorite>> Result;
}

/// <summary>
/// Untyped variant: because the element type is object, Result items deserialize as Newtonsoft
/// JToken values such as JArray or JObject, and the caller must convert them.
/// </summary>
public class TJResponse
{
    public string ReturnCode { get; set; }
    public string ReturnMsg { get; set; }
    public List<object> Result { get; set; }
}
/// <summary>
/// Generic form of the response wrapper, with Result as a list of lists of T.
/// </summary>
public class TJResponse<T>
{
    public string ReturnCode;
    public string ReturnMsg;
    public List<List<T>> Result;
}

/// <summary>
/// Single-row reply shapes; Newtonsoft matches their field names to JSON keys without regard to
/// case when deserializing.
/// </summary>
public class TJ99Result
{
	public string Title;
}
public class TJ999Result
{
	public string AppsVersion;
	public string UpdateFlag;
	public string UpdateFileUrl;
}
public class TJ860Result
{
	public string ImgUrl;
	public string MoveUrl;
    public string EventSeq;
    public string EnType;
}
/// <summary>
/// MyInfoResult and UserInfo carry the same names, but here CustNo is a string and RemainDay an
/// int, while UserInfo uses long for both. A numeric CustNo in JSON converts to a string here, and
/// a non-numeric one fails only for UserInfo.
/// </summary>
public class MyInfoResult
{
	public string CustNo { get; set; }
    public string NickName { get; set; }
    public string CustName { get; set; }
    public string CustId { get; set; }
    public string PhoneNum { get; set; }
    public string AgreeYn { get; set; }
    public string AgreeDate { get; set; }
    public string EmailAddr { get; set; }
    public string AuthType { get; set; }
	public int RemainDay { get; set; }
	public string AutoSettleSts { get; set; }
	public string Isinapp { get; set; }
}

public class UserInfo
{
	public long CustNo { get; set; }
	public string NickName { get; set; }
	public string CustName { get; set; }
	public string CustId { get; set; }
	public string PhoneNum { get; set; }
	public string AgreeYn { get; set; }
	public string AgreeDate { get; set; }
	public string EmailAddr { get; set; }
	public string AuthType { get; set; }
	public long RemainDay { get; set; }
	public string AutoSettleSts { get; set; }
	public string Isinapp { get; set; }
}
