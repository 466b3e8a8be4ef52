/*
 * Converts a point inside an element into a position relative to its outermost visual ancestor by
 * adding up offsets along the parent chain.
 */
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
namespace ObreTo.Controls;

public static class ViewExtensions
{
    // A method to translate a VisualElement position to absolute screen position
    public static Point GetAbsolutePoint(this VisualElement visualElement, Point curPos)
    {
        Point point = new(visualElement.Bounds.X, visualElement.Bounds.Y);
        // Stops at the first parent that is not a VisualElement. Example: bounds (10,20), one
        // parent at (5,5) and curPos (2,3) give (17,28).
        while (true)
        {
            if (visualElement.Parent is not VisualElement parent)
            {
                break;
            }

            point.X += parent.X;
            point.Y += parent.Y;
            visualElement = parent;
        }
        point.X += curPos.X;
        point.Y += curPos.Y;
        return point;
    }

}
