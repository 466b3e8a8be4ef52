// Stand-in for what MAUI's Windows build supplies to Microsoft.Maui.Essentials and plain net10.0 lacks: main
// thread, preferences kept in a JSON file, app folders, app and device facts, a launcher that prints the URL,
// the display, and a media picker answered from the environment. Installed through Essentials' own
// internal SetDefault / SetCurrent hooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Microsoft.UI.Dispatching;

namespace Microsoft.Maui
{
    static class HostEssentials
    {
        internal static void Install(DispatcherQueue queue)
        {
            Func<bool> isMain = () => queue.HasThreadAccess;
            Action<Action> post = a => queue.TryEnqueue(() => a());
            Call(typeof(MainThread), "SetCustomImplementation", isMain, post);
            var files = new HostFileSystem();
            Call(typeof(FileSystem), "SetCurrent", files);
            Call(typeof(Preferences), "SetDefault", new HostPreferences(Path.Combine(files.AppDataDirectory, "preferences.json")));
            Call(typeof(AppInfo), "SetCurrent", new HostAppInfo());
            Call(typeof(Launcher), "SetDefault", new HostLauncher());
            Call(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
            Call(typeof(DeviceDisplay), "SetCurrent", new HostDeviceDisplay());
            Call(typeof(MediaPicker), "SetDefault", new HostMediaPicker());
        }

        static void Call(Type type, string method, params object[] args) =>
            type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
    }

    /// <summary>Folders under OBRETO_HOME, or ~/.local/share/ObreTo.</summary>
    sealed class HostFileSystem : IFileSystem
    {
        readonly string home = Environment.GetEnvironmentVariable("OBRETO_HOME") is { Length: > 0 } h ? h
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "ObreTo");

