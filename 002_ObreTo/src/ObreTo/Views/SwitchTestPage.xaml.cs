/*
 * Code-behind page that only loads its XAML-defined layout when constructed.
 */
using ObreTo.Controls;

namespace ObreTo.Views;

public partial class SwitchTestPage : ContentPage
{
	public SwitchTestPage()
	{
		InitializeComponent();
	}
}
