// Stand-in for Syncfusion.Maui.Inputs SfComboBox: a drop-down list over ItemsSource with one selected
// item (ObreTo's folder pickers, SfDataForm's combo box editor).
using System.Collections;

namespace Syncfusion.Maui.Inputs
{
    public class SfComboBox : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfComboBox), null);

        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(SfComboBox), string.Empty);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);

        /// <summary>Raised when SelectedItem changes.</summary>
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>Name of the item property shown for each item.</summary>
        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var comboBox = (SfComboBox)bindable;
            comboBox.SelectionChanged?.Invoke(comboBox, new SelectionChangedEventArgs(newValue == null ? Array.Empty<object>() : new[] { newValue }));
        }
    }

    /// <summary>Stand-in for Syncfusion.Maui.Inputs SfAutocomplete: a combo box that the user types into.</summary>
    public class SfAutocomplete : SfComboBox
    {
    }

    /// <summary>Stand-in for Syncfusion.Maui.Inputs SelectionChangedEventArgs.</summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> currentSelection)
        {
            CurrentSelection = currentSelection;
        }

        /// <summary>The items selected after the change.</summary>
        public IReadOnlyList<object> CurrentSelection { get; }
    }
}
