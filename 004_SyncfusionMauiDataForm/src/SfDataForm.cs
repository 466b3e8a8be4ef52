using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// SfdataForm , which allows the user  to collect the data through editors.
    /// </summary>
    public class SfDataForm : SfView, IDataFormItemInfo, IDataFormInfo

    {
        /// <summary>
        /// Identifies the <see cref="DataObjectProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="DataObject"/> bindable property.</value>
        public static readonly BindableProperty DataObjectProperty = BindableProperty.Create(nameof(DataObject), typeof(object), typeof(SfDataForm), null, BindingMode.TwoWay, null, OnDataObjectChanged);

        /// <summary>
        /// Identifies the <see cref="ItemsProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="Items"/> bindable property.</value>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items), typeof(ObservableCollection<DataFormViewItem>), typeof(SfDataForm), null, BindingMode.TwoWay, null, OnDataFormItemsChanged);

        /// <summary>
        /// Identifies the <see cref="ColumnCountProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="ColumnCount"/> bindable property.</value>
        public static readonly BindableProperty ColumnCountProperty = BindableProperty.Create(nameof(ColumnCount), typeof(int), typeof(SfDataForm), defaultValue: 1, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);

        /// <summary>
        /// Identifies the <see cref="AutoGenerateItemsProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="AutoGenerateItems"/> bindable property.</value>
        public static readonly BindableProperty AutoGenerateItemsProperty = BindableProperty.Create(nameof(AutoGenerateItems), typeof(bool), typeof(SfDataForm), true, BindingMode.TwoWay, propertyChanged: null);

        /// <summary>
        /// Identifies the <see cref="IsReadOnlyProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="IsReadOnly"/> bindable property.</value>
        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(SfDataForm), defaultValue: false, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnIsReadOnlyChanged);

        /// <summary>
        /// Identifies the <see cref="CommitModeProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="CommitMode"/> bindable property.</value>
        public static readonly BindableProperty CommitModeProperty = BindableProperty.Create(nameof(CommitMode), typeof(DataFormCommitMode), typeof(SfDataForm), DataFormCommitMode.LostFocus, BindingMode.TwoWay, propertyChanged: null);

        /// <summary>
        /// Identifies the <see cref="ValidationModeProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="ValidationMode"/> bindable property.</value>
        public static readonly BindableProperty ValidationModeProperty = BindableProperty.Create(nameof(ValidationMode), typeof(DataFormValidationMode), typeof(SfDataForm), DataFormValidationMode.LostFocus, BindingMode.TwoWay, propertyChanged: null);

        /// <summary>
        /// Identifies the <see cref="ItemsSourceProviderProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="ItemsSourceProvider"/> bindable property.</value>
        public static readonly BindableProperty ItemsSourceProviderProperty = BindableProperty.Create(nameof(ItemsSourceProvider), typeof(IDataFormSourceProvider), typeof(SfDataForm), null, BindingMode.TwoWay);

        /// <summary>
        /// Identifies the <see cref="EditorTextStyleProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="EditorTextStyle"/> bindable property.</value>
        public static readonly BindableProperty EditorTextStyleProperty = BindableProperty.Create(nameof(EditorTextStyle), typeof(DataFormTextStyle), typeof(SfDataForm), null, BindingMode.TwoWay, defaultValueCreator: (bindable) =>
        {
            return new DataFormTextStyle { TextColor = Color.FromRgba(0d, 0d, 0d, 0.87), FontSize = -1 };
        });

        /// <summary>
        /// Identifies the <see cref="LabelTextStyleProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="LabelTextStyle"/> bindable property.</value>
        public static readonly BindableProperty LabelTextStyleProperty = BindableProperty.Create(nameof(LabelTextStyle), typeof(DataFormTextStyle), typeof(SfDataForm), null, BindingMode.TwoWay, defaultValueCreator: (bindable) =>
        {
            return new DataFormTextStyle { TextColor = Color.FromRgba(0d, 0d, 0d, 0.87), FontSize = -1 };
        });

        /// <summary>
        /// Identifies the <see cref="ErrorLabelTextStyleProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="ErrorLabelTextStyle"/> bindable property.</value>
        public static readonly BindableProperty ErrorLabelTextStyleProperty = BindableProperty.Create(nameof(ErrorLabelTextStyle), typeof(DataFormTextStyle), typeof(SfDataForm), null, BindingMode.TwoWay, defaultValueCreator: (bindable) =>
        {
            return new DataFormTextStyle { TextColor = Color.FromArgb("B00020"), FontSize = 12 };
        });

        /// <summary>
        /// Identifies the <see cref="ValidMessageLabelTextStyleProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="ValidMessageLabelTextStyle"/> bindable property.</value>
        public static readonly BindableProperty ValidMessageLabelTextStyleProperty = BindableProperty.Create(nameof(ValidMessageLabelTextStyle), typeof(DataFormTextStyle), typeof(SfDataForm), null, BindingMode.TwoWay, defaultValueCreator: (bindable) =>
        {
            return new DataFormTextStyle { TextColor = Color.FromArgb("00983F"), FontSize = 12 };
        });

        /// <summary>
        /// Identifies the <see cref="DefaultLayoutSettingsProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="DefaultLayoutSettings"/> bindable property.</value>
        public static readonly BindableProperty DefaultLayoutSettingsProperty = BindableProperty.Create(nameof(DefaultLayoutSettings), typeof(DataFormDefaultLayoutSettings), typeof(SfDataForm), null, BindingMode.TwoWay, null, OnDefaultLayoutSettingsChanged, null, null, defaultValueCreator: (bindable) =>
        {
            return new DataFormDefaultLayoutSettings()
            {
                LabelPosition = DataFormLabelPosition.Left,
                LabelWidth = DataFormViewHelper.GetDefaultLabelWidth(),
                EditorWidth = DataFormViewHelper.GetDefaultEditorWidth()
            };
        });

        /// <summary>
        /// Identifies the <see cref="LayoutTypeProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="LayoutType"/> bindable property.</value>
        public static readonly BindableProperty LayoutTypeProperty = BindableProperty.Create(nameof(LayoutType), typeof(DataFormLayoutType), typeof(SfDataForm), DataFormLayoutType.Default, BindingMode.TwoWay, propertyChanged: null);

        /// <summary>
        /// Identifies the <see cref="TextInputLayoutSettingsProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="TextInputLayoutSettings"/> bindable property.</value>
        public static readonly BindableProperty TextInputLayoutSettingsProperty = BindableProperty.Create(nameof(TextInputLayoutSettings), typeof(TextInputLayoutSettings), typeof(SfDataForm), null, BindingMode.TwoWay, defaultValueCreator: (bindable) =>
        {
            return new TextInputLayoutSettings()
            {
                ContainerType = TextInputLayoutContainerType.Outlined,
                ShowHelperText = true,
            };
        });

        /// <summary>
        /// Identifies the <see cref="ItemManagerProperty"/> bindable property.
        /// </summary>
        /// <value>The identifier for <see cref="ItemManager"/> bindable property.</value>
        public static readonly BindableProperty ItemManagerProperty = BindableProperty.Create(nameof(ItemManager), typeof(DataFormItemManager), typeof(SfDataForm), null, BindingMode.TwoWay);

        DataFormItemsManager? itemManager;
        ScrollView? scrollView;
        DataFormLayout? dataFormLayout;

        /// <summary>
        /// Initializes a new instance of the <see cref="SfDataForm"/> class.
        /// </summary>
        public SfDataForm()
        {
            LicenseHelper.ValidateLicense(this, false);
            this.scrollView = new ScrollView();
            this.InitiaizeDataForm();
            this.MinimumHeightRequest = 300;
            this.MinimumWidthRequest = 300;
        }

        /// <summary>
        /// Occurs when a DataFormItem generated.
        /// </summary>
        public event EventHandler<GenerateDataFormItemEventArgs>? GenerateDataFormItem;

        /// <summary>
        /// Occurs when the property is validating.
        /// </summary>
        public event EventHandler<DataFormValidatePropertyEventArgs>? ValidateProperty;

        /// <summary>
        /// Occurs when the data form is validating.
        /// </summary>
        public event EventHandler<DataFormValidateFormEventArgs>? ValidateForm;

        /// <summary>
        /// Gets or sets the object to handle the data of <see cref="SfDataForm"/>.
        /// </summary>
        /// <value>The object to handle the data of <see cref="SfDataForm"/>.</value>
        /// <example>
        /// # [C# Sample](#tab/tabid-csharp)
        /// <code>sfDataForm.DataObject = new SampleList();</code>
        /// </example>
        public object? DataObject
        {
            get { return this.GetValue(DataObjectProperty); }
            set { this.SetValue(DataObjectProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collection data form items. 
        /// </summary>
        /// <value>It represents the <see cref="SfDataForm"/> collection items.<seealso cref="DataFormViewItem"/></value>
        public ObservableCollection<DataFormViewItem> Items
        {
            get { return (ObservableCollection<DataFormViewItem>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }


        /// <summary>
        /// Gets or sets the maximum column count in dataForm.
        /// </summary>
        /// <value>The maximum column count in the data form.</value>
        /// <example>
        /// # [C# Sample](#tab/tabid-csharp)
        /// <code>sfDataForm.ColumnCount = 2;</code>
        /// </example>
        public int ColumnCount
        {
            get { return (int)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value  that indicates whether the editor should be automatically generated for the data object's properties.
        /// </summary>
        /// <value>
        /// A value indicating whether to enable auto generating the data form editors is enabled.
        /// </value>
        public bool AutoGenerateItems
        {
            get { return (bool)GetValue(AutoGenerateItemsProperty); }
            set { SetValue(AutoGenerateItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all data form editors are read-only or not.
        /// </summary>
        /// <value>
        /// A value indicating whether all data form editors are read-only or not.
        /// </value>
        /// <example>
        /// # [C# Sample](#tab/tabid-csharp)
        /// <code>sfDataForm.IsReadOnly = true;</code>
        /// </example>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text style that defines the appearance of the editors in <see cref="SfDataForm"/>.
        /// </summary>
        /// <value>
        /// A <see cref="DataFormTextStyle"/> that defines the appearance of the editors.
        /// </value>
        /// <example>
        /// # [C# Sample](#tab/tabid-csharp)
        /// <code>sfDataForm.EditorTextStyle= new DataFormTextStyle() { FontSize=14,FontAttributes= FontAttributes.Bold};</code>
        /// </example>
        public DataFormTextStyle EditorTextStyle
        {
            get { return (DataFormTextStyle)GetValue(EditorTextStyleProperty); }
            set { SetValue(EditorTextStyleProperty, value); }
        }


        /// <summary>
        /// Gets or sets the text style that defines the appearance of the labels in <see cref="SfDataForm"/>.
        /// </summary>
        /// <value>
        /// A <see cref="DataFormTextStyle"/> that defines the appearance of the labels.
        /// </value>
        /// <example>
        /// # [C# Sample](#tab/tabid-csharp)
        /// <code>sfDataForm.LabelTextStyle= new DataFormTextStyle() { FontSize=16,FontAttributes= FontAttributes.Italic};</code>
        /// </example>
        public DataFormTextStyle LabelTextStyle
        {
            get { return (DataFormTextStyle)GetValue(LabelTextStyleProperty); }
            set { SetValue(LabelTextStyleProperty, value); }
        }


        /// <summary>
        /// Gets or sets the text style that defines the appearance of the error message label in <see cref="SfDataForm"/>.
        /// </summary>
        /// <value>
        /// A <see cref="DataFormTextStyle"/> that defines the appearance of the error message label.
        /// </value>
        /// <example>
        /// # [C# Sample](#tab/tabid-csharp)
        /// <code>sfDataForm.ErrorLabelTextStyle= new DataFormTextStyle() { FontSize=16,FontAttributes= FontAttributes.Italic};</code>
        /// </example>
        public DataFormTextStyle ErrorLabelTextStyle
        {
            get { return (DataFormTextStyle)GetValue(ErrorLabelTextStyleProperty); }
            set { SetValue(ErrorLabelTextStyleProperty, value); }
        }


        /// <summary>
        /// Gets or sets the text style that defines the appearance of the valid message label in <see cref="SfDataForm"/>.
        /// </summary>
        /// <value>
        /// A <see cref="DataFormTextStyle"/> that defines the appearance of the valid message label.
        /// </value>
        /// <example>
        /// # [C# Sample](#tab/tabid-csharp)
        /// <code>sfDataForm.ValidMessageLabelTextStyle= new DataFormTextStyle() { FontSize=16,FontAttributes= FontAttributes.Italic};</code>
        /// </example>
        public DataFormTextStyle ValidMessageLabelTextStyle
        {
            get { return (DataFormTextStyle)GetValue(ValidMessageLabelTextStyleProperty); }
            set { SetValue(ValidMessageLabelTextStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default layout settings used for data form items.
        /// </summary>
        /// <value>
        ///Settings that defines the labels position, label width and editor width of the data form items. 
        /// </value>
        /// <example>
        /// # [C# Sample](#tab/tabid-csharp)
        /// <code>sfDataForm.DefaultLayoutSettings = new DataFormDefaultLayoutSettings()
        ///  {
        ///      LabelPosition = DataFormLabelPosition.Left,
        ///      LabelWidth = DataFormViewHelper.GetDefaultLabelWidth(),
        ///      EditorWidth = DataFormViewHelper.GetDefaultEditorWidth()
        ///  };
        ///</code>
        /// </example>
        public DataFormDefaultLayoutSettings DefaultLayoutSettings
        {
            get { return (DataFormDefaultLayoutSettings)GetValue(DefaultLayoutSettingsProperty); }
            set { SetValue(DefaultLayoutSettingsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the mode in which the property value should be updated in the source object that the <see cref="SfDataForm"/> is bound to.
        /// </summary>
        /// <value>
        /// One of the <see cref="DataFormCommitMode"/> values.T
        /// he default value  is <see cref="DataFormCommitMode.LostFocus"/>.
        /// </value>
        public DataFormCommitMode CommitMode
        {
            get { return (DataFormCommitMode)this.GetValue(CommitModeProperty); }
            set { this.SetValue(CommitModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the mode in which the property should be validated when its value is committed using <see cref="CommitMode"/>.
        /// </summary>
        /// <value>
        /// One of the <see cref="DataFormValidationMode"/> values.The default value is <see cref="DataFormValidationMode.LostFocus"/>.
        /// </value>
        public DataFormValidationMode ValidationMode
        {
            get { return (DataFormValidationMode)GetValue(ValidationModeProperty); }
            set { SetValue(ValidationModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the item source provider for the editor.
        /// </summary>
        /// <value>
        /// The items source provider for the editor.
        /// </value>
        public IDataFormSourceProvider? ItemsSourceProvider
        {
            get { return (IDataFormSourceProvider?)GetValue(ItemsSourceProviderProperty); }
            set { SetValue(ItemsSourceProviderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data form layout type.
        /// </summary>
        /// <value>The data form type.</value>
        public DataFormLayoutType LayoutType
        {
            get { return (DataFormLayoutType)GetValue(LayoutTypeProperty); }
            set { SetValue(LayoutTypeProperty, value); }
        }

        /// <summary>
        /// Gets the text input layout settings.
        /// </summary>
        /// <value>The text input layout settings.</value>
        public TextInputLayoutSettings TextInputLayoutSettings
        {
            get { return (TextInputLayoutSettings)GetValue(TextInputLayoutSettingsProperty); }
            set { SetValue(TextInputLayoutSettingsProperty, value); }
        }


        /// <summary>
        /// Gets the item manager.
        /// </summary>
        /// <value>The item manager.</value>
        public DataFormItemManager ItemManager
        {
            get { return (DataFormItemManager)GetValue(ItemManagerProperty); }
            set { SetValue(ItemManagerProperty, value); }
        }
        /// <summary>
        /// Registers the editor view type based on property name.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="editor">The editor view type.</param>
        public void RegisterEditor(string propertyName, DataFormEditorType editor)
        {
            this.itemManager?.RegisterPropertyEditor(propertyName, editor);
        }

        /// <summary>
        /// Registers an editor based on the specified type and editor type.
        /// </summary>
        /// <param name="type">The type to register with the editor.</param>
        /// <param name="editor">The data form editor type.</param>
        public void RegisterEditor(Type type, DataFormEditorType editor)
        {
            this.itemManager?.RegisterTypeEditor(type, editor);
        }


        /// <summary>
        /// Registers an editor based on the specified property name and editor.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="editor">The data form editor.</param>
        public void RegisterEditor(string propertyName, IDataFormEditor editor)
        {
            this.itemManager?.RegisterCustomEditor(propertyName, editor);
        }

        /// <summary>
        /// It validates all the editors present in the data form before committing the editor data to the data source.
        /// </summary>
        /// <returns>Returns true, if all the editors have passed the validation. Otherwise, false.</returns>
        public bool Validate()
        {
            bool result = true;
            foreach (var item in this.Items)
            {
                if (item.IsGroup && item is DataFormGroupItem groupItem)
                {
                    result = DataFormItemHelper.ValidateDataFormGroupItem(groupItem.Items, this) && result;
                }
                else if (item is DataFormItem dataFormItem)
                {
                    result = DataFormItemHelper.ValidateDataFormItem(dataFormItem, this) && result;
                }
            }
            if (this.ValidateForm != null)
            {
                DataFormValidateFormEventArgs args = DataFormItemHelper.GetValidateFormEventArgDetails(this);
                this.ValidateForm.Invoke(this, args);
            }
            return result;
        }

        /// <summary>
        /// It validates the set of editors associated with the property names before committing the editor data to the data source.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <returns>Returns true, if all the editors have passed the validation. Otherwise, false.</returns>
        public bool Validate(List<string> propertyName)
        {
            bool result = true;
            foreach (var name in propertyName)
            {
                var dataFormItem = DataFormItemHelper.GetDataFormItem(this, name);
                if (dataFormItem != null)
                {
                    result = DataFormItemHelper.ValidateDataFormItem(dataFormItem, this) && result;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the data form group item for the specified group name.
        /// </summary>
        /// <param name="groupName">The group name</param> 
        /// <returns>The data form group item for the specified group name.</returns>
        public DataFormGroupItem? GetDataFormGroupItem(string groupName)
        {
            return DataFormViewHelper.GetDataFormGroupItem(this, groupName);
        }

        /// <summary>
        /// Returns the data form item for the specifed property name.
        /// </summary>
        /// <param name="propertyName">The data form item name.</param>
        /// <returns>The data form item for the specified property name.</returns>
        public DataFormItem? GetDataFormItem(string propertyName)
        {
            return DataFormItemHelper.GetDataFormItem(this, propertyName);
        }

        /// <summary>
        /// Before committing the value into data source, it validates the editors.
        /// After that, it updates the valid value to the editors.
        /// </summary>
        public void Commit()
        {
            this.Validate();
            foreach (var item in this.Items)
            {
                if (item.IsGroup && item is DataFormGroupItem groupItem)
                {
                    DataFormItemHelper.CommitDataFormGroupItem(groupItem.Items);
                }
                else
                {
                    DataFormItemHelper.CommitDataFormItem(item);
                }
            }
        }

        /// <summary>
        /// Updates the editor view for the specified item.
        /// </summary>
        /// <param name="propertyName">The name of the item for which to update the editor view.</param>
        public void UpdateEditor(string propertyName)
        {
            var item = DataFormItemHelper.GetDataFormItem(this, propertyName);
            if (item != null && item.DataFormEditorView != null && item.DataFormEditorBase is IDataFormEditorBase dataFormEditor)
            {
                dataFormEditor.UpdateEditorView(item, item.DataFormEditorView);
            }
        }

        /// <inheritdoc/>
        protected override void OnBindingContextChanged()
        {
            var context = this.BindingContext;
            base.OnBindingContextChanged();
            if (this.EditorTextStyle != null)
            {
                this.EditorTextStyle.SetInheritedBindingContext(context);
            }
            if (this.LabelTextStyle != null)
            {
                this.LabelTextStyle.SetInheritedBindingContext(context);
            }
            if (this.ErrorLabelTextStyle != null)
            {
                this.ErrorLabelTextStyle.SetInheritedBindingContext(context);
            }
            if (this.ValidMessageLabelTextStyle != null)
            {
                this.ValidMessageLabelTextStyle.SetInheritedBindingContext(context);
            }
            if(this.DefaultLayoutSettings != null)
            {
                this.DefaultLayoutSettings.SetInheritedBindingContext(context);
            }
            this.SetItemsBindingContext();
        }


        static void OnDataObjectChanged(BindableObject bindable, object oldValue, object newValue)
        {

            if (bindable is not SfDataForm dataForm || !dataForm.IsLoaded || !dataForm.AutoGenerateItems)
            {
                return;
            }

            dataForm.itemManager?.ClearDataFormItemsViews();
            dataForm.InitializeDataFormItems();
            dataForm.dataFormLayout?.UpdateLayout();
        }

        static void OnDataFormItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SfDataForm? dataForm = bindable as SfDataForm;

            if (dataForm == null || dataForm.itemManager == null || dataForm.AutoGenerateItems)
            {
                return;
            }

            if (oldValue != null && oldValue is INotifyCollectionChanged notifyOldCollection)
            {
                dataForm.itemManager.UnWireDateFormItemsCollectionChanged(notifyOldCollection);

            }


            if (newValue != null && newValue is INotifyCollectionChanged notifyCollection)
            {
                dataForm.itemManager.WireDateFormItemsCollectionChanged(notifyCollection);
            }

            if (oldValue != newValue && dataForm.IsLoaded)
            {
                dataForm.itemManager.ClearDataFormItemsViews();
                dataForm.InitializeDataFormItems();
                dataForm.dataFormLayout?.UpdateLayout();
            }
        }

        static void OnIsReadOnlyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is not SfDataForm dataForm || dataForm.itemManager == null || dataForm.itemManager.DataFormItemsView == null || dataForm.itemManager.DataFormItemsView?.Count == 0 || !dataForm.IsLoaded)
            {
                return;
            }

            dataForm.itemManager?.UpdateDataFormReadOnly();

        }

        private static void OnDefaultLayoutSettingsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is not SfDataForm dataForm || dataForm.itemManager == null || dataForm.itemManager.DataFormItemsView == null || dataForm.itemManager.DataFormItemsView?.Count == 0 || !dataForm.IsLoaded)
            {
                return;
            }

            if (oldValue is DataFormDefaultLayoutSettings item)
            {
                item.BindingContext = null;
                item.PropertyChanged -= dataForm.OnDefaultLayoutSettingsPropertyChanged;
            }

            if (newValue is DataFormDefaultLayoutSettings value)
            {
                value.SetInheritedBindingContext(dataForm.BindingContext);
                value.PropertyChanged += dataForm.OnDefaultLayoutSettingsPropertyChanged;
            }

            dataForm.itemManager?.UpdateItemDefaultLayoutSetting();
        }

        List<DataFormItemView>? IDataFormItemInfo.DataFormItemsView => this.itemManager?.DataFormItemsView;

        List<DataFormItemTextInputLayout>? IDataFormItemInfo.TextInputLayoutsView => this.itemManager?.TextInputLayoutsView;

        GenerateDataFormItemEventArgs? IDataFormItemInfo.RaiseGenerateDataFormItemEvent(GenerateDataFormItemEventArgs args)
        {
            if (this.GenerateDataFormItem != null)
            {
                this.GenerateDataFormItem.Invoke(this, args);
            }
            return args;
        }

        bool IDataFormItemInfo.CanRaiseValidatePropertyEvent()
        {
            return this.ValidateProperty != null;
        }

        DataFormValidatePropertyEventArgs? IDataFormItemInfo.RaiseValidatePropertyEvent(DataFormValidatePropertyEventArgs e)
        {
            if (this.ValidateProperty != null)
            {
                this.ValidateProperty.Invoke(this, e);
            }
            return e;
        }

        void IDataFormInfo.UpdateLayout()
        {
            this.dataFormLayout?.UpdateLayout();
        }
        void IDataFormItemInfo.RemoveLayoutChildren(View itemView)
        {
            this.dataFormLayout?.RemoveLayoutChildren(itemView);
        }
        void IDataFormItemInfo.ExpandCollapseGroup(DataFormGroupItem groupItem)
        {
            if (this.itemManager == null)
            {
                return;
            }

            groupItem.IsExpanded = !groupItem.IsExpanded;
            if (groupItem.IsExpanded)
            {
                this.itemManager.ExpandGroup(groupItem);
            }
            else
            {
                this.itemManager.CollapseGroup(groupItem);
            }
        }
        void IDataFormItemInfo.UpdateScrollOnKeyDown(IDataFormItemView? nextEditorView)
        {
            if (this.dataFormLayout == null)
            {
                return;
            }

            double yRequestScrollOffset = DataFormViewHelper.GetArrangeStartPosition(this, nextEditorView!.DataFormItemBase.RowIndex);
            if (yRequestScrollOffset < this.scrollView!.ScrollY)
            {
                this.scrollView.ScrollToAsync(this.scrollView.ScrollX, yRequestScrollOffset, false);
            }
            else
            {
                double height = DataFormViewHelper.GetItemHeight(nextEditorView, this.dataFormLayout!.ViewPortSize.Width);
                if (height >= this.dataFormLayout.ViewPortSize.Height)
                {
                    this.scrollView.ScrollToAsync(this.scrollView.ScrollX, yRequestScrollOffset, false);
                }
                else if (yRequestScrollOffset + height > this.scrollView.ScrollY + this.dataFormLayout.ViewPortSize.Height)
                {
                    this.scrollView.ScrollToAsync(this.scrollView.ScrollX, this.scrollView.ScrollY + ((yRequestScrollOffset + height) - (this.scrollView.ScrollY + this.dataFormLayout.ViewPortSize.Height)), false);
                }
            }
        }

        private void InitiaizeDataForm()
        {
            this.itemManager = new DataFormItemsManager(this);
            this.dataFormLayout = new DataFormLayout(this);
            this.scrollView!.Content = this.dataFormLayout;
            this.Items = new ObservableCollection<DataFormViewItem>();
            this.Add(scrollView);
            this.scrollView.Scrolled += this.OnScrollViewScrolled;
        }

        private void InitializeDataFormItems()
        {
            if (this.itemManager == null)
            {
                return;
            }
            if (this.itemManager.DataFormItemsView == null)
            {
                this.WireEvent();
            }
            this.Items = this.itemManager.GenerateDataFormItems(this.DataObject);
            this.SetItemsBindingContext();
            this.itemManager.GenerateEditorViews(this.Items);
        }

        private void SetItemsBindingContext()
        {
            if (this.Items != null && this.Items.Count > 0)
            {
                foreach (var item in this.Items)
                {
                    item.SetInheritedBindingContext(this.BindingContext);
                }
            }
        }

        void WireEvent()
        {
            if (this.DefaultLayoutSettings != null)
            {
                this.DefaultLayoutSettings.PropertyChanged += this.OnDefaultLayoutSettingsPropertyChanged;
            }
        }

        void OnScrollViewScrolled(object? sender, ScrolledEventArgs e)
        {
            this.dataFormLayout?.UpdateScrollChange(e.ScrollY);
        }

        void OnDefaultLayoutSettingsPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            this.itemManager?.UpdateItemDefaultLayoutSetting();
        }

        /// <inheritdoc/>
        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            var width = double.IsFinite(widthConstraint) ? widthConstraint : this.MinimumWidthRequest;
            var height = double.IsFinite(heightConstraint) ? heightConstraint : this.MinimumHeightRequest;

            if (this.itemManager == null || (this.LayoutType == DataFormLayoutType.Default && (this.itemManager.DataFormItemsView == null || this.itemManager.DataFormItemsView.Count == 0)) || (this.LayoutType == DataFormLayoutType.TextInputLayout && (this.itemManager.TextInputLayoutsView == null || this.itemManager.TextInputLayoutsView.Count == 0)))
            {
                this.InitializeDataFormItems();
            }

            if (this.Items?.Count > 0 && this.dataFormLayout != null && (this.dataFormLayout.Children.Count == 0 || this.dataFormLayout.ViewPortSize.Height != height || this.dataFormLayout.ViewPortSize.Width != width))
            {
                this.dataFormLayout.ViewPortSize = new Size(width, height);
                this.dataFormLayout.AddLayoutChildren(false);
            }

            foreach (var child in this.Children)
            {
                child.Measure(width, height);
            }

            return new Size(width, height);
        }

    }
}
