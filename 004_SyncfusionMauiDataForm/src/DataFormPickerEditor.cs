using Microsoft.Maui.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
 
namespace Syncfusion.Maui.DataForm
{
#nullable enable

    /// <summary>
    /// The DataFormPickerEditor is used for editing and displaying the picker items within the <see cref="SfDataForm"/>.
    /// </summary>
    internal class DataFormPickerEditor : DataFormEditor<Picker>
    {
        /// <summary>
        /// Stores the item source value pair info for picker display member path and selected value for.
        /// </summary>
        private Dictionary<string, object>? displayValuePair;

        /// <summary>
        /// Stores the <see cref="DataFormItem"/> value.
        /// </summary>
        private DataFormItem? dataFormItem;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormPickerEditor"/> class.
        /// </summary>
        /// <param name="dataFormInfo"> Specifies the containing the data form information.</param>
        internal DataFormPickerEditor(IDataFormItemInfo dataFormInfo) : base(dataFormInfo)
        {
        }
        #endregion

        #region Method
        /// <summary>
        /// Will creates the editor for the DataForm.
        /// </summary>
        /// <param name="dataFormItem">Specifies the <see cref="DataFormItem"/> that use for create editor view.</param>
        internal override Picker OnCreateEditorView(DataFormItem dataFormItem)
        {
            this.dataFormItem = dataFormItem;

            return new Picker();
        }

        /// <summary>
        /// Initializes the editor view when loading the data editor. This is optional.
        /// </summary>
        /// <param name="dataFormItem"> Specifies the data form item that contains the properties to initialize the created editor.</param>
        /// <param name="view"> Specifies the data form editor view.</param>
        internal override void OnInitializeView(DataFormItem dataFormItem, Picker view)
        {
            OnUpdateSettings(dataFormItem, view);
            OnUpdateEditorView(dataFormItem, view);
            OnWireEvents(view);

            DataFormViewHelper.OnInitializeDataEditor(dataFormItem, view);
        }

        /// <summary>
        /// Commits the entered value to the view model. This is optional.
        /// </summary>
        /// <param name="dataFormItem">Specifies the data form item that contains the properties to commit the value.</param>
        /// <param name="view">Specifies  the <see cref="Picker"/> in data form editor to which the value has to be committed.</param>
        internal override void OnCommitValue(DataFormItem dataFormItem, Picker view)
        {
            if (dataFormItem is not DataFormPickerItem pickerItem)
            {
                return;
            }

            var pickerValue = GetViewvalue(view, pickerItem);

            if (dataFormItem.Converter != null && dataFormItem.PropertyInfo != null)
            {
                pickerValue = dataFormItem.Converter.ConvertBack(pickerValue, dataFormItem.PropertyInfo.PropertyType, null, CultureInfo.CurrentUICulture);
            }

            dataFormItem.SetValue(pickerValue);
        }

        /// <summary>
        /// Unwires the events for the <see cref="DataForm"/>. This is optional.
        /// </summary>
        /// <param name="view">Specifies the data form editor view.</param>
        internal override void OnUnWireEvents(Picker view)
        {
            view.SelectedIndexChanged -= OnSelectedIndexChanged;
        }

        /// <summary>
        /// Determines weather the editor value entered is valid or not.
        /// </summary>
        /// <param name="dataFormItem">Specifies the data form item that contains the properties to validate the value.</param>
        /// <param name="view">Specifies the data form editor view.</param>
        internal override bool OnValidateValue(DataFormItem dataFormItem, Picker view)
        {
            if (dataFormItem is not DataFormPickerItem pickerItem)
            {
                return false;
            }

            var pickerValue = GetViewvalue(view, pickerItem);

            return DataFormViewHelper.ValidateView(dataFormItem, pickerValue, DataFormInfo);
        }

        /// <summary>
        /// Updates the editor view. This is optional.
        /// </summary>
        /// <param name="dataFormItem">Specifies the data form item whose properties need to be set.</param>
        /// <param name="view"> Specifies the data form editor view.</param>
        /// <remarks> This method will be inovked whenever the data form editor needs to be updated.</remarks>
        internal override void OnUpdateEditorView(DataFormItem dataFormItem, Picker view)
        {
            if (dataFormItem is not DataFormPickerItem pickerItem)
            {
                return;
            }
            var value = pickerItem.GetValue();

            if (dataFormItem.Converter != null && dataFormItem.PropertyInfo != null)
            {
                value = dataFormItem.Converter.Convert(value, dataFormItem.PropertyInfo.PropertyType, null, CultureInfo.CurrentUICulture);
            }

            if (value != null)
            {
                if (string.IsNullOrEmpty(pickerItem.SelectedValuePath))
                {
                    if (view.SelectedItem == value)
                    {
                        return;
                    }
                    view.SelectedItem = displayValuePair?.FirstOrDefault(v => Equals(v.Value, value)).Key ?? value;
                }
                else
                {
                    KeyValuePair<string, object>? selectedValue = null;
                    var cellValue = value.ToString();
                    if (!string.IsNullOrEmpty(cellValue) && displayValuePair != null && displayValuePair.Any(v => v.Value != null && v.Value.ToString() == cellValue))
                    {
                        selectedValue = displayValuePair.FirstOrDefault(v => v.Value?.ToString() == cellValue);
                    }

                    if (selectedValue == null || view.SelectedItem == selectedValue.Value.Key)
                    {
                        return;
                    }

                    view.SelectedItem = selectedValue.Value.Key;
                }
            }
        }

