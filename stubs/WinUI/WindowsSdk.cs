// Stand-in for the Windows SDK projections the project's files name (Windows.System, Windows.UI, Windows.Storage,
// Windows.ApplicationModel, Windows.Management.Deployment): virtual keys, colours, a folder picker answered from
// the environment, and MSIX package deployment, of which this host has none.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.System
{
    public enum VirtualKey
    {
        None = 0, LeftButton = 1, RightButton = 2, Cancel = 3, MiddleButton = 4, XButton1 = 5, XButton2 = 6,
        Back = 8, Clear = 12, Shift = 16, Control = 17, Menu = 18, Pause = 19, CapitalLock = 20, Kana = 21,
        Junja = 23, Final = 24, Hanja = 25, Escape = 27, Convert = 28, NonConvert = 29, Accept = 30, ModeChange = 31,
        Space = 32, PageUp = 33, PageDown = 34, End = 35, Home = 36, Left = 37, Up = 38, Right = 39, Down = 40,
        Select = 41, Print = 42, Execute = 43, Snapshot = 44, Insert = 45, Delete = 46, Help = 47,
        Number0 = 48, Number1, Number2, Number3, Number4, Number5, Number6, Number7, Number8, Number9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftWindows = 91, RightWindows = 92, Application = 93, Sleep = 95,
        NumberPad0 = 96, NumberPad1, NumberPad2, NumberPad3, NumberPad4, NumberPad5, NumberPad6, NumberPad7,
        NumberPad8, NumberPad9, Multiply = 106, Add = 107, Separator = 108, Subtract = 109, Decimal = 110, Divide = 111,
        F1 = 112, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15, F16, F17, F18, F19, F20, F21, F22,
        F23, F24, NavigationView = 136, NavigationMenu, NavigationUp, NavigationDown, NavigationLeft, NavigationRight,
        NavigationAccept, NavigationCancel, NumberKeyLock = 144, Scroll = 145
    }
}

namespace Windows.UI
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
    }
}

namespace Windows.Storage
{
    public class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}

namespace Windows.Storage.Pickers
{
    public class FolderPicker
    {
        /// <summary>
        /// The stub never reads this list. The Windows SDK picker needs at least one entry, such as
        /// "*", or PickSingleFolderAsync throws.
        /// </summary>
        public IList<string> FileTypeFilter { get; } = new List<string>();

        /// <summary>The folder named by OBRETO_PICK_FOLDER, as if the user chose it; null (cancelled) when unset.</summary>
        public Task<StorageFolder> PickSingleFolderAsync()
        {
            var path = Environment.GetEnvironmentVariable("OBRETO_PICK_FOLDER");
            Console.WriteLine($"[folderpicker] {path ?? "cancelled"}");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new StorageFolder(path));
        }
    }
}

namespace Windows.ApplicationModel
{
    public enum PackageUpdateAvailability
    {
        Unknown,
        NoUpdates,
        Available,
        Required,
        Error
    }

    public class PackageUpdateAvailabilityResult
    {
        public PackageUpdateAvailability Availability { get; internal set; }
    }

    public class Package
    {
        Package()
        {
        }

        /// <summary>
        /// The stub always throws here, whereas the Windows SDK method returns a result carrying an
        /// availability value.
        /// </summary>
        public Task<PackageUpdateAvailabilityResult> CheckUpdateAvailabilityAsync() =>
            throw new PlatformNotSupportedException("No MSIX packages on this host.");
    }
}

namespace Windows.Management.Deployment
{
    public enum AddPackageByAppInstallerOptions
    {
        ForceTargetAppShutdown = 64
    }

    public class PackageVolume
    {
    }

    public class PackageManager
    {
        /// <summary>The app runs unpackaged here, as from a plain folder: no package is installed for any user.</summary>
        public Windows.ApplicationModel.Package FindPackageForUser(string userSecurityId, string packageFullName) => null;

        public Task AddPackageByAppInstallerFileAsync(Uri appInstallerFileUri, AddPackageByAppInstallerOptions options, PackageVolume targetVolume) =>
            throw new PlatformNotSupportedException("No MSIX deployment on this host.");
    }
}
