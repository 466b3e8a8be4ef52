/*
 * Year and month selector view with bindable CommingYear and CommingMonth strings for its XAML to
 * show. Both default to empty text, and any string is accepted because nothing here checks a
 * range.
 */
using Syncfusion.Maui.Popup;

namespace ObreTo.Controls;

public partial class YYYYMMButton : ContentView
{
    public YYYYMMButton()
	{
		InitializeComponent();
	}

    // Define a bindable property for CommingYear

    public static readonly BindableProperty CommingYearProperty =
        BindableProperty.Create(
            nameof(CommingYear),
            typeof(string),
            typeof(YYYYMMButton),
            string.Empty,
            BindingMode.OneWay); // 根据需要设置绑定模式

    public string CommingYear
    {
        get => (string)GetValue(CommingYearProperty);
        set => SetValue(CommingYearProperty, value);
    }
    /// <summary>
    /// Registered without an explicit mode, so it takes the default one-way binding, the same as
    /// CommingYear.
    /// </summary>
    public static readonly BindableProperty CommingMonthProperty =
    BindableProperty.Create(
        nameof(CommingMonth),
        typeof(string),
        typeof(YYYYMMButton),
        string.Empty);

    public string CommingMonth
    {
        get => (string)GetValue(CommingMonthProperty);
        set => SetValue(CommingMonthProperty, value);
    }
}
