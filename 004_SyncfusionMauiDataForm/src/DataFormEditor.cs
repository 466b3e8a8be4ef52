/*
 * Turns data form items into editor views and moves values between the views and the items.
 * DataFormEditor<TView> maps the untyped IDataFormEditor and IDataFormEditorBase calls onto typed
 * abstract members by casting each View to TView. The Entry-based text editor and the
 * SfComboBox-based combo box editor fill in those members, and the autocomplete editor reuses the
 * combo box editor with another view. Each built-in editor remembers the item from
 * CreateEditorView and fills its view in InitializeView. On focus loss or selection change it
 * validates unless validation is manual, then commits a valid value unless commit is manual.
 * DataFormCustomEditor forwards to a caller's editor.
 */
using System.Collections;
using System.Globalization;
using System.Linq;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Base of the built-in editors: creates, fills, validates and commits one kind of view.
    /// </summary>
    internal abstract class DataFormEditor<TView> : IDataFormEditorBase where TView : View
    {
        /// <summary>
        /// ValidationMode and CommitMode are read from this object each time an event fires, so
        /// later changes to them take effect without rebuilding the editor.
        /// </summary>
        internal DataFormEditor(IDataFormItemInfo dataFormInfo)
        {
            this.DataFormInfo = dataFormInfo;
        }

        internal IDataFormItemInfo DataFormInfo { get; }

        internal abstract TView OnCreateEditorView(DataFormItem dataFormItem);

        internal abstract void OnInitializeView(DataFormItem dataFormItem, TView view);

        internal abstract void OnCommitValue(DataFormItem dataFormItem, TView view);

        internal abstract void OnUnWireEvents(TView view);

        internal abstract bool OnValidateValue(DataFormItem dataFormItem, TView view);

        internal abstract void OnUpdateEditorView(DataFormItem dataFormItem, TView view);

        internal abstract void OnUpdateEditorReadyOnly(DataFormItem dataFormItem);

        /// <summary>
        /// Each explicit member casts the incoming View to TView, so passing a view of another type
        /// throws InvalidCastException.
        /// </summary>
        View IDataFormEditor.CreateEditorView(DataFormItem dataFormItem) => this.OnCreateEditorView(dataFormItem);

        void IDataFormEditorBase.InitializeView(DataFormItem dataFormItem, View view) => this.OnInitializeView(dataFormItem, (TView)view);

        void IDataFormEditor.UpdateEditorView(DataFormItem dataFormItem, View view) => this.OnUpdateEditorView(dataFormItem, (TView)view);

        bool IDataFormEditor.ValidateValue(DataFormItem dataFormItem, View view) => this.OnValidateValue(dataFormItem, (TView)view);

        void IDataFormEditor.CommitValue(DataFormItem dataFormItem, View view) => this.OnCommitValue(dataFormItem, (TView)view);

        void IDataFormEditorBase.UpdateReadOnly(DataFormItem dataFormItem) => this.OnUpdateEditorReadyOnly(dataFormItem);

        void IDataFormEditorBase.UnWireEvents(View view) => this.OnUnWireEvents((TView)view);
    }

    /// <summary>
    /// The plain text editor, used for every item type without an editor of its own: the value is
    /// shown as text and the typed text is converted to the property type.
    /// </summary>
    internal class DataFormTextEditor : DataFormEditor<Entry>
    {
        /// <summary>
        /// Holds the item from the most recent OnCreateEditorView call. The Unfocused handler
        /// validates and commits against this field, not against an item passed to it.
        /// </summary>
        private DataFormItem dataFormItem;

        internal DataFormTextEditor(IDataFormItemInfo dataFormInfo) : base(dataFormInfo)
        {
        }

        internal override Entry OnCreateEditorView(DataFormItem dataFormItem)
        {
            this.dataFormItem = dataFormItem;
            // IsPassword is true only for the Password editor type. The keyboard comes from a
            // DataFormTextEditorItem, and every other item type gets Keyboard.Default.
            return new Entry
            {
                IsPassword = dataFormItem.EditorType == DataFormEditorType.Password,
                Keyboard = (dataFormItem as DataFormTextEditorItem)?.Keyboard ?? Keyboard.Default,
            };
        }

        internal override void OnInitializeView(DataFormItem dataFormItem, Entry view)
        {
            OnUpdateEditorView(dataFormItem, view);
            // The enabled state is set only once the item's DataFormEditorView has been assigned,
            // and is left unchanged while it is null.
            OnUpdateEditorReadyOnly(dataFormItem);
            var editorTextStyle = DataFormViewHelper.GetEditorTextStyle(dataFormItem);
            view.TextColor = editorTextStyle.TextColor;
            view.FontSize = editorTextStyle.FontSize;
            view.FontFamily = editorTextStyle.FontFamily;
            view.FontAttributes = editorTextStyle.FontAttributes;
            view.HeightRequest = DataFormViewHelper.GetEditorHeight(dataFormItem);
            // Attached once per initialization and removed in OnUnWireEvents. The two calls must
            // stay paired.
            view.Unfocused += OnUnfocused;
            DataFormViewHelper.OnInitializeDataEditor(dataFormItem, view);
        }

        internal override void OnCommitValue(DataFormItem dataFormItem, Entry view)
        {
            // The raw Entry text goes through DataFormViewHelper.GetPropertyValue before being
            // handed to the item's SetValue.
            dataFormItem.SetValue(DataFormViewHelper.GetPropertyValue(dataFormItem, view.Text));
        }

        internal override void OnUnWireEvents(Entry view)
        {
            view.Unfocused -= OnUnfocused;
        }

        internal override bool OnValidateValue(DataFormItem dataFormItem, Entry view)
        {
            // The raw text is validated, not the converted property value.
            return DataFormViewHelper.ValidateView(dataFormItem, view.Text, DataFormInfo);
        }

        internal override void OnUpdateEditorView(DataFormItem dataFormItem, Entry view)
        {
            var value = dataFormItem.GetValue();
            // The converter runs only when a PropertyInfo is also present. It converts to string
            // under the current UI culture.
            if (dataFormItem.Converter != null && dataFormItem.PropertyInfo != null)
            {
                value = dataFormItem.Converter.Convert(value, typeof(string), null, CultureInfo.CurrentUICulture);
            }

            var culture = DataFormViewHelper.GetCulture(dataFormItem);
            // A DateTime on a DataFormDateItem is formatted with that item's Format. Anything else
            // goes through Convert.ToString with the item's culture, so 3.5 under a culture with a
            // comma separator shows "3,5", and a null value shows an empty string.
            view.Text = value is DateTime date && dataFormItem is DataFormDateItem dateItem ? date.ToString(dateItem.Format, culture) : Convert.ToString(value, culture);
        }

        internal override void OnUpdateEditorReadyOnly(DataFormItem dataFormItem)
        {
            if (dataFormItem.DataFormEditorView != null)
            {
                dataFormItem.DataFormEditorView.IsEnabled = !DataFormViewHelper.GetItemReadOnly(dataFormItem);
            }
        }

        private void OnUnfocused(object sender, FocusEventArgs e)
        {
            // Nothing happens until this editor has created a view, or when the sender is not an
            // Entry.
            if (dataFormItem == null || sender is not Entry view)
            {
                return;
            }

            // Manual validation counts as valid, so commit can still run. With LostFocus
            // validation and Manual commit, the value is validated but not written.
            var isValid = DataFormInfo.ValidationMode == DataFormValidationMode.Manual || OnValidateValue(dataFormItem, view);
            if (isValid && DataFormInfo.CommitMode != DataFormCommitMode.Manual)
            {
                OnCommitValue(dataFormItem, view);
            }
        }
    }

    /// <summary>
    /// Editor of combo box items: an <see cref="SfComboBox"/> over the item's ItemsSource.
    /// </summary>
    internal class DataFormComboBoxEditor : DataFormEditor<SfComboBox>
    {
        private DataFormItem dataFormItem;

        internal DataFormComboBoxEditor(IDataFormItemInfo dataFormInfo) : base(dataFormInfo)
        {
        }

        internal override SfComboBox OnCreateEditorView(DataFormItem dataFormItem)
        {
            this.dataFormItem = dataFormItem;
            return new SfComboBox();
        }

        internal override void OnInitializeView(DataFormItem dataFormItem, SfComboBox view)
        {
            if (dataFormItem is DataFormListItem listItem)
            {
                view.DisplayMemberPath = listItem.DisplayMemberPath;
                // ItemsSource is set only for DataFormListItem. The as-cast leaves it null when
                // the source is not enumerable.
                view.ItemsSource = listItem.ItemsSource as IEnumerable;
            }

            view.HeightRequest = DataFormViewHelper.GetEditorHeight(dataFormItem);
            // This runs after ItemsSource is assigned so the current value can be found. The
            // handler is attached afterwards, so the initial selection does not trigger
            // validate-and-commit.
            OnUpdateEditorView(dataFormItem, view);
            OnUpdateEditorReadyOnly(dataFormItem);
            view.SelectionChanged += OnSelectionChanged;
            DataFormViewHelper.OnInitializeDataEditor(dataFormItem, view);
        }

        internal override void OnCommitValue(DataFormItem dataFormItem, SfComboBox view)
        {
            dataFormItem.SetValue(DataFormViewHelper.GetPropertyValue(dataFormItem, GetViewValue(dataFormItem, view)));
        }

        internal override void OnUnWireEvents(SfComboBox view)
        {
            view.SelectionChanged -= OnSelectionChanged;
        }

        internal override bool OnValidateValue(DataFormItem dataFormItem, SfComboBox view)
        {
            return DataFormViewHelper.ValidateView(dataFormItem, GetViewValue(dataFormItem, view), DataFormInfo);
        }

        internal override void OnUpdateEditorView(DataFormItem dataFormItem, SfComboBox view)
        {
            var value = dataFormItem.GetValue();
            if (dataFormItem.Converter != null && dataFormItem.PropertyInfo != null)
            {
                // Unlike the text editor, the converter here targets the property type, because
                // the result is matched against source items rather than shown as text.
                value = dataFormItem.Converter.Convert(value, dataFormItem.PropertyInfo.PropertyType, null, CultureInfo.CurrentUICulture);
            }

            var path = (dataFormItem as DataFormListItem)?.SelectedValuePath;
            // Selects the first source item whose value at SelectedValuePath equals the item
            // value. For example, with path "Id" and value 2, the item with Id 2 is chosen. No
            // match, or a null ItemsSource, leaves SelectedItem null.
            view.SelectedItem = view.ItemsSource?.Cast<object>().FirstOrDefault(source => Equals(DataFormViewHelper.GetPathValue(source, path), value));
        }

        internal override void OnUpdateEditorReadyOnly(DataFormItem dataFormItem)
        {
            if (dataFormItem.DataFormEditorView != null)
            {
                dataFormItem.DataFormEditorView.IsEnabled = !DataFormViewHelper.GetItemReadOnly(dataFormItem);
            }
        }

        /// <summary>
        /// Shows a new items source and selects the item's value in it again.
        /// </summary>
        internal void RefreshItemSource(SfComboBox view, IEnumerable itemsSource)
        {
            // The handler is detached while the source is swapped and the selection restored, so
            // these changes do not validate or commit. It is reattached after.
            OnUnWireEvents(view);
            view.ItemsSource = itemsSource;
            if (dataFormItem != null)
            {
                OnUpdateEditorView(dataFormItem, view);
            }

            view.SelectionChanged += OnSelectionChanged;
        }

        private static object GetViewValue(DataFormItem dataFormItem, SfComboBox view)
        {
            return DataFormViewHelper.GetPathValue(view.SelectedItem, (dataFormItem as DataFormListItem)?.SelectedValuePath);
        }

        private void OnSelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
        {
            if (dataFormItem == null || sender is not SfComboBox view)
            {
                return;
            }

            // Same rule as the text editor, but it fires on every selection change instead of on
            // focus loss.
            var isValid = DataFormInfo.ValidationMode == DataFormValidationMode.Manual || OnValidateValue(dataFormItem, view);
            if (isValid && DataFormInfo.CommitMode != DataFormCommitMode.Manual)
            {
                OnCommitValue(dataFormItem, view);
            }
        }
    }

    /// <summary>
    /// Editor of autocomplete items: the combo box editor with an <see cref="SfAutocomplete"/>.
    /// </summary>
    internal class DataFormAutoCompleteEditor : DataFormComboBoxEditor
    {
        internal DataFormAutoCompleteEditor(IDataFormItemInfo dataFormInfo) : base(dataFormInfo)
        {
        }

        internal override SfComboBox OnCreateEditorView(DataFormItem dataFormItem)
        {
            // The base call only records the item, and its SfComboBox is discarded. Returning
            // SfAutocomplete as SfComboBox requires that it derives from SfComboBox.
            base.OnCreateEditorView(dataFormItem);
            return new SfAutocomplete();
        }
    }

    /// <summary>
    /// Runs a caller's <see cref="IDataFormEditor"/> as a data form editor.
    /// </summary>
    internal class DataFormCustomEditor : IDataFormEditorBase
    {
        private readonly IDataFormEditor editor;

        internal DataFormCustomEditor(IDataFormEditor editor)
        {
            this.editor = editor;
        }

        public View CreateEditorView(DataFormItem dataFormItem) => editor.CreateEditorView(dataFormItem);

        public void UpdateEditorView(DataFormItem dataFormItem, View view) => editor.UpdateEditorView(dataFormItem, view);

        public bool ValidateValue(DataFormItem dataFormItem, View view)
        {
            // The custom editor's answer is stored on the item's IsValid before being returned, so
            // the item keeps the last result.
            dataFormItem.IsValid = editor.ValidateValue(dataFormItem, view);
            return dataFormItem.IsValid.Value;
        }

        public void CommitValue(DataFormItem dataFormItem, View view) => editor.CommitValue(dataFormItem, view);

        public void InitializeView(DataFormItem dataFormItem, View view)
        {
            // CreateEditorView is not called here. Initialization fills the view, sets the enabled
            // state, then notifies the helper.
            editor.UpdateEditorView(dataFormItem, view);
            UpdateReadOnly(dataFormItem);
            DataFormViewHelper.OnInitializeDataEditor(dataFormItem, view);
        }

        public void UpdateReadOnly(DataFormItem dataFormItem)
        {
            // The editor is enabled exactly when the item is not read-only.
            dataFormItem.DataFormEditorView.IsEnabled = !DataFormViewHelper.GetItemReadOnly(dataFormItem);
        }

        /// <summary>
        /// Empty because this wrapper attaches no handlers of its own.
        /// </summary>
        public void UnWireEvents(View view)
        {
        }
    }
}
