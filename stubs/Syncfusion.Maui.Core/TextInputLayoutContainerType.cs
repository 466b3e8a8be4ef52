// Stand-in for Syncfusion.Maui.Core TextInputLayoutContainerType: the frame drawn around a text
// input layout (SfDataForm's TextInputLayoutSettings default).
namespace Syncfusion.Maui.Core
{
    public enum TextInputLayoutContainerType
    {
        Outlined,
    }
}
