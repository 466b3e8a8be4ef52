using System.ComponentModel;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Represents a class to enable/disable default layouts and also to set a default layout in the data form.
    /// </summary>
    public class DataFormDefaultLayoutSettings : BindableObject
    {
        /// <summary>
        /// Identifies the <see cref="LabelPosition"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LabelPositionProperty =
            BindableProperty.Create(
                nameof(LabelPosition),
                typeof(DataFormLabelPosition?),
                typeof(DataFormDefaultLayoutSettings),
                null);

        /// <summary>
        /// Identifies the <see cref="LabelWidth"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LabelWidthProperty =
            BindableProperty.Create(
                nameof(LabelWidth),
                typeof(DataFormItemLength),
                typeof(DataFormDefaultLayoutSettings),
                DataFormViewHelper.GetDefaultLabelWidth());

        /// <summary>
        /// Identifies the <see cref="EditorWidth"/> bindable property.
        /// </summary>
        public static readonly BindableProperty EditorWidthProperty =
            BindableProperty.Create(
                nameof(EditorWidth),
                typeof(DataFormItemLength),
                typeof(DataFormDefaultLayoutSettings),
                DataFormViewHelper.GetDefaultEditorWidth());

        /// <summary>
        /// Gets or sets a value that indicates the position of the label and editor.
        /// </summary>
        public DataFormLabelPosition? LabelPosition
        {
            get
            {
                return (DataFormLabelPosition?)GetValue(LabelPositionProperty);
            }

            set
            {
                SetValue(LabelPositionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the width of the label.
        /// </summary>
        public DataFormItemLength LabelWidth
        {
            get
            {
                return (DataFormItemLength)GetValue(LabelWidthProperty);
            }

            set
            {
                SetValue(LabelWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates width of the Editor.
        /// </summary>
        public DataFormItemLength EditorWidth
        {
            get
            {
                return (DataFormItemLength)GetValue(EditorWidthProperty);
            }

            set
            {
                SetValue(EditorWidthProperty, value);
            }
        }
    }
}