        /// <summary>
        /// Updates the picker editor value.
        /// </summary>
        /// <param name="dataFormItem">The dataFormItem that contains the properties to set pickerEditor readonly property.</param>
        internal override void OnUpdateEditorReadyOnly(DataFormItem dataFormItem)
        {
            if (dataFormItem.DataFormEditorView != null)
            {
                dataFormItem.DataFormEditorView.IsEnabled = !DataFormViewHelper.GetItemReadOnly(dataFormItem);
            }
        }

        /// <summary>
        /// Refreshes the item source for the provided <see cref="Picker"/> view.
        /// </summary>
        /// <param name="view">Specifies the <see cref="Picker"/> view.</param>
        /// <param name="itemsSource"> Specifies the <see cref="DataForm.ItemsSource"/> value.</param>
        /// <param name="dataFormItem">Specifies the dataFormItem whose property we need to update.</param>
        internal void RefreshItemSource(View view, IEnumerable? itemsSource, DataFormItem dataFormItem)
        {
            if (view is Picker pickerEditor)
            {
                OnUnWireEvents(pickerEditor);
                if (itemsSource != null)
                {
                    if (dataFormItem is DataFormPickerItem pickerItem)
                    {
                        if (!string.IsNullOrEmpty(pickerItem.DisplayMemberPath) || !string.IsNullOrEmpty(pickerItem.SelectedValuePath))
                        {
                            displayValuePair = DataFormViewHelper.GetPickerDisplayValuePair(pickerItem, itemsSource.OfType<object>().ToList());

                            if (displayValuePair != null)
                            {
                                itemsSource = displayValuePair.Keys.ToList();
                            }
                        }
                    }

                    pickerEditor.ItemsSource = itemsSource.OfType<object>().ToList();
                }
                else
                {
                    pickerEditor.ItemsSource = null;
                }

                pickerEditor.SelectedItem = null;
                OnUpdateEditorView(dataFormItem, pickerEditor);
                OnWireEvents(pickerEditor);
            }
        }

        private void OnUpdateSettings(DataFormItem dataFormItem, Picker view)
        {
            OnUpdateEditorReadyOnly(dataFormItem);

            var editorTextStyle = DataFormViewHelper.GetEditorTextStyle(dataFormItem);
            view.TextColor = editorTextStyle.TextColor;
            view.FontSize = editorTextStyle.FontSize;
            view.FontFamily = editorTextStyle.FontFamily;
            view.FontAttributes = editorTextStyle.FontAttributes;

            view.HeightRequest = DataFormViewHelper.GetEditorHeight(dataFormItem);

            if (dataFormItem is DataFormPickerItem pickerItem && pickerItem.ItemsSource is IList sourceList)
            {
                if (string.IsNullOrEmpty(pickerItem.DisplayMemberPath) && string.IsNullOrEmpty(pickerItem.SelectedValuePath))
                {
                    view.ItemsSource = sourceList;
                }
                else
                {
                    displayValuePair = DataFormViewHelper.GetPickerDisplayValuePair(pickerItem, sourceList);

                    if (displayValuePair == null)
                    {
                        return;
                    }

                    view.ItemsSource = displayValuePair.Keys.ToList();
                }
            }
        }

        private void OnWireEvents(Picker view)
        {
            view.SelectedIndexChanged += OnSelectedIndexChanged;
        }

        private object? GetViewvalue(Picker view, DataFormPickerItem pickerItem)
        {
            object? value = null;
            if (displayValuePair != null && view.SelectedItem != null)
            {
                var displayValue = view.SelectedItem.ToString();

                if (!string.IsNullOrEmpty(displayValue))
                {
                    displayValuePair.TryGetValue(displayValue, out value);
                }
            }
            else
            {
                value = view.SelectedItem;
            }

            return value;
        }

        private void OnSelectedIndexChanged(object? sender, EventArgs e)
        {
            if (DataFormInfo.CommitMode == DataFormCommitMode.Manual && DataFormInfo.ValidationMode == DataFormValidationMode.Manual)
            {
                return;
            }

            if (sender is Picker view)
            {
                if (dataFormItem != null)
                {
                    if (DataFormInfo.ValidationMode != DataFormValidationMode.Manual)
                    {
                        OnValidateValue(dataFormItem, view);
                    }

                    if (DataFormInfo.CommitMode != DataFormCommitMode.Manual)
                    {
                        OnCommitValue(dataFormItem, view);
                    }
                }
            }
        }

        #endregion
    }
}
