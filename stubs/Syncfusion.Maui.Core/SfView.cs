// Stand-in for Syncfusion.Maui.Core SfView: the base of controls that lay out their own children
// (SfDataForm adds its ScrollView with Add and sizes it in MeasureContent).
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.Core
{
    /// <summary>
    /// A layout whose measure and arrange go to <see cref="MeasureContent"/> and <see cref="ArrangeContent"/>,
    /// also when no platform handler is attached.
    /// </summary>
    public class SfView : Layout
    {
        /// <summary>Measures the children; the default takes the whole constraint.</summary>
        protected virtual Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            foreach (var child in Children)
            {
                child.Measure(widthConstraint, heightConstraint);
            }
            return new Size(widthConstraint, heightConstraint);
        }

        /// <summary>Places every child over the whole bounds.</summary>
        protected virtual Size ArrangeContent(Rect bounds)
        {
            foreach (var child in Children)
            {
                child.Arrange(bounds);
            }
            return bounds.Size;
        }

        internal Size LayoutMeasure(double widthConstraint, double heightConstraint) => MeasureContent(widthConstraint, heightConstraint);

        internal Size LayoutArrange(Rect bounds) => ArrangeContent(bounds);

        protected override ILayoutManager CreateLayoutManager() => new SfViewLayoutManager(this);

        protected override Size MeasureOverride(double widthConstraint, double heightConstraint)
        {
            DesiredSize = MeasureContent(widthConstraint, heightConstraint);
            return DesiredSize;
        }

        protected override Size ArrangeOverride(Rect bounds)
        {
            base.ArrangeOverride(bounds);
            return ArrangeContent(new Rect(Point.Zero, bounds.Size));
        }
    }
}
