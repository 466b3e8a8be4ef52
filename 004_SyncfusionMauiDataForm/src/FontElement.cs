/*
 * Keeps one combined Font on a text element in step with three separate bindable values: size,
 * family and attributes, all registered against ITextElement. Each component's change handler
 * first notifies the element and then rebuilds Font from the current values of all three through
 * CreateFont. CreateFont also supplies Font's default, while the handler on Font itself only
 * forwards to OnFontChanged. The default size comes from the element. A small extension lets the
 * static SetInheritedBindingContext be called on an instance.
 */
namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// The font properties shared by text elements: a change of size, family or attributes is
    /// reported to the element and rebuilds its Font.
    /// </summary>
    internal static class FontElement
    {
        /// <summary>
        /// The default is built lazily by CreateFont from the component defaults. An element that
        /// sets nothing therefore reads a Font with a null family, the size its
        /// FontSizeDefaultValueCreator gives, regular weight and default slant.
        /// </summary>
        internal static readonly BindableProperty FontProperty =
            BindableProperty.Create("Font", typeof(Microsoft.Maui.Font), typeof(ITextElement), default(Microsoft.Maui.Font),
                propertyChanged: (bindable, oldValue, newValue) => ((ITextElement)bindable).OnFontChanged((Microsoft.Maui.Font)oldValue, (Microsoft.Maui.Font)newValue),
                defaultValueCreator: CreateFont);

        internal static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create("FontSize", typeof(double), typeof(ITextElement), 0d,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((ITextElement)bindable).OnFontSizeChanged((double)oldValue, (double)newValue);
                    // This runs after the element's size callback, so that callback still sees the
                    // old Font. CreateFont then reads the new size together with the current
                    // family and attributes.
                    bindable.SetValue(FontProperty, CreateFont(bindable));
                },
                defaultValueCreator: bindable => ((ITextElement)bindable).FontSizeDefaultValueCreator());

        internal static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create("FontFamily", typeof(string), typeof(ITextElement), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((ITextElement)bindable).OnFontFamilyChanged((string)oldValue, (string)newValue);
                    bindable.SetValue(FontProperty, CreateFont(bindable));
                });

        internal static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(ITextElement), FontAttributes.None,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((ITextElement)bindable).OnFontAttributesChanged((FontAttributes)oldValue, (FontAttributes)newValue);
                    bindable.SetValue(FontProperty, CreateFont(bindable));
                });

        static object CreateFont(BindableObject bindable)
        {
            // Example: Bold | Italic with family "OpenSans" and size 14 gives
            // Font.OfSize("OpenSans", 14, FontWeight.Bold, FontSlant.Italic). None gives Regular
            // weight and Default slant.
            var attributes = (FontAttributes)bindable.GetValue(FontAttributesProperty);
            return Microsoft.Maui.Font.OfSize((string)bindable.GetValue(FontFamilyProperty), (double)bindable.GetValue(FontSizeProperty),
                attributes.HasFlag(FontAttributes.Bold) ? FontWeight.Bold : FontWeight.Regular,
                attributes.HasFlag(FontAttributes.Italic) ? FontSlant.Italic : FontSlant.Default);
        }
    }

    /// <summary>
    /// Instance form of <see cref="BindableObject.SetInheritedBindingContext(BindableObject, object)"/>.
    /// </summary>
    internal static class BindableObjectExtensions
    {
        internal static void SetInheritedBindingContext(this BindableObject bindable, object value)
        {
            BindableObject.SetInheritedBindingContext(bindable, value);
        }
    }
}
