using static System.Net.Mime.MediaTypeNames;

namespace ObreTo.Controls;

public partial class TabButtonSearch : ContentView
{
    public static readonly BindableProperty TextProperty =
		BindableProperty.Create(nameof(Text), typeof(string), typeof(TabButtonSearch), null, BindingMode.TwoWay);

	public TabButtonSearch()
	{
		InitializeComponent();
	}
	public string Text
	{
		get => (string)GetValue(TextProperty);
		set => SetValue(TextProperty, value);
	}
	private void btnTab_Clicked(object sender, EventArgs e)
	{
        this.IsEnabled = false;
    }
}
