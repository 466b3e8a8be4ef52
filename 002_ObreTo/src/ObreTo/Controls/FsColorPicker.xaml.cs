/*
 * Pops up a board of twelve lyric colours at a given point and returns the picked one through a
 * task. Unlike the background pickers, each swatch gets its own tap and pointer recognizer,
 * created inside the loop. A tap stores the swatch's background in ReturnValue and pops the popup.
 * OnAppearing creates the completion source and OnDisappearing completes it with ReturnValue, so
 * PopupDissmissedTask is readable only after the page appears.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Mopups.Pages;
using Mopups.Services;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ObreTo.Controls;

public partial class FsColorPicker : PopupPage
{
    /// <summary>
    /// White comes first; the list order is the swatch order in PickColors.
    /// </summary>
    static List<Color> LyricColors = new List<Color> {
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

    /// <summary>
    /// Replaced on each OnAppearing, so each showing has its own task.
    /// </summary>
    TaskCompletionSource<Color>? _colorTaskCompletionSource;
    public Task<Color> PopupDissmissedTask => _colorTaskCompletionSource!.Task;
    public Color ReturnValue { get; set; }

    public FsColorPicker(Point point)
    {
        InitializeComponent();

        // The point sets ColorBoard's left and top margin; for example, (120, 300) places the
        // board 120 units right of and 300 units below the popup's origin.
        this.ColorBoard.Margin = new Thickness(point.X, point.Y, 0, 0);

        for (int i = 0; i < LyricColors.Count; i++) {
            // New recognizer objects are made on each pass; their handlers use only the sender, so
            // they behave the same as shared ones would.
            var tg = new TapGestureRecognizer();
            tg.Tapped += (s, e) =>
            {
                if(s is VisualElement)
                {
                    var border = s as Microsoft.Maui.Controls.Border;
                    this.ReturnValue = border!.BackgroundColor;
                    // Popping leads to OnDisappearing, which completes the task with the colour
                    // just stored.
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
                BackgroundColor = LyricColors[i]
            };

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
	/// FsColorPickerの「OnDisappearing」メソッドのオーバーライド
	/// </summary>
	protected override void OnDisappearing()
	{
        base.OnDisappearing();
        // Dismissing without a tap completes the task with ReturnValue as last set, or null if it
        // was never set.
        _colorTaskCompletionSource!.SetResult(this.ReturnValue);
	}

    #endregion

}
