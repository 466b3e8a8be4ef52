using System.Globalization;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Represents numeric type data form item.
    /// </summary>
    public class DataFormNumericItem : DataFormTextEditorItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormNumericItem"/> class.
        /// </summary>
        public DataFormNumericItem()
        {
            EditorType = DataFormEditorType.Numeric;
            Keyboard = Microsoft.Maui.Keyboard.Numeric;
        }

        /// <summary>
        /// Identifies the <see cref="AllowNull"/> bindable property.
        /// </summary>
        public static readonly BindableProperty AllowNullProperty =
            BindableProperty.Create(nameof(AllowNull), typeof(bool), typeof(DataFormNumericItem), true);

        /// <summary>
        /// Identifies the <see cref="CustomFormat"/> property.
        /// </summary>
        public static readonly BindableProperty CustomFormatProperty =
           BindableProperty.Create(nameof(CustomFormat), typeof(string), typeof(DataFormNumericItem), null);

        /// <summary>
        /// Identifies the <see cref="Culture"/> property.
        /// </summary>
        public static readonly BindableProperty CultureProperty =
            BindableProperty.Create(
                nameof(Culture),
                typeof(CultureInfo),
                typeof(DataFormNumericItem),
                CultureInfo.CurrentUICulture);

        /// <summary>
        /// Identifies the <see cref="Maximum"/> bindable property.
        /// </summary>
        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(
                nameof(Maximum),
                typeof(double),
                typeof(DataFormNumericItem),
                defaultValue: double.MaxValue);

        /// <summary>
        /// Identifies the <see cref="Minimum"/> bindable property.
        /// </summary>
        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(
                nameof(Minimum),
                typeof(double),
                typeof(DataFormNumericItem),
                defaultValue: double.MinValue);

        /// <summary>
        /// Identifies the <see cref="ShowClearButton"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShowClearButtonProperty =
            BindableProperty.Create(nameof(ShowClearButton), typeof(bool), typeof(DataFormNumericItem), true);

        /// <summary>
        /// Identifies the <see cref="SmallChange"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SmallChangeProperty =
            BindableProperty.Create(nameof(SmallChange), typeof(double), typeof(DataFormNumericItem), 1.0d);

        /// <summary>
        /// Identifies the <see cref="LargeChange"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LargeChangeProperty =
            BindableProperty.Create(nameof(LargeChange), typeof(double), typeof(DataFormNumericItem), 10.0d);

        /// <summary>
        /// Identifies the <see cref="UpDownPlacementMode"/> bindable property.
        /// </summary>
        public static readonly BindableProperty UpDownPlacementModeProperty =
            BindableProperty.Create(
                nameof(UpDownPlacementMode),
                typeof(NumericEditorUpDownPlacementMode),
                typeof(DataFormNumericItem),
                NumericEditorUpDownPlacementMode.Hidden);

        /// <summary>
        /// Gets or sets a value that indicates allowing the value as null or not.
        /// </summary>
        public bool AllowNull
        {
            get
            {
                return (bool)GetValue(AllowNullProperty);
            }

            set
            {
                SetValue(AllowNullProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the format that has been displayed in the edit portion
        /// of the NumericUpDown.
        /// </summary>
        public string CustomFormat
        {
            get
            {
                return (string)GetValue(CustomFormatProperty);
            }

            set
            {
                SetValue(CustomFormatProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates maximum value allowed of the NumericUpDown.
        /// </summary>
        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }

            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates minimum value allowed of the NumericUpDown.
        /// </summary>
        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }

            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Culture.
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                return (CultureInfo)GetValue(CultureProperty);
            }

            set
            {
                SetValue(CultureProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether to show the clear button.
        /// </summary>
        public bool ShowClearButton
        {
            get
            {
                return (bool)GetValue(ShowClearButtonProperty);
            }

            set
            {
                SetValue(ShowClearButtonProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the small change value of the NumericUpDown.
        /// Small change value is incremented and decremented when the up arrow and down arrow
        /// of the NumericUpDown are pressed.
        /// </summary>
        public double SmallChange
        {
            get
            {
                return (double)GetValue(SmallChangeProperty);
            }

            set
            {
                SetValue(SmallChangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the large change value of the NumericUpDown.
        /// LargeChange value is incremented and decremented when the mouse wheel is scrolled up
        /// and down in the edit control. This property used in Desktop platforms only.
        /// </summary>
        public double LargeChange
        {
            get
            {
                return (double)GetValue(LargeChangeProperty);
            }

            set
            {
                SetValue(LargeChangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that determines the placement mode of an increase and decrease button.
        /// </summary>
        public NumericEditorUpDownPlacementMode UpDownPlacementMode
        {
            get
            {
                return (NumericEditorUpDownPlacementMode)GetValue(UpDownPlacementModeProperty);
            }

            set
            {
                SetValue(UpDownPlacementModeProperty, value);
            }
        }
    }
}
