/*
 * Points an embedded web view at a login address once, during construction; the click and
 * navigation handlers are empty.
 */
namespace ObreTo.Views;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LoginCheckPage : ContentPage
{
    public LoginCheckPage()
    {
        InitializeComponent();

        // Runs after InitializeComponent, which creates webView; the host comes from
        // AppSettings.HostUrl and the path and query are appended as fixed text.
        webView.Source = AppSettings.HostUrl("https://www.karaoke-login.example") + "/Main.tjc?mp=login&accessRoute=WINDOWS";
    }




    private void btnTJ_Clicked(object sender, EventArgs e)
    {

    }

    private void webView_Navigated(object sender, WebNavigatedEventArgs e)
    {
    }
}
