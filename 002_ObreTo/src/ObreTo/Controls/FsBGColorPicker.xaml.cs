/*
 * Pops up a board of background colours placed at a given point and hands the picked one back as a
 * task result. The constructor styles the Default swatch and builds eleven palette swatches, all
 * sharing one tap recognizer and one pointer recognizer. A tap stores the swatch's background in
 * ReturnValue and pops the popup. OnAppearing creates a fresh completion source and OnDisappearing
 * completes it with ReturnValue, so a caller can await PopupDissmissedTask only after the page has
 * appeared.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Mopups.Pages;
using Mopups.Services;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ObreTo.Controls;

public partial class FsBGColorPicker : PopupPage
{
    /// <summary>
    /// The list order is the order the swatches are added to PickColors.
    /// </summary>
    static List<Color> BGColors = new List<Color> {
        Color.FromRgba("#313131"),
        Color.FromRgba("#79717A"),
        Color.FromRgba("#A66571"),
        Color.FromRgba("#BB5A5A"),
        Color.FromRgba("#996C33"),
        Color.FromRgba("#30588C"),
        Color.FromRgba("#150773"),
        Color.FromRgba("#637340"),
        Color.FromRgba("#1E594E"),
        Color.FromRgba("#73578F"),
        Color.FromRgba("#653BBF"),
    };


    /// <summary>
    /// Null until OnAppearing runs; reading PopupDissmissedTask before then throws.
    /// </summary>
    TaskCompletionSource<Color>? _colorTaskCompletionSource;
    public Task<Color> PopupDissmissedTask => _colorTaskCompletionSource!.Task;
    public Color ReturnValue { get; set; }

    public FsBGColorPicker(Point point)
    {
        InitializeComponent();

        // The point becomes ColorBoard's left and top margin, offsetting the board from the
        // popup's top-left corner.
        this.ColorBoard.Margin = new Thickness(point.X, point.Y, 0, 0);

        var tg = new TapGestureRecognizer();
        tg.Tapped += (s, e) =>
        {
            if(s is VisualElement)
            {
                var border = s as Microsoft.Maui.Controls.Border;
                this.ReturnValue = border!.BackgroundColor;
                MopupService.Instance.PopAsync();
            }
        };

        var sg = new PointerGestureRecognizer();
        sg.PointerEntered += (s, e) =>
        {
            if (s is Microsoft.Maui.Controls.Border)
            {
                (s as Border)!.Stroke = Colors.Red;
                (s as Border)!.StrokeThickness = 3;
            }
        };
        sg.PointerExited += (s, e) =>
        {
            if (s is Microsoft.Maui.Controls.Border)
            {
                (s as Border)!.Stroke = Colors.LightGray;
                (s as Border)!.StrokeThickness = 1;
            }
        };

        // Default is styled like the palette swatches but has a transparent background, so picking
        // it returns Colors.Transparent.
        this.Default.WidthRequest = 41;
        this.Default.HeightRequest = 41;
        this.Default.Stroke = Colors.LightGray;
        this.Default.StrokeThickness = 1;
        this.Default.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
        {
            CornerRadius = new CornerRadius(6, 6, 6, 6)
        };
        this.Default.BackgroundColor = Colors.Transparent;
        this.Default.GestureRecognizers.Add(tg);
        this.Default.GestureRecognizers.Add(sg);

        for (int i = 0; i < BGColors.Count; i++)
        {
            var btn = new Microsoft.Maui.Controls.Border
            {
                WidthRequest = 41,
                HeightRequest = 41,
                Stroke = Colors.LightGray,
                StrokeThickness = 1,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                {
                    CornerRadius = new CornerRadius(6, 6, 6, 6)
                },
                BackgroundColor = BGColors[i]
            };

            // Every swatch gets the same two recognizer instances; the handlers act only on their
            // sender, so one pair serves all swatches.
            btn.GestureRecognizers.Add(tg);
            btn.GestureRecognizers.Add(sg);
            this.PickColors.Children.Add(btn);
        }
    }

    #region Override methods

    /// <summary>
    /// PopupPageの「OnAppearing」メソッドのオーバーライド
    /// </summary>
    protected override void OnAppearing()
	{
        base.OnAppearing();
        _colorTaskCompletionSource = new TaskCompletionSource<Color>();
    }

	/// <summary>
	/// PopupPageの「OnDisappearing」メソッドのオーバーライド
	/// </summary>
	protected override void OnDisappearing()
	{
        base.OnDisappearing();
        // Closing without a tap completes the task with ReturnValue unchanged, which is null
        // unless it was set earlier.
        _colorTaskCompletionSource!.SetResult(this.ReturnValue);
	}

    #endregion

}
