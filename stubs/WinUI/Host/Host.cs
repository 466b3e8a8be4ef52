// Stand-in for MAUI's Windows platform layer (Microsoft.Maui.MauiWinUIApplication, MauiWinUIWindow and the
// handlers behind them): after the WinUI App's constructor it builds the MauiApp, creates the MAUI Application,
// its first window and every window opened later, gives every view a handler that measures it (layouts through
// MAUI's cross-platform layout, text by a plain rule) and lays each window's page out to the window's size,
// gives pages a platform element (for key events), scroll views a scroll position and WebViews a browser that
// follows their Source by HTTP, answers alerts on the console, and starts the console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;

namespace Microsoft.Maui
{
    public abstract class MauiWinUIApplication : Microsoft.UI.Xaml.Application
    {
        protected MauiWinUIApplication()
        {
            // The app's own constructor already reads AppInfo, so Essentials go in before it runs.
            HostEssentials.Install(DispatcherQueue.GetForCurrentThread());
        }

        protected abstract MauiApp CreateMauiApp();

        /// <summary>
        /// Stands for the method the WinUI XAML compiler generates from App.xaml; that file declares no resources,
        /// names or events, so there is nothing to load.
        /// </summary>
        protected void InitializeComponent()
        {
        }

        protected override void OnLaunched(LaunchActivatedEventArgs args) => WinUIHost.Launch(CreateMauiApp());
    }

    public class MauiWinUIWindow
    {
        static nint lastHandle = 0x10000;

        internal MauiWinUIWindow(IWindow window)
        {
            WindowHandle = lastHandle += 0x10;
            var screen = Devices.DeviceDisplay.Current.MainDisplayInfo;
            AppWindow = new AppWindow(Microsoft.UI.Win32Interop.GetWindowIdFromWindow(WindowHandle), window,
                new global::Windows.Graphics.SizeInt32 { Width = window.Width > 0 ? (int)window.Width : 1280, Height = window.Height > 0 ? (int)window.Height : 800 },
                new global::Windows.Graphics.SizeInt32 { Width = (int)screen.Width, Height = (int)screen.Height });
        }

        public nint WindowHandle { get; }
        internal AppWindow AppWindow { get; }
    }

    static class WinUIHost
    {
        internal static DispatcherQueue Queue;
        internal static IMauiContext Context;
        internal static readonly List<Window> Windows = new();

        /// <summary>Set when a view's measure changed: the windows are laid out again when the queue next runs dry.</summary>
        internal static bool MeasureInvalid;

        /// <summary>
        /// Makes the calling thread a UI thread without Main (for tests): its DispatcherQueue, MAUI's dispatcher, the
        /// queue's synchronization context and the Essentials. Queued work runs in DispatcherQueue.Run(task).
        /// </summary>
        internal static DispatcherQueue SetUpThread()
        {
            var queue = DispatcherQueue.GetForCurrentThread() ?? new DispatcherQueue();
            DispatcherProvider.SetCurrent(new HostDispatcherProvider());
            SynchronizationContext.SetSynchronizationContext(new DispatcherQueueSynchronizationContext(queue));
            HostEssentials.Install(queue);
            return queue;
        }

        internal static void Launch(MauiApp mauiApp)
        {
            Queue = DispatcherQueue.GetForCurrentThread();
            Queue.UnhandledException = e =>
            {
                Console.WriteLine($"[error] {e.GetType().Name}: {e.Message}");
                Console.Error.WriteLine(e);
            };
            Context = new MauiContext(new HostServices(mauiApp.Services));
            var app = Context.Services.GetRequiredService<IApplication>();
            Attach(app, new AppHandler());
            if (app is Element element)
                element.DescendantAdded += (s, e) => AttachView(e.Element);
            OpenWindow(new ActivationState(Context));
            Queue.Idle = () =>
            {
                HostConsole.Idle();
                LayOut();
            };
            HostConsole.Start();
        }

        static void Attach(IElement element, HostHandler handler)
        {
            handler.SetMauiContext(Context);
            element.Handler = handler;
        }

        /// <summary>
        /// Every view gets a handler that measures and arranges it; pages also get a platform element (it carries key
        /// events), scroll views a scroll position, WebViews a browser.
        /// </summary>
        internal static void AttachView(Element element)
        {
            if (element is VisualElement { Handler: null } view)
                Attach(view, view switch
                {
                    WebView => new WebViewHandler(),
                    ScrollView => new ScrollViewHandler(),
                    Page => new HostHandler { PlatformView = new FrameworkElement() },
                    _ => new HostHandler(),
                });
        }

