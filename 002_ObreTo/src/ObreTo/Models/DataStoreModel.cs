/*
 * Defines the song, recording, lyric and result shapes used across the app. SongInfoBase is the
 * common song shape, and Array12369, Array4 and SongInfoLocal convert into it through implicit
 * operators, so items from different result arrays can sit in one list of songs. SongInfoLocal is
 * the SQLite row type and can be built back from a SongInfoBase, which lets a song move from a
 * result list into local storage. RecordFileInfo derives its display fields from a file's metadata
 * and its parsed name. Selection flags are generated observable properties, so bound views see
 * changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;

using SQLite;
using System.ComponentModel;

namespace ObreTo.Models
{
    public class RecordFileInfo
    {
        /// <summary>
        /// Reads creation time from the file system, so the file at fullPath should exist; each
        /// call gets fresh metadata rather than a cached value.
        /// </summary>
        public RecordFileInfo(string fullPath)
        {
            FileInfo file = new FileInfo(fullPath);
            FullPath = fullPath; // 전체경로
            FileExt = file.Extension; // 확장자
            // Two-digit year, month and day joined by dots, taken from the file's creation time
            // rather than its last write time.
            CreatedDate = file.CreationTime.ToString("yy.MM.dd"); // 날짜
            // The name without extension is the input for the parse below, so the extension never
            // reaches the parser.
            FileName = Path.GetFileNameWithoutExtension(file.Name);
            CreateTime = file.CreationTime.ToString("HH:mm"); //시간
            var parse = UtilFuncs.ParseFileName(FileName);

            // With fewer than five parsed entries, Title, Song and MR stay null.
            if (parse.Count >= 5)
            {
                // Title takes the "song" entry, Song takes the "singer" entry and MR takes the
                // "pro" entry.
                Title = parse["song"];
                Song = parse["singer"];
                MR = parse["pro"];
            }

        }
        public string FullPath { set; get; }
        public string FileName { set; get; }
        public string FileExt { set; get; }
        public String MR { set; get; }
        public String Title { set; get; }
        public String Song { set; get; }
        public String CreatedDate { set; get; }
        public String CreateTime { set; get; }
    }

    public class FullLyricLine
    {
        public int Number { get; set; }
        public int FontSize { get; set; }
        public string Lyric { get; set; }

        /// <summary>
        /// Font size defaults to 24 when the caller leaves it out.
        /// </summary>
        public FullLyricLine(int number, string lyric, int fontsize = 24)
        {
            Number = number;
            Lyric = lyric;
            FontSize = fontsize;
        }
    }

    public class SongInfoFavorite : SongInfoBase
    {
        public string Settingkey { set; get; } = string.Empty;
        public int SettingGender { set; get; }

        public int TotalCnt { set; get; }
    }

    public class SonInfoPlayCount : SongInfoBase
    {
        public int Rn { set; get; }
        public int PlayCnt { set; get; }
    }
    public class SongInfoSearch : SongInfoBase
    {
        public int TotalCnt { set; get; }
    }

    public partial class SongInfoBase : ObservableObject
    {
        /// <summary>
        /// Copies every shared field. Flag is always reset to empty and TransformYn is always N,
        /// whatever the source holds. FsSeq keeps its default empty string and Order stays 0.
        /// </summary>
        public static implicit operator SongInfoBase(Array12369 item) =>
            new()
            {
                Basekey = item.Basekey,
                Com = item.Com,
                Flag = string.Empty,
                FsYn = item.FsYn,
                Gender = item.Gender,
                Mr = item.Mr,
                MrPro = item.MrPro,
                Orgkey = item.Orgkey,
                Pitch = item.Pitch,
                Pro = item.Pro,
                Song = item.Song,
                Tempo = item.Tempo,
                Title = item.Title,
                Word = item.Word,
                TransformYn = FsYn.N,
                Title1 = item.Title1,
                Title2 = item.Title2,
                Singer = item.Singer,
                Subtitle1 = item.Subtitle1,
                Subtitle2 = item.Subtitle2,
                Orisinger = item.Orisinger,
            };
        /// <summary>
        /// Same field mapping as the Array12369 conversion. Taste, Tp and Rn from Array4 are
        /// dropped, so rank and taste data do not survive the conversion.
        /// </summary>
        public static implicit operator SongInfoBase(Array4 item) =>
                 new()
                 {
                     Basekey = item.Basekey,
                     Com = item.Com,
                     Flag = string.Empty,
                     FsYn = item.FsYn,
                     Gender = item.Gender,
                     Mr = item.Mr,
                     MrPro = item.MrPro,
                     Orgkey = item.Orgkey,
                     Pitch = item.Pitch,
                     Pro = item.Pro,
                     Song = item.Song,
                     Tempo = item.Tempo,
                     Title = item.Title,
                     Word = item.Word,
                     TransformYn = FsYn.N,
                     Title1 = item.Title1,
                     Title2 = item.Title2,
                     Singer = item.Singer,
                     Subtitle1 = item.Subtitle1,
                     Subtitle2 = item.Subtitle2,
                     Orisinger = item.Orisinger,
                 };

        /// <summary>
        /// Copies TransformYn and FsSeq from the stored row but none of the Title1 to Orisinger
        /// fields. A converted local song therefore always shows Title and Song through the display
        /// properties below.
        /// </summary>
        public static implicit operator SongInfoBase(SongInfoLocal item) =>
                 new()
                 {
                     Basekey = item.Basekey,
                     Com = item.Com,
                     Flag = string.Empty,
                     FsYn = item.FsYn,
                     Gender = item.Gender,
                     Mr = item.Mr,
                     MrPro = item.MrPro,
                     Orgkey = item.Orgkey,
                     Pitch = item.Pitch,
                     Pro = item.Pro,
                     Song = item.Song,
                     Tempo = item.Tempo,
                     Title = item.Title,
                     Word = item.Word,
                     TransformYn = item.TransformYn,
                     FsSeq = item.FsSeq
                 };

        /// <summary>
        /// When Title1 is not blank, the two title parts are trimmed, blank ones are skipped and
        /// the rest are joined with one space. For example, Title1 " Hello " with Title2 null gives
        /// "Hello". Otherwise Title is used, or an empty string when Title is null.
        /// </summary>
        public string DisplayTitle
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Title1))
                {
                    return string.Join(" ", new[] { Title1, Title2 }
                        .Where(s => !string.IsNullOrWhiteSpace(s))
                        .Select(s => s.Trim()));
                }
                return Title ?? string.Empty;
            }
        }

        /// <summary>
        /// The branch depends on Title1, not on Singer. If Title1 is set, trimmed non-blank Singer
        /// and Subtitle2 are joined with a space, so Singer "A" with a blank Subtitle2 gives "A".
        /// If Title1 is blank, Song is used even when Singer has a value.
        /// </summary>
        public string DisplaySong
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Title1))
                {
                    return string.Join(" ", new[] { Singer, Subtitle2 }
                        .Where(s => !string.IsNullOrWhiteSpace(s))
                        .Select(s => s.Trim()));
                }
                return Song ?? string.Empty;
            }
        }

        /// <summary>
        /// The toolkit generates a public Selected property that raises change notifications. The
        /// class must stay partial for that generated code to compile.
        /// </summary>
        [ObservableProperty]
        public bool selected;
        public int Order { set; get; }
        public int Pro { get; set; }
        public string Title { set; get; }
        public string Song { set; get; }
        public string Word { set; get; }
        public string Com { get; set; }
        public int Tempo { get; set; }
        public int Gender { set; get; }
        public string? Basekey { get; set; }
        public string? Orgkey { get; set; }
        public int Pitch { get; set; }
        public string? Flag { get; set; }
        public FsYn FsYn { get; set; }
        public FsYn Mr { get; set; }
        public string MrPro { get; set; }
        public string? Ago { set; get; }
        public string? CommingDate { set; get; }
        public FsYn TransformYn { get; set; } = FsYn.N;

        // 반주명 필드
        public string? Title1 { set; get; }
        public string? Title2 { set; get; }
        public string? Singer { set; get; }
        public string? Subtitle1 { set; get; }
        public string? Subtitle2 { set; get; }
        public string? Orisinger { set; get; }
        /// <summary>
        /// Starts as an empty string rather than null, so copies made through the first two
        /// operators never carry a null here.
        /// </summary>
        public string FsSeq { set; get; } = "";
    }

    public partial class SongInfoLocal : ObservableObject
    {
        [ObservableProperty]
        public bool selected;

        /// <summary>
        /// sqlite-net assigns this key on insert. A row built from a SongInfoBase keeps 0 until it
        /// is stored.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        /// <summary>
        /// The attribute only describes the default. The constructors are what actually set
        /// Priority to 0.
        /// </summary>
        [DefaultValue(0)]
        public int Priority { set; get; }
        public string? Basekey { set; get; }
        public string? Com { set; get; }
        public string? Flag { set; get; }
        public FsYn FsYn { set; get; }
        public int Gender { set; get; }
        public FsYn Mr { set; get; }
        public string? MrPro { get; set; }
        public string? Orgkey { get; set; }
        public int Pitch { get; set; }
        public int Pro { get; set; }
        public string? Song { get; set; }
        public int Tempo { get; set; }
        public string? Title { set; get; }
        public string? Word { set; get; }
        public FsYn TransformYn { get; set; }
        public string? FsSeq { get; set; }

        public int SettingGender { get; set; }
        public string? SettingKey { get; set; }
        /// <summary>
        /// sqlite-net creates rows through this parameterless constructor when it reads a table.
        /// </summary>
        public SongInfoLocal()
        {
            Priority = 0; // 기본 0
            TransformYn = FsYn.N; // 변환여부
        }
        /// <summary>
        /// Only the fields in ConvertFromSongInfoBase are taken. ID, SettingGender and SettingKey
        /// keep their defaults.
        /// </summary>
        public SongInfoLocal(SongInfoBase item)
        {
            ConvertFromSongInfoBase(item);
        }

        /// <summary>
        /// Mirrors the SongInfoLocal-to-SongInfoBase operator in the other direction. Flag is
        /// cleared here as well, so a round trip through storage never keeps a flag.
        /// </summary>
        protected void ConvertFromSongInfoBase(SongInfoBase item)
        {
            Priority = 0; // 순위 Primary 용 테이블에서 사용
            Basekey = item.Basekey;
            Com = item.Com;
            Flag = string.Empty;
            FsYn = item.FsYn;
            Gender = item.Gender;
            Mr = item.Mr;
            MrPro = item.MrPro;
            Orgkey = item.Orgkey;
            Pitch = item.Pitch;
            Pro = item.Pro;
            Song = item.Song;
            Tempo = item.Tempo;
            Title = item.Title;
            Word = item.Word;
            TransformYn = item.TransformYn;
            FsSeq = item.FsSeq;
        }
    }

    public partial class ThemeInfo
    {
        public int Seq { set; get; }
        public string ThemeTitle { set; get; }
        public string ImgUrl { set; get; }
        public string Title { set; get; }
        public string Song { set; get; }
    }

    /// <summary>
    /// Every list is nullable and stays null unless it is filled, so readers must check each one
    /// before iterating it.
    /// </summary>
    public class TJ101Result
    {
        public List<SongInfoSearch>? A0 { get; set; }
        public List<SongInfoSearch>? A1 { get; set; }
        public List<SongInfoSearch>? A2 { get; set; }
        public List<SongInfoSearch>? A3 { get; set; }
        public List<SongInfoSearch>? A4 { get; set; }

    }

    /// <summary>
    /// A1, A2, A3, A6 and A9 already hold SongInfoBase. A4 holds Array4 items, which become
    /// SongInfoBase only through the implicit operator.
    /// </summary>
    public class TJ200Result
    {
        public List<Array0>? A0 { get; set; }
        public List<SongInfoBase>? A1 { get; set; }
        public List<SongInfoBase>? A2 { get; set; }
        public List<SongInfoBase>? A3 { get; set; }
        public List<Array4>? A4 { get; set; }
        public List<Array5>? A5 { get; set; }
        public List<SongInfoBase>? A6 { get; set; }
        public List<Array7>? A7 { get; set; }
        public List<Array8>? A8 { get; set; }
        public List<SongInfoBase>? A9 { get; set; }

        public List<Array10>? A10 { get; set; }
    }

    /// <summary>
    /// The strings here are non-nullable, unlike the same-named display fields in Array4 and
    /// SongInfoBase.
    /// </summary>
    public class Array12369
    {
        public int Pro { get; set; }
        public string Title { get; set; }
        public string Song { get; set; }
        public string Word { get; set; }
        public string Com { get; set; }
        public int Tempo { get; set; }
        public int Gender { get; set; }
        public string Basekey { get; set; }
        public string Orgkey { get; set; }
        public int Pitch { get; set; }
        public FsYn Mr { get; set; }
        public string MrPro { get; set; }
        public FsYn FsYn { get; set; }

        // 반주명 필드
        public string Title1 { get; set; }
        public string Title2 { get; set; }
        public string Singer { get; set; }
        public string Subtitle1 { get; set; }
        public string Subtitle2 { get; set; }
        public string Orisinger { get; set; }
    }

    public class Array4
    {
        public string Taste { get; set; }
        public string Tp { get; set; }
        /// <summary>
        /// Rn is a string here, but it is an int in TJ301AIGenre and SonInfoPlayCount.
        /// </summary>
        public string Rn { get; set; }
        public int Pro { get; set; }
        public string Title { get; set; }
        public string Song { get; set; }
        public string Word { get; set; }
        public string Com { get; set; }
        public int Tempo { get; set; }
        public int Gender { get; set; }
        public string Basekey { get; set; }
        public string Orgkey { get; set; }
        public int Pitch { get; set; }
        public FsYn Mr { get; set; }
        public string MrPro { get; set; }
        public FsYn FsYn { get; set; }

        // 반주명 필드
        public string? Title1 { get; set; }
        public string? Title2 { get; set; }
        public string? Singer { get; set; }
        public string? Subtitle1 { get; set; }
        public string? Subtitle2 { get; set; }
        public string? Orisinger { get; set; }
    }

    public class Array5
    {
        public string Singer { get; set; }
    }

    public class Array7
    {
        /// <summary>
        /// Declared as object, so readers must check its runtime type before using it.
        /// </summary>
        public object Age { get; set; }
        public string AgType { get; set; }
    }

    /// <summary>
    /// Same fields as ThemeInfo, except that the theme title is named ThemeName here.
    /// </summary>
    public class Array8
    {
        public int Seq { get; set; }
        public string ThemeName { get; set; }
        public string ImgUrl { get; set; }
        public string Title { get; set; }
        public string Song { get; set; }
    }

    public class Array10
    {
        public string VideoId { get; set; }
        public string Thumbnail { get; set; }
        public string Title { get; set; }
    }

    public class TJ301AIGenre
    {
        public string Taste { get; set; }
        public string Tp { get; set; }
        public int Rn { get; set; }
        public int TCnt { get; set; }
        /// <summary>
        /// Songs in a genre group carry their own rank and play count through SonInfoPlayCount.
        /// </summary>
        public List<SonInfoPlayCount> Songlist { get; set; }
    }

    public class TJ301Result
    {
        public List<Array0>? A0 { get; set; }
        public List<SongInfoBase>? A1 { get; set; }
        /// <summary>
        /// Unlike the other arrays, A2 holds groups, and each group nests its own song list.
        /// </summary>
        public List<TJ301AIGenre>? A2 { get; set; }
        public List<SongInfoBase>? A3 { get; set; }
        public List<SongInfoBase>? A4 { get; set; }
    }


    /// <summary>
    /// Holds one plain song list, with no numbered arrays.
    /// </summary>
    public class TJSongInfoListResult
    {
        public List<SongInfoBase>? SongInfoList { get; set; }
    }



    public class TJ304Result
    {
        public List<ThemeInfo>? TJ304List { get; set; }
    }


    public class TJ410Result
    {
        /// <summary>
        /// Uses the same video item shape as A10 in TJ200Result.
        /// </summary>
        public List<Array10> TJ410List { get; set; }
    }

    /// <summary>
    /// 전곡 명가  리스트 정보 출력
    /// </summary>
    public class TJ400Result
    {
        /// <summary>
        /// Item shape is LegendItem, unlike the song types used above.
        /// </summary>
        public List<LegendItem> TJ400List { get; set; }
    }

    /// <summary>
    /// 전곡 명가 세부 조회
    /// </summary>
    public class TJ401Result
    {
        /// <summary>
        /// Details and comments are separate lists with no shared index, so their positions do not
        /// line up.
        /// </summary>
        public List<LegendDetailItem> Legends { get; set; }
        public List<CommentItem> Comments { get; set; }
    }
}
