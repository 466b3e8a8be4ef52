/*
 * Switches between four song lists using buttons, where the one disabled button marks the list
 * being shown. Each click handler refreshes its list, calls initMylistButton to re-enable every
 * button and clear selections, then disables its own button. The reserved, favorite and recent
 * handlers first require login and otherwise show the main popup. A LOGOUT message returns to the
 * reserved list and empties the reserved songs.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using ObreTo.ViewModels;

namespace ObreTo.Views;
public partial class MainSongListView : ContentView
{
    /// <summary>
    /// Resolved once when the view is created and read only for its IsLogin flag.
    /// </summary>
    MainViewModel mainViewModel = MauiProgram._serviceProvider.GetRequiredService<MainViewModel>();
    public MainSongListView()
    {
        InitializeComponent();
        this.BindingContext = MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();

        // 최초에는 대기곡을 보여준다
        btnReserved.IsEnabled = false;

        // 로그아웃 메시지 처리
        WeakReferenceMessenger.Default.Register<string, string>(this, "LOGOUT", (r, m) =>
        {
            initMylistButton();
            btnReserved.IsEnabled = false;

            // The cast relies on BindingContext still being the MainSongListViewModel set in the
            // constructor.
            MainSongListViewModel vm = (MainSongListViewModel)this.BindingContext;
            vm.ReservedSongs.Clear();
        });

    }

    /// <summary>
    /// Re-enables every button, so callers must disable the selected button afterwards.
    /// </summary>
    public void initMylistButton()
    {
        btnRecord.IsEnabled = true;
        btnFavoriteSele.IsEnabled = true;
        btnRecent.IsEnabled = true;
        btnReserved.IsEnabled = true;

        // 모든 선택 해제
        ReservedView.DeSellectAll();
        FavoriteView.DeSellectAll();
        RecentView.DeSellectAll();

    }

    private void btnReserved_Clicked(object sender, EventArgs e)
    {
        // 로그인하지 않았으면 로그인 화면으로 이동
        if (mainViewModel.IsLogin == false)
        {
            mainViewModel.MainMessagePopup();
            return;
        }

        ReservedView.RefreshData();
        initMylistButton();
        // Must come after initMylistButton, which would otherwise re-enable this button.
        btnReserved.IsEnabled = false;
    }

    private void btnFavorite_Clicked(object sender, EventArgs e)
    {
        // 로그인하지 않았으면 로그인 화면으로 이동
        if (mainViewModel.IsLogin == false)
        {
            mainViewModel.MainMessagePopup();
            return;
        }

        FavoriteView.RefreshData();
        initMylistButton();
        btnFavoriteSele.IsEnabled = false;
    }

    private void btnRecent_Clicked(object sender, EventArgs e)
    {
        // 로그인하지 않았으면 로그인 화면으로 이동
        if (mainViewModel.IsLogin == false)
        {
            mainViewModel.MainMessagePopup();
            return;
        }

        RecentView.RefreshData();
        initMylistButton();
        btnRecent.IsEnabled = false;
    }

    /// <summary>
    /// Unlike the other handlers, this one has no login check.
    /// </summary>
    private void btnRecord_Clicked(object sender, EventArgs e)
    {
        RecordView.RefreshData();
        initMylistButton();
        btnRecord.IsEnabled = false;
    }
}
