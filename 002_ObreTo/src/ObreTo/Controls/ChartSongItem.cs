/*
 * The song row that song lists name in their item templates: the tap and the tapped point come from
 * ChartSongItemTemplate, the bound song values from here.
 */
using ObreTo.Models;

namespace ObreTo.Controls;

public class ChartSongItem : ChartSongItemTemplate
{
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ChartSongItem), string.Empty);
    public static readonly BindableProperty GenderProperty = BindableProperty.Create(nameof(Gender), typeof(int), typeof(ChartSongItem), 0);
    public static readonly BindableProperty MrProperty = BindableProperty.Create(nameof(Mr), typeof(FsYn), typeof(ChartSongItem), FsYn.N);
    public static readonly BindableProperty OrgkeyProperty = BindableProperty.Create(nameof(Orgkey), typeof(string), typeof(ChartSongItem), string.Empty);
    public static readonly BindableProperty ProProperty = BindableProperty.Create(nameof(Pro), typeof(int), typeof(ChartSongItem), 0);
    public static readonly BindableProperty SongProperty = BindableProperty.Create(nameof(Song), typeof(string), typeof(ChartSongItem), string.Empty);
    public static readonly BindableProperty SongInfoProperty = BindableProperty.Create(nameof(SongInfo), typeof(SongInfoBase), typeof(ChartSongItem), null);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
    public int Gender
    {
        get => (int)GetValue(GenderProperty);
        set => SetValue(GenderProperty, value);
    }
    public FsYn Mr
    {
        get => (FsYn)GetValue(MrProperty);
        set => SetValue(MrProperty, value);
    }
    public string Orgkey
    {
        get => (string)GetValue(OrgkeyProperty);
        set => SetValue(OrgkeyProperty, value);
    }
    public int Pro
    {
        get => (int)GetValue(ProProperty);
        set => SetValue(ProProperty, value);
    }
    public string Song
    {
        get => (string)GetValue(SongProperty);
        set => SetValue(SongProperty, value);
    }
    public SongInfoBase SongInfo
    {
        get => (SongInfoBase)GetValue(SongInfoProperty);
        set => SetValue(SongInfoProperty, value);
    }
}
