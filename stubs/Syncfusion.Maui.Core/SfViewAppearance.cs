// Stand-in for Syncfusion.Maui.Core.Views SfViewAppearance: ObreTo's TJApiService.cs imports it with
// `using static` and uses none of its members.
namespace Syncfusion.Maui.Core.Views
{
    public static class SfViewAppearance
    {
    }
}
