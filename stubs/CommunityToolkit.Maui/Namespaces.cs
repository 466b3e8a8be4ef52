// Stand-in for the CommunityToolkit.Maui namespaces Behaviors, Extensions and Layouts: the app only
// imports them, so each holds nothing but an internal marker that makes the namespace exist.
namespace CommunityToolkit.Maui.Behaviors { static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Extensions { static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Layouts { static class NamespaceMarker { } }
