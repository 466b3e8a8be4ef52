/*
 * Runs the main screen's top bar, which holds the content tab buttons, an overflow menu of
 * external links and dialogs, and a search box that can be expanded. Each tab click resets the tab
 * row, disables the clicked tab and broadcasts a string-keyed message such as "POPULAR" or "AI"
 * through WeakReferenceMessenger. Any incoming "LOGOUT" message is replayed as a home click. Login
 * state is read from the MainViewModel in BindingContext, and submitted search text goes to the
 * MainPage resolved when the view loads. While search is open, a grid narrower than 1560 hides the
 * period area and the login and my-info buttons, and the width handler hides or restores them as
 * the grid resizes.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using ObreTo.Controls;
using ObreTo.ViewModels;
using ObreTo.Views.PopupPage;

namespace ObreTo.Views;

public partial class MainTopView : ContentView
{        
    /// <summary>
    /// Null until Loaded fires, so submitting a search depends on the view having loaded first.
    /// </summary>
    private MainPage mainPage;
    /// <summary>
    /// Holds the most recent info popup; each menu selection of that item replaces it with a new
    /// instance.
    /// </summary>
    public AppInfoPopup infodlg;

    public MainTopView()
	{
        InitializeComponent();
        Loaded += MainTopView_Loaded;
        // The payload is ignored; any LOGOUT message closes an empty search, resets the tabs and
        // sends HOME, exactly like the home button. The weak messenger does not by itself keep
        // this view alive.
        WeakReferenceMessenger.Default.Register<String, String>(this, "LOGOUT", (sender, m) => {
            btnHome_Clicked(null, null);
        });
    }
       
    private void MainTopView_Loaded(object sender, EventArgs e)
    {
        // The search box starts hidden on every load, leaving SearchBtn as the only way to open
        // it.
        SearchEntry.IsVisible = false;

        // Resolved from the app-wide service provider; FsEntryCore_Completed calls
        // SetSearchContent on this instance.
        mainPage = MauiProgram._serviceProvider.GetRequiredService<MainPage>();                
    }

    /// <summary>
    /// Enables all five tab buttons but restores the unselected style only on the chart, AI and
    /// theme buttons. The click handlers call this before disabling their own button, so the latest
    /// tab click leaves one disabled button.
    /// </summary>
    public void initTopContentBtn()
    {
        btnChartContent.IsEnabled = true;
        DeSelContentBtn(btnChartContent);
        btnLatestContent.IsEnabled = true;
        btnAIContent.IsEnabled = true;
        DeSelContentBtn(btnAIContent);
        btnThemeContent.IsEnabled = true;
        DeSelContentBtn(btnThemeContent);
        btnLegendContent.IsEnabled = true;
    }

    /// <summary>
    /// Only applies the selected style; the enabled state is left to the click handlers.
    /// </summary>
    public void SelChartContent()
    {
        SelContentBtn(btnChartContent);
    }

    public void SelAIContent()
    {
        SelContentBtn(btnAIContent);
    }
    public void SelThemContent()
    {
        SelContentBtn(btnThemeContent);
    }

    /// <summary>
    /// A dynamic resource is looked up by key, so the button follows later changes to the
    /// "TextButton" resource at runtime.
    /// </summary>
    private void DeSelContentBtn(Button btn)
    {
        btn.SetDynamicResource(Button.StyleProperty, "TextButton");
    }

    private void SelContentBtn(Button btn)
    {            
        btn.SetDynamicResource(Button.StyleProperty, "TextButtonSel");
    }
    #region ContentButton Click    
    /// <summary>
    /// Each tab handler follows the same order: close an empty search, reset the row, disable this
    /// tab, then send its message key.
    /// </summary>
    private void btnLegendContent_Clicked(object sender, EventArgs e)
    {
        CloseSearchIfOpen();
        initTopContentBtn();
        btnLegendContent.IsEnabled = false;
        WeakReferenceMessenger.Default.Send<String, String>(string.Empty, "LEGEND");
    }

    private void btnThemeContent_Clicked(object sender, EventArgs e)
    {
        CloseSearchIfOpen();
        initTopContentBtn();
        btnThemeContent.IsEnabled = false;
        WeakReferenceMessenger.Default.Send<String, String>(string.Empty, "THEME");
    }

    private void btnChartContent_Clicked(object sender, EventArgs e)
    {
        CloseSearchIfOpen();
        initTopContentBtn();
        btnChartContent.IsEnabled = false;
        WeakReferenceMessenger.Default.Send<String, String>(string.Empty, "POPULAR");
    }

    private void btnLatestContent_Clicked(object sender, EventArgs e)
    {
        CloseSearchIfOpen();
        initTopContentBtn();
        btnLatestContent.IsEnabled = false;
        WeakReferenceMessenger.Default.Send<String, String>(string.Empty, "LATEST");
    }

    /// <summary>
    /// The AI tab needs a login. When logged out, tab state is left as it was and the view model's
    /// message popup is shown instead. If BindingContext is not a MainViewModel, the click only
    /// closes an empty search.
    /// </summary>
    private void btnAIContent_Clicked(object sender, EventArgs e)
    {
        CloseSearchIfOpen();
        MainViewModel vm = this.BindingContext as MainViewModel;
        if (vm is not null) 
        {
            if (vm.IsLogin) 
            {
                initTopContentBtn();
                btnAIContent.IsEnabled = false;
                WeakReferenceMessenger.Default.Send<String, String>(string.Empty, "AI");
            }
            else
            {
                vm.MainMessagePopup();
            }
        }

    }
    #endregion   

    /// <summary>
    /// Unlike the tab buttons, HOME leaves every tab enabled after the reset.
    /// </summary>
    private void btnHome_Clicked(object sender, EventArgs e)
    {
        CloseSearchIfOpen();
        initTopContentBtn();        
        WeakReferenceMessenger.Default.Send<String, String>(string.Empty, "HOME");


    }

    #region 외부링크 메뉴 
    private void btnOutLinkMenu_Clicked(object sender, EventArgs e)
    {
        OutLinkMenu.IsVisible = true;
        // Giving focus to the menu border is what lets OutLinkMenu_UnFocused hide the menu once
        // focus moves elsewhere.
        OutLinkMenu.Focus();
    }

    private void OutLinkMenu_Focused(object sender, FocusEventArgs e)
    {
        if (sender is Border)
        {   //포커트 들어왔을때
            btnMenu.Source = ImageSource.FromFile("ic_menu_w.png");
            btnMenu.BackgroundColor = Colors.Transparent;
        }
    }

    private void OutLinkMenu_UnFocused(object sender, FocusEventArgs e)
    {
        if (sender is Border)
        {   //포커스 나갔을때
            // Losing focus is the general way the menu closes; each handled menu item also hides
            // it explicitly.
            OutLinkMenu.IsVisible = false;
            btnMenu.Source = ImageSource.FromFile("ic_menu_w.png");
            btnMenu.BackgroundColor = Colors.Transparent;
        }
    }

    private void OutLinkMenu_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "IsVisible")
        {
        }
    }
    /// <summary>
    /// Menu items are Labels, and the action is chosen by exact match on their text, so a label
    /// whose text matches no case does nothing.
    /// </summary>
    private async void MenuBtn_Tapped(object sender, TappedEventArgs e)
    {
        if (sender is Label label)
        {
            MainViewModel vm = this.BindingContext as MainViewModel;
            if (vm is not null)
            {
                if (!vm.IsLogin) 
                {
                    // These two items need a login. A logged-out user gets the message popup and
                    // the switch below is skipped.
                    if (label.Text.Contains("쿠폰등록") || label.Text.Contains("1:1문의"))
                    {                        
                        vm.MainMessagePopup();
                        return;
                    }
                }

                switch (label.Text)
                {
                    case "공지사항":
                        // The session id from AppSettings is concatenated into the query string,
                        // and the menu hides only after the launcher call completes.
                        await Launcher.OpenAsync("https://www.karaoke-service.example/Main.do?mp=footer_cs&accessRoute=WINDOWS&accessSessId=" + AppSettings.SessId);
                        OutLinkMenu.IsVisible = false;
                        break;
                    case "이벤트":
                        await Launcher.OpenAsync("https://www.karaoke-service.example/Main.do?mp=event&accessRoute=WINDOWS&accessSessId=" + AppSettings.SessId);
                        OutLinkMenu.IsVisible = false;
                        break;
                    case "쿠폰등록":
                        await Launcher.OpenAsync("https://www.karaoke-service.example/Main.do?mp=coupon&accessSessId=" + AppSettings.SessId + "&accessRoute=WINDOWS");
                        OutLinkMenu.IsVisible = false;
                        break;
                    case "1:1문의":
                        await Launcher.OpenAsync("https://www.karaoke-service.example/Main.do?mp=footer_cs_2&accessSessId=" + AppSettings.SessId + "&accessRoute=WINDOWS");
                        OutLinkMenu.IsVisible = false;
                        break;
                    case "노래신청":
                        await Launcher.OpenAsync("https://www.karaoke-maker.example/song/accompaniment_apply_agree");
                        OutLinkMenu.IsVisible = false;
                        break;
                    case "환경설정":
                        SettingMainToolkitDlg settingDlg = new SettingMainToolkitDlg();
                        Application.Current.MainPage.ShowPopup(settingDlg);
                        OutLinkMenu.IsVisible = false;
                        break;
                    case "로그아웃":
                        OutLinkMenu.IsVisible = false;
                        // The home button is passed to the view model's logout call.
                        vm.LogOut(btnHome);
                        break;
                    case "로그인":
                        OutLinkMenu.IsVisible = false;
                        vm.Login();
                        break;
                    case "정보":
                        OutLinkMenu.IsVisible = false;
                        infodlg = new AppInfoPopup();
                        Application.Current.MainPage.ShowPopup(infodlg);
                        break;
                }
            }
        }
    }
    #endregion

    #region 검색기능 관련 함수 
    private void SearchBtn_Clicked(object sender, EventArgs e)
    {
        OpenSeachEntry();
    }

    /// <summary>
    /// async void because it is used as a fire-and-forget UI action from the search button.
    /// </summary>
    public async void OpenSeachEntry()
    {
        SearchBtn.IsVisible = false;
        SearchEntry.IsVisible = true;
        SearchEntry.Focus();

        // Example: at a grid width of 1400 the period area and both buttons are hidden; at 1600
        // they stay visible.
        if (MainTopPartGrid.Width < 1560)
        {
            PeriodPart.IsVisible = false;
            btnLogin.IsVisible = false;
            btnMyInfo.IsVisible = false;
        }

        // Yields once so the UI thread gets a turn after the entry is shown. If focusing the inner
        // control still fails, one retry is dispatched after 50 ms.
        await Task.Yield();
        if (!fsEntryCoreControl.Focus()) 
        {
            this.Dispatcher.Dispatch(async () =>
            {
                await Task.Delay(50);
                fsEntryCoreControl.Focus();
            });
        }
    }

    /// <summary>
    /// PeriodPart's visibility serves as the flag for all three elements. Example: with search
    /// open, shrinking to 1400 hides them; widening to 1600 shows both buttons, but shows
    /// PeriodPart only when the view model's Period is non-empty. With search closed, any width
    /// change restores all three.
    /// </summary>
    private void MainTopPartGrid_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (sender is Grid && e.PropertyName.Equals("Width"))
        {
            if (SearchEntry.IsVisible)
            {
                if (MainTopPartGrid.Width < 1560)
                {
                    if (PeriodPart.IsVisible)
                    {
                        PeriodPart.IsVisible = false;
                        btnLogin.IsVisible = false;
                        btnMyInfo.IsVisible = false;
                    }
                }
                else
                {
                    if (!PeriodPart.IsVisible)
                    {
                        MainViewModel vm = this.BindingContext as MainViewModel;
                        if (vm is not null && !string.IsNullOrEmpty(vm.Period)) 
                        {
                            PeriodPart.IsVisible = true;
                        }
                        btnLogin.IsVisible = true;
                        btnMyInfo.IsVisible = true;
                    }
                }
            }
            else
            {
                if (!PeriodPart.IsVisible)
                {
                    PeriodPart.IsVisible = true;
                    btnLogin.IsVisible = true;
                    btnMyInfo.IsVisible = true;
                }
            }
        }
    }

    /// <summary>
    /// On close, the period area returns only for a logged-in user, while the login and my-info
    /// buttons always return.
    /// </summary>
    private void SearchEntryClose_Clicked(object sender, EventArgs e)
    {
        SearchEntry.IsVisible = false;
        SearchBtn.IsVisible = true;

        MainViewModel vm = this.BindingContext as MainViewModel;
        if (vm is not null)
        {
            if (vm.IsLogin)
            {
                PeriodPart.IsVisible = true;
            }
        }

        btnLogin.IsVisible = true;
        btnMyInfo.IsVisible = true;
    }
    /// <summary>
    /// Reuses the Completed path, passing the inner entry as the sender so the type check below
    /// succeeds.
    /// </summary>
    private void SearchButton_Clicked(object sender, EventArgs e)
    {
        FsEntryCore_Completed(fsEntryCoreControl, EventArgs.Empty);
    }
    private void FsEntryCore_Completed(object sender, EventArgs e)
    {
        FsEntryCore entCore = sender as FsEntryCore;        
        if (entCore is not null) 
        {
            string entText = entCore.Text;
            
            // Empty or whitespace-only text is ignored, so no search is started.
            if (!string.IsNullOrWhiteSpace(entText)) 
            {                            
                mainPage.SetSearchContent(entText);
            }
        }
    }

    /// <summary>
    /// A search box that contains typed text stays open across tab and home clicks; only an empty
    /// one is closed.
    /// </summary>
    private void CloseSearchIfOpen()
    {
        if (SearchEntry.IsVisible && string.IsNullOrWhiteSpace(fsEntryCoreControl.Text)) 
        {
            SearchEntryClose_Clicked(this, EventArgs.Empty);
        }
    }

    private void FsEntryCore_Focused(object sender, FocusEventArgs e)
    {
        // A thicker border and swapped icons mark the focused state; Unfocused resets the border
        // thickness and the close icon.
        SearchEntry.StrokeThickness = 3;
        imgBtnSearchClose.Source = ImageSource.FromFile("ic_search_focus.png");
        imgSearch.Source = ImageSource.FromFile("ic_and_chevron_left_20px.png");
    }

    private void FsEntryCore_Unfocused(object sender, FocusEventArgs e)
    {
        SearchEntry.StrokeThickness = 0;
        imgBtnSearchClose.Source = ImageSource.FromFile("ic_search_black.png");
        imgSearch.Source = ImageSource.FromFile("ic_and_chevron_left_20px.png");
    }
    #endregion

    private void LogOut_Clicked(object sender, EventArgs e)
    {
        
    }
    /// <summary>
    /// A logged-in user is sent to the shop page in the browser with the session id attached;
    /// otherwise the login flow starts.
    /// </summary>
    private async void Ticket_Tapped(object sender, TappedEventArgs e)
    {
        MainViewModel vm = this.BindingContext as MainViewModel;
        if (vm is not null)
        {
            if (vm.IsLogin) 
            {
                await Launcher.OpenAsync("https://www.karaoke-service.example/Main.do?mp=shop_1&accessSessId=" + AppSettings.SessId +"&accessRoute=WINDOWS");
            }
            else
            {
                vm.Login();
            }
        }
    }

}
