/*
 * Static helpers that editors and item views share for sizing, styling, value conversion,
 * validation and commit. Sizes come from item settings and the form's text styles: an item's
 * height adds padding, an optional top label, the editor and a message line, and the layout uses
 * it to size rows. ValidateView converts the editor value to the property type and checks it
 * against the property's validation attributes. The ValidateProperty event can then change the
 * outcome, and IsValid, ErrorMessage and NewValue are stored on the item. DataFormItemHelper
 * gathers these stored results for the form-wide validate event and commits items whose last
 * validation did not fail.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Sizes, styles, value conversion and validation shared by the editors and item views.
    /// </summary>
    internal static class DataFormViewHelper
    {
        /// <summary>
        /// Used whenever a form style has no positive font size.
        /// </summary>
        const double DefaultFontSize = 14;

        /// <summary>
        /// Editor height for items whose EditorHeight is NaN, which means unset.
        /// </summary>
        const double DefaultEditorHeight = 40;

        /// <summary>
        /// Height of a group header row, shared by the layout, the header view and item sizing.
        /// </summary>
        internal const double GroupHeaderHeight = 48;

        internal static DataFormItemLength GetDefaultLabelWidth()
        {
            // The default label to editor ratio is 1 to 2, so a left label takes a third of the
            // width.
            return new DataFormItemLength(1, DataFormItemLengthUnitType.Star);
        }

        internal static DataFormItemLength GetDefaultEditorWidth()
        {
            return new DataFormItemLength(2, DataFormItemLengthUnitType.Star);
        }

        internal static DataFormTextStyle GetDefaultGroupHeaderTextStyle()
        {
            return new DataFormTextStyle { TextColor = Color.FromRgba(0d, 0d, 0d, 0.87), FontSize = 16, FontAttributes = FontAttributes.Bold };
        }

        internal static void OnInitializeDataEditor(DataFormItem dataFormItem, View view)
        {
            dataFormItem.DataFormInfo?.ItemManager?.InitializeDataEditor(dataFormItem, view);
        }

        internal static bool GetItemReadOnly(DataFormItem dataFormItem)
        {
            return dataFormItem.IsReadOnly || GetDataForm(dataFormItem)?.IsReadOnly == true;
        }

        internal static double GetEditorHeight(DataFormItem dataFormItem)
        {
            // An unset height (NaN) is reported as -1.
            return double.IsNaN(dataFormItem.EditorHeight) ? -1 : dataFormItem.EditorHeight;
        }

        internal static DataFormTextStyle GetEditorTextStyle(DataFormItem dataFormItem)
        {
            return WithFontSize(GetDataForm(dataFormItem)?.EditorTextStyle);
        }

        internal static DataFormTextStyle GetLabelTextStyle(DataFormItem dataFormItem, DataFormLabelPosition labelPosition)
        {
            return WithFontSize(GetDataForm(dataFormItem)?.LabelTextStyle);
        }

        internal static CultureInfo GetCulture(DataFormItem dataFormItem)
        {
            // Only numeric and masked items carry a culture; the others use the current culture.
            return (dataFormItem as DataFormNumericItem)?.Culture ?? (dataFormItem as DataFormMaskedTextItem)?.Culture ?? CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// Reads the property named by path from source; an empty path gives source itself.
        /// </summary>
        internal static object GetPathValue(object source, string path)
        {
            // Reads a public property of the source's runtime type; an unknown name gives null,
            // and a null source is returned as null.
            return source == null || string.IsNullOrEmpty(path) ? source : source.GetType().GetRuntimeProperty(path)?.GetValue(source);
        }

        /// <summary>
        /// Maps the display text of each source element (DisplayMemberPath) to its value (SelectedValuePath).
        /// </summary>
        internal static Dictionary<string, object> GetPickerDisplayValuePair(DataFormListItem listItem, IList source)
        {
            var pairs = new Dictionary<string, object>();
            foreach (var element in source)
            {
                // TryAdd keeps the first element for a repeated display text, and a null display
                // text maps to the empty string.
                pairs.TryAdd(GetPathValue(element, listItem.DisplayMemberPath)?.ToString() ?? string.Empty, GetPathValue(element, listItem.SelectedValuePath));
            }

            return pairs;
        }

        /// <summary>
        /// Turns an editor value into a value of the item's property type: through the item's converter,
        /// or, for typed text, through the type's converter in the item's culture.
        /// </summary>
        internal static object GetPropertyValue(DataFormItem dataFormItem, object value)
        {
            var type = dataFormItem.PropertyInfo?.PropertyType;
            // An item converter takes precedence over text parsing, and ConvertBack runs with the
            // UI culture rather than the item's culture.
            if (dataFormItem.Converter != null && type != null)
            {
                return dataFormItem.Converter.ConvertBack(value, type, null, CultureInfo.CurrentUICulture);
            }

            // Only text meant for a property that is neither string nor object is parsed; other
            // values pass through unchanged.
            if (value is string text && type != null && type != typeof(string) && type != typeof(object))
            {
                // Empty text means no value, which ValidateView reports as required for a
                // non-nullable value type; e.g. "12,5" on a double item with the de-DE culture
                // parses to 12.5.
                return text.Length == 0 ? null : TypeDescriptor.GetConverter(type).ConvertFromString(null, GetCulture(dataFormItem), text);
            }

            return value;
        }

        /// <summary>
        /// Validates an editor value against the property's validation attributes and the ValidateProperty
        /// event, and keeps the result on the item.
        /// </summary>
        internal static bool ValidateView(DataFormItem dataFormItem, object value, IDataFormItemInfo dataFormItemInfo)
        {
            // The name in messages falls back to the field name when there is no label text.
            var label = string.IsNullOrEmpty(dataFormItem.LabelText) ? dataFormItem.FieldName : dataFormItem.LabelText;
            var errorMessage = string.Empty;
            object newValue = null;
            try
            {
                newValue = GetPropertyValue(dataFormItem, value);
                var type = dataFormItem.PropertyInfo?.PropertyType;
                var results = new List<ValidationResult>();
                // Null for a non-nullable value type, such as empty text for an int, fails as
                // required without running the attributes.
                if (newValue == null && type != null && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                {
                    errorMessage = $"The {label} field is required.";
                }
                else if (dataFormItem.PropertyInfo != null && !Validator.TryValidateValue(newValue, new ValidationContext(dataFormItemInfo.DataObject ?? dataFormItem) { MemberName = dataFormItem.FieldName, DisplayName = label }, results, dataFormItem.PropertyInfo.GetCustomAttributes<ValidationAttribute>()))
                {
                    // Only the first failing result's message is kept.
                    errorMessage = results[0].ErrorMessage;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is NotSupportedException || e is InvalidCastException || e is OverflowException)
            {
                // Conversion failures of these types become a readable message instead of
                // propagating; any other exception type still propagates.
                errorMessage = $"'{value}' is not a valid value for {label}.";
            }

            var isValid = errorMessage.Length == 0;
            // The handler sees the computed result and can replace both IsValid and ErrorMessage;
            // CurrentValue is the value the item reads now, and NewValue is the converted one.
            if (dataFormItemInfo.CanRaiseValidatePropertyEvent())
            {
                var args = dataFormItemInfo.RaiseValidatePropertyEvent(new DataFormValidatePropertyEventArgs { PropertyName = dataFormItem.FieldName, CurrentValue = dataFormItem.GetValue(), NewValue = newValue, IsValid = isValid, ErrorMessage = errorMessage });
                isValid = args.IsValid;
                errorMessage = args.ErrorMessage;
                // A valid message from the handler is kept on the item, and an empty one leaves
                // the earlier valid message in place.
                if (!string.IsNullOrEmpty(args.ValidMessage))
                {
                    dataFormItem.ValidMessage = args.ValidMessage;
                }
            }

            dataFormItem.IsValid = isValid;
            // The error message is cleared whenever the outcome is valid, so a valid item never
            // shows an error.
            dataFormItem.ErrorMessage = isValid ? string.Empty : errorMessage;
            dataFormItem.NewValue = newValue;
            // Redraws and remeasures the item's view, because a message changes its height.
            dataFormItemInfo.DataFormItemsView?.FirstOrDefault(view => view.DataFormItem == dataFormItem)?.InvalidateView();
            return isValid;
        }

        internal static Thickness GetItemPadding(DataFormViewItem dataFormItem)
        {
            // A padding of -1 on every side is replaced by 12 left and right and 6 top and bottom.
            return dataFormItem.Padding == new Thickness(-1) ? new Thickness(12, 6) : dataFormItem.Padding;
        }

        internal static double GetLabelHeight(DataFormItem dataFormItem, double width)
        {
            // One and a half font sizes plus 4; e.g. font size 14 gives 21 + 4 = 25.
            return dataFormItem.ShowLabel ? Math.Ceiling(GetLabelTextStyle(dataFormItem, DataFormLabelPosition.Top).FontSize * 1.5) + 4 : 0;
        }

        internal static double GetValidationLabelHeight(DataFormItem dataFormItem, double width, double editorWidth)
        {
            var hasMessage = !string.IsNullOrEmpty(dataFormItem.ErrorMessage) || !string.IsNullOrEmpty(dataFormItem.ValidMessage);
            // One line of message text when either message is set, sized by the error style; e.g.
            // the default size 14 gives 21.
            return hasMessage ? Math.Ceiling(WithFontSize(GetDataForm(dataFormItem)?.ErrorLabelTextStyle).FontSize * 1.5) : 0;
        }

        /// <summary>
        /// The label width of a left label comes from the layout settings: star widths share the width,
        /// an absolute width is taken as it is.
        /// </summary>
        internal static double GetActualLabelWidth(DataFormItem dataFormItem, double width, DataFormLabelPosition labelPosition)
        {
            if (!dataFormItem.ShowLabel)
            {
                return 0;
            }

            // A top label spans the whole width.
            if (labelPosition == DataFormLabelPosition.Top)
            {
                return width;
            }

            var settings = GetDataForm(dataFormItem)?.DefaultLayoutSettings;
            var labelLength = settings?.LabelWidth ?? GetDefaultLabelWidth();
            var editorLength = settings?.EditorWidth ?? GetDefaultEditorWidth();
            double labelWidth;
            // An absolute label width is used as given.
            if (!labelLength.IsStar)
            {
                labelWidth = labelLength.Value;
            }
            else if (editorLength.IsStar)
            {
                // Two star widths share the width by ratio; e.g. 1* and 2* on 300 give a label of
                // 100.
                labelWidth = width * labelLength.Value / (labelLength.Value + editorLength.Value);
            }
            else
            {
                // A star label next to an absolute editor takes what the editor leaves; e.g. 300
                // with a 180 editor gives 120.
                labelWidth = width - editorLength.Value;
            }

            // The result is kept between 0 and the available width, so an oversized absolute width
            // cannot exceed the item or go negative.
            return Math.Max(0, Math.Min(width, labelWidth));
        }

        internal static double GetActualEditorWidth(DataFormItem dataFormItem, double width, DataFormLabelPosition labelPosition)
        {
            // With a top label the editor gets the full width, and otherwise it gets what the
            // label leaves.
            return labelPosition == DataFormLabelPosition.Top ? width : width - GetActualLabelWidth(dataFormItem, width, labelPosition);
        }

        /// <summary>
        /// Height of an item view: padding, a top label, the editor (one per radio option) and the message line.
        /// </summary>
        internal static double GetItemHeight(IDataFormItemView itemView, double width)
        {
            // Group headers have a fixed height.
            if (itemView.DataFormItemBase is not DataFormItem dataFormItem)
            {
                return GroupHeaderHeight;
            }

            // Views that are not DataFormItemView count as left-labelled, so they add no label
            // row.
            var labelPosition = (itemView as DataFormItemView)?.LabelPosition ?? DataFormLabelPosition.Left;
            var editorHeight = double.IsNaN(dataFormItem.EditorHeight) ? DefaultEditorHeight : dataFormItem.EditorHeight;
            // A radio group is RowSpan editor heights tall; e.g. RowSpan 3 with the default editor
            // gives 120.
            if (dataFormItem.EditorType == DataFormEditorType.RadioGroup)
            {
                editorHeight *= Math.Max(1, dataFormItem.RowSpan);
            }

            var labelHeight = labelPosition == DataFormLabelPosition.Top ? GetLabelHeight(dataFormItem, width) : 0;
            var validationHeight = GetValidationLabelHeight(dataFormItem, width, GetActualEditorWidth(dataFormItem, width, labelPosition));
            // E.g. default padding (12 in total vertically), a top label of 25, an editor of 40
            // and no message give 77.
            return GetItemPadding(dataFormItem).VerticalThickness + labelHeight + editorHeight + validationHeight;
        }

        internal static DataFormGroupItem GetDataFormGroupItem(SfDataForm dataForm, string groupName)
        {
            // The first group with that name, or null when there is none.
            return dataForm.Items?.OfType<DataFormGroupItem>().FirstOrDefault(group => group.Name == groupName);
        }

        internal static double GetArrangeStartPosition(SfDataForm dataForm, int row)
        {
            // Looks for the layout inside the form's first ScrollView, and returns 0 when there is
            // none.
            var layout = dataForm.Children.OfType<ScrollView>().FirstOrDefault()?.Content as DataFormLayout;
            return layout?.GetRowStart(row) ?? 0;
        }

        static SfDataForm GetDataForm(DataFormItem dataFormItem)
        {
            return dataFormItem.DataFormInfo as SfDataForm;
        }

        /// <summary>
        /// SfDataForm's default styles carry FontSize -1 for "the default size".
        /// </summary>
        static DataFormTextStyle WithFontSize(DataFormTextStyle style)
        {
            // A style with a positive size is returned as it is; otherwise a new style keeps its
            // color, family and attributes, takes the default size and uses black when there is no
            // style.
            if (style != null && style.FontSize > 0)
            {
                return style;
            }

            return new DataFormTextStyle { TextColor = style?.TextColor ?? Colors.Black, FontFamily = style?.FontFamily, FontAttributes = style?.FontAttributes ?? FontAttributes.None, FontSize = DefaultFontSize };
        }
    }

    /// <summary>
    /// Finds, validates and commits the items of a data form.
    /// </summary>
    internal static class DataFormItemHelper
    {
        /// <summary>
        /// With a DisplayAttribute that names a resource type, each source element is replaced by the
        /// resource string named after it (when there is one).
        /// </summary>
        internal static object GetItemsSourceLocalizedText(object itemsSource, DisplayAttribute displayAttribute)
        {
            // Without a resource type, or when the source is not enumerable, the source is
            // returned unchanged.
            if (displayAttribute.ResourceType == null || itemsSource is not IEnumerable source)
            {
                return itemsSource;
            }

            // Each element's text names a static property of the resource type; when there is
            // none, or its value is null, the element stays. The result is a new list.
            return source.Cast<object>().Select(value => displayAttribute.ResourceType.GetProperty(value?.ToString() ?? string.Empty, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) ?? value).ToList();
        }

        /// <summary>
        /// All items of the form, those inside groups included.
        /// </summary>
        internal static IEnumerable<DataFormItem> GetDataFormItems(SfDataForm dataForm)
        {
            // Groups are flattened one level into their items, and top-level entries that are not
            // DataFormItem are dropped.
            return (dataForm.Items ?? Enumerable.Empty<DataFormViewItem>()).SelectMany(item => item is DataFormGroupItem group ? group.Items : Enumerable.Repeat(item, 1).OfType<DataFormItem>());
        }

        internal static DataFormItem GetDataFormItem(SfDataForm dataForm, string propertyName)
        {
            // The first item with a matching field name, or null when there is none.
            return GetDataFormItems(dataForm).FirstOrDefault(item => item.FieldName == propertyName);
        }

        /// <summary>
        /// Validates the value shown in the item's editor; an item without an editor has no entered value.
        /// </summary>
        internal static bool ValidateDataFormItem(DataFormItem dataFormItem, SfDataForm dataForm)
        {
            if (dataFormItem.DataFormEditorBase == null || dataFormItem.DataFormEditorView == null)
            {
                return true;
            }

            return dataFormItem.DataFormEditorBase.ValidateValue(dataFormItem, dataFormItem.DataFormEditorView);
        }

        internal static bool ValidateDataFormGroupItem(ObservableCollection<DataFormItem> items, SfDataForm dataForm)
        {
            bool result = true;
            foreach (var item in items)
            {
                // Validation is called before the && so every item is checked and shows its
                // message even after one fails.
                result = ValidateDataFormItem(item, dataForm) && result;
            }

            return result;
        }

        internal static DataFormValidateFormEventArgs GetValidateFormEventArgDetails(SfDataForm dataForm)
        {
            var items = GetDataFormItems(dataForm).Where(item => item.FieldName != null).ToList();
            // Errors list only items whose last validation failed; new values use the converted
            // NewValue for validated items and the current value for items never validated. Items
            // without a field name are left out.
            return new DataFormValidateFormEventArgs
            {
                ErrorMessage = new ReadOnlyDictionary<string, string>(items.Where(item => item.IsValid == false).ToDictionary(item => item.FieldName, item => item.ErrorMessage)),
                NewValues = new ReadOnlyDictionary<string, object>(items.ToDictionary(item => item.FieldName, item => item.IsValid == null ? item.GetValue() : item.NewValue)),
                DataObject = dataForm.DataObject,
            };
        }

        internal static void CommitDataFormGroupItem(ObservableCollection<DataFormItem> items)
        {
            foreach (var item in items)
            {
                CommitDataFormItem(item);
            }
        }

        /// <summary>
        /// Writes the editor value into the data object, unless its last validation failed or the item is read-only.
        /// </summary>
        internal static void CommitDataFormItem(DataFormViewItem viewItem)
        {
            // Items never validated (IsValid null) are committed too; only a failed validation or
            // a read-only item blocks the write.
            if (viewItem is DataFormItem item && item.IsValid != false && item.DataFormEditorBase != null && item.DataFormEditorView != null && !DataFormViewHelper.GetItemReadOnly(item))
            {
                item.DataFormEditorBase.CommitValue(item, item.DataFormEditorView);
            }
        }
    }
}
