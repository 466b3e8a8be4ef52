// Stand-in for Mopups: PopupPage is a page shown over the app's windows, and MopupService keeps the
// stack of open popup pages (read by the console host), calling their OnAppearing/OnDisappearing.
using System.Runtime.CompilerServices;
using Mopups.Interfaces;
using Mopups.Pages;

[assembly: InternalsVisibleTo("WinUI")]
[assembly: InternalsVisibleTo("ObreTo.Tests")]

namespace Mopups.Pages
{
    public class PopupPage : ContentPage
    {
        internal void Appear() => OnAppearing();

        internal void Disappear() => OnDisappearing();
    }
}

namespace Mopups.Interfaces
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}

namespace Mopups.Services
{
    public class MopupService : IPopupNavigation
    {
        static MopupService instance;
        readonly List<PopupPage> stack = new();

        public static IPopupNavigation Instance => instance ??= new MopupService();

        public IReadOnlyList<PopupPage> PopupStack => stack;

        /// <summary>
        /// animate is ignored and the task is already complete, so the page shows at once; in
        /// Mopups, animate decides whether the page's appearing animation plays first.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current;
            stack.Add(page);
            page.Appear();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
                return Task.FromException(new InvalidOperationException("No page in the popup stack"));
            Remove(stack[^1]);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            while (stack.Count > 0)
                Remove(stack[^1]);
            return Task.CompletedTask;
        }

        void Remove(PopupPage page)
        {
            stack.Remove(page);
            page.Disappear();
            page.Parent = null;
        }
    }
}
