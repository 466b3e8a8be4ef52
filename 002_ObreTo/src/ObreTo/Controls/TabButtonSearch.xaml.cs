/*
 * Search tab view exposing bindable Text (two-way, null default), Title (null default) and Count
 * (default 0) for the layout loaded by InitializeComponent.
 */
using static System.Net.Mime.MediaTypeNames;

namespace ObreTo.Controls;

public partial class TabButtonSearch : ContentView
{
    public static readonly BindableProperty TextProperty =
		BindableProperty.Create(nameof(Text), typeof(string), typeof(TabButtonSearch), null, BindingMode.TwoWay);
	public static readonly BindableProperty TitleProperty =
		BindableProperty.Create(nameof(Title), typeof(string), typeof(TabButtonSearch), null);
	public static readonly BindableProperty CountProperty =
		BindableProperty.Create(nameof(Count), typeof(int), typeof(TabButtonSearch), 0);

	public TabButtonSearch()
	{
		InitializeComponent();
	}
	public string Text
	{
		get => (string)GetValue(TextProperty);
		set => SetValue(TextProperty, value);
	}
	public string Title
	{
		get => (string)GetValue(TitleProperty);
		set => SetValue(TitleProperty, value);
	}
	public int Count
	{
		get => (int)GetValue(CountProperty);
		set => SetValue(CountProperty, value);
	}
	/// <summary>
	/// Each click disables this view, and no code here re-enables it, so the owning page has to
	/// restore IsEnabled before the tab can respond again.
	/// </summary>
	private void btnTab_Clicked(object sender, EventArgs e)
	{
        this.IsEnabled = false;
    }
}
