using System.Collections.ObjectModel;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Event arguments for validate form.
    /// </summary>
    public class DataFormValidateFormEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the error message to validate data form.
        /// </summary>
        public ReadOnlyDictionary<string, string> ErrorMessage { get; internal set; }

        /// <summary>
        /// Gets the new values to validate data form.
        /// </summary>
        public ReadOnlyDictionary<string, object?> NewValues { get; internal set; }

        /// <summary>
        /// Gets the data object to validate data form.
        /// </summary>
        public object DataObject { get; internal set; }
    }

    /// <summary>
    /// Event arguments for validate property.
    /// </summary>
    public class DataFormValidatePropertyEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormValidatePropertyEventArgs"/> class.
        /// </summary>
        public DataFormValidatePropertyEventArgs()
        {
            ErrorMessage = string.Empty;
            ValidMessage = string.Empty;
            PropertyName = string.Empty;
        }

        /// <summary>
        /// Gets or sets the error message to validate property.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the valid message of the property.
        /// </summary>
        public string ValidMessage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the validation has passed or failed.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Gets the name of the property to be validated.
        /// </summary>
        public string PropertyName { get; internal set; }

        /// <summary>
        /// Gets the Current Value of the property to be validated.
        /// </summary>
        public object? CurrentValue { get; internal set; }

        /// <summary>
        /// Gets the new value of the property to be validated.
        /// </summary>
        public object? NewValue { get; internal set; }
    }
}
