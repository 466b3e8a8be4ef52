/*
 * Tab button view with a bindable Text value; clicking it disables the whole view, and nothing
 * here turns it back on, so a pressed tab stays locked.
 */
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Popup;

namespace ObreTo.Controls;

public partial class TabButtonText : ContentView
{
    public TabButtonText()
	{
		InitializeComponent();
	}

    // Define a bindable property for Text

    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(TabButtonText),
            null,
            BindingMode.OneWay); // 根据需要设置绑定模式

    // Define a regular property to expose the Text value
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
    /// <summary>
    /// Sets IsEnabled on this ContentView rather than on the sender, so the lock covers the view as
    /// a whole and is one-way.
    /// </summary>
    private void btnTab_Clicked(object sender, EventArgs e)
    {
        // 按鈕被點擊後將其禁用
        IsEnabled = false;
    }
}
