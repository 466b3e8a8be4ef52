/*
 * A MAUI Entry that, once its Windows handler is attached, clears the native TextBox's focus
 * visuals, border and style and makes its selection highlight fully transparent.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace ObreTo.Controls
{
    public class FsEntryCore : Microsoft.Maui.Controls.Entry
    {
        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();
            // The cast gives null when there is no handler or the platform view is not a TextBox,
            // and then nothing is changed.
            var nativeEntry = this.Handler?.PlatformView as Microsoft.UI.Xaml.Controls.TextBox;
            if (nativeEntry != null)
            {
                nativeEntry.FocusVisualPrimaryThickness = new Microsoft.UI.Xaml.Thickness(0);
                nativeEntry.FocusVisualSecondaryThickness = new Microsoft.UI.Xaml.Thickness(0);
                // Alpha 0 makes the selection highlight invisible.
                nativeEntry.SelectionHighlightColor = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(0, 0, 0, 0));
                nativeEntry.BorderThickness = new Microsoft.UI.Xaml.Thickness(0);
                nativeEntry.Style = null;
            }
        }
    }
}
