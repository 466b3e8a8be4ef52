/*
 * A tappable color swatch that opens a color-picking popup and keeps the chosen color in the
 * bindable SelectedColor. On tap it climbs the Parent chain from the tapped element, and at each
 * ContentPage it finds it shows a popup placed at the tap position relative to that page. IsBG
 * decides which of two popup types is shown. A Color result becomes SelectedColor, and
 * SelectedColorBox is then repainted to match.
 */
using CommunityToolkit.Maui.Views;

namespace ObreTo.Controls;

public partial class FsColorPickerButton : ContentView
{
    /// <summary>
    /// White is the default, and the binding is one-way, so picking a color does not write back to
    /// a bound source through the binding.
    /// </summary>
    public static readonly BindableProperty SelectedColorProperty = BindableProperty.Create(
                         propertyName: "SelectedColor",
                         returnType: typeof(Color),
                         declaringType: typeof(FsColorPickerButton),
                         defaultValue: Colors.White,
                         defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// True shows FsBGColorPickerToolkit and false shows FsColorPickerToolkit; both branches are
    /// otherwise the same.
    /// </summary>
    public static readonly BindableProperty IsBGProperty = BindableProperty.Create(
                      propertyName: "IsBG",
                      returnType: typeof(bool),
                      declaringType: typeof(FsColorPickerButton),
                      defaultValue: false,
                      defaultBindingMode: BindingMode.OneWay);

    public FsColorPickerButton()
    {
        InitializeComponent();
    }

    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            if (IsBG)
            {
                // A popup needs a hosting page, so the loop walks up from the tapped element until
                // Parent is null and acts only on ContentPage ancestors.
                var ctrl = sender as Element;
                if (ctrl != null)
                    while (ctrl != null)
                    {
                        e.GetPosition(ctrl);
                        if (ctrl is ContentPage contentPage)
                        {
                            // Taking the position relative to the page lets the popup be placed at
                            // the tap point.
                            var position = e.GetPosition(ctrl);
                            var p = new FsBGColorPickerToolkit(position.Value);
                            var r = await contentPage.ShowPopupAsync(p);
                            // Any result that is not a Color leaves SelectedColor as it was.
                            if (r is Color color)
                                this.SelectedColor = color;
                        }
                        ctrl = ctrl.Parent;
                    }
            }
            else
            {
                var ctrl = sender as Element;
                if (ctrl != null)
                    while (ctrl != null)
                    {
                        e.GetPosition(ctrl);
                        if (ctrl is ContentPage contentPage)
                        {
                            var position = e.GetPosition(ctrl);
                            var p = new FsColorPickerToolkit(position.Value);
                            var r = await contentPage.ShowPopupAsync(p);
                            if (r is Color color)
                                this.SelectedColor = color;
                        }
                        ctrl = ctrl.Parent;
                    }
            }
            // Runs after either branch, so the swatch shows the current SelectedColor even when no
            // color was picked.
            this.SelectedColorBox.Color = this.SelectedColor;
        }
        catch (Exception ex)
        {
            // Logs the error and then rethrows it, so the failure is still raised from this async
            // void handler.
            MauiProgram.logger.Error(ex);
            throw;
        }
    }

    public Color SelectedColor
    {
        get => (Color)GetValue(SelectedColorProperty);

        // Only assignments through this property repaint SelectedColorBox; a write that calls
        // SetValue on SelectedColorProperty directly does not.
        set
        {
            //因為繫結在畫面還未創立即賦值 在這情況不賦值
            if (this.SelectedColorBox != null)
            {
                this.SelectedColorBox.Color = value;
            }
            SetValue(SelectedColorProperty, value);
        }
    }

    public bool IsBG
    {
        get => (bool)GetValue(IsBGProperty);
        set => SetValue(IsBGProperty, value);
    }
}
