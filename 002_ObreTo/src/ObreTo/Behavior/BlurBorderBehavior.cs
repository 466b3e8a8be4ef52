using CommunityToolkit.Maui.Behaviors;
using Microsoft.Extensions.Logging;
using Microsoft.Graphics.Canvas.Effects;
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml.Hosting;
using Syncfusion.Maui.Popup;
using ObreTo;

namespace ObreTo.Behavior;
#if WINDOWS
public class BlurBorderBehavior : Microsoft.Maui.Controls.PlatformBehavior<Microsoft.Maui.Controls.Border, Microsoft.UI.Xaml.Controls.Border>
{
    public static readonly BindableProperty RadiusProperty =
        BindableProperty.Create(
            nameof(Radius),
            typeof(float),
            typeof(BlurBorderBehavior),
            10.0f,
            BindingMode.OneWay,
            propertyChanged: OnRadiusChanged); // 根据需要设置绑定模式

    public float Radius
    {
        get => (float)GetValue(RadiusProperty);
        set => SetValue(RadiusProperty, value);
    }

    Microsoft.UI.Xaml.Controls.Border border;

    private static void OnRadiusChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var behavior = (BlurBorderBehavior)bindable;
        if (behavior.border == null)
        {
            return;
        }
        behavior.SetRendererEffect(behavior.border, Convert.ToSingle(newValue));
    }

    protected override async void OnAttachedTo(Microsoft.Maui.Controls.Border bindable, Microsoft.UI.Xaml.Controls.Border platformView)
    {
        border = platformView;
        await Task.Delay(300);
        SetRendererEffect(platformView, this.Radius);
    }

    protected override void OnDetachedFrom(Microsoft.Maui.Controls.Border bindable, Microsoft.UI.Xaml.Controls.Border platformView)
    {
        SetRendererEffect(platformView, 0);
    }

    void SetRendererEffect(Microsoft.UI.Xaml.Controls.Border layoutView, float radius)
    {
        var blur = new GaussianBlurEffect
        {
            Name = "Blur",
            Source = new CompositionEffectSourceParameter("Source"),
            BlurAmount = radius,
        };
        var compositor = ElementCompositionPreview.GetElementVisual(layoutView).Compositor;
        var imageBlurBrush = compositor.CreateEffectFactory(blur).CreateBrush();
        var backdropBrush = compositor.CreateBackdropBrush();
        imageBlurBrush.SetSourceParameter("Source", backdropBrush);
        var visual = compositor.CreateSpriteVisual();
        visual.Brush = imageBlurBrush;
        visual.Size = layoutView.ActualSize;
        ElementCompositionPreview.SetElementChildVisual(layoutView, visual);
    }
}
#endif
