/*
 * Backs a play button defined in XAML whose border shape and two images follow string properties
 * set on the control. Each change callback writes into the named XAML elements playBorder,
 * playImage and playImageOn, so it relies on InitializeComponent having created them. Every
 * callback ignores null and leaves the previous shape or image in place.
 */
using ObreTo.Converters;

namespace ObreTo.Controls;

public partial class PlayControlButton : ContentView
{
    /// <summary>
    /// Text has no change callback, so nothing in this class applies it to a child element.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(PlayControlButton), string.Empty, BindingMode.TwoWay);

    /// <summary>
    /// On each change, the string is turned into a CornerRadius by
    /// StaticUtil.ParseStringToCornerRadius and wrapped in a new RoundRectangle.
    /// </summary>
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(string), typeof(PlayControlButton), string.Empty, BindingMode.TwoWay, null, (bindableObject, oldValue, newValue) =>
    {
        if (newValue is not null && bindableObject is PlayControlButton playControlButton)
        {
            playControlButton.playBorder.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = StaticUtil.ParseStringToCornerRadius((string)newValue) };
        }
    });

    public static readonly BindableProperty NormalImageProperty = BindableProperty.Create(nameof(NormalImage), typeof(string), typeof(PlayControlButton), string.Empty, BindingMode.TwoWay, null, (bindableObject, oldValue, newValue) =>
    {
        if (newValue is not null && bindableObject is PlayControlButton playControlButton)
        {
            playControlButton.playImage.Source = ImageSource.FromFile((string)newValue);
        }
    });

    /// <summary>
    /// Callbacks fire only when the value changes, so the empty default never reaches the images.
    /// </summary>
    public static readonly BindableProperty OnImageProperty = BindableProperty.Create(nameof(OnImage), typeof(string), typeof(PlayControlButton), string.Empty, BindingMode.TwoWay, null, (bindableObject, oldValue, newValue) =>
    {
        if (newValue is not null && bindableObject is PlayControlButton playControlButton)
        {
            playControlButton.playImageOn.Source = ImageSource.FromFile((string)newValue);
        }
    });

    public string Text
    {
        get => (string)GetValue(TextProperty);

        set => SetValue(TextProperty, value);
    }

    public string CornerRadius
    {
        get => (string)GetValue(CornerRadiusProperty);

        set => SetValue(CornerRadiusProperty, value);
    }

    public string NormalImage
    {
        get => (string)GetValue(NormalImageProperty);

        set => SetValue(NormalImageProperty, value);
    }

    public string OnImage
    {
        get => (string)GetValue(OnImageProperty);

        set => SetValue(OnImageProperty, value);
    }
    public PlayControlButton()
	{
        InitializeComponent();
    }
}
