// Stand-in for WinUI 3 (Microsoft.UI.Xaml): Application.Start runs the calling thread as the UI thread
// around a DispatcherQueue work loop; the elements, layout values and input events the project's files name.
using System;
using System.Collections.Generic;
using Microsoft.Maui.Dispatching;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Input;
using Windows.System;

namespace Microsoft.UI.Xaml
{
    /// <summary>
    /// Imitates the WinUI 3 types the project uses: Start makes the calling thread a
    /// DispatcherQueue work loop that first runs the initialization callback and then OnLaunched,
    /// and the elements, layout values and key events keep just the members declared here.
    /// </summary>
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);

    public class ApplicationInitializationCallbackParams
    {
    }

    public class LaunchActivatedEventArgs
    {
    }

    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            Current = this;
        }

        /// <summary>Makes this thread the UI thread: runs the callback, then OnLaunched, then the work loop until the app quits.</summary>
        public static void Start(ApplicationInitializationCallback callback)
        {
            var queue = new DispatcherQueue();
            DispatcherProvider.SetCurrent(new HostDispatcherProvider());
            queue.TryEnqueue(() =>
            {
                callback(new ApplicationInitializationCallbackParams());
                Current?.OnLaunched(new LaunchActivatedEventArgs());
            });
            queue.Run();
        }

        protected virtual void OnLaunched(LaunchActivatedEventArgs args)
        {
        }
    }

    public class UIElement
    {
        /// <summary>
        /// Key events reach just the element they are sent to in this stub, unlike WinUI, where
        /// KeyDown and KeyUp are routed events that bubble up through parent elements until Handled
        /// is set.
        /// </summary>
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;

        internal bool HasKeyHandlers => KeyDown != null || KeyUp != null;

        /// <summary>A key pressed and released while this element has the focus.</summary>
        internal void SendKey(VirtualKey key)
        {
            KeyDown?.Invoke(this, new KeyRoutedEventArgs { Key = key });
            KeyUp?.Invoke(this, new KeyRoutedEventArgs { Key = key });
        }
    }

    public class FrameworkElement : UIElement
    {
        public double Width { get; set; } = double.NaN;
        internal int Column { get; set; }
    }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;

        public Thickness(double uniformLength)
        {
            Left = Top = Right = Bottom = uniformLength;
        }
    }

    public enum GridUnitType
    {
        Auto,
        Pixel,
        Star
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }
    }
}

namespace Microsoft.UI.Xaml.Controls
{
    public class ColumnDefinition
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class Grid : FrameworkElement
    {
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public IList<UIElement> Children { get; } = new List<UIElement>();

        public static void SetColumn(FrameworkElement element, int value) => element.Column = value;
    }

    public class Button : FrameworkElement
    {
        public object Content { get; set; }
    }

    public class TextBox : FrameworkElement
    {
        public Thickness FocusVisualPrimaryThickness { get; set; }
        public Thickness FocusVisualSecondaryThickness { get; set; }
        public Thickness BorderThickness { get; set; }
        public Media.SolidColorBrush SelectionHighlightColor { get; set; }
        public object Style { get; set; }
    }
}

namespace Microsoft.UI.Xaml.Media
{
    public class SolidColorBrush
    {
        public SolidColorBrush(global::Windows.UI.Color color)
        {
            Color = color;
        }

        public global::Windows.UI.Color Color { get; }
    }
}

namespace Microsoft.UI.Xaml.Input
{
    public delegate void KeyEventHandler(object sender, KeyRoutedEventArgs e);

    public class KeyRoutedEventArgs : EventArgs
    {
        public VirtualKey Key { get; internal set; }
        public bool Handled { get; set; }
    }

    public class TappedRoutedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }
}
