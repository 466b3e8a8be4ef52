// Stand-in for Win2D (Microsoft.Graphics.Canvas): the app names these namespaces with `using`; only
// BlurBorderBehavior (compiled on Windows alone) uses a type from them.
namespace Microsoft.Graphics.Canvas.Effects
{
    public class GaussianBlurEffect
    {
        public string Name { get; set; }
        public object Source { get; set; }
        public float BlurAmount { get; set; }
    }
}

namespace Microsoft.Graphics.Canvas.Text
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Graphics.Canvas.Interop
{
    internal static class NamespaceMarker
    {
    }
}
