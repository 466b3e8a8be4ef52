/*
 * Lays out the children of a HorizontalWrapLayout from left to right and starts a new row when the
 * next visible child would pass the available width. Measure adds up the row heights and takes the
 * widest row as the desired size. ArrangeChildren then places each child at the DesiredSize it got
 * from that measure pass, so it relies on Measure having run first. Collapsed children are skipped
 * in both passes, and Spacing goes between items in a row and between rows.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace ObreTo.Controls;

public class HorizontalWrapLayoutManager : Microsoft.Maui.Layouts.StackLayoutManager
{
    HorizontalWrapLayout _layout;

    public HorizontalWrapLayoutManager(HorizontalWrapLayout horizontalWrapLayout)
        : base(horizontalWrapLayout)
    {
        _layout = horizontalWrapLayout;
    }

    public override Size Measure(double widthConstraint, double heightConstraint)
    {
        var padding = _layout.Padding;

        // Padding is taken off first so rows wrap inside the content area, and it is added back to
        // the totals further down.
        widthConstraint -= padding.HorizontalThickness;

        double currentRowWidth = 0;
        double currentRowHeight = 0;
        double finalWidth = 0;
        double finalHeight = 0;

        for (int n = 0; n < _layout.Count; n++)
        {
            if (_layout[n].Visibility == Visibility.Collapsed)
            {
                continue;
            }

            var size = _layout[n].Measure(double.PositiveInfinity, heightConstraint);

            // Example: with width 100, spacing 10 and three 40x20 children, the first row grows to
            // 40+10+40+10=100 and the third child wraps, giving width 100 and height 20+10+20=50.
            if (currentRowWidth + size.Width > widthConstraint)
            {
                finalWidth = Math.Max(finalWidth, currentRowWidth);
                finalHeight += currentRowHeight;
                finalHeight += _layout.Spacing;
                currentRowWidth = size.Width;
                currentRowHeight = size.Height;

                // Spacing is added after every child except the one at the last index, even when
                // the children after it are collapsed.
                if (n < _layout.Count - 1)
                {
                    currentRowWidth += _layout.Spacing;
                }
            }
            else
            {
                currentRowWidth += size.Width;
                currentRowHeight = Math.Max(currentRowHeight, size.Height);

                if (n < _layout.Count - 1)
                {
                    currentRowWidth += _layout.Spacing;
                }
            }
        }

        finalWidth = Math.Max(finalWidth, currentRowWidth);
        finalHeight += currentRowHeight;

        finalWidth += padding.HorizontalThickness;
        finalHeight += padding.VerticalThickness;

        // An explicit Width or Height on the layout, and its Minimum and Maximum values, override
        // or clamp the measured totals.
        var resolvedHeight = LayoutManager.ResolveConstraints(heightConstraint, Stack.Height, finalHeight, Stack.MinimumHeight, Stack.MaximumHeight);

        return new Size(LayoutManager.ResolveConstraints(widthConstraint,
                    Stack.Width, finalWidth, Stack.MinimumWidth, Stack.MaximumWidth),
                resolvedHeight);
    }

    public override Size ArrangeChildren(Rect bounds)
    {
        var padding = Stack.Padding;

        var top = padding.Top + bounds.Top;
        var left = padding.Left + bounds.Left;

        double currentX = left;
        double currentY = top;

        double maxRowHeight = 0;
        double actualWidth = currentX;

        for (int i = 0; i < _layout.Count; i++)
        {
            var child = _layout[i];

            if (child.Visibility == Visibility.Collapsed)
            {
                continue;
            }

            // The wrap test is made against bounds.Right, so the spacing already added to currentX
            // counts toward the overflow.
            if (currentX + child.DesiredSize.Width > bounds.Right)
            {
                actualWidth = Math.Max(actualWidth, currentX);
                currentX = left;
                currentY += maxRowHeight + _layout.Spacing;
                maxRowHeight = 0;
            }

            var childBounds = new Rect(currentX, currentY, child.DesiredSize.Width, child.DesiredSize.Height);

            child.Arrange(childBounds);

            currentX += childBounds.Width + _layout.Spacing;
            maxRowHeight = Math.Max(maxRowHeight, childBounds.Height);
        }

        // The height runs from the starting top offset down to the tallest child of the last row.
        var size = new Size(actualWidth, currentY + maxRowHeight);

        return size.AdjustForFill(bounds, Stack);
    }
}
