/*
 * Starts the Windows side of the app and keeps it to one running copy. The constructor first
 * checks the single-instance lock, then builds the XAML component and points NLog at a log file,
 * writing a start banner with the app's name, package and version. A separate call checks the
 * installed package for an update and installs it. A kernel32 import lets the process register a
 * restart command line, and a code-built grid with one button is kept for use as a title bar.
 */
using System;
using System.Drawing;
using System.Dynamic;
using System.Runtime.InteropServices;
using System.Threading;
using Windows.Management.Deployment;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using NLog;
using Application = Microsoft.UI.Xaml.Application;
using Grid = Microsoft.UI.Xaml.Controls.Grid;
using Button = Microsoft.UI.Xaml.Controls.Button;
using ColumnDefinition = Microsoft.UI.Xaml.Controls.ColumnDefinition;
using GridLength = Microsoft.UI.Xaml.GridLength;
using GridUnitType = Microsoft.UI.Xaml.GridUnitType;
using Bounds = Microsoft.Maui.Graphics.Rect;
using Microsoft.UI.Input;
using WinRT.Interop;
using NLog.Config;
using NLog.Targets;
using Microsoft.Windows.AppLifecycle;
using Timer = System.Threading.Timer;
using ObreTo.Services;
using System.Diagnostics;
using Windows.Management.Core;

namespace ObreTo.WinUI
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : MauiWinUIApplication
    {
        /// <summary>
        /// A system-wide named mutex requested with initial ownership; only the first process gets
        /// it, so it acts as a single-instance lock that this static field holds for the life of
        /// the process.
        /// </summary>
        private static Mutex mutex = new Mutex(true, "{B485E547-3B94-4F3E-87F9-84E8F8C92F42}");

        /// <summary>
        /// Initializes the singleton application object.  This is the first line of authored code
        /// executed, and as such is the logical equivalent of main() or WinMain().
        /// </summary>
        public App()
        {
            // A zero timeout makes this a non-blocking test: the first copy already owns the mutex
            // and passes at once, while a second copy gets false and exits with code 1 before any
            // UI or logging exists.
            if (!mutex.WaitOne(TimeSpan.Zero, true))
            {
                Environment.Exit(1);
            }
            this.InitializeComponent();
            SetRegionsForCustomTitleBar();

            var config = new NLog.Config.LoggingConfiguration();

            string logDirectory = UtilFuncs.LogPath;
            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }

            // Each record is written as timestamp, upper-case level, logger name and message,
            // separated by bars.
            var fileTarget = new FileTarget("fileTarget")
            {
                FileName = Path.Combine(logDirectory, "log.txt"),
                Layout = "${longdate} | ${level:uppercase=true} | ${logger} | ${message}"
            };
            config.AddTarget(fileTarget);

            // The wildcard matches every logger name and Debug is the lowest level kept, so Trace
            // messages are dropped.
            var rule = new LoggingRule("*", LogLevel.Debug, fileTarget);
            config.LoggingRules.Add(rule);

            // Nothing logged before this assignment reaches the file, so the banner below has to
            // come after it.
            LogManager.Configuration = config;

            var global = LogManager.GetLogger("WINDOW");
            var appName = Microsoft.Maui.ApplicationModel.AppInfo.Current.Name;
            var packageName = Microsoft.Maui.ApplicationModel.AppInfo.Current.PackageName;
            var appVersion = Microsoft.Maui.ApplicationModel.AppInfo.Current.VersionString;
            var appBuild = Microsoft.Maui.ApplicationModel.AppInfo.Current.BuildString;
            global.Info("===========================================================");
            global.Info($"{appName} Package:{packageName} Ver:{appVersion}-{appBuild}");
        }

        private void SetRegionsForCustomTitleBar()
        {
        }


        /// <summary>
        /// Scales logical bounds to pixels and rounds each part on its own, e.g. X 10.3 at scale
        /// 1.5 gives 15.45, stored as 15, and width 100.5 gives 150.75, stored as 151.
        /// </summary>
        private Windows.Graphics.RectInt32 GetRect(Bounds bounds, double scale)
        {
            return new Windows.Graphics.RectInt32(
                _X: (int)Math.Round(bounds.X * scale),
                _Y: (int)Math.Round(bounds.Y * scale),
                _Width: (int)Math.Round(bounds.Width * scale),
                _Height: (int)Math.Round(bounds.Height * scale)
            );
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();

        private void TextBox_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
        }


        /// <summary>
        /// Finds the package by full name and asks Windows whether it has an update; only Available
        /// or Required triggers an install from the app installer file onto the given volume, and
        /// ForceTargetAppShutdown closes the running app for it.
        /// </summary>
        public async void CheckForAppInstallerUpdatesAndLaunchAsync(string targetPackageFullName, PackageVolume packageVolume)
        {
            PackageManager packageManager = new PackageManager();
            var updateCheck =
                await packageManager.FindPackageForUser("", targetPackageFullName).CheckUpdateAvailabilityAsync();

            switch (updateCheck.Availability)
            {
                case Windows.ApplicationModel.PackageUpdateAvailability.Available:
                case Windows.ApplicationModel.PackageUpdateAvailability.Required:
                    await packageManager.AddPackageByAppInstallerFileAsync(new Uri(@"https://packages.example/App/App.appinstaller"),
                                                                           AddPackageByAppInstallerOptions.ForceTargetAppShutdown,  
                                                                           packageVolume);
                    break;
                case Windows.ApplicationModel.PackageUpdateAvailability.Unknown:
                case Windows.ApplicationModel.PackageUpdateAvailability.NoUpdates:
                case Windows.ApplicationModel.PackageUpdateAvailability.Error:
                default:// do nothing
                    break;
            }
        }


    }

    /// <summary>
    /// Creates a TitleBar in code
    /// </summary>
    class CustomTitleBar : Grid
    {
        public CustomTitleBar()
        {
            var column = new ColumnDefinition();
            column.Width = new GridLength(1d, GridUnitType.Star);
            this.ColumnDefinitions.Add(column);

            var button = new Button() { Content = "This is a button", Width = 400 };
            this.Children.Add(button);
            SetColumn(button, 0);
        }
    }

    /// <summary>
    /// Wraps the Win32 RegisterApplicationRestart call, which records a command line that Windows
    /// uses to restart the process.
    /// </summary>
    public class RelaunchHelper
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern uint RegisterApplicationRestart([MarshalAs(UnmanagedType.LPWStr)] string pwzCommandLine, RestartFlags dwFlags);

        /// <summary>
        /// Bit values that can be OR-ed together; each set bit excludes one restart case, and NONE
        /// excludes none.
        /// </summary>
        [Flags]
        internal enum RestartFlags
        {
            NONE = 0,
            RESTART_NO_CRASH = 1,
            RESTART_NO_HANG = 2,
            RESTART_NO_PATCH = 4,
            RESTART_NO_REBOOT = 8
        }
    }
}
