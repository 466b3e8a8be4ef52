/*
 * Turns a data object, or the form's own Items, into data form items, then builds one editor and
 * one item view per item. Automatic generation reads each public property's attributes to pick an
 * editor type, label, read-only state, layout options, converter and list source. Registrations by
 * property name or type override the automatic choice. GenerateDataFormItems must run before
 * GenerateEditorViews, and ClearDataFormItemsViews must empty the view lists before they are
 * rebuilt, because GenerateEditorViews only appends to them. In manual mode, any change to the
 * Items collection tears down and rebuilds every view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Generates the items of a data form from its data object, creates their editors and item views,
    /// and keeps the registered editors.
    /// </summary>
    internal class DataFormItemsManager
    {
        private readonly SfDataForm dataForm;

        /// <summary>
        /// Built-in editor types keyed by property name. The key is compared case-sensitively, and
        /// a later registration for the same name replaces the earlier one.
        /// </summary>
        private readonly Dictionary<string, DataFormEditorType> propertyEditors = new Dictionary<string, DataFormEditorType>();

        /// <summary>
        /// Built-in editor types keyed by the exact property type, so registering int does not
        /// cover int?.
        /// </summary>
        private readonly Dictionary<Type, DataFormEditorType> typeEditors = new Dictionary<Type, DataFormEditorType>();

        /// <summary>
        /// Custom editors keyed by property name. Both GetEditorType and CreateEditor look here
        /// before anything else.
        /// </summary>
        private readonly Dictionary<string, IDataFormEditor> customEditors = new Dictionary<string, IDataFormEditor>();

        internal DataFormItemsManager(SfDataForm dataForm)
        {
            this.dataForm = dataForm;
        }

        internal List<DataFormItemView> DataFormItemsView { get; private set; }

        internal List<DataFormItemTextInputLayout> TextInputLayoutsView { get; private set; }

        internal void RegisterPropertyEditor(string propertyName, DataFormEditorType editor)
        {
            propertyEditors[propertyName] = editor;
        }

        internal void RegisterTypeEditor(Type type, DataFormEditorType editor)
        {
            typeEditors[type] = editor;
        }

        internal void RegisterCustomEditor(string propertyName, IDataFormEditor editor)
        {
            customEditors[propertyName] = editor;
        }

        /// <summary>
        /// Returns the form's own items when they are defined by hand; otherwise one item per public
        /// property of the data object, in Display order, with Display group names collected into groups.
        /// </summary>
        internal ObservableCollection<DataFormViewItem> GenerateDataFormItems(object dataObject)
        {
            // Manual mode: the form's own collection is returned, not a copy, so later edits to it
            // reach OnDataFormItemsCollectionChanged.
            if (!dataForm.AutoGenerateItems)
            {
                var items = dataForm.Items ?? new ObservableCollection<DataFormViewItem>();
                // Unsubscribing first keeps repeated calls from attaching the handler twice to the
                // same collection.
                UnWireDateFormItemsCollectionChanged(items);
                WireDateFormItemsCollectionChanged(items);
                foreach (var item in items)
                {
                    InitializeManualItem(item, dataObject);
                }

                return items;
            }

            // With automatic generation, a null data object yields an empty collection rather than
            // an exception.
            var result = new ObservableCollection<DataFormViewItem>();
            if (dataObject == null)
            {
                return result;
            }

            var groups = new Dictionary<string, DataFormGroupItem>();
            // Indexers are excluded. Properties without a Display Order sort as int.MaxValue and
            // so come last; OrderBy is stable, so ties keep the order returned by reflection.
            var properties = dataObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.CanRead && property.GetIndexParameters().Length == 0)
                .OrderBy(property => property.GetCustomAttribute<DisplayAttribute>()?.GetOrder() ?? int.MaxValue);
            foreach (var property in properties)
            {
                var item = CreateDataFormItem(property);
                if (item == null)
                {
                    continue;
                }

                var groupName = property.GetCustomAttribute<DisplayAttribute>()?.GetGroupName();
                DataFormGroupItem group = null;
                // The group is created the first time its name appears, before the event is
                // raised, so a handler can see and change it even if it later cancels the item.
                if (!string.IsNullOrEmpty(groupName) && !groups.TryGetValue(groupName, out group))
                {
                    group = groups[groupName] = new DataFormGroupItem { Name = groupName, DataFormInfo = dataForm };
                }

                // The event may cancel the item or change its DataFormItem; only the original item
                // object is added to the result below.
                var args = ((IDataFormItemInfo)dataForm).RaiseGenerateDataFormItemEvent(new GenerateDataFormItemEventArgs { DataFormItem = item, DataFormGroupItem = group });
                if (args.Cancel)
                {
                    continue;
                }

                if (group == null)
                {
                    result.Add(item);
                }
                else
                {
                    // A group enters the result only when its first accepted item arrives, so a
                    // group whose items were all cancelled never appears. For example, A in group
                    // G, then B with no group, then C in group G gives [G{A, C}, B].
                    if (group.Items.Count == 0)
                    {
                        result.Add(group);
                    }

                    group.Items.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the editor and the item view of every item.
        /// </summary>
        internal void GenerateEditorViews(ObservableCollection<DataFormViewItem> items)
        {
            // The lists are created once and then appended to; callers clear them first when they
            // rebuild.
            DataFormItemsView ??= new List<DataFormItemView>();
            TextInputLayoutsView ??= new List<DataFormItemTextInputLayout>();
            foreach (var viewItem in items)
            {
                if (viewItem is DataFormGroupItem group)
                {
                    // Hand-made groups may lack the form reference or a header view; ones already
                    // set are kept.
                    group.DataFormInfo ??= dataForm;
                    group.HeaderView ??= new DataFormGroupHeaderView(group, dataForm);
                    foreach (var item in group.Items)
                    {
                        CreateItemView(item, group);
                    }
                }
                else if (viewItem is DataFormItem item)
                {
                    CreateItemView(item, null);
                }
            }
        }

        internal void ClearDataFormItemsViews()
        {
            if (DataFormItemsView == null)
            {
                return;
            }

            var info = (IDataFormItemInfo)dataForm;
            foreach (var itemView in DataFormItemsView)
            {
                // Editor events are unwired before the view leaves the layout, so a removed editor
                // no longer writes into its item.
                itemView.DataFormItem.DataFormEditorBase?.UnWireEvents(itemView.DataFormItem.DataFormEditorView);
                info.RemoveLayoutChildren(itemView);
            }

            // Only group headers reachable through dataForm.Items are removed here; a null Items
            // is treated as empty.
            foreach (var group in dataForm.Items?.OfType<DataFormGroupItem>() ?? Enumerable.Empty<DataFormGroupItem>())
            {
                if (group.HeaderView != null)
                {
                    info.RemoveLayoutChildren(group.HeaderView);
                }
            }

            // Text input layouts are also in DataFormItemsView, so both lists are emptied
            // together.
            DataFormItemsView.Clear();
            TextInputLayoutsView?.Clear();
        }

        internal void WireDateFormItemsCollectionChanged(INotifyCollectionChanged items)
        {
            items.CollectionChanged += OnDataFormItemsCollectionChanged;
        }

        internal void UnWireDateFormItemsCollectionChanged(INotifyCollectionChanged items)
        {
            items.CollectionChanged -= OnDataFormItemsCollectionChanged;
        }

        internal void UpdateDataFormReadOnly()
        {
            // Before any views exist the list is null, which is treated as an empty list.
            foreach (var itemView in DataFormItemsView ?? new List<DataFormItemView>())
            {
                itemView.DataFormItem.DataFormEditorBase?.UpdateReadOnly(itemView.DataFormItem);
            }
        }

        internal void UpdateItemDefaultLayoutSetting()
        {
            foreach (var itemView in DataFormItemsView ?? new List<DataFormItemView>())
            {
                itemView.InvalidateView();
            }

            ((IDataFormInfo)dataForm).UpdateLayout();
        }

        internal void ExpandGroup(DataFormGroupItem groupItem)
        {
            // Same steps as CollapseGroup: the header is measured again and the form lays out its
            // children again.
            groupItem.HeaderView?.InvalidateMeasure();
            ((IDataFormInfo)dataForm).UpdateLayout();
        }

        internal void CollapseGroup(DataFormGroupItem groupItem)
        {
            groupItem.HeaderView?.InvalidateMeasure();
            ((IDataFormInfo)dataForm).UpdateLayout();
        }

        /// <summary>
        /// Hand-made items get the form and, when the data object has their field, its property.
        /// </summary>
        private void InitializeManualItem(DataFormViewItem viewItem, object dataObject)
        {
            viewItem.DataFormInfo = dataForm;
            // A group contributes its items and a single DataFormItem contributes itself; any
            // other view item contributes nothing.
            var items = viewItem is DataFormGroupItem group ? group.Items : Enumerable.Repeat(viewItem, 1).OfType<DataFormItem>();
            foreach (var item in items)
            {
                item.DataFormInfo = dataForm;
                // A PropertyInfo that is already set is kept, so only new or unresolved items are
                // looked up again.
                if (item.PropertyInfo == null && dataObject != null && !string.IsNullOrEmpty(item.FieldName))
                {
                    item.PropertyInfo = GetPathProperty(dataObject.GetType(), item.FieldName);
                }
            }
        }

        /// <summary>
        /// Finds the property at the end of a path such as "Address.City" or "Phones[0]".
        /// </summary>
        private static PropertyInfo GetPathProperty(Type type, string path)
        {
            PropertyInfo property = null;
            // Each dotted segment moves `type` to the type of the property just found; an empty
            // result at any step ends the walk with null.
            foreach (var segment in path.Split('.'))
            {
                var bracket = segment.IndexOf('[');
                // The bracket part is cut off, so the index value inside it is never read here and
                // only the first bracket counts.
                property = type?.GetRuntimeProperty(bracket < 0 ? segment : segment.Substring(0, bracket));
                if (property == null)
                {
                    return null;
                }

                type = property.PropertyType;
                if (bracket >= 0)
                {
                    // For an array the element type is carried on but no property is kept, so a
                    // path ending in "Names[0]" on an array returns null. For a list, "Phones[0]"
                    // returns the list's Item indexer.
                    property = type.IsArray ? null : type.GetProperties().FirstOrDefault(indexer => indexer.Name == "Item");
                    type = type.IsArray ? type.GetElementType() : property?.PropertyType;
                }
            }

            return property;
        }

        private DataFormItem CreateDataFormItem(PropertyInfo property)
        {
            var display = property.GetCustomAttribute<DisplayAttribute>();
            // GetAutoGenerateField returns null when the attribute leaves it unset, and such
            // properties are still generated.
            if (display?.GetAutoGenerateField() == false)
            {
                return null;
            }

            var editorType = GetEditorType(property);
            if (editorType == null)
            {
                return null;
            }

            var item = CreateItem(editorType.Value);
            item.FieldName = property.Name;
            item.PropertyInfo = property;
            item.DataFormInfo = dataForm;
            item.LabelText = display?.GetName() ?? property.Name;
            // The item is read-only when there is no setter, when Editable sets AllowEdit to
            // false, or when ReadOnly is true; any one of these is enough.
            item.IsReadOnly = !property.CanWrite || property.GetCustomAttribute<EditableAttribute>()?.AllowEdit == false || property.GetCustomAttribute<ReadOnlyAttribute>()?.IsReadOnly == true;
            var options = property.GetCustomAttribute<DataFormDisplayOptionsAttribute>();
            if (options != null)
            {
                item.RowSpan = options.RowSpan;
                item.ColumnSpan = options.ColumnSpan;
                item.ShowLabel = options.ShowLabel;
                item.ValidMessage = options.ValidMessage ?? string.Empty;
                item.RowOrder = options.RowOrder;
                item.ItemsOrderInRow = options.ItemsOrderInRow;
            }

            // The converter type needs a parameterless constructor for Activator. If it does not
            // implement IValueConverter, the `as` cast leaves Converter null.
            var converterType = property.GetCustomAttribute<DataFormValueConverterAttribute>()?.ConverterType;
            if (converterType != null)
            {
                item.Converter = Activator.CreateInstance(converterType) as IValueConverter;
            }

            if (item is DataFormListItem listItem)
            {
                // For a nullable enum the underlying enum gives the values. Any other type asks
                // the provider by property name, and the source stays null when no provider is
                // set.
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                listItem.ItemsSource = type.IsEnum ? Enum.GetValues(type) : dataForm.ItemsSourceProvider?.GetSource(property.Name);
            }

            return item;
        }

        /// <summary>
        /// A registered editor first (by property name, then by type), then the DataType attribute, then the property type.
        /// </summary>
        private DataFormEditorType? GetEditorType(PropertyInfo property)
        {
            // A custom editor wins over every other rule, including a built-in registration for
            // the same name.
            if (customEditors.ContainsKey(property.Name))
            {
                return DataFormEditorType.Custom;
            }

            // The name registration is checked first, and the type registration only when the name
            // has none.
            if (propertyEditors.TryGetValue(property.Name, out var editorType) || typeEditors.TryGetValue(property.PropertyType, out editorType))
            {
                return editorType;
            }

            // Only these four DataType values choose an editor; any other value, or no attribute,
            // falls through to the property type.
            switch (property.GetCustomAttribute<DataTypeAttribute>()?.DataType)
            {
                case DataType.Password:
                    return DataFormEditorType.Password;
                case DataType.MultilineText:
                    return DataFormEditorType.MultilineText;
                case DataType.Date:
                    return DataFormEditorType.Date;
                case DataType.Time:
                    return DataFormEditorType.Time;
            }

            // Nullable types are judged by their underlying type, so int? maps like int to
            // Numeric.
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (type == typeof(bool))
            {
                return DataFormEditorType.Switch;
            }

            if (type.IsEnum)
            {
                return DataFormEditorType.Picker;
            }

            if (type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(DateOnly))
            {
                return DataFormEditorType.Date;
            }

            if (type == typeof(TimeSpan) || type == typeof(TimeOnly))
            {
                return DataFormEditorType.Time;
            }

            if (type == typeof(string) || type == typeof(char))
            {
                return DataFormEditorType.Text;
            }

            // bool and char are handled above, so the remaining primitive types and decimal become
            // Numeric. Any other type, such as a class or Guid, returns null and the property is
            // skipped.
            return type.IsPrimitive || type == typeof(decimal) ? DataFormEditorType.Numeric : null;
        }

        private static DataFormItem CreateItem(DataFormEditorType editorType)
        {
            DataFormItem item = editorType switch
            {
                DataFormEditorType.Numeric => new DataFormNumericItem(),
                DataFormEditorType.MaskedText => new DataFormMaskedTextItem(),
                DataFormEditorType.Date => new DataFormDateItem(),
                DataFormEditorType.Time => new DataFormTimeItem(),
                DataFormEditorType.CheckBox => new DataFormCheckBoxItem(),
                DataFormEditorType.Switch => new DataFormSwitchItem(),
                DataFormEditorType.Picker => new DataFormPickerItem(),
                DataFormEditorType.ComboBox => new DataFormComboBoxItem(),
                DataFormEditorType.AutoComplete => new DataFormAutoCompleteItem(),
                DataFormEditorType.RadioGroup => new DataFormRadioGroupItem(),
                DataFormEditorType.Custom => new DataFormCustomItem(),
                _ => new DataFormTextItem(),
            };
            // Text, Password and MultilineText all create a DataFormTextItem; this line replaces
            // the Text set by its constructor, so a Password item keeps Password.
            item.EditorType = editorType;
            return item;
        }

        private IDataFormEditorBase CreateEditor(DataFormItem dataFormItem)
        {
            // The null check is needed because a Dictionary throws on a null key. A custom editor
            // is found by FieldName, not by EditorType.
            if (dataFormItem.FieldName != null && customEditors.TryGetValue(dataFormItem.FieldName, out var customEditor))
            {
                return new DataFormCustomEditor(customEditor);
            }

            // Every other editor type, including Numeric, Date and Time, gets a
            // DataFormTextEditor.
            return dataFormItem.EditorType switch
            {
                DataFormEditorType.Switch => new DataFormSwitchEditor(dataForm),
                DataFormEditorType.Picker => new DataFormPickerEditor(dataForm),
                DataFormEditorType.RadioGroup => new DataFormRadioGroupEditor(dataForm),
                DataFormEditorType.ComboBox => new DataFormComboBoxEditor(dataForm),
                DataFormEditorType.AutoComplete => new DataFormAutoCompleteEditor(dataForm),
                _ => new DataFormTextEditor(dataForm),
            };
        }

        /// <summary>
        /// One editor per item, so editor events always commit into their own item.
        /// </summary>
        private void CreateItemView(DataFormItem dataFormItem, DataFormGroupItem groupItem)
        {
            dataFormItem.DataFormInfo ??= dataForm;
            var editor = CreateEditor(dataFormItem);
            dataFormItem.DataFormEditorBase = editor;
            dataFormItem.DataFormEditorView = editor.CreateEditorView(dataFormItem);
            // InitializeView runs after the view is stored on the item, so the editor can read the
            // item's view during setup.
            editor.InitializeView(dataFormItem, dataFormItem.DataFormEditorView);
            // In a text input layout the view goes into both lists, so TextInputLayoutsView is a
            // subset of DataFormItemsView.
            if (dataForm.LayoutType == DataFormLayoutType.TextInputLayout)
            {
                var textInputLayout = new DataFormItemTextInputLayout(dataFormItem, groupItem, dataForm);
                TextInputLayoutsView.Add(textInputLayout);
                DataFormItemsView.Add(textInputLayout);
            }
            else
            {
                DataFormItemsView.Add(new DataFormItemView(dataFormItem, groupItem, dataForm));
            }
        }

        private void OnDataFormItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or move rebuilds every view from dataForm.Items rather than applying
            // the change; clearing first stops GenerateEditorViews from appending duplicates.
            ClearDataFormItemsViews();
            foreach (var item in dataForm.Items)
            {
                InitializeManualItem(item, dataForm.DataObject);
            }

            GenerateEditorViews(dataForm.Items);
            ((IDataFormInfo)dataForm).UpdateLayout();
        }
    }
}
