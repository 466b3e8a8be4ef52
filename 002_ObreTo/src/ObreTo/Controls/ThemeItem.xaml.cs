/*
 * Theme card view that exposes bindable Seq, Title, Song and ImgUrl values for its XAML to bind,
 * and shifts its picture upward once that picture has loaded. Seq defaults to 1, Title and Song to
 * empty text, and ImgUrl to a fixed file name, so an unbound card still shows those defaults.
 */
using Syncfusion.Maui.Popup;

namespace ObreTo.Controls;

public partial class ThemeItem : ContentView
{
    public ThemeItem()
    {
        InitializeComponent();
    }

    // Define a bindable property for Seq

    public static readonly BindableProperty SeqProperty =
        BindableProperty.Create(
            nameof(Seq),
            typeof(int),
            typeof(ThemeItem),
            1,
            BindingMode.OneWay); // 根据需要设置绑定模式

    /// <summary>
    /// Typed wrapper over SeqProperty; reads and writes go through the bindable property store, so
    /// bindings see every change.
    /// </summary>
    public int Seq
    {
        get => (int)GetValue(SeqProperty);
        set => SetValue(SeqProperty, value);
    }
    public static readonly BindableProperty TitleProperty =
    BindableProperty.Create(
        nameof(Title),
        typeof(string),
        typeof(ThemeItem),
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
        typeof(ThemeItem),
        string.Empty);

    public string Song
    {
        get => (string)GetValue(SongProperty);
        set => SetValue(SongProperty, value);
    }
    /// <summary>
    /// Fixed image name used whenever no ImgUrl is bound.
    /// </summary>
    public static readonly BindableProperty ImgUrlProperty =
    BindableProperty.Create(
        nameof(ImgUrl),
        typeof(string),
        typeof(ThemeItem),
        "bg_b.png");

    public string ImgUrl
    {
        get => (string)GetValue(ImgUrlProperty);
        set => SetValue(ImgUrlProperty, value);
    }


    /// <summary>
    /// Runs after the image loads and gives it a top margin of -150, moving it 150 units up inside
    /// the card; a sender that is not an Image is ignored.
    /// </summary>
    private void Image_Loaded(object sender, EventArgs e)
    {
        if (sender is Image imageControl)
        {
            // 設定 Margin 屬性
            imageControl.Margin = new Thickness(0, -150, 0, 0);
        }
    }
}
