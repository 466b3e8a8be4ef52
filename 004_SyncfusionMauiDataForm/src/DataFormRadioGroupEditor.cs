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
    /// The DataFormRadioGroupEditor is used for editing and displaying the radio group items within the <see cref="SfDataForm"/>.
    /// </summary>
    internal class DataFormRadioGroupEditor : DataFormEditor<VerticalStackLayout>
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
        /// Initializes a new instance of the <see cref="DataFormRadioGroupEditor"/> class.
        /// </summary>
        /// <param name="dataFormInfo">Specifies the containing the data form information.</param>
        internal DataFormRadioGroupEditor(IDataFormItemInfo dataFormInfo) : base(dataFormInfo)
        {
        }
        #endregion

        #region Method
        /// <summary>
        /// Will creates the editor for the DataForm.
        /// </summary>
        /// <param name="dataFormItem">Specifies the dataFormItem that use for create editor view.</param>
        internal override VerticalStackLayout OnCreateEditorView(DataFormItem dataFormItem)
        {
            this.dataFormItem = dataFormItem;
            var layout = new VerticalStackLayout();
            if (dataFormItem is not DataFormRadioGroupItem radioGroupItem)
            {
                return layout;
            }

            if (radioGroupItem.ItemsSource is not IList sourceList)
            {
                return layout;
            }

            if (!string.IsNullOrEmpty(radioGroupItem.DisplayMemberPath) || !string.IsNullOrEmpty(radioGroupItem.SelectedValuePath))
            {
                displayValuePair = DataFormViewHelper.GetPickerDisplayValuePair(radioGroupItem, sourceList);

                if (displayValuePair != null)
                {
                    sourceList = displayValuePair.Keys.ToList();
                }
            }

            var height = DataFormViewHelper.GetEditorHeight(dataFormItem);
            foreach (var content in sourceList)
            {
                var radioButton = new RadioButton 
                { 
                    HeightRequest = height,
                    GroupName = dataFormItem.FieldName,
                    Content = content,
                };
                layout.Children.Add(radioButton);
            }
            return layout;
        }

        /// <summary>
        /// Initializes the editor view when loading the data editor. This is optional.
        /// </summary>
        /// <param name="dataFormItem">Specifies the data form item that contains the properties to initialize the created editor.</param>
        /// <param name="view">Specifies the data form editor view.</param>
        internal override void OnInitializeView(DataFormItem dataFormItem, VerticalStackLayout view)
        {
            OnUpdateEditorView(dataFormItem, view);
            OnUpdateSettings(dataFormItem, view);
            foreach (var radioButton in view.Children.OfType<RadioButton>())
            {
                radioButton.CheckedChanged += OnCheckedChanged;
            }
            DataFormViewHelper.OnInitializeDataEditor(dataFormItem, view);
        }

        /// <summary>
        /// Commits the entered value to the view model. This is optional.
        /// </summary>
        /// <param name="dataFormItem">Specifies the data form item that contains the properties to commit the value.</param>
        /// <param name="view">Specifies the data form editor view.</param>
        internal override void OnCommitValue(DataFormItem dataFormItem, VerticalStackLayout view)
        {
            foreach (var radioButton in view.Children.OfType<RadioButton>())
            {
                if (radioButton.IsChecked)
                {
                    CommitValue(dataFormItem, radioButton);
                    break;
                }
            }
        }

        /// <summary>
        /// Determines weather the editor value entered is valid or not.
        /// </summary>
        /// <param name="dataFormItem">Specifies the data form item that contains the properties to validate the value.</param>
        /// <param name="view">Specifies the data form editor view.</param>
        internal override bool OnValidateValue(DataFormItem dataFormItem, VerticalStackLayout view)
        {
            foreach (var radioButton in view.Children.OfType<RadioButton>())
            {
                if (radioButton.IsChecked)
                {
                    return OnValidateValue(dataFormItem, radioButton);
                }
            }
            return DataFormViewHelper.ValidateView(dataFormItem, null, DataFormInfo);
        }

        /// <summary>
        /// Unwires events.
        /// </summary>
        /// <param name="view">Specifies the data form editor view.</param>
        internal override void OnUnWireEvents(VerticalStackLayout view)
        {
            foreach (var radioButton in view.Children.OfType<RadioButton>())
            {
                radioButton.CheckedChanged -= OnCheckedChanged;
            }
        }

        /// <summary>
        /// Refreshes the item source for the provided <see cref="VerticalStackLayout"/> view.
        /// </summary>
        /// <param name="view">Specifies the <see cref="VerticalStackLayout"/> view.</param>
        /// <param name="itemsSource"> Specifies the <see cref="DataForm.ItemsSource"/> value.</param>
        /// <param name="dataFormItem">Specifies the dataFormItem whose property we need to update.</param>
        internal void RefreshItemSource(View view, IEnumerable? itemsSource, DataFormItem dataFormItem)
        {
            if (view is VerticalStackLayout verticalStackLayout)
            {
                var existingItemCount = verticalStackLayout.Children.Count;

                if (dataFormItem is DataFormRadioGroupItem radioGroupItem)
                {
                    IList? sourceList;
                    if (itemsSource != null)
                    {
                        if (!string.IsNullOrEmpty(radioGroupItem.DisplayMemberPath) || !string.IsNullOrEmpty(radioGroupItem.SelectedValuePath))
                        {
                            displayValuePair = DataFormViewHelper.GetPickerDisplayValuePair(radioGroupItem, itemsSource.OfType<object>().ToList());

                            if (displayValuePair != null)
                            {
                                itemsSource = displayValuePair.Keys.ToList();
                            }
                        }

                        sourceList = itemsSource.OfType<object>().ToList();
                    }
                    else
                    {
                       sourceList = null;
                    }

                    for (var i = 0; i < sourceList?.Count; i++)
                    {
                        RadioButton? radioButton;
                        if (i < existingItemCount)
                        {
                            radioButton = verticalStackLayout.Children[i] as RadioButton;
                        }
                        else
                        {
                            radioButton = new RadioButton { IsEnabled = verticalStackLayout.IsEnabled, GroupName = dataFormItem.FieldName };
                            radioButton.CheckedChanged += OnCheckedChanged;
                            verticalStackLayout.Children.Add(radioButton);
                        }

                        if (radioButton == null)
                        {
                            return;
                        }

                        radioButton.Content = sourceList[i]?.ToString();

                        if (i == sourceList.Count - 1 && i < existingItemCount)
                        {
                            for (var itemIndex = existingItemCount - 1; itemIndex > i; itemIndex--)
                            {
                                verticalStackLayout.Children.RemoveAt(itemIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the editor view. This is optional.
        /// </summary>
        /// <param name="dataFormItem">Specifies the data form item whose properties need to be set.</param>
        /// <param name="view"> Specifies the data form editor view.</param>
        /// <remarks> This method will be inovked whenever the data form editor needs to be updated.</remarks>
        internal override void OnUpdateEditorView(DataFormItem dataFormItem, VerticalStackLayout view)
        {
            if (dataFormItem is not DataFormRadioGroupItem radioGroupItem)
            {
                return;
            }

            if (radioGroupItem.ItemsSource is not IList sourceList)
            {
                return;
            }

            // Update the rows defination view.
            if (radioGroupItem.RowSpan != sourceList.Count)
            {
                radioGroupItem.RowSpan = sourceList.Count;
            }

            var value = dataFormItem.GetValue();
            if (dataFormItem.Converter != null && dataFormItem.PropertyInfo != null)
            {
                value = dataFormItem.Converter.Convert(value, dataFormItem.PropertyInfo.PropertyType, null, CultureInfo.CurrentUICulture);
            }

            if (value != null)
            {
                var cellValue = value.ToString();
                if (string.IsNullOrEmpty(radioGroupItem.SelectedValuePath))
                {
                    foreach (var radioButton in view.Children.OfType<RadioButton>())
                    {
                        if ((displayValuePair?.FirstOrDefault(v => Equals(v.Value, value)).Key ?? cellValue) == radioButton.Content!.ToString())
                        {
                            if (radioButton.IsChecked)
                            {
                                return;
                            }

                            radioButton.IsChecked = true;
                        }
                    }
                }
                else
                {
                    KeyValuePair<string, object>? selectedValue = null;
                    if (!string.IsNullOrEmpty(cellValue) && displayValuePair != null && displayValuePair.Any(v => v.Value != null && v.Value.ToString() == cellValue))
                    {
                        selectedValue = displayValuePair.FirstOrDefault(v => v.Value?.ToString() == cellValue);
                    }

                    if (selectedValue == null)
                    {
                        return;
                    }

                    var selectedRadioButton = view.Children.OfType<RadioButton>().FirstOrDefault(r => r.Content.ToString() == selectedValue.Value.Key);
                    if (selectedRadioButton != null)
                    {
                        selectedRadioButton.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the radioButton editor value.
        /// </summary>
        /// <param name="dataFormItem">The dataFormItem that contains the properties to set radioButtonEditor readonly property.</param>
        internal override void OnUpdateEditorReadyOnly(DataFormItem dataFormItem)
        {
            if (dataFormItem.DataFormEditorView != null)
            {
                var isEnabled = !DataFormViewHelper.GetItemReadOnly(dataFormItem);
                if (isEnabled != dataFormItem.DataFormEditorView.IsEnabled)
                {
                    dataFormItem.DataFormEditorView.IsEnabled = isEnabled;
                    if (dataFormItem.DataFormEditorView is VerticalStackLayout layout)
                    {
                        foreach (var radioButton in layout.Children.OfType<RadioButton>())
                        {
                            radioButton.IsEnabled = dataFormItem.DataFormEditorView.IsEnabled;
                        }
                    }
                }
            }
        }

        private void OnUpdateSettings(DataFormItem dataFormItem, VerticalStackLayout view)
        {
            OnUpdateEditorReadyOnly(dataFormItem);
            var editorTextStyle = DataFormViewHelper.GetEditorTextStyle(dataFormItem);
            foreach (var radioButton in view.Children.OfType<RadioButton>())
            {
                radioButton.TextColor = editorTextStyle.TextColor;
                radioButton.FontSize = editorTextStyle.FontSize;
                radioButton.FontAttributes = editorTextStyle.FontAttributes;
                radioButton.FontFamily = editorTextStyle.FontFamily;
            }
        }

        private void CommitValue(DataFormItem dataFormItem, RadioButton view)
        {
            if (dataFormItem is not DataFormRadioGroupItem radioGroupItem)
            {
                return;
            }

            var viewValue = GetViewValue(view, radioGroupItem);

            if (dataFormItem.Converter != null && dataFormItem.PropertyInfo != null)
            {
                viewValue = dataFormItem.Converter.ConvertBack(viewValue, dataFormItem.PropertyInfo.PropertyType, null, CultureInfo.CurrentUICulture);
            }

            dataFormItem.SetValue(viewValue);
        }

        private void OnCheckedChanged(object? sender, EventArgs e)
        {
            if (DataFormInfo.CommitMode == DataFormCommitMode.Manual && DataFormInfo.ValidationMode == DataFormValidationMode.Manual)
            {
                return;
            }

            if (sender is RadioButton view && view.IsChecked == true)
            {
                if (dataFormItem != null)
                {
                    if (DataFormInfo.ValidationMode != DataFormValidationMode.Manual)
                    {
                        OnValidateValue(dataFormItem, view);
                    }

                    if (DataFormInfo.CommitMode != DataFormCommitMode.Manual)
                    {
                        CommitValue(dataFormItem, view);
                    }

                }
            }
        }

        private bool OnValidateValue(DataFormItem dataFormItem, RadioButton radioButton)
        {
            var value = GetViewValue(radioButton, (DataFormRadioGroupItem)dataFormItem);
            return DataFormViewHelper.ValidateView(dataFormItem, value, DataFormInfo);
        }

        private object? GetViewValue(RadioButton view, DataFormRadioGroupItem radioGroupItem)
        {
            object? value = null;
            if (displayValuePair != null)
            {
                var displayValue = view.Content.ToString();

                if (!string.IsNullOrEmpty(displayValue))
                {
                    displayValuePair.TryGetValue(displayValue, out value);
                }
            }
            else
            {
                value = view.Content;
            }

            return value;
        }

        #endregion
    }
}
