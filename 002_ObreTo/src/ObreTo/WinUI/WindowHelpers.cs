/*
 * Finds the Windows AppWindow behind a MAUI window: its native MauiWinUIWindow gives the window
 * handle, the handle the window id, and the id the AppWindow. A window with no native window yet
 * gives null.
 */
using Microsoft.UI.Windowing;

namespace ObreTo.WinUI
{
    public static class WindowHelpers
    {
        public static AppWindow GetActiveAppWindow(this Window window)
        {
            if (window?.Handler?.PlatformView is not MauiWinUIWindow nativeWindow)
            {
                return null;
            }
            return AppWindow.GetFromWindowId(
                Microsoft.UI.Win32Interop.GetWindowIdFromWindow(
                    WinRT.Interop.WindowNative.GetWindowHandle(nativeWindow)));
        }
    }
}
