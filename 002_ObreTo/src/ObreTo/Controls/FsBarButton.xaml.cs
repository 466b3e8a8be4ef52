/*
 * Bar button control exposing two bindable properties, Text with default "button" and IsSelected
 * with default false, both two-way; the code only stores their values.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ObreTo.Controls;

public partial class FsBarButton : ContentView
{
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(FsBarButton), "button",
            BindingMode.TwoWay);

    /// <summary>
    /// Two-way mode lets a change made inside the control flow back to a bound source.
    /// </summary>
    public static readonly BindableProperty IsSelectedProperty =
        BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(FsBarButton), false, BindingMode.TwoWay);

    public FsBarButton()
    {
        InitializeComponent();
    }

    public string Text
    {
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    public bool IsSelected
    {
        get { return (bool)GetValue(IsSelectedProperty); }
        set { SetValue(IsSelectedProperty, value); }
    }
}
