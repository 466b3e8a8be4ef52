using Microsoft.Maui.Controls;
using System;
using System.Globalization;
using System.Reflection;
 
namespace Syncfusion.Maui.DataForm
{
#nullable enable

    /// <summary>
    /// The DataFormSwitchEditor is used for editing and displaying the boolean value within the <see cref="SfDataForm"/>.
    /// </summary>
    internal class DataFormSwitchEditor : DataFormEditor<Switch>
    {
        /// <summary>
        /// Stores the <see cref="DataFormItem"/> value.
        /// </summary>
        private DataFormItem? dataFormItem;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormSwitchEditor"/> class.
        /// </summary>
        /// <param name="dataFormInfo"> Specifies the containing the data form information.</param>
        internal DataFormSwitchEditor(IDataFormItemInfo dataFormInfo) : base(dataFormInfo)
        {
        }
        #endregion

        #region Method

        /// <summary>
        /// Will creates the editor for the DataForm.
        /// </summary>
        /// <param name="dataFormItem">Specifies the dataFormItem that use for create editor view.</param>
        internal override Switch OnCreateEditorView(DataFormItem dataFormItem)
        {
            this.dataFormItem = dataFormItem;
            return new Switch();
        }

        /// <summary>
        /// Initializes the editor view when loading the data editor. This is optional.
        /// </summary>
        /// <param name="dataFormItem">Specifies the data form item that contains the properties to initialize the created editor.</param>
        /// <param name="view">Specifies the data form editor view.</param>
        internal override void OnInitializeView(DataFormItem dataFormItem, Switch view)
        {
            OnUpdateEditorView(dataFormItem, view);
            OnUpdateSettings(dataFormItem, view);
            OnWireEvents(view);

            DataFormViewHelper.OnInitializeDataEditor(dataFormItem, view);
        }

        /// <summary>
        /// Commits the entered value to the view model. This is optional.
        /// </summary>
        /// <param name="dataFormItem"> Specifies the data form item that contains the properties to commit the value.</param>
        /// <param name="view">Specifies the data form editor view.</param>
        internal override void OnCommitValue(DataFormItem dataFormItem, Switch view)
        {
            object value;

            if (dataFormItem.Converter != null && dataFormItem.PropertyInfo != null)
            {
                value = dataFormItem.Converter.ConvertBack(view.IsToggled, dataFormItem.PropertyInfo.PropertyType, null, CultureInfo.CurrentUICulture);
            }
            else
            {
                value = view.IsToggled;
            }
            dataFormItem.SetValue(value);
        }

        /// <summary>
        /// Unwires the events for the <see cref="DataForm"/>. This is optional.
        /// </summary>
        /// <param name="view">Specifies the data form editor view.</param>
        internal override void OnUnWireEvents(Switch view)
        {
            view.Toggled -= OnViewToggled;
        }

        /// <summary>
        /// Determines weather the editor value entered is valid or not.
        /// </summary>
        /// <param name="dataFormItem">Specifies the dataFormItem that contains the properties to validate the value.</param>
        /// <param name="view">Specifies the data form editor view.</param>
        internal override bool OnValidateValue(DataFormItem dataFormItem, Switch view)
        {
            return DataFormViewHelper.ValidateView(dataFormItem, view.IsToggled, DataFormInfo);
        }

        /// <summary>
        /// Updates the editor view. This is optional.
        /// </summary>
        /// <param name="dataFormItem">Specifies the dataFormItem whose properties need to be set.</param>
        /// <param name="view"> Specifies the data form editor view.</param>
        /// <remarks> This method will be inovked whenever the data form editor needs to be updated.</remarks>
        internal override void OnUpdateEditorView(DataFormItem dataFormItem, Switch view)
        {
            var value = dataFormItem.GetValue();
            if (dataFormItem.Converter != null && dataFormItem.PropertyInfo != null)
            {
                value = dataFormItem.Converter.Convert(value, dataFormItem.PropertyInfo.PropertyType, null, CultureInfo.CurrentUICulture);
            }

            if (value != null)
            {
                view.IsToggled = Convert.ToBoolean(value);
            }
            else
            {
                view.IsToggled = false;
            }
        }

        /// <summary>
        /// Updates the switch editor value.
        /// </summary>
        /// <param name="dataFormItem">The dataFormItem that contains the properties to set switchEditor readonly property.</param>
        internal override void OnUpdateEditorReadyOnly(DataFormItem dataFormItem)
        {
            if (dataFormItem.DataFormEditorView != null)
            {
                dataFormItem.DataFormEditorView.IsEnabled = !DataFormViewHelper.GetItemReadOnly(dataFormItem);
            }
        }

        private void OnUpdateSettings(DataFormItem dataFormItem, Switch view)
        {
            view.HorizontalOptions = LayoutOptions.Start;
            OnUpdateEditorReadyOnly(dataFormItem);
            view.HeightRequest = DataFormViewHelper.GetEditorHeight(dataFormItem);

            if (dataFormItem is DataFormSwitchItem switchItem)
            {
                if (switchItem.OnColor != null)
                {
                    view.OnColor = switchItem.OnColor;
                }

                if (switchItem.ThumbColor != null)
                {
                    view.ThumbColor = switchItem.ThumbColor;
                }
            }
        }

        private void OnWireEvents(Switch view)
        {
            view.Toggled += OnViewToggled;
        }

        private void OnViewToggled(object? sender, ToggledEventArgs e)
        {
            if (DataFormInfo.CommitMode == DataFormCommitMode.Manual && DataFormInfo.ValidationMode == DataFormValidationMode.Manual)
            {
                return;
            }

            if (sender is Switch view)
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
