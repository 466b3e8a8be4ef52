// Stand-in for Syncfusion.Maui.Graphics.Internals' canvas helper DrawText(text, bounds, alignments,
// text element): draws a string in a rectangle with the element's font.
namespace Syncfusion.Maui.Graphics.Internals
{
    public static class CanvasExtensions
    {
        public static void DrawText(this ICanvas canvas, string text, Rect rect, Microsoft.Maui.Graphics.HorizontalAlignment horizontalAlignment, Microsoft.Maui.Graphics.VerticalAlignment verticalAlignment, ITextElement textElement)
        {
            var font = textElement.Font;
            canvas.Font = new Microsoft.Maui.Graphics.Font(font.Family, font.Weight == FontWeight.Bold ? FontWeights.Bold : FontWeights.Normal, font.Slant == FontSlant.Italic ? FontStyleType.Italic : FontStyleType.Normal);
            canvas.FontSize = (float)font.Size;
            canvas.DrawString(text, (float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height, horizontalAlignment, verticalAlignment);
        }
    }
}
