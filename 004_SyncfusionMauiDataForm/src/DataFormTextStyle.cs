using Syncfusion.Maui.Graphics.Internals;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Represents the text style to format the text elements such as label and helper text.
    /// </summary>
    public class DataFormTextStyle : BindableObject, ITextElement
    {
        /// <summary>
        /// Identifies the <see cref="TextColor"/> bindable property.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(
                nameof(TextColor),
                typeof(Color),
                typeof(DataFormTextStyle),
                Colors.Black);

        /// <summary>
        /// Identifies the <see cref="FontSize"/> bindable property.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = FontElement.FontSizeProperty;

        /// <summary>
        /// Identifies the <see cref="FontFamily"/> bindable property.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty = FontElement.FontFamilyProperty;

        /// <summary>
        /// Identifies the <see cref="FontAttributes"/> bindable property.
        /// </summary>
        public static readonly BindableProperty FontAttributesProperty = FontElement.FontAttributesProperty;

        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        public Color TextColor
        {
            get
            {
                return (Color)GetValue(TextColorProperty);
            }

            set
            {
                SetValue(TextColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        public double FontSize
        {
            get
            {
                return (double)GetValue(FontSizeProperty);
            }

            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the family of the font.
        /// </summary>
        public string FontFamily
        {
            get
            {
                return (string)GetValue(FontFamilyProperty);
            }

            set
            {
                SetValue(FontFamilyProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the attributes of the font.
        /// </summary>
        public FontAttributes FontAttributes
        {
            get
            {
                return (FontAttributes)GetValue(FontAttributesProperty);
            }

            set
            {
                SetValue(FontAttributesProperty, value);
            }
        }

        Microsoft.Maui.Font ITextElement.Font => (Microsoft.Maui.Font)GetValue(FontElement.FontProperty);

        double ITextElement.FontSizeDefaultValueCreator()
        {
            return 12d;
        }

        void ITextElement.OnFontAttributesChanged(FontAttributes oldValue, FontAttributes newValue)
        {
            // Necessary methods added only to implement the default implementation path
        }

        void ITextElement.OnFontChanged(Microsoft.Maui.Font oldValue, Microsoft.Maui.Font newValue)
        {
            // Necessary methods added only to implement the default implementation path
        }

        void ITextElement.OnFontFamilyChanged(string oldValue, string newValue)
        {
            // Necessary methods added only to implement the default implementation path
        }

        void ITextElement.OnFontSizeChanged(double oldValue, double newValue)
        {
            // Necessary methods added only to implement the default implementation path
        }
    }
}
