/*
 * Declares NamespaceDoc, an empty internal class with no members.
 */
namespace Syncfusion.Maui.DataSource
{
    internal class NamespaceDoc
    {
    }
}
