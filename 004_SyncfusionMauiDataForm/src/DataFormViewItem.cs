using System.Runtime.CompilerServices;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Defines the common properties and methods for <see cref="DataFormItem"/> and <see cref="DataFormGroupItem"/>.
    /// </summary>
    public abstract class DataFormViewItem : BindableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormViewItem"/> class.
        /// </summary>
        protected DataFormViewItem()
        {
            RowIndex = -1;
            ColumnIndex = -1;
        }

        /// <summary>
        /// Identifies the <see cref="RowSpan"/> bindable property.
        /// </summary>
        public static readonly BindableProperty RowSpanProperty =
            BindableProperty.Create(
                nameof(RowSpan),
                typeof(int),
                typeof(DataFormViewItem),
                1);

        /// <summary>
        /// Identifies the <see cref="ColumnSpan"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ColumnSpanProperty =
            BindableProperty.Create(
                nameof(ColumnSpan),
                typeof(int),
                typeof(DataFormViewItem),
                1);

        /// <summary>
        /// Identifies the <see cref="IsVisible"/> bindable property.
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(
                nameof(IsVisible),
                typeof(bool),
                typeof(DataFormViewItem),
                true);

        /// <summary>
        /// Identifies the <see cref="RowOrder" /> bindable property.
        /// </summary>
        public static readonly BindableProperty RowOrderProperty =
            BindableProperty.Create(
                nameof(RowOrder),
                typeof(int),
                typeof(DataFormViewItem),
                -1);

        /// <summary>
        /// Identifies the <see cref="Padding"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(
                nameof(Padding),
                typeof(Thickness),
                typeof(DataFormViewItem),
                new Thickness(-1));

        /// <summary>
        /// Gets or sets a value that number of rows the item has to span.
        /// </summary>
        public int RowSpan
        {
            get
            {
                return (int)GetValue(RowSpanProperty);
            }

            set
            {
                SetValue(RowSpanProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that number of columns the item has to span.
        /// </summary>
        public int ColumnSpan
        {
            get
            {
                return (int)GetValue(ColumnSpanProperty);
            }

            set
            {
                SetValue(ColumnSpanProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether an item is visible or not.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return (bool)GetValue(IsVisibleProperty);
            }

            set
            {
                SetValue(IsVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the order for positioning the editor and helper text in the same row.
        /// </summary>
        public int RowOrder
        {
            get
            {
                return (int)GetValue(RowOrderProperty);
            }

            set
            {
                SetValue(RowOrderProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the padding for data form item.
        /// </summary>
        public Thickness Padding
        {
            get
            {
                return (Thickness)GetValue(PaddingProperty);
            }

            set
            {
                SetValue(PaddingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies whether the item is group type.
        /// </summary>
        internal bool IsGroup { get; set; }

        /// <summary>
        /// Gets or sets a value that specifies the index of the row, the item is currently contained within.
        /// </summary>
        internal int RowIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that specifies the index of the column, the item is currently contained within.
        /// </summary>
        internal int ColumnIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that specifies the DataFormInfo.
        /// </summary>
        internal IDataFormInfo DataFormInfo { get; set; }

        /// <summary>
        /// Gets or sets a value that specifies Height.
        /// </summary>
        internal double Height
        {
            get;
            set;
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }
    }
}
