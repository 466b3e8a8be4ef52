/*
 * A StackLayout whose measuring and arranging are handed to a HorizontalWrapLayoutManager that
 * CreateLayoutManager creates for this instance.
 */
using Microsoft.Maui.Layouts;

namespace ObreTo.Controls
{
    public class HorizontalWrapLayout : Microsoft.Maui.Controls.StackLayout
    {
        protected override ILayoutManager CreateLayoutManager()
        {
            return new HorizontalWrapLayoutManager(this);
        }
    }
}
