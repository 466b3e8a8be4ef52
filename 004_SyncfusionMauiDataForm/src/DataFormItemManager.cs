using Syncfusion.Maui.DataSource;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    ///  Represents and interacts with the values of a data form item (editor).
    /// </summary>
    /// <remarks>  
    /// A manager is used to extract the editor field value or update values and right-to-left (RTL) status in the editor.
    /// <para>This class must be inherited in a custom manager.</para>
    /// </remarks>
    public abstract class DataFormItemManager
    {
        /// <summary>
        /// Returns the editor field value.
        /// </summary>
        /// <param name="dataFormItem">The item associated with the specified field value is to be retrieved.</param>
        /// <returns>An object representing the editor value in <see cref="DataFormItem"/>.</returns>
        public virtual object GetValue(DataFormItem dataFormItem)
        {
            return null;
        }

        /// <summary>
        /// Used to set the editor field value. 
        /// </summary>
        /// <param name="dataFormItem">The item in <see cref="DataFormItem"/> where the specified editor field value is to be set.</param>
        /// <param name="value">An object representing the editor value in <see cref="DataFormItem"/>.</param>
        public virtual void SetValue(DataFormItem dataFormItem, object value)
        {

        }

        /// <summary>
        /// Changes the right-to-left (RTL) status of the editor.
        /// </summary>
        /// <param name="dataFormItem">The item in <see cref="DataFormItem"/> where the specified editor field value is changed.</param>
        /// <param name="editor">The specified editor to change the right-to-left (RTL) status.</param>
        public virtual void InitializeDataEditor(DataFormItem dataFormItem, Microsoft.Maui.Controls.View editor)
        {

        }
    }
}
