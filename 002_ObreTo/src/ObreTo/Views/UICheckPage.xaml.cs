/*
 * Test page that creates its own SettingSpeakerMicVM as the binding context; clicking the
 * Syncfusion button flips that model's IsRunning flag and recolors the button's stroke to match.
 */
using CommunityToolkit.Maui.Core.Primitives;
using System.Runtime.Intrinsics.X86;
using ObreTo.ViewModels;

namespace ObreTo.Views;

public partial class UICheckPage : ContentPage
{
	/// <summary>
	/// Holds the same object assigned as BindingContext, so handlers change the model the page
	/// binds to.
	/// </summary>
	SettingSpeakerMicVM vm;
	bool isRunTest = false;

	public UICheckPage()
	{
		InitializeComponent();

		this.BindingContext = vm = new SettingSpeakerMicVM();
	}

	private void ProgressRadial_Pressed(object sender, EventArgs e)
	{

	}

	private void ProgressRadial_Clicked(object sender, EventArgs e)
	{

	}

	private void Button_Clicked(object sender, EventArgs e)
	{

	}

	private void SfButton_Clicked(object sender, EventArgs e)
	{
		var btn = sender as Syncfusion.Maui.Buttons.SfButton;
		// The cast yields null when sender isn't an SfButton, and then the click changes nothing.
		if(btn is not null)
		{
			vm.IsRunning = !vm.IsRunning;
			// The stroke follows the new value: DarkOrchid while running, Gray otherwise.
			if(vm.IsRunning)
			{
				btn.Stroke = Brush.DarkOrchid;
			}
			else
			{
				btn.Stroke = Brush.Gray;
			}
		}
	}

	private void mediaElement_MediaEnded(object sender, EventArgs e)
	{

	}

	private void mediaElement_MediaFailed(object sender, MediaFailedEventArgs e)
	{

	}

	private void mediaElement_StateChanged(object sender, MediaStateChangedEventArgs e)
	{

	}

	private void mediaElement_PositionChanged(object sender, MediaPositionChangedEventArgs e)
	{

	}

	private void mediaElement_MediaOpened(object sender, EventArgs e)
	{

	}
}
