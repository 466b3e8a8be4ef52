/*
 * Tab button whose XAML layout binds to Text and ImageSource, both two-way with null defaults.
 */
using static System.Net.Mime.MediaTypeNames;

namespace ObreTo.Controls;

public partial class TabButton : ContentView
{
    public static readonly BindableProperty TextProperty =
		BindableProperty.Create(nameof(Text), typeof(string), typeof(TabButton), null, BindingMode.TwoWay);
	public static readonly BindableProperty ImageSourceProperty =
		BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(TabButton), null, BindingMode.TwoWay);

	public TabButton()
	{
		InitializeComponent();
	}
	public string Text
	{
		get => (string)GetValue(TextProperty);
		set => SetValue(TextProperty, value);
	}
	public ImageSource ImageSource
	{
		get => (ImageSource)GetValue(ImageSourceProperty);
		set => SetValue(ImageSourceProperty, value);
	}

	/// <summary>
	/// A click disables the whole view. Nothing in this class sets IsEnabled back to true, so the
	/// owner must re-enable it.
	/// </summary>
	private void btnTab_Clicked(object sender, EventArgs e)
	{
        this.IsEnabled = false;
    }
}
