/*
 * Shows a fixed login URL in a web view inside a CommunityToolkit popup and passes every navigated
 * URL to TJLoginManager.InitUserToken. Once a URL is accepted, the manager's sessId goes to
 * MainViewModel.SetLogin and Close() dismisses the popup. The close button dismisses it without
 * logging in.
 */
using CommunityToolkit.Maui.Views;
using Mopups.Services;
using ObreTo.ViewModels;
using ObreTo.WebManager;

namespace ObreTo.Views.PopupPage;

public partial class TJLoginToolkitDlg : Popup
{
    TJLoginManager snsManager;
    MainViewModel MainViewModel;

    public TJLoginToolkitDlg(MainViewModel mainViewModel)
    {
        InitializeComponent();
        MainViewModel = mainViewModel;
        snsManager = new TJLoginManager();
        webView.Source = "https://www.karaoke-portal.example/Main.tjc?mp=login&accessRoute=WINDOWS";
        webView.Navigated += WebView_Navigated;
    }

    private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
    {
        Console.WriteLine(e.Url);
        if (snsManager.InitUserToken(e.Url))
        {
            MainViewModel.SetLogin(snsManager.sessId);
            Close();
        }
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        Close();
    }
}
