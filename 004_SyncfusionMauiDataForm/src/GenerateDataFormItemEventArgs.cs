using System.ComponentModel;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Event arguments for <see cref="DataFormView.GenerateDataFormItem"/> event.
    /// </summary>
    public class GenerateDataFormItemEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Gets the data form group item
        /// that triggered the event.
        /// </summary>
        public DataFormGroupItem DataFormGroupItem { get; internal set; }

        /// <summary>
        /// Gets the data form item
        /// that triggered the event.
        /// </summary>
        public DataFormItem DataFormItem { get; internal set; }
    }
}
