// Stand-in for CommunityToolkit.Maui.Markup's GridRowsColumns: PlayerView imports it with
// `using static` and calls nothing from it.
namespace CommunityToolkit.Maui.Markup;

public static class GridRowsColumns
{
}
