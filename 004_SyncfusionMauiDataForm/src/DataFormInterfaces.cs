using System.Collections.Generic;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// A custom editor registered through <see cref="SfDataForm.RegisterEditor(string, IDataFormEditor)"/>.
    /// </summary>
    public interface IDataFormEditor
    {
        /// <summary>Creates the view that edits the item.</summary>
        View CreateEditorView(DataFormItem dataFormItem);

        /// <summary>Shows the item's current value in the view.</summary>
        void UpdateEditorView(DataFormItem dataFormItem, View view);

        /// <summary>Validates the value shown in the view.</summary>
        bool ValidateValue(DataFormItem dataFormItem, View view);

        /// <summary>Writes the value shown in the view into the item.</summary>
        void CommitValue(DataFormItem dataFormItem, View view);
    }

    /// <summary>
    /// Supplies the items source of list items by property name.
    /// </summary>
    public interface IDataFormSourceProvider
    {
        /// <summary>Returns the items source for the named property.</summary>
        object GetSource(string sourceName);
    }

    /// <summary>
    /// What the data form needs from every editor (built in or custom).
    /// </summary>
    internal interface IDataFormEditorBase : IDataFormEditor
    {
        void InitializeView(DataFormItem dataFormItem, View view);

        void UpdateReadOnly(DataFormItem dataFormItem);

        void UnWireEvents(View view);
    }

    /// <summary>
    /// The data form as seen by its items.
    /// </summary>
    internal interface IDataFormInfo
    {
        void UpdateLayout();

        object DataObject { get; }

        DataFormItemManager ItemManager { get; }

        bool AutoGenerateItems { get; }
    }

    /// <summary>
    /// The data form as seen by its editors and views.
    /// </summary>
    internal interface IDataFormItemInfo
    {
        List<DataFormItemView> DataFormItemsView { get; }

        List<DataFormItemTextInputLayout> TextInputLayoutsView { get; }

        GenerateDataFormItemEventArgs RaiseGenerateDataFormItemEvent(GenerateDataFormItemEventArgs args);

        bool CanRaiseValidatePropertyEvent();

        DataFormValidatePropertyEventArgs RaiseValidatePropertyEvent(DataFormValidatePropertyEventArgs e);

        void RemoveLayoutChildren(View itemView);

        void ExpandCollapseGroup(DataFormGroupItem groupItem);

        void UpdateScrollOnKeyDown(IDataFormItemView nextEditorView);

        DataFormCommitMode CommitMode { get; }

        DataFormValidationMode ValidationMode { get; }

        object DataObject { get; }
    }

    /// <summary>
    /// A view in the data form layout that shows one item or group header.
    /// </summary>
    internal interface IDataFormItemView
    {
        DataFormViewItem DataFormItemBase { get; }
    }

    interface IFastReflectionCache<TKey, TValue>
    {
        TValue Get(TKey key);

        void ClearCache();
    }

    interface IPropertyAccessor
    {
        object GetValue(object instance);

        void SetValue(object instance, object value);
    }

    interface IMethodInvoker
    {
        object Invoke(object instance, params object[] parameters);
    }
}
