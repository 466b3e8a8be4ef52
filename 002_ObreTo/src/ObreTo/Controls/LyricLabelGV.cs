/*
 * Shows the Lyric string by passing it to a LyricLabelDrawable and invalidating the view so that
 * it redraws.
 */
namespace ObreTo.Controls;

using Microsoft.Maui.Graphics;

public class LyricLabelGV : GraphicsView
{
    /// <summary>
    /// Null values are ignored, so the previous text stays drawn.
    /// </summary>
    public static readonly BindableProperty LyricProperty = BindableProperty.Create(nameof(Lyric), typeof(string), typeof(LyricLabelGV), "가사표시", BindingMode.TwoWay, null, (bindableObject, oldValue, newValue) =>
    {
        if (newValue is not null && bindableObject is LyricLabelGV lyricLabelGV)
        {
            lyricLabelGV.UpdateLyric();
        }
    });

    public string Lyric
    {
        get => (string)GetValue(LyricProperty);
        set => SetValue(LyricProperty, value);
    }

    private LyricLabelDrawable lyricLabelDrawable;

    public LyricLabelGV()
    {
        lyricLabelDrawable = new LyricLabelDrawable();
        Drawable = lyricLabelDrawable;
    }

    /// <summary>
    /// The current value is pushed once the view is attached, so the default text, which never
    /// fires the change callback, is drawn as well.
    /// </summary>
    protected override void OnParentSet()
    {
        base.OnParentSet();

        UpdateLyric();
    }

    private void UpdateLyric()
    {
        lyricLabelDrawable.StrLyric = Lyric;

        Invalidate();
    }
}