        public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(home, "data")).FullName;
        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(home, "cache")).FullName;

        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) =>
            Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    /// <summary>Every shared name is one section of a JSON file, rewritten on each change.</summary>
    sealed class HostPreferences : IPreferences
    {
        readonly string file;
        readonly Dictionary<string, Dictionary<string, JsonElement>> sections;

        public HostPreferences(string file)
        {
            this.file = file;
            sections = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(File.ReadAllText(file))
                : new();
        }

        Dictionary<string, JsonElement> Section(string sharedName)
        {
            lock (sections)
            {
                if (!sections.TryGetValue(sharedName ?? "", out var section))
                    sections[sharedName ?? ""] = section = new();
                return section;
            }
        }

        void Save()
        {
            lock (sections)
                File.WriteAllText(file, JsonSerializer.Serialize(sections));
        }

        public bool ContainsKey(string key, string sharedName = null) => Section(sharedName).ContainsKey(key);

        public void Remove(string key, string sharedName = null)
        {
            Section(sharedName).Remove(key);
            Save();
        }

        public void Clear(string sharedName = null)
        {
            Section(sharedName).Clear();
            Save();
        }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            if (value == null)
                Section(sharedName).Remove(key);
            else
                Section(sharedName)[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null) =>
            Section(sharedName).TryGetValue(key, out var value) ? value.Deserialize<T>() : defaultValue;
    }

    /// <summary>Name, package and version of the entry assembly, as an unpackaged Windows app reports them.</summary>
    sealed class HostAppInfo : IAppInfo
    {
        readonly Assembly assembly = Assembly.GetEntryAssembly();

        public string PackageName => assembly.GetName().Name;
        public string Name => assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? PackageName;
        public Version Version => assembly.GetName().Version;
        public string VersionString => Version.ToString(3);
        public string BuildString => Version.Revision.ToString();
        /// <summary>
        /// The theme is always Light in this stub, unlike MAUI on Windows, which reports the theme
        /// the system currently uses.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        /// <summary>
        /// This stub only prints the app's name, unlike MAUI on Windows, which opens the system
        /// Settings page for the app.
        /// </summary>
        public void ShowSettingsUI() => Console.WriteLine("[settings] " + Name);
    }

    /// <summary>Opening a URL prints it: the console has no browser.</summary>
    sealed class HostLauncher : ILauncher
    {
        /// <summary>
        /// Any URI counts as openable here, unlike MAUI on Windows, which asks the system whether
        /// some app handles the URI's scheme.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri)
        {
            Console.WriteLine("[launcher] " + uri);
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request) => OpenAsync(new Uri(request.File.FullPath));

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    sealed class HostDeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// Model and manufacturer come from the Linux DMI files under /sys, or "unknown" when a
        /// file is absent, unlike MAUI on Windows, which reads them from the system's device
        /// information.
        /// </summary>
        static string Dmi(string name) =>
            File.Exists("/sys/class/dmi/id/" + name) ? File.ReadAllText("/sys/class/dmi/id/" + name).Trim() : "unknown";

        public string Model => Dmi("product_name");
        public string Manufacturer => Dmi("sys_vendor");
        public string Name => Environment.MachineName;
        public string VersionString => Version.ToString();
        public Version Version => Environment.OSVersion.Version;
        public DevicePlatform Platform => DevicePlatform.WinUI;
        public DeviceIdiom Idiom => DeviceIdiom.Desktop;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    /// <summary>One full-HD display at 100 % scale.</summary>
    sealed class HostDeviceDisplay : IDeviceDisplay
    {
        /// <summary>
        /// The value is only stored in this stub, unlike MAUI on Windows, which asks the system to
        /// keep the display on while it is true.
        /// </summary>
        public bool KeepScreenOn { get; set; }
        public DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1920, 1080, 1, DisplayOrientation.Landscape, DisplayRotation.Rotation0, 60);
        /// <summary>
        /// Handlers are dropped and the event is never raised, unlike MAUI, which raises it when
        /// the display's size, orientation or scale changes.
        /// </summary>
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    /// <summary>Picking or capturing a photo hands back the file named by OBRETO_PICK_PHOTO; null (cancelled) when unset.</summary>
    sealed class HostMediaPicker : IMediaPicker
    {
        static Task<FileResult> Pick(string what)
        {
            var path = Environment.GetEnvironmentVariable("OBRETO_PICK_PHOTO");
            Console.WriteLine($"[mediapicker] {what}: {(string.IsNullOrEmpty(path) ? "cancelled" : path)}");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : (FileResult)Activator.CreateInstance(DiskFile, path));
        }

        /// <summary>
        /// A FileResult that opens its file from disk. Plain net10.0 has no platform part for FileBase's internal
        /// PlatformOpenReadAsync, so it is overridden in a type made at run time, in an assembly that the runtime
        /// lets reach Essentials' internals (IgnoresAccessChecksTo).
        /// </summary>
        static readonly Type DiskFile = MakeDiskFile();

        static Type MakeDiskFile()
        {
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("HostFiles"), AssemblyBuilderAccess.Run);
            var module = assembly.DefineDynamicModule("HostFiles");
            var ignores = module.DefineType("System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute", TypeAttributes.Public, typeof(Attribute));
            ignores.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(string) }).GetILGenerator().Emit(OpCodes.Ret);
            assembly.SetCustomAttribute(new CustomAttributeBuilder(ignores.CreateType().GetConstructor(new[] { typeof(string) }), new object[] { typeof(FileBase).Assembly.GetName().Name }));
            var file = module.DefineType("DiskFile", TypeAttributes.Public, typeof(FileResult));
            var il = file.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(string) }).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, typeof(FileResult).GetConstructor(new[] { typeof(string) }));
            il.Emit(OpCodes.Ret);
            var open = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic);
            il = file.DefineMethod(open.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig, open.ReturnType, Type.EmptyTypes).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(FileBase).GetProperty(nameof(FileBase.FullPath)).GetMethod);
            il.Emit(OpCodes.Call, typeof(File).GetMethod(nameof(File.OpenRead)));
            il.Emit(OpCodes.Call, typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(typeof(Stream)));
            il.Emit(OpCodes.Ret);
            return file.CreateType();
        }

        public bool IsCaptureSupported => true;
        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Pick("pick photo");
        public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) =>
            await Pick("pick photos") is { } file ? new() { file } : new();
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Pick("capture photo");

        // There are no videos to hand back: picking one is cancelled.
        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);
        public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => Task.FromResult(new List<FileResult>());
        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);
    }
}
