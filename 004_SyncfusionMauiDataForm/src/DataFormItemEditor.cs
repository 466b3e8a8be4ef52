using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Syncfusion.Maui.Inputs;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Represents the custom auto generated items editors for Syncfusion .NET MAUI DataForm.
    /// </summary>
    public class DataFormCheckBoxItem : DataFormItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormCheckBoxItem"/> class.
        /// </summary>
        public DataFormCheckBoxItem()
        {
            this.EditorType = DataFormEditorType.CheckBox;
        }

        /// <summary>
        /// Identifies the <see cref="DataFormCheckBoxItem.Color"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormCheckBoxItem.Color"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Microsoft.Maui.Graphics.Color), typeof(DataFormCheckBoxItem), null);

        /// <summary>
        /// Gets or sets the value that can be used control the color of the checkbox editor.
        /// </summary>
        /// <value>
        /// A <see cref="Microsoft.Maui.Graphics.Color"/> value that indicates the color of the checkbox editor.
        /// The default value is <see langword="null"/>.
        /// </value>
        public Microsoft.Maui.Graphics.Color Color
        {
            get { return (Microsoft.Maui.Graphics.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }

    /// <summary>
    /// Represents the custom auto generated items editors for Syncfusion .NET MAUI DataForm.
    /// </summary>
    public class DataFormSwitchItem : DataFormItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormSwitchItem"/> class.
        /// </summary>
        public DataFormSwitchItem()
        {
            this.EditorType = DataFormEditorType.Switch;
        }

        /// <summary>
        /// Identifies the <see cref="DataFormSwitchItem.OnColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormSwitchItem.OnColor"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty OnColorProperty =
            BindableProperty.Create(nameof(OnColor), typeof(Microsoft.Maui.Graphics.Color), typeof(DataFormSwitchItem), null);

        /// <summary>
        /// Identifies the <see cref="DataFormSwitchItem.ThumbColor"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormSwitchItem.ThumbColor"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty ThumbColorProperty =
            BindableProperty.Create(nameof(ThumbColor), typeof(Microsoft.Maui.Graphics.Color), typeof(DataFormSwitchItem), null);

        /// <summary>
        /// Gets or sets the value that can be used control the color of the switch editor.
        /// </summary>
        /// <value>
        /// A <see cref="Microsoft.Maui.Graphics.Color"/> value that indicates the color of the switch editor.
        /// The default value is <see langword="null"/>.
        /// </value>
        public Microsoft.Maui.Graphics.Color OnColor
        {
            get { return (Microsoft.Maui.Graphics.Color)GetValue(OnColorProperty); }
            set { SetValue(OnColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that can be used control the color of the thumb(circle).
        /// </summary>
        /// <value>
        /// A <see cref="Microsoft.Maui.Graphics.Color"/> value that indicates the color of the circle.
        /// The default value is <see langword="null"/>.
        /// </value>
        public Microsoft.Maui.Graphics.Color ThumbColor
        {
            get { return (Microsoft.Maui.Graphics.Color)GetValue(ThumbColorProperty); }
            set { SetValue(ThumbColorProperty, value); }
        }
    }

    /// <summary>
    /// Represents the custom auto generated items editors for Syncfusion .NET MAUI DataForm.
    /// </summary>
    public class DataFormDateItem : DataFormItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormDateItem"/> class.
        /// </summary>
        public DataFormDateItem()
        {
            this.EditorType = DataFormEditorType.Date;
        }

        /// <summary>
        /// Identifies the <see cref="DataFormDateItem.Format"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormDateItem.Format"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(string), typeof(DataFormDateItem), "d");

        /// <summary>
        /// Identifies the <see cref="DataFormDateItem.MaximumDisplayDate"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormDateItem.MaximumDisplayDate"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty MaximumDisplayDateProperty =
            BindableProperty.Create(nameof(MaximumDisplayDate), typeof(DateTime), typeof(DataFormDateItem), DateTime.MaxValue);


        /// <summary>
        /// Identifies the <see cref="DataFormDateItem.MinimumDisplayDate"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormDateItem.MinimumDisplayDate"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty MinimumDisplayDateProperty =
            BindableProperty.Create(nameof(MinimumDisplayDate), typeof(DateTime), typeof(DataFormDateItem), DateTime.MinValue);

        /// <summary>
        /// Gets or sets the value that defines the format in which the date and time is to be displayed.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> value that indicates the format in which the date and time is to be displayed.
        /// The default value is "d".
        /// </value>
        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that defines the maximum date that can be displayed in the picker.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> value that indicates latest date that can be displayed in the picker.
        /// The default value is <see cref="DateTime.MaxValue"/>.
        /// </value>
        public DateTime MaximumDisplayDate
        {
            get { return (DateTime)GetValue(MaximumDisplayDateProperty); }
            set { SetValue(MaximumDisplayDateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that defines the minimum date that can be displayed in the picker.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> value that indicates earliest date that can be displayed in the picker.
        /// The default value is <see cref="DateTime.MinValue"/>.
        /// </value>
        public DateTime MinimumDisplayDate
        {
            get { return (DateTime)GetValue(MinimumDisplayDateProperty); }
            set { SetValue(MinimumDisplayDateProperty, value); }
        }
    }


    /// <summary>
    /// Represents the custom auto generated items editors for Syncfusion .NET MAUI DataForm.
    /// </summary>
    public class DataFormTimeItem : DataFormItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormTimeItem"/> class.
        /// </summary>
        public DataFormTimeItem()
        {
            this.EditorType = DataFormEditorType.Time;
        }

        /// <summary>
        /// Identifies the <see cref="DataFormTimeItem.Format"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormTimeItem.Format"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(string), typeof(DataFormTimeItem), "hh:mm tt");

        /// <summary>
        /// Gets or sets the value that defines the format in which the date and time is to be displayed.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> value that indicates the format in which the date and time is to be displayed.
        /// The default value is "hh:mm tt".
        /// </value>
        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }
    }

    /// <summary>
    /// Represents the custom auto generated items editors base for Syncfusion .NET MAUI DataForm.
    /// </summary>
    public abstract class DataFormListItem : DataFormItem
    {
        /// <summary>
        /// Identifies the <see cref="DataFormListItem.ItemsSource"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormListItem.ItemsSource"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(DataFormListItem), null, BindingMode.OneWay, null, OnDataFormListItemItemsSourceChanged);
       
        /// <summary>
        /// Identifies the <see cref="DataFormListItem.DisplayMemberPath"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormListItem.DisplayMemberPath"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(DataFormListItem), string.Empty);

        /// <summary>
        /// Identifies the <see cref="DataFormListItem.SelectedValuePath"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormListItem.SelectedValuePath"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty SelectedValuePathProperty =
            BindableProperty.Create(nameof(SelectedValuePath), typeof(string), typeof(DataFormListItem), string.Empty);

        private static void OnDataFormListItemItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is not DataFormListItem dataFormListItem)
            {
                return;
            }

            var itemsSourcelocalizedAttribute = dataFormListItem.PropertyInfo == null ? null :
                 System.Reflection.CustomAttributeExtensions.GetCustomAttributes(dataFormListItem.PropertyInfo)?
                 .OfType<System.ComponentModel.DataAnnotations.DisplayAttribute>()
                 .FirstOrDefault();

            var itemsSource = itemsSourcelocalizedAttribute != null ? DataFormItemHelper.GetItemsSourceLocalizedText(dataFormListItem.ItemsSource, itemsSourcelocalizedAttribute) : dataFormListItem.ItemsSource;

            if (dataFormListItem.DataFormEditorBase is DataFormComboBoxEditor dataFormComboBoxEditor && dataFormListItem.DataFormEditorView is SfComboBox sfComboBox)
            {
                dataFormComboBoxEditor.RefreshItemSource(sfComboBox, itemsSource as IEnumerable);
            }
            else if (dataFormListItem.DataFormEditorBase is DataFormAutoCompleteEditor dataFormAutoCompleteEditor && dataFormListItem.DataFormEditorView is SfAutocomplete sfAutoComplete)
            {
                dataFormAutoCompleteEditor.RefreshItemSource(sfAutoComplete, itemsSource as IEnumerable);
            }
            else if (dataFormListItem.DataFormEditorBase is DataFormRadioGroupEditor dataFormRadioGroupEditor && dataFormListItem.DataFormEditorView is VerticalStackLayout verticalStackLayout)
            {
                dataFormRadioGroupEditor.RefreshItemSource(verticalStackLayout, itemsSource as IEnumerable, dataFormListItem);
            }
            else if (dataFormListItem.DataFormEditorBase is DataFormPickerEditor dataFormPickerEditor && dataFormListItem.DataFormEditorView is Picker picker)
            {
                dataFormPickerEditor.RefreshItemSource(picker, itemsSource as IEnumerable, dataFormListItem);
            }
        }

        /// <summary>
        /// Gets or sets the value that defines the items to be displayed in the list-based editors.
        /// </summary>
        /// <value>
        /// A <see cref="object"/> value that indicates the items to be displayed in the list-based editors.
        /// The default value is <see langword="null"/>.
        /// </value>
        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that defines display member path of the list-based editors.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> value that indicates the display member path of the list-based editors.
        /// The default value is <see cref="string.Empty"/>.
        /// </value>
        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that defines selected value path of the list-based editors.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> value that indicates the selected value path of the list-based editors.
        /// The default value is <see cref="string.Empty"/>.
        /// </value>
        public string SelectedValuePath
        {
            get { return (string)GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }
    }

    /// <summary>
    /// Represents the custom auto generated items editors for Syncfusion .NET MAUI DataForm.
    /// </summary>
    public class DataFormRadioGroupItem : DataFormListItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormRadioGroupItem"/> class.
        /// </summary>
        public DataFormRadioGroupItem()
        {
            this.EditorType = DataFormEditorType.RadioGroup;
        }
    }

    /// <summary>
    /// Represents the custom auto generated items editors for Syncfusion .NET MAUI DataForm.
    /// </summary>
    public class DataFormPickerItem : DataFormListItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormPickerItem"/> class.
        /// </summary>
        public DataFormPickerItem()
        {
            this.EditorType = DataFormEditorType.Picker;
        }
    }

    /// <summary>
    /// Represents the custom auto generated items editors for Syncfusion .NET MAUI DataForm.
    /// </summary>
    public class DataFormComboBoxItem : DataFormListItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormComboBoxItem"/> class.
        /// </summary>
        public DataFormComboBoxItem()
        {
            this.EditorType = DataFormEditorType.ComboBox;
        }

        /// <summary>
        /// Identifies the <see cref="DataFormComboBoxItem.IsEditable"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormComboBoxItem.IsEditable"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty IsEditableProperty =
              BindableProperty.Create(nameof(IsEditable), typeof(bool), typeof(DataFormComboBoxItem), false);

        /// <summary>
        /// Identifies the <see cref="DataFormComboBoxItem.TextSearchMode"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormComboBoxItem.TextSearchMode"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty TextSearchModeProperty =
              BindableProperty.Create(nameof(TextSearchMode), typeof(DataFormTextSearchMode), typeof(DataFormComboBoxItem), DataFormTextSearchMode.Contains);

        /// <summary>
        /// Identifies the <see cref="DataFormComboBoxItem.MaxDropDownHeight"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormComboBoxItem.MaxDropDownHeight"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty MaxDropDownHeightProperty =
              BindableProperty.Create(nameof(MaxDropDownHeight), typeof(double), typeof(DataFormComboBoxItem), 400.0d);

        /// <summary>
        /// Gets or sets a value indicating whether gets or sets the Boolean value that indicates the picker list is editable.
        /// </summary>
        /// <value>
        /// A <see cref="bool"/> value that indicates how whether the picker list is editable or not.
        /// The default value is <see langword="false"/>.
        /// </value>
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        /// <summary>
        /// Gets or sets the predefined options that indicates the filter text logic used in picker list.
        /// </summary>
        /// <value>
        /// A <see cref="DataFormTextSearchMode"/> value that indicates the filter text mode.
        /// The default value is <see cref="DataFormTextSearchMode.Contains"/>.
        /// </value>
        public DataFormTextSearchMode TextSearchMode
        {
            get { return (DataFormTextSearchMode)GetValue(TextSearchModeProperty); }
            set { SetValue(TextSearchModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum height that can be applied while drop down the picker list.
        /// </summary>
        /// <value>
        /// A <see cref="double"/> value that indicates the maximum height that can be applied while drop down the picker list.
        /// The default value is 400.
        /// </value>
        public double MaxDropDownHeight
        {
            get { return (double)GetValue(MaxDropDownHeightProperty); }
            set { SetValue(MaxDropDownHeightProperty, value); }
        }
    }

    /// <summary>
    /// Represents the custom auto generated items editors for Syncfusion .NET MAUI DataForm.
    /// </summary>
    public class DataFormAutoCompleteItem : DataFormListItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormAutoCompleteItem"/> class.
        /// </summary>
        public DataFormAutoCompleteItem()
        {
            this.EditorType = DataFormEditorType.AutoComplete;
        }

        /// <summary>
        /// Identifies the <see cref="DataFormAutoCompleteItem.TextSearchMode"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormAutoCompleteItem.TextSearchMode"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty TextSearchModeProperty =
              BindableProperty.Create(nameof(TextSearchMode), typeof(DataFormTextSearchMode), typeof(DataFormAutoCompleteItem), DataFormTextSearchMode.Contains);

        /// <summary>
        /// Identifies the <see cref="DataFormAutoCompleteItem.MaxDropDownHeight"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormAutoCompleteItem.MaxDropDownHeight"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty MaxDropDownHeightProperty =
              BindableProperty.Create(nameof(MaxDropDownHeight), typeof(double), typeof(DataFormAutoCompleteItem), 400.0d);

        /// <summary>
        /// Gets or sets the predefined options that indicates the filter text logic used in auto complete suggestions.
        /// </summary>
        /// <value>
        /// A <see cref="DataFormTextSearchMode"/> value that indicates the filter text mode.
        /// The default value is <see cref="DataFormTextSearchMode.Contains"/>.
        /// </value>
        public DataFormTextSearchMode TextSearchMode
        {
            get { return (DataFormTextSearchMode)GetValue(TextSearchModeProperty); }
            set { SetValue(TextSearchModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum height that can be applied while drop down the auto complete suggestions.
        /// </summary>
        /// <value>
        /// A <see cref="double"/> value that indicates the maximum height that can be applied while drop down the auto complete suggestions.
        /// The default value is 400.
        /// </value>
        public double MaxDropDownHeight
        {
            get { return (double)GetValue(MaxDropDownHeightProperty); }
            set { SetValue(MaxDropDownHeightProperty, value); }
        }
    }

    /// <summary>
    /// Represents the custom auto generated items editors for Syncfusion .NET MAUI DataForm.
    /// </summary>
    public class DataFormMaskedTextItem : DataFormTextEditorItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormMaskedTextItem"/> class.
        /// </summary>
        public DataFormMaskedTextItem()
        {
            this.EditorType = DataFormEditorType.MaskedText;
            this.Keyboard = Keyboard.Default;
        }

        /// <summary>
        /// Identifies the <see cref="DataFormMaskedTextItem.Mask"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormMaskedTextItem.Mask"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create(nameof(Mask), typeof(string), typeof(DataFormMaskedTextItem), null);

        /// <summary>
        /// Identifies the <see cref="DataFormMaskedTextItem.Culture"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormMaskedTextItem.Culture"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty CultureProperty =
            BindableProperty.Create(nameof(Culture), typeof(CultureInfo), typeof(DataFormMaskedTextItem), CultureInfo.CurrentUICulture);

        /// <summary>
        /// Identifies the <see cref="DataFormMaskedTextItem.PromptChar"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormMaskedTextItem.PromptChar"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty PromptCharProperty =
            BindableProperty.Create(nameof(PromptChar), typeof(char), typeof(DataFormMaskedTextItem), '_');

        /// <summary>
        /// Identifies the <see cref="DataFormMaskedTextItem.MaskType"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormMaskedTextItem.MaskType"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty MaskTypeProperty =
            BindableProperty.Create(nameof(MaskType), typeof(MaskedEditorMaskType), typeof(DataFormMaskedTextItem), MaskedEditorMaskType.Simple);

        /// <summary>
        /// Identifies the <see cref="DataFormMaskedTextItem.ValueMaskFormat"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormMaskedTextItem.ValueMaskFormat"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty ValueMaskFormatProperty =
            BindableProperty.Create(nameof(ValueMaskFormat), typeof(MaskedEditorMaskFormat), typeof(DataFormMaskedTextItem), MaskedEditorMaskFormat.IncludePromptAndLiterals);

        /// <summary>
        /// Identifies the <see cref="DataFormMaskedTextItem.ClearButtonVisibility"/> bindable property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="DataFormMaskedTextItem.ClearButtonVisibility"/> bindable property.
        /// </value>
        /// <remarks>
        /// For more information about implementing bindable properties in Xamarin, refer to <see href="https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/custom-renderer/bindable-properties">Bindable Properties</see>.
        /// </remarks>
        public static readonly BindableProperty ClearButtonVisibilityProperty =
            BindableProperty.Create(nameof(ClearButtonVisibility), typeof(MaskedEditorClearButtonVisibility), typeof(DataFormMaskedTextItem), MaskedEditorClearButtonVisibility.Never);

        /// <summary>
        /// Gets or sets the mask to apply to the text. This is a bindable property.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> value that indicates the mask to apply to the text. This is a bindable property.
        /// The default value is <see langword="null"/>.
        /// </value>
        public string Mask
        {
            get { return (string)this.GetValue(MaskProperty); }
            set { this.SetValue(MaskProperty, value); }
        }

        /// <summary>
        /// Gets or sets the culture used to format the mask. This is a bindable property.
        /// </summary>
        /// <value>
        /// A <see cref="CultureInfo"/> value that indicates the culture used to format the mask. This is a bindable property.
        /// The default value is <see cref="CultureInfo.CurrentUICulture"/>.
        /// </value>
        public CultureInfo Culture
        {
            get { return (CultureInfo)this.GetValue(CultureProperty); }
            set { this.SetValue(CultureProperty, value); }
        }

        /// <summary>
        /// Gets or sets the character used to represent a mask position that has not yet been entered.
        /// </summary>
        /// <value>
        /// A <see cref="char"/> value that indicates the character used to represent a mask position that has not yet been entered. This is a bindable property.
        /// The default value is <c>'_'</c>.
        /// </value>
        public char PromptChar
        {
            get { return (char)this.GetValue(PromptCharProperty); }
            set { this.SetValue(PromptCharProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the masked editor text should save the prompt characters that have not been replaced.
        /// </summary>
        ///<value>
        /// A <see cref="MaskedEditorMaskType"/> value that indicates whether the masked editor text should save the prompt characters that have not been replaced.
        /// The default value is <see cref="MaskedEditorMaskType.Simple"/>.
        /// </value>
        public MaskedEditorMaskType MaskType
        {
            get { return (MaskedEditorMaskType)this.GetValue(MaskTypeProperty); }
            set { this.SetValue(MaskTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value to check in what format the mask's value should be stored in the source.
        /// </summary>
        /// <value>
        /// A <see cref="MaskedEditorMaskFormat"/> value to check in what format the mask's value should be stored in the source.
        /// The default value is <see cref="MaskedEditorMaskFormat.IncludePromptAndLiterals"/>
        /// </value>
        public MaskedEditorMaskFormat ValueMaskFormat
        {
            get { return (MaskedEditorMaskFormat)this.GetValue(ValueMaskFormatProperty); }
            set { this.SetValue(ValueMaskFormatProperty, value); }
        }

        /// <summary>
        /// Gets or sets the action whether the clear button should be shown or not.
        /// </summary>
        /// <value>
        /// A <see cref="MaskedEditorClearButtonVisibility"/> value that indicates whether the clear button is to be displayed or not.
        /// The default value is <see cref="MaskedEditorClearButtonVisibility.Never"/>.
        /// </value>
        public MaskedEditorClearButtonVisibility ClearButtonVisibility
        {
            get { return (MaskedEditorClearButtonVisibility)GetValue(ClearButtonVisibilityProperty); }
            set { SetValue(ClearButtonVisibilityProperty, value); }
        }
    }
}
