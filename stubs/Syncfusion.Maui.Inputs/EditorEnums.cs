// Stand-in for the Syncfusion.Maui.Inputs enums that SfDataForm's masked and numeric items name as
// their defaults.
namespace Syncfusion.Maui.Inputs
{
    public enum MaskedEditorMaskType
    {
        Simple,
    }

    public enum MaskedEditorMaskFormat
    {
        IncludePromptAndLiterals,
    }

    public enum MaskedEditorClearButtonVisibility
    {
        Never,
    }

    public enum NumericEditorUpDownPlacementMode
    {
        Hidden,
    }
}
