using System.Reflection;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Represents an item of the data form that edits one field of the data object.
    /// </summary>
    public abstract class DataFormItem : DataFormViewItem
    {
        /// <summary>
        /// Identifies the <see cref="FieldName"/> bindable property.
        /// </summary>
        public static readonly BindableProperty FieldNameProperty =
            BindableProperty.Create(nameof(FieldName), typeof(string), typeof(DataFormItem), null);

        /// <summary>
        /// Identifies the <see cref="LabelText"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LabelTextProperty =
            BindableProperty.Create(nameof(LabelText), typeof(string), typeof(DataFormItem), string.Empty);

        /// <summary>
        /// Identifies the <see cref="ShowLabel"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShowLabelProperty =
            BindableProperty.Create(nameof(ShowLabel), typeof(bool), typeof(DataFormItem), true);

        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> bindable property.
        /// </summary>
        public static readonly BindableProperty IsReadOnlyProperty =
            BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(DataFormItem), false);

        /// <summary>
        /// Identifies the <see cref="EditorHeight"/> bindable property.
        /// </summary>
        public static readonly BindableProperty EditorHeightProperty =
            BindableProperty.Create(nameof(EditorHeight), typeof(double), typeof(DataFormItem), 40d);

        /// <summary>
        /// Identifies the <see cref="ValidMessage"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ValidMessageProperty =
            BindableProperty.Create(nameof(ValidMessage), typeof(string), typeof(DataFormItem), string.Empty);

        /// <summary>
        /// Gets or sets the name of the data object property (a dotted or indexed path is allowed).
        /// </summary>
        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the label text of the item.
        /// </summary>
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the label is shown.
        /// </summary>
        public bool ShowLabel
        {
            get { return (bool)GetValue(ShowLabelProperty); }
            set { SetValue(ShowLabelProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the editor is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the editor height; NaN lets the editor fill the item.
        /// </summary>
        public double EditorHeight
        {
            get { return (double)GetValue(EditorHeightProperty); }
            set { SetValue(EditorHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the message shown under the editor when its value is valid.
        /// </summary>
        public string ValidMessage
        {
            get { return (string)GetValue(ValidMessageProperty); }
            set { SetValue(ValidMessageProperty, value); }
        }

        /// <summary>
        /// Gets the editor type of the item.
        /// </summary>
        public DataFormEditorType EditorType { get; internal set; }

        /// <summary>
        /// The error of the last validation; empty when it passed.
        /// </summary>
        internal string ErrorMessage { get; set; } = string.Empty;

        /// <summary>
        /// The result of the last validation; null before the first one.
        /// </summary>
        internal bool? IsValid { get; set; }

        /// <summary>
        /// The editor value of the last validation, converted to the property type.
        /// </summary>
        internal object NewValue { get; set; }

        internal int ItemsOrderInRow { get; set; } = -1;

        internal PropertyInfo PropertyInfo { get; set; }

        internal IValueConverter Converter { get; set; }

        internal View DataFormEditorView { get; set; }

        internal IDataFormEditorBase DataFormEditorBase { get; set; }

        internal object GetValue()
        {
            return PropertyInfoHelper.GetValue(this.DataFormInfo, this);
        }

        internal void SetValue(object value)
        {
            PropertyInfoHelper.SetValue(this.DataFormInfo, value, this);
        }
    }

    /// <summary>
    /// Represents an item edited by typing text.
    /// </summary>
    public abstract class DataFormTextEditorItem : DataFormItem
    {
        /// <summary>
        /// Identifies the <see cref="Keyboard"/> bindable property.
        /// </summary>
        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(DataFormTextEditorItem), Keyboard.Default);

        /// <summary>
        /// Gets or sets the keyboard of the editor.
        /// </summary>
        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }
    }

    /// <summary>
    /// Represents a text, multi-line text or password item.
    /// </summary>
    public class DataFormTextItem : DataFormTextEditorItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormTextItem"/> class.
        /// </summary>
        public DataFormTextItem()
        {
            this.EditorType = DataFormEditorType.Text;
        }
    }

    /// <summary>
    /// Represents an item shown by a custom editor registered with <see cref="SfDataForm.RegisterEditor(string, IDataFormEditor)"/>.
    /// </summary>
    public class DataFormCustomItem : DataFormItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormCustomItem"/> class.
        /// </summary>
        public DataFormCustomItem()
        {
            this.EditorType = DataFormEditorType.Custom;
        }
    }
}
