// Stand-in for CommunityToolkit.Maui's Popup, PopupExtensions and popup event args: a popup is a
// ContentView shown over a page. ShowPopup/ShowPopupAsync keep it in OpenPopups (read by the
// console host) until Close/CloseAsync hands back the result.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public class PopupOpenedEventArgs : EventArgs
    {
    }

    public class PopupClosedEventArgs : EventArgs
    {
    }
}

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        internal TaskCompletionSource<object> Result;

        public Size Size
        {
            get => new Size(WidthRequest, HeightRequest);
            set { WidthRequest = value.Width; HeightRequest = value.Height; }
        }

        public Color Color
        {
            get => BackgroundColor;
            set => BackgroundColor = value;
        }

        public object ResultWhenUserTapsOutsideOfPopup { get; set; }

        public event EventHandler<PopupOpenedEventArgs> Opened;
        public event EventHandler<PopupClosedEventArgs> Closed;

        public void Close(object result = null) => CloseAsync(result);

        public Task CloseAsync(object result = null)
        {
            // Closing a popup that is not open does nothing.
            if (!PopupExtensions.OpenPopups.Remove(this))
                return Task.CompletedTask;
            Closed?.Invoke(this, new PopupClosedEventArgs());
            Result.TrySetResult(result);
            return Task.CompletedTask;
        }

        // What a tap outside the popup does.
        internal void TapOutside() => Close(ResultWhenUserTapsOutsideOfPopup);

        internal void RaiseOpened() => Opened?.Invoke(this, new PopupOpenedEventArgs());
    }

    public static class PopupExtensions
    {
        internal static List<Popup> OpenPopups = new();

        public static void ShowPopup(this Page page, Popup popup) => ShowPopupAsync(page, popup);

        public static Task<object> ShowPopupAsync(this Page page, Popup popup)
        {
            popup.Parent = page;
            popup.Result = new TaskCompletionSource<object>();
            OpenPopups.Add(popup);
            popup.RaiseOpened();
            return popup.Result.Task;
        }
    }
}
