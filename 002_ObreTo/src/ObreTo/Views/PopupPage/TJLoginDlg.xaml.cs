/*
 * Shows the login page from AppSettings.LoginUrl in a web view inside a Mopups popup and checks
 * each URL the view navigates to. When TJLoginManager.InitUserToken accepts one, its sessId is
 * passed to MainViewModel.SetLogin and the popup is popped. The close button pops it without
 * logging in.
 */
using Mopups.Services;
using ObreTo.ViewModels;
using ObreTo.WebManager;

namespace ObreTo.Views.PopupPage;

public partial class TJLoginDlg : Mopups.Pages.PopupPage
{
    TJLoginManager snsManager;
    MainViewModel MainViewModel;

    public TJLoginDlg(MainViewModel mainViewModel)
    {
        InitializeComponent();
        MainViewModel = mainViewModel;
        snsManager = new TJLoginManager();
        webView.Source = AppSettings.LoginUrl + "/Main.tjc?mp=login&accessRoute=WINDOWS";
        webView.Navigated += WebView_Navigated;
    }

    private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
    {
        Console.WriteLine(e.Url);
        if (snsManager.InitUserToken(e.Url))
        {
            MainViewModel.SetLogin(snsManager.sessId);
            MopupService.Instance.PopAsync(true);
        }
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        MopupService.Instance.PopAsync(true);
    }
}
