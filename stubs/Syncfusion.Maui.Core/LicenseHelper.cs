// Stand-in for Syncfusion.Maui.Core LicenseHelper: the suite's licence check. No licence is
// registered or can be had here, so the check always refuses.
namespace Syncfusion.Maui.Core
{
    public static class LicenseHelper
    {
        /// <summary>Checks the licence for a control; always returns false (not licensed).</summary>
        public static bool ValidateLicense(object control, bool showMessage)
        {
            return false;
        }
    }
}
