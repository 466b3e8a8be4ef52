// Stand-in for how the WinUI host puts popups on screen: the toolkit's open popups and the Mopups stack are
// shown over the windows, and the console opens popups the same ways the app does.
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Mopups.Pages;
using Mopups.Services;

namespace Microsoft.Maui
{
    static class HostPopups
    {
        /// <summary>Open popups, the one shown last at the end.</summary>
        internal static IEnumerable<Element> Open() =>
            MopupService.Instance.PopupStack.Cast<Element>().Concat(PopupExtensions.OpenPopups);

        internal static bool Show(object popup)
        {
            switch (popup)
            {
                case PopupPage page:
                    MopupService.Instance.PushAsync(page);
                    return true;
                case Popup view when WinUIHost.Windows.LastOrDefault()?.Page is { } page:
                    page.ShowPopup(view);
                    return true;
                default:
                    return false;
            }
        }
    }
}
