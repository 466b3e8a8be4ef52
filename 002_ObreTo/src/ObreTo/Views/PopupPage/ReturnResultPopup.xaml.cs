/*
 * A popup returns a string result to whoever awaits it. That result is "LOGIN", "CLOSE", the
 * close-button text, or the outside-tap text when the user dismisses it by tapping outside.
 */
using CommunityToolkit.Maui.Views;

namespace ObreTo.Views.PopupPage;

public partial class ReturnResultPopup : Popup
{
	public ReturnResultPopup()
	{
        InitializeComponent();
        this.Size = new Size( 300, 300 );
        ResultWhenUserTapsOutsideOfPopup = "User Tapped Outside of Popup";
    }

	private async void Button_Clicked(object sender, EventArgs e)
	{
		// Changes the result and closes the popup
		await this.CloseAsync("Close button tapped");
	}

    private async void sfPopupNeedLogin_Close(object sender, EventArgs e)
    {
        await this.CloseAsync("CLOSE");
    }

    private async void Login_Clicked(object sender, EventArgs e)
    {
        await this.CloseAsync("LOGIN");
    }
}
