// Stand-in for Syncfusion.Maui.Popup's SfPopup: a popup that sits in the page tree and is visible
// only while IsOpen; opening realizes its content and footer from their templates, closing raises
// Closed.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("WinUI")]
[assembly: InternalsVisibleTo("ObreTo.Tests")]

namespace Syncfusion.Maui.Popup;

public class SfPopup : ContentView
{
    public static readonly BindableProperty IsOpenProperty =
        BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopup), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfPopup)b).OnIsOpenChanged((bool)n));

    DataTemplate contentTemplate, footerTemplate;

    public SfPopup() => IsVisible = false;

    public event EventHandler Closed;

    public bool IsOpen
    {
        get => (bool)GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }

    public bool ShowHeader { get; set; } = true;

    public bool ShowFooter { get; set; }

    public DataTemplate ContentTemplate
    {
        get => contentTemplate;
        set
        {
            contentTemplate = value;
            Build();
        }
    }

    public DataTemplate FooterTemplate
    {
        get => footerTemplate;
        set
        {
            footerTemplate = value;
            Build();
        }
    }

    public void Show(double x, double y) => IsOpen = true;

    // What a tap outside the open popup does.
    internal void TapOutside() => IsOpen = false;

    void OnIsOpenChanged(bool open)
    {
        Build();
        IsVisible = open;
        if (!open)
            Closed?.Invoke(this, EventArgs.Empty);
    }

    // Realizes the content and footer while open; a closed popup holds nothing.
    void Build()
    {
        if (!IsOpen)
        {
            Content = null;
            return;
        }
        var layout = new VerticalStackLayout();
        if (ContentTemplate?.CreateContent() is View content)
            layout.Add(content);
        if (ShowFooter && FooterTemplate?.CreateContent() is View footer)
            layout.Add(footer);
        Content = layout;
    }
}
