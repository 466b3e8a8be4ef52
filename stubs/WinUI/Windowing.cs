// Stand-in for the Windows App SDK's windowing (Microsoft.UI, Microsoft.UI.Windowing), CsWinRT's interop
// helpers (WinRT, WinRT.Interop) and Windows.Graphics: each host window has a handle, an id and an AppWindow
// whose overlapped presenter maximizes, minimizes and restores it (size and MAUI window lifecycle follow).
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.UI.Windowing;

namespace Microsoft.UI
{
    public struct WindowId
    {
        public ulong Value;
    }

    public static class Win32Interop
    {
        public static WindowId GetWindowIdFromWindow(nint hwnd) => new WindowId { Value = (ulong)hwnd };
    }
}

namespace Microsoft.UI.Windowing
{
    public enum OverlappedPresenterState
    {
        Maximized,
        Minimized,
        Restored
    }

    public class AppWindowPresenter
    {
    }

    public class OverlappedPresenter : AppWindowPresenter
    {
        readonly AppWindow window;

        internal OverlappedPresenter(AppWindow window)
        {
            this.window = window;
        }

        public OverlappedPresenterState State { get; private set; } = OverlappedPresenterState.Restored;

        public void Maximize() => Set(OverlappedPresenterState.Maximized);
        public void Minimize() => Set(OverlappedPresenterState.Minimized);
        public void Restore() => Set(OverlappedPresenterState.Restored);

        void Set(OverlappedPresenterState state)
        {
            var old = State;
            State = state;
            window.StateChanged(old, state);
        }
    }

    public class AppWindow
    {
        static readonly Dictionary<ulong, AppWindow> windows = new();
        readonly IWindow owner;
        readonly global::Windows.Graphics.SizeInt32 normal;

        internal AppWindow(WindowId id, IWindow owner, global::Windows.Graphics.SizeInt32 size, global::Windows.Graphics.SizeInt32 screen)
        {
            Id = id;
            this.owner = owner;
            Size = normal = size;
            Screen = screen;
            Presenter = new OverlappedPresenter(this);
            windows[id.Value] = this;
            owner.FrameChanged(new Microsoft.Maui.Graphics.Rect(0, 0, size.Width, size.Height));
        }

        public WindowId Id { get; }
        public AppWindowPresenter Presenter { get; }
        public global::Windows.Graphics.SizeInt32 Size { get; private set; }
        internal global::Windows.Graphics.SizeInt32 Screen { get; }

        public static AppWindow GetFromWindowId(WindowId windowId) => windows.GetValueOrDefault(windowId.Value);

        internal void Destroy() => windows.Remove(Id.Value);

        internal void StateChanged(OverlappedPresenterState old, OverlappedPresenterState state)
        {
            if (old == OverlappedPresenterState.Minimized && state != old)
                owner.Resumed();
            if (state == OverlappedPresenterState.Minimized && state != old)
                owner.Stopped();
            if (state == OverlappedPresenterState.Minimized)
                return;
            Size = state == OverlappedPresenterState.Maximized ? Screen : normal;
            owner.FrameChanged(new Microsoft.Maui.Graphics.Rect(0, 0, Size.Width, Size.Height));
        }
    }
}

namespace Windows.Graphics
{
    public struct SizeInt32
    {
        public int Width;
        public int Height;
    }

    public struct RectInt32
    {
        public int X, Y, Width, Height;

        public RectInt32(int _X, int _Y, int _Width, int _Height)
        {
            X = _X;
            Y = _Y;
            Width = _Width;
            Height = _Height;
        }
    }
}

namespace WinRT
{
    /// <summary>
    /// CsWinRT's version registers its COM wrappers for WinRT interop, but this stub's method does
    /// nothing.
    /// </summary>
    public static class ComWrappersSupport
    {
        /// <summary>There are no WinRT objects to wrap on this host, so there is nothing to set up.</summary>
        public static void InitializeComWrappers()
        {
        }
    }
}

namespace WinRT.Interop
{
    public static class WindowNative
    {
        public static nint GetWindowHandle(object target) => (target as MauiWinUIWindow)?.WindowHandle ?? 0;
    }

    public static class InitializeWithWindow
    {
        /// <summary>Names the owner window of a picker; the console host shows pickers without an owner.</summary>
        public static void Initialize(object target, nint hwnd)
        {
        }
    }
}
