// Stand-in for Microsoft.AppCenter.Analytics: events are written to the trace log instead of being sent.
using System.Diagnostics;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
            Trace.WriteLine(name, "AppCenter event");
        }
    }
}