        /// <summary>A window's page and all its views get their handlers before MAUI loads them, as on Windows.</summary>
        internal static void AttachTree(Page page)
        {
            foreach (var element in ((IVisualTreeElement)page).GetVisualTreeDescendants())
                AttachView(element as Element);
        }

        /// <summary>After a view's measure changed: each window's page measured and arranged to the window's size.</summary>
        static void LayOut()
        {
            if (!MeasureInvalid)
                return;
            MeasureInvalid = false;
            foreach (var window in Windows.ToList())
            {
                if (window.Page is not IView page || window.Handler?.PlatformView is not MauiWinUIWindow platform)
                    continue;
                var size = platform.AppWindow.Size;
                page.Measure(size.Width, size.Height);
                page.Arrange(new Rect(0, 0, size.Width, size.Height));
            }
        }

        internal static void OpenWindow(IActivationState state)
        {
            var window = (Window)((IApplication)Microsoft.Maui.Controls.Application.Current).CreateWindow(state);
            Attach(window, new WindowHandler());
            Windows.Add(window);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
            Console.WriteLine($"[window {Windows.Count}] opened: {window.Page?.GetType().Name}");
        }

        internal static void CloseWindow(Window window)
        {
            if (!Windows.Remove(window))
                return;
            ((IWindow)window).Destroying();
            Console.WriteLine($"[window] closed: {window.Page?.GetType().Name}");
            if (Windows.Count == 0)
                Queue.Stop();
        }

        internal static void Quit()
        {
            foreach (var window in Windows.ToList())
                CloseWindow(window);
            Queue.Stop();
        }
    }

    /// <summary>The app's services, plus the console's answers to alerts, action sheets and prompts.</summary>
    sealed class HostServices : IServiceProvider, IKeyedServiceProvider
    {
        readonly IServiceProvider inner;

        public HostServices(IServiceProvider inner)
        {
            this.inner = inner;
        }

