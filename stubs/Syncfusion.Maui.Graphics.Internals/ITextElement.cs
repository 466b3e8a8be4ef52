// Stand-in for Syncfusion.Maui.Graphics.Internals ITextElement: an object that carries a text font
// (SfDataForm's DataFormTextStyle) and is told when its font parts change.
namespace Syncfusion.Maui.Graphics.Internals
{
    public interface ITextElement
    {
        /// <summary>The font made of the element's family, size and attributes.</summary>
        Microsoft.Maui.Font Font { get; }

        double FontSizeDefaultValueCreator();

        void OnFontAttributesChanged(FontAttributes oldValue, FontAttributes newValue);

        void OnFontChanged(Microsoft.Maui.Font oldValue, Microsoft.Maui.Font newValue);

        void OnFontFamilyChanged(string oldValue, string newValue);

        void OnFontSizeChanged(double oldValue, double newValue);
    }
}
