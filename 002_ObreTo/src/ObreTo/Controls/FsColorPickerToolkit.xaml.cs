/*
 * A popup showing a fixed palette of twelve colors as rounded 41 by 41 Border swatches, which are
 * added to PickColors in palette order. Tapping a swatch reads that Border's BackgroundColor,
 * stores it in ReturnValue and closes the popup with it. FsColorPickerButton receives that color
 * as the result of ShowPopupAsync. While the pointer is over a swatch, its outline turns red and
 * thicker, and it is restored when the pointer leaves.
 */
using CommunityToolkit.Maui.Views;

namespace ObreTo.Controls;

public partial class FsColorPickerToolkit : Popup
{
    TaskCompletionSource<Color> _colorTaskCompletionSource;

    public Task<Color> PopupDissmissedTask => _colorTaskCompletionSource.Task;

    public Color ReturnValue { get; set; }

    /// <summary>
    /// The list is static, so every popup instance shares it, and its order is the order the
    /// swatches appear in.
    /// </summary>
    private static List<Color> LyricColors = new List<Color>()
        {
            Colors.White,

            Color.FromRgba("#E8E1BC"),
            Color.FromRgba("#CBE3FF"),
            Color.FromRgba("#BCE8D7"),
            Color.FromRgba("#EAFFDB"),
            Color.FromRgba("#E9DBFF"),

            Color.FromRgba("#313131"),
            Color.FromRgba("#FFC97A"),
            Color.FromRgba("#F69BAF"),
            Color.FromRgba("#95E7E8"),
            Color.FromRgba("#C1FFA3"),
            Color.FromRgba("#C0B0FF"),

        };

    public FsColorPickerToolkit(Point point)
    {
        InitializeComponent();
        _colorTaskCompletionSource = new TaskCompletionSource<Color>();

        for (int i = 0; i < LyricColors.Count; i++)
        {
            // Each swatch gets its own recognizers, and the handlers read the color from the
            // sender instead of LyricColors[i], so they never capture the loop index.
            var c = new TapGestureRecognizer();
            c.Tapped += (s, e) =>
            {
                if (s is VisualElement)
                {
                    // The sender is the Border this recognizer is attached to, so its
                    // BackgroundColor is the palette entry for that swatch.
                    var current = (s as Border);
                    ReturnValue = current.BackgroundColor;
                    // The color passed to Close becomes the popup result.
                    this.Close(ReturnValue);
                }
            };
            var pg = new PointerGestureRecognizer();
            // Hover feedback only; PointerExited below puts back the same LightGray, 1-thick
            // stroke the Border is created with.
            pg.PointerEntered += (s, e) =>
            {
                if (s is Border)
                {
                    (s as Border).Stroke = Colors.Red;
                    (s as Border).StrokeThickness = 3;
                }
            };

            pg.PointerExited += (s, e) =>
            {
                if (s is Border)
                {
                    (s as Border).Stroke = Colors.LightGray;
                    (s as Border).StrokeThickness = 1;
                }
            };
            var bd = new Border
            {
                WidthRequest = 41,
                HeightRequest = 41,
                Stroke = Colors.LightGray,
                StrokeThickness = 1,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                {
                    CornerRadius = new CornerRadius(6)
                },
                BackgroundColor = LyricColors[i],
            };
            bd.GestureRecognizers.Add(c);
            bd.GestureRecognizers.Add(pg);
            PickColors.Children.Add(bd);
        }
    }
}
