/*
 * Same theme card as ThemeItem, with bindable Seq, Title, Song and ImgUrl and the same defaults.
 * It has no image-loaded handler, so its picture keeps whatever margin its XAML gives it.
 */
using Syncfusion.Maui.Popup;

namespace ObreTo.Controls;

public partial class ThemeItem1 : ContentView
{
    /// <summary>
    /// InitializeComponent builds the XAML layout whose bindings read the properties below.
    /// </summary>
    public ThemeItem1()
    {
        InitializeComponent();
    }

    // Define a bindable property for Seq

    public static readonly BindableProperty SeqProperty =
        BindableProperty.Create(
            nameof(Seq),
            typeof(int),
            typeof(ThemeItem1),
            1,
            BindingMode.OneWay); // 根据需要设置绑定模式

    public int Seq
    {
        get => (int)GetValue(SeqProperty);
        set => SetValue(SeqProperty, value);
    }
    public static readonly BindableProperty TitleProperty =
    BindableProperty.Create(
        nameof(Title),
        typeof(string),
        typeof(ThemeItem1),
        string.Empty);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
    public static readonly BindableProperty SongProperty =
    BindableProperty.Create(
        nameof(Song),
        typeof(string),
        typeof(ThemeItem1),
        string.Empty);

    public string Song
    {
        get => (string)GetValue(SongProperty);
        set => SetValue(SongProperty, value);
    }
    /// <summary>
    /// Falls back to the same fixed image name as ThemeItem when no ImgUrl is bound.
    /// </summary>
    public static readonly BindableProperty ImgUrlProperty =
    BindableProperty.Create(
        nameof(ImgUrl),
        typeof(string),
        typeof(ThemeItem1),
        "bg_b.png");

    public string ImgUrl
    {
        get => (string)GetValue(ImgUrlProperty);
        set => SetValue(ImgUrlProperty, value);
    }
}
