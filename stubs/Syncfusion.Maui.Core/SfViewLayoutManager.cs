// Stand-in for Syncfusion.Maui.Core.Internals (a namespace ObreTo's ListFavoriteSong.xaml.cs imports):
// the layout manager that hands a platform's measure and arrange of an SfView to the view.
using Microsoft.Maui.Layouts;

namespace Syncfusion.Maui.Core.Internals
{
    internal class SfViewLayoutManager : ILayoutManager
    {
        readonly SfView view;

        internal SfViewLayoutManager(SfView view)
        {
            this.view = view;
        }

        public Size Measure(double widthConstraint, double heightConstraint) => view.LayoutMeasure(widthConstraint, heightConstraint);

        public Size ArrangeChildren(Rect bounds) => view.LayoutArrange(bounds);
    }
}
