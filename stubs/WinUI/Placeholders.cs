// Stand-in for namespaces of the Windows App SDK, the Windows SDK and MAUI's Windows build that the project's
// files import without using anything from them: one internal type each, so that the namespace exists.
namespace Microsoft.UI.Input { internal static class NamespaceMarker { } }
namespace Microsoft.UI.Composition { internal static class NamespaceMarker { } }
namespace Microsoft.UI.Xaml.Hosting { internal static class NamespaceMarker { } }
namespace Microsoft.Windows.AppLifecycle { internal static class NamespaceMarker { } }
namespace Microsoft.Maui.Controls.Compatibility.Platform.UWP { internal static class NamespaceMarker { } }
namespace Windows.Globalization { internal static class NamespaceMarker { } }
namespace Windows.Media.Playback { internal static class NamespaceMarker { } }
namespace Windows.Storage.Streams { internal static class NamespaceMarker { } }
namespace Windows.Management.Core { internal static class NamespaceMarker { } }
