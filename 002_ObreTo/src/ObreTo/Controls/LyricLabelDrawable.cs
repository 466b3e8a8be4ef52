/*
 * Draws the StrLyric text centred horizontally and vertically within the area the canvas is asked
 * to repaint.
 */
using Microsoft.Maui.Graphics;
namespace ObreTo.Controls
{
    public class LyricLabelDrawable : IDrawable
    {
        // 문자열
        public string StrLyric { get; set; }

        // draw 메소드
        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            //****** 중앙정렬 그리기 함수
            canvas.DrawString(StrLyric, dirtyRect,
                              HorizontalAlignment.Center, VerticalAlignment.Center);

        }
    }
}
