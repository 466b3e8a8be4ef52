/*
 * Shows the Windows folder dialog, owned by the app's first window, and returns the chosen path,
 * or null on cancel.
 */
using ObreTo.Services;
using Windows.Storage;
using WinRT.Interop;

namespace ObreTo.Platforms.Windows
{
    public class FolderPicker : IFolderPicker
    {
        public async Task<string> PickFolder(string baseFolder) 
        {
            var folderPicker = new global::Windows.Storage.Pickers.FolderPicker();
            var hWnd = ((MauiWinUIWindow)App.Current.Windows[0].Handler.PlatformView).WindowHandle;
            // WinUI 3 pickers need an owner window handle before they can be shown.
            InitializeWithWindow.Initialize(folderPicker, hWnd);
            folderPicker.FileTypeFilter.Add("*");
            StorageFolder currentFolder = await folderPicker.PickSingleFolderAsync();
            return currentFolder?.Path;
        }
    }
}
