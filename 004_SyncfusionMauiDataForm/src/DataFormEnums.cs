namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Specifies the editor that shows a data form item.
    /// </summary>
    public enum DataFormEditorType
    {
        Text,
        MultilineText,
        Password,
        Numeric,
        MaskedText,
        Date,
        Time,
        CheckBox,
        Switch,
        Picker,
        ComboBox,
        AutoComplete,
        RadioGroup,
        Custom,
    }

    /// <summary>
    /// Specifies where the label of an item is placed.
    /// </summary>
    public enum DataFormLabelPosition
    {
        Left,
        Top,
    }

    /// <summary>
    /// Specifies when an editor value is written into the data object.
    /// </summary>
    public enum DataFormCommitMode
    {
        LostFocus,
        Manual,
    }

    /// <summary>
    /// Specifies when an editor value is validated.
    /// </summary>
    public enum DataFormValidationMode
    {
        LostFocus,
        Manual,
    }

    /// <summary>
    /// Specifies how the items are laid out.
    /// </summary>
    public enum DataFormLayoutType
    {
        Default,
        TextInputLayout,
    }

    /// <summary>
    /// Specifies how typed text finds items in combo box and autocomplete items.
    /// </summary>
    public enum DataFormTextSearchMode
    {
        Contains,
    }

    /// <summary>
    /// Specifies the unit of a <see cref="DataFormItemLength"/>.
    /// </summary>
    public enum DataFormItemLengthUnitType
    {
        Absolute,
        Star,
    }
}
