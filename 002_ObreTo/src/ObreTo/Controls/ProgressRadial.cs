/*
 * Draws a circular progress indicator. A bindable GraphicsView copies its property values into a
 * separate IDrawable. On each redraw the drawable paints a background, a circular track with a
 * progress arc, and a title with percentage text. Each Update method writes one value into the
 * drawable and calls Invalidate so the view repaints. Change callbacks push values as they change,
 * and OnParentChanged pushes most of them again once the control is attached. Hovering toggles a
 * flag the drawable reads, and a press raises an event and runs up to two commands.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Platform;
using System.Windows.Input;
using Point = Microsoft.Maui.Graphics.Point;
using Font = Microsoft.Maui.Graphics.Font;

namespace ObreTo.Controls;
/// <summary>
/// A 150 by 150 view that starts invisible and fades in once loaded. The drawable created in the
/// constructor is kept for the control's lifetime.
/// </summary>
public class ProgressRadial : GraphicsView
{
    #region pressed
    public static readonly BindableProperty PressedCommandProperty =
       BindableProperty.Create(nameof(PressedCommand), typeof(ICommand), typeof(ProgressRadial), null, BindingMode.TwoWay);
    public static readonly BindableProperty PressedCommandParameterProperty =
        BindableProperty.Create(nameof(PressedCommandParameter), typeof(object), typeof(ProgressRadial), null, BindingMode.TwoWay);
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ProgressRadial), null, BindingMode.TwoWay);
    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ProgressRadial), null, BindingMode.TwoWay);
    #endregion
    #region Background
    /// <summary>
    /// The color, font and title properties below share one pattern: on a non-null change, the
    /// matching Update method copies the new value into the drawable and repaints.
    /// </summary>
    public static readonly BindableProperty BackgroundColorProperty =
        BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(ProgressRadial), Colors.White, BindingMode.TwoWay, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            if (newValue is not null)
            {
                if (bindableObject is ProgressRadial progressRadial)
                    progressRadial.UpdateBackgroundColor();
            }
        });
    #endregion
    #region fillColor
    public static readonly BindableProperty FillColorProperty =
        BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(ProgressRadial), Colors.Transparent, BindingMode.TwoWay, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            if (newValue is not null)
            {
                if (bindableObject is ProgressRadial progressRadial)
                    progressRadial.UpdateFillColor();
            }
        });
    #endregion
    #region strokeColor
    public static readonly BindableProperty StrokeColorProperty =
        BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(ProgressRadial), Colors.LightGray, BindingMode.TwoWay, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            if (newValue is not null)
            {
                if (bindableObject is ProgressRadial progressRadial)
                    progressRadial.UpdateStrokeColor();
            }
        });
    #endregion
    #region progressColor
    public static readonly BindableProperty ProgressColorProperty =
        BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(ProgressRadial), Colors.Blue, BindingMode.TwoWay, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            if (newValue is not null)
            {
                if (bindableObject is ProgressRadial progressRadial)
                    progressRadial.UpdateProgressColor();
            }
        });
    #endregion
    #region TextColor
    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ProgressRadial), Colors.Black, BindingMode.OneWay, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            if (newValue is not null)
            {
                if (bindableObject is ProgressRadial progressRadial)
                    progressRadial.UpdateTextColor();
            }
        });
    #endregion
    #region FontSize
    public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ProgressRadial), 24.0, BindingMode.OneWay, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            if (newValue is not null)
            {
                if (bindableObject is ProgressRadial progressRadial)
                    progressRadial.UpdateFontSize();
            }
        });
    #endregion
    #region Title
    /// <summary>
    /// Only the first five characters of the title are drawn; see DrawText in the drawable.
    /// </summary>
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(ProgressRadial), string.Empty, BindingMode.OneWay, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            if (newValue is not null)
            {
                if (bindableObject is ProgressRadial progressRadial)
                    progressRadial.UpdateTitle();
            }
        });
    #endregion
    #region Value
    /// <summary>
    /// A whole-number percentage. Each change recomputes the arc angle and label, then raises
    /// ValueChanged with the old and new values cast back to int.
    /// </summary>
    public static readonly BindableProperty ValueProperty =
        BindableProperty.Create(nameof(Value), typeof(int), typeof(ProgressRadial), 0, BindingMode.OneWay, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            if (newValue != null)
            {
                if (bindableObject is ProgressRadial chart)
                {
                    chart.UpdateValue();
                    chart.ValueChanged?.Invoke(chart, new ValueChangedEventArgs((int)oldValue, (int)newValue));
                }
            }
        });
    #endregion

    /// <summary>
    /// Opacity starts at 0 so the control stays hidden until ProgressRadial_Loaded fades it in.
    /// </summary>
    public ProgressRadial()
    {
        HeightRequest = 150;
        WidthRequest = 150;
        Opacity = 0;
        // The same instance is kept in the private property so the Update methods and hover
        // handlers can set its members directly.
        Drawable = ProgressRadialDrawable = new ProgressRadialDrawable();

        Loaded += ProgressRadial_Loaded;
        StartHoverInteraction += OnProgressRadial_StartHoverInteraction;
        EndHoverInteraction += ProgressRadial_EndHoverInteraction;
        StartInteraction += OnProgressRadial_StartInteraction;
        EndInteraction += OnProgressRadial_EndInteraction;
    }
    /// <summary>
    /// Hover start and end flip the drawable's hover flag and invalidate, so the next Draw switches
    /// between hover and normal styling.
    /// </summary>
    private void ProgressRadial_EndHoverInteraction(object sender, EventArgs e)
    {
        ProgressRadialDrawable.bHoverMouse = false;
        Invalidate();
    }
    private void OnProgressRadial_StartHoverInteraction(object sender, TouchEventArgs e)
    {
        ProgressRadialDrawable.bHoverMouse = true;
        Invalidate();
    }
    private void OnProgressRadial_EndInteraction(object? sender, TouchEventArgs e)
    {
    }
    /// <summary>
    /// The press action fires on touch down, not on release.
    /// </summary>
    private void OnProgressRadial_StartInteraction(object? sender, TouchEventArgs e)
    {
        ProgressRadialPressed();
    }

    public event EventHandler? Pressed;
    public ICommand? PressedCommand
    {
        get => (ICommand?)GetValue(PressedCommandProperty);
        set => SetValue(PressedCommandProperty, value);
    }
    public object? PressedCommandParameter
    {
        get => GetValue(PressedCommandParameterProperty);
        set => SetValue(PressedCommandParameterProperty, value);
    }
    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }
    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }
    public Color BackgroundColor
	{
		get => (Color)GetValue(BackgroundColorProperty);
		set => SetValue(BackgroundColorProperty, value);
	}
	public Color FillColor
	{
		get => (Color)GetValue(FillColorProperty);
		set => SetValue(FillColorProperty, value);
	}
	public Color StrokeColor
	{
		get => (Color)GetValue(StrokeColorProperty);
		set => SetValue(StrokeColorProperty, value);
	}
	public Color ProgressColor
	{
		get => (Color)GetValue(ProgressColorProperty);
		set => SetValue(ProgressColorProperty, value);
	}
	public Color TextColor
	{
		get => (Color)GetValue(TextColorProperty);
		set => SetValue(TextColorProperty, value);
	}
	public double FontSize
	{
		get => (double)GetValue(FontSizeProperty);
		set => SetValue(FontSizeProperty, value);
	}
	public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
    public new int Value
    {
        get => (int)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }
    public event EventHandler<ValueChangedEventArgs>? ValueChanged;
    private ProgressRadialDrawable ProgressRadialDrawable { get; set; }
    /// <summary>
    /// Notifies in a fixed order: the Pressed event, then PressedCommand with its parameter, then
    /// Command with its parameter. Any that is null is skipped.
    /// </summary>
    private void ProgressRadialPressed()
    {
        Pressed?.Invoke(this, EventArgs.Empty);
        PressedCommand?.Execute(PressedCommandParameter);
        Command?.Execute(CommandParameter);
    }

    /// <summary>
    /// FadeTo animates Opacity from the constructor's 0 up to 1 over 1000 ms with a sine ease-in.
    /// </summary>
    private void ProgressRadial_Loaded(object? sender, EventArgs e)
    {
        ProgressRadialDrawable.IsAnimating = true;
        this.FadeTo(1, 1000, Easing.SinIn);
    }
    /// <summary>
    /// Default values never trigger propertyChanged, so the drawable's colors, font size and angle
    /// stay unset until this pushes the current values once the control has a parent. FillColor and
    /// Title are not pushed here and reach the drawable only when they change.
    /// </summary>
    protected override void OnParentChanged()
	{
		base.OnParentChanged();

		if (Parent is not null)
		{
			UpdateBackgroundColor();
            UpdateStrokeColor();
            UpdateProgressColor();
			UpdateTextColor();
			UpdateFontSize();
			UpdateValue();
        }
	}
    /// <summary>
    /// Each Update method skips the copy when no drawable exists yet, then invalidates so the
    /// change shows on the next Draw.
    /// </summary>
    void UpdateBackgroundColor()
    {
        if (ProgressRadialDrawable == null)
        {
            return;
        }

        ProgressRadialDrawable.BackgroundColor = BackgroundColor;
        Invalidate();
    }
    void UpdateTitle()
    {
        if (ProgressRadialDrawable == null)
        {
            return;
        }

        ProgressRadialDrawable.TitleText = Title;
        Invalidate();
    }
    void UpdateFillColor()
    {
        if (ProgressRadialDrawable == null)
        {
            return;
        }

        ProgressRadialDrawable.FillColor = FillColor;
        Invalidate();
    }
    void UpdateStrokeColor()
    {
        if (ProgressRadialDrawable == null)
        {
            return;
        }

        ProgressRadialDrawable.StrokeColor = StrokeColor;
        Invalidate();
    }
    void UpdateProgressColor()
    {
        if (ProgressRadialDrawable == null)
        {
            return;
        }

        ProgressRadialDrawable.ProgressColor = ProgressColor;
        Invalidate();
    }
    void UpdateTextColor()
    {
        if (ProgressRadialDrawable is null)
        {
            return;
        }

        ProgressRadialDrawable.TitleTextColor = TextColor;
        Invalidate();
    }
    void UpdateFontSize()
    {
        if (ProgressRadialDrawable is null)
        {
            return;
        }

		ProgressRadialDrawable.TitleFontSize = FontSize;
		Invalidate();
    }
    /// <summary>
    /// Maps percent to degrees at 3.6 per percent: 25 gives 90 and 50 gives 180. 100 gives 360,
    /// which is clamped to 359 so the arc ends one degree short of its start. -5 gives -18, which
    /// is clamped to 0. The label is not clamped, so 120 still reads "120 %".
    /// </summary>
    void UpdateValue()
    {
        if (ProgressRadialDrawable is null)
        {
            return;
        }
        ProgressRadialDrawable.ProgressAngle = Value * 3.6f;
        if (ProgressRadialDrawable.ProgressAngle > 359)
        {
            ProgressRadialDrawable.ProgressAngle = 359f;
        }
        if (ProgressRadialDrawable.ProgressAngle < 0)
        {
            ProgressRadialDrawable.ProgressAngle = 0f;
        }
        ProgressRadialDrawable.ProgressText = Value.ToString() + " %";
        Invalidate();
    }
}
/// <summary>
/// Holds the values pushed by ProgressRadial and paints them. Its members are read afresh on every
/// Draw, so a change only appears after the host invalidates.
/// </summary>
public class ProgressRadialDrawable : IDrawable
{
    /// <summary>
    /// Set by the host's hover handlers. While true, the fill grows to the full half-width, an
    /// outline is drawn and the track darkens.
    /// </summary>
    internal bool bHoverMouse = false;
    public Color BackgroundColor { get; set; }
    public Color StrokeColor { get; set; }
    public Color FillColor { get; set; }
    public Color ProgressColor { get; set; }
    public String ProgressText { get; set; }
    public Color ProgressTextColor { get; set; }
    public double ProgressFontSize { get; set; }
    public String TitleText { get; set; }
    public Color TitleTextColor { get; set; }
    public double TitleFontSize { get; set; }
    public float ProgressAngle { get; set; }
    public bool IsAnimating { get; set; } = false;

    /// <summary>
    /// Layers are painted in the order background, ring, text, so each later layer covers the
    /// earlier ones.
    /// </summary>
    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        canvas.Antialias = true;
        DrawBackground(canvas, dirtyRect);
        DrawStroke(canvas, dirtyRect);
        DrawText(canvas, dirtyRect);
    }
    /// <summary>
    /// SaveState and RestoreState keep the fill color change from leaking into the later layers.
    /// </summary>
    public virtual void DrawBackground(ICanvas canvas, RectF dirtyRect)
    {
        canvas.SaveState();
        canvas.FillColor = BackgroundColor;
        canvas.FillRectangle(dirtyRect);
        canvas.RestoreState();
    }
    /// <summary>
    /// All radii come from the width alone, so the circles are sized for a square view. The canvas
    /// is rotated -90 degrees about the center, so the arc's 0-degree start, normally at three
    /// o'clock, lands at twelve.
    /// </summary>
    public virtual void DrawStroke(ICanvas canvas, RectF dirtyRect)
    {
        canvas.SaveState();
        var x = dirtyRect.Width / 2;
        var y = dirtyRect.Height / 2;
        canvas.Rotate(-90, x, y);

        // This purple stroke shows only in the hover outline below; the track and the arc set
        // their own colors before drawing.
        canvas.StrokeColor = Color.FromArgb("#9036e5");
        canvas.StrokeLineJoin = LineJoin.Miter;
        canvas.StrokeLineCap = LineCap.Square;
        canvas.StrokeSize = 4;
        canvas.FillColor = FillColor;
        canvas.FillCircle(x, y, (dirtyRect.Width / 2) - 18);
        // On hover, the fill covers the full half-width and a 4-wide outline is drawn 3 inside the
        // edge, for example at radii 75 and 72 on a 150-wide view.
        if(bHoverMouse)
        {
			canvas.FillCircle(x, y, (dirtyRect.Width / 2)-0);
			canvas.DrawCircle(x, y, (dirtyRect.Width / 2) - 3);
		}
		// The track is a 12-wide circle at radius width/2 - 18, which is 57 on a 150-wide view,
		// drawn darker while hovered.
		canvas.StrokeSize = 12;
        if (bHoverMouse)
        {
            canvas.StrokeColor = Color.FromArgb("#161616");
        }
        else
        {
            canvas.StrokeColor = Color.FromArgb("#333333");
        }
        canvas.DrawCircle(x, y, (dirtyRect.Width / 2) - 18);
        // AddArc takes two corner points rather than a size, so these values give a box from
        // (18,18) to (width-18, height-18). For a width of 150 that is 18 to 132, a radius of 57,
        // matching the track.
        var newFrame = new RectF()
        {
            Size = new Size(dirtyRect.Width - 18, dirtyRect.Height - 18),
            Location = new Point(0 + 9 + 9, 0 + 9 + 9)
        };
		canvas.StrokeColor = StrokeColor;
        var path = new PathF();
        // The arc runs from 0 to ProgressAngle degrees in StrokeColor over the track, using the
        // 12-wide stroke still set.
        path.AddArc(newFrame.X, newFrame.Y, newFrame.Width, newFrame.Height, 0, ProgressAngle, false);
        canvas.DrawPath(path);
        canvas.RestoreState();
    }
    /// <summary>
    /// Nothing is drawn, not even the percentage, when TitleText is null or empty.
    /// </summary>
    public virtual void DrawText(ICanvas canvas, RectF dirtyRect)
    {
		if (string.IsNullOrEmpty(TitleText))
        {
            return;
        }
        else
        {
            canvas.SaveState();
            var x = dirtyRect.Width / 2;
            var y = dirtyRect.Height / 2;
            canvas.FontColor = Colors.White;
            // Truncation writes back to TitleText, so a long title stays shortened for later draws
            // until Title changes and is pushed again.
            if(TitleText.Length > 5)
            {
                TitleText = TitleText.Substring(0, 5);
            }
			canvas.FontSize = 24;
			canvas.Font = Font.DefaultBold;
			// The title is drawn in bold white at the center, and the percentage 28 units lower in
			// StrokeColor.
			canvas.DrawString(TitleText, x, y, HorizontalAlignment.Center);
            canvas.FontColor = StrokeColor;
            canvas.FontSize = 20;
            canvas.DrawString(ProgressText, x, y+28, HorizontalAlignment.Center);
            canvas.RestoreState();
        }
    }
}