        public object GetService(Type serviceType) =>
            serviceType == typeof(IDispatcher) ? Dispatcher.GetForCurrentThread() : inner.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)HostConsole.Alert,
            "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)HostConsole.ActionSheet,
            "Microsoft.Maui.Controls.DisplayPrompt" => (Func<Page, PromptArguments, Task<string>>)HostConsole.Prompt,
            _ => (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
        };

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} for key {serviceKey}.");
    }

    /// <summary>
    /// The platform side of one MAUI element: a platform object, the context, the element's requests, and its measure
    /// and arrange: layouts and content views through MAUI's cross-platform layout, text as characters × font size ×
    /// 0.6 on one line, an explicit width or height as it is.
    /// </summary>
    class HostHandler : IViewHandler
    {
        public object PlatformView { get; protected internal set; }
        public IElement VirtualView { get; private set; }
        IView IViewHandler.VirtualView => VirtualView as IView;
        public IMauiContext MauiContext { get; private set; }
        public bool HasContainer { get; set; }
        public object ContainerView => null;

        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

        public virtual void SetVirtualView(IElement view) => VirtualView = view;

        public virtual void UpdateValue(string property)
        {
        }

        /// <summary>A changed measure lays the windows out again; focus is not given (the console has no keyboard focus).</summary>
        public virtual void Invoke(string command, object args = null)
        {
            if (command == nameof(IView.InvalidateMeasure))
                WinUIHost.MeasureInvalid = true;
            else if (args is FocusRequest focus)
                focus.TrySetResult(false);
        }

        public virtual void DisconnectHandler()
        {
            if (VirtualView?.Handler == this)
                VirtualView.Handler = null;
            VirtualView = null;
        }

        public Size GetDesiredSize(double widthConstraint, double heightConstraint)
        {
            var view = (IView)VirtualView;
            var size = view switch
            {
                ICrossPlatformLayout layout => layout.CrossPlatformMeasure(widthConstraint, heightConstraint),
                IText { Text: { } text } label => TextSize(text, label.Font.Size > 0 ? label.Font.Size : 14),
                _ => Size.Zero,
            };
            return new Size(view.Width >= 0 ? view.Width : size.Width, view.Height >= 0 ? view.Height : size.Height);
        }

        static Size TextSize(string text, double fontSize) => new(text.Length * fontSize * 0.6, fontSize * 1.2);

        public void PlatformArrange(Rect frame)
        {
            if (VirtualView is ICrossPlatformLayout layout)
                layout.CrossPlatformArrange(new Rect(Point.Zero, frame.Size));
        }
    }

    /// <summary>A scroll view's position: a scroll request moves it (within its content) and raises Scrolled, then completes.</summary>
    sealed class ScrollViewHandler : HostHandler
    {
        public override void Invoke(string command, object args = null)
        {
            base.Invoke(command, args);
            if (command != nameof(IScrollView.RequestScrollTo) || VirtualView is not ScrollView view)
                return;
            var request = (ScrollToRequest)args;
            var scroll = (IScrollView)view;
            scroll.HorizontalOffset = Math.Clamp(request.HorizontalOffset, 0, Math.Max(0, scroll.ContentSize.Width - view.Width));
            scroll.VerticalOffset = Math.Clamp(request.VerticalOffset, 0, Math.Max(0, scroll.ContentSize.Height - view.Height));
            scroll.ScrollFinished();
        }
    }

    sealed class AppHandler : HostHandler
    {
        public override void Invoke(string command, object args = null)
        {
            switch (command)
            {
                case "OpenWindow":
                    WinUIHost.OpenWindow(new ActivationState(MauiContext, ((OpenWindowRequest)args).State ?? new PersistedState()));
                    break;
                case "CloseWindow":
                    WinUIHost.CloseWindow((Window)args);
                    break;
                case "Terminate":
                    WinUIHost.Quit();
                    break;
            }
        }
    }

    sealed class WindowHandler : HostHandler
    {
        public override void SetVirtualView(IElement view)
        {
            base.SetVirtualView(view);
            PlatformView = new MauiWinUIWindow((IWindow)view);
            var window = (Window)view;
            if (window.Page != null)
                WinUIHost.AttachTree(window.Page);
            // PropertyChanged comes before the window takes the new page in, so the page and its views have their
            // handlers by the time they load.
            window.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(Window.Page) || window.Page == null)
                    return;
                WinUIHost.AttachTree(window.Page);
                Console.WriteLine($"[window {WinUIHost.Windows.IndexOf(window) + 1}] page: {window.Page.GetType().Name}");
            };
        }

        public override void DisconnectHandler()
        {
            ((MauiWinUIWindow)PlatformView).AppWindow.Destroy();
            base.DisconnectHandler();
        }
    }

    /// <summary>
    /// A browser without rendering: it loads the Source URL by HTTP GET and follows redirects one step at a time,
    /// raising Navigating (which may cancel) and Navigated with the URL of each step.
    /// </summary>
    sealed class WebViewHandler : HostHandler
    {
        static readonly HttpClient http = new(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });
        int navigation;

        internal string Url { get; private set; }
        internal string Status { get; private set; }

        public WebViewHandler()
        {
            PlatformView = new FrameworkElement();
        }

        public override void SetVirtualView(IElement view)
        {
            base.SetVirtualView(view);
            UpdateValue("Source");
        }

        public override void UpdateValue(string property)
        {
            if (property == "Source" && VirtualView is WebView { Source: UrlWebViewSource { Url: { Length: > 0 } url } })
                Navigate(url);
        }

        public override void Invoke(string command, object args = null)
        {
            if (command == "Reload" && Url != null)
                Navigate(Url);
        }

        async void Navigate(string url)
        {
            var id = ++navigation;
            for (var step = 0; url != null && step < 20; step++)
            {
                if (VirtualView is not IWebView view || view.Navigating(WebNavigationEvent.NewPage, url))
                    return;
                string next = null;
                var result = WebNavigationResult.Success;
                try
                {
                    using var response = await http.GetAsync(url);
                    Status = ((int)response.StatusCode).ToString();
                    if ((int)response.StatusCode is >= 300 and < 400 && response.Headers.Location is { } location)
                        next = new Uri(new Uri(url), location).ToString();
                    else if (!response.IsSuccessStatusCode)
                        result = WebNavigationResult.Failure;
                }
                catch (Exception e)
                {
                    Status = e.Message;
                    result = WebNavigationResult.Failure;
                }
                if (id != navigation || VirtualView is not IWebView current)
                    return;
                Url = url;
                Console.WriteLine($"[webview] {url} ({Status})");
                current.Navigated(WebNavigationEvent.NewPage, url, result);
                url = next;
            }
        }
    }
}
