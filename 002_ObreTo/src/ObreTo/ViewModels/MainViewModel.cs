/*
 * Holds the state behind the main, theme, latest-release and personalized screens and loads it
 * from the TJ API service into observable collections the views bind to. On first load,
 * GetMainData looks for an encrypted session stored by SettingService and hands it to SetLogin.
 * SetLogin checks the account, sets IsLogin, and calls GetMainData again, which now skips the
 * session step and fills the home lists. Several loaders are async void and end by setting IsReady
 * or calling UtilFuncs.SetReady, which the UI can use as a loading flag. Confirmation dialogs work
 * in one of two ways: a stored delegate run on "YES" (logout), or a TaskCompletionSource that
 * ShowPopupAsync returns and MessagePopupClose completes.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Platform;
using Mopups.Services;
using Syncfusion.Maui.Popup;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ObreTo.Controls;
using ObreTo.Models;
using ObreTo.Services;
using ObreTo.Views.PopupPage;
using Color = Microsoft.Maui.Graphics.Color;

namespace ObreTo.ViewModels;

public partial class MainViewModel : BaseViewModel
{

    /// <summary>
    /// Resolved from the service provider wherever it is needed (GetMainData, _logout, SetLogin),
    /// not set in a constructor.
    /// </summary>
    SettingService settingService;
    /// <summary>
    /// Set to true in the finally blocks of the loaders and set to false by SetLogin while account
    /// data is fetched.
    /// </summary>
    [ObservableProperty]
    bool isReady;



    /// <summary>
    /// Home theme cards; their ImgUrl values are rewritten to local file paths by GetMainData
    /// before the collection is built.
    /// </summary>
    [ObservableProperty]
    ObservableCollection<Array8> themeItems;
    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJRecentSongItems;
    [ObservableProperty]
    bool isCountRecentSong;
    [ObservableProperty]
    int countRecentSong;
    [ObservableProperty]
    ObservableCollection<Array5> artistItems;
    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJPopularItems;
    [ObservableProperty]
    ObservableCollection<Array4> tJFavoriteGenreItems;

    [ObservableProperty]
    ObservableCollection<ContentView> tjFavoriteGenreViews;

    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJAIItems;
    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJYesterdayItems;

    [ObservableProperty]
    ObservableCollection<Array10> tJLegendItems;


    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJRecommandItems;

    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJLatestItems;

    /// <summary>
    /// Last page loaded for the latest-release list. Zero means GetLatestData has not run yet, and
    /// LoadMoreLatestItem checks for that.
    /// </summary>
    int pageNo = 0;

    /// <summary>
    /// Month filter from the last GetLatestData call, kept so paging requests the same month.
    /// </summary>
    string yyyymm = string.Empty;

    [ObservableProperty]
    bool isAISub;
    [ObservableProperty]
    string aISubTile = string.Empty;
    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJAIRecommandItems;
    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJAIWeekItems;

    [ObservableProperty]
    ObservableCollection<TJ301AIGenre> tJAIGenreItems;

    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJAILastYearItems;

    [ObservableProperty]
    ObservableCollection<SonInfoPlayCount> songlistA;

    [ObservableProperty]
    ObservableCollection<SonInfoPlayCount> songlistB;
    [ObservableProperty]
    ObservableCollection<SonInfoPlayCount> songlistC;

    [ObservableProperty]
    string tasteA = string.Empty;
    [ObservableProperty]
    string tpA = string.Empty;
    [ObservableProperty]
    int rnA;
    [ObservableProperty]
    int tCntA = 0;
    [ObservableProperty]
    string tasteB = string.Empty;
    [ObservableProperty]
    string tpB = string.Empty;
    [ObservableProperty]
    int rnB;
    [ObservableProperty]
    int tCntB;
    [ObservableProperty]
    string tasteC = string.Empty;
    [ObservableProperty]
    string tpC = string.Empty;
    [ObservableProperty]
    int rnC;
    [ObservableProperty]
    int tCntC;


    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJAiTop100Items = new ObservableCollection<SongInfoBase>();
    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJAISubItems = new ObservableCollection<SongInfoBase>();
    /// <summary>
    /// Page number for the AI sub lists. It is only read here, so callers set it before
    /// GetAISubData or GetAISubWeekData.
    /// </summary>
    public int PageNo_AISub;

    [ObservableProperty]
    bool isThemeSub;
    [ObservableProperty]
    ThemeInfo tJThemeSelectSub;

    [ObservableProperty]
    ObservableCollection<ThemeInfo> tJThemeItems;

    [ObservableProperty]
    ThemeInfo tJThemeItem1;

    [ObservableProperty]
    ThemeInfo tJThemeItem2;

    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJThemeItems1;

    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJThemeItems2;

    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJThemeItemsSub;

    /// <summary>
    /// Border colors cycled over the favorite-genre views by index modulo 3.
    /// </summary>
    List<string> strokecolor = new List<string>() { "#f23568", "#653bbf", "#4b78ec" };
    [ObservableProperty]
    bool isShowMainPlayer = false;
    [ObservableProperty]
    bool isLogin = false;
    [ObservableProperty]
    string searchKeyword = string.Empty;

    [ObservableProperty]
    bool searching = false;

    [ObservableProperty]
    string period = string.Empty;

    [ObservableProperty]
    string ticketCount = "-";
    [ObservableProperty]
    string nickName = string.Empty;
    

    [ObservableProperty]
    bool isNormalPlayer = false;

    [ObservableProperty]
    bool isOpenNeedLoginMessage = false;

    [ObservableProperty]
    bool isOpenNeedPaidMessage = false;

    /// <summary>
    /// Set by ShowPopupAsync and completed and cleared by MessagePopupClose. It is null when no
    /// awaited dialog is open.
    /// </summary>
    public TaskCompletionSource<string> PopupResponseTask { get; private set; }

    /// <summary>
    /// Action run by MessagePopupClose only when the answer is "YES". LogOut stores _logout here,
    /// and it is reset after every close.
    /// </summary>
    DelegateFunc _delegateFunc;

    [ObservableProperty]
    bool isOpenMessage = false;

    [ObservableProperty]
    string messageContent = string.Empty;

    [ObservableProperty]
    bool isCancelButtonVisible = true;

    /// <summary>
    /// Used when the container does not inject arguments. The API service is then taken from the
    /// app-wide provider, so that provider must already be built.
    /// </summary>
    public MainViewModel()
    {
        this.apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
    }

    public MainViewModel(TJApiService apiService)
    {
        this.apiService = apiService;
    }
    TJApiService apiService { get; set; }

    /// <summary>
    /// Last home response. It is kept so its arrays can be copied into the collections below.
    /// </summary>
    TJ200Result mainDataList { get; set; }
    /// <summary>
    /// Created lazily from the service provider by the methods that need it, using the ??= operator
    /// or a null check.
    /// </summary>
    internal MainSongListViewModel mainSongListViewModel { get; set; }

    /// <summary>
    /// Converts a home theme card into a ThemeInfo so the theme sub screen can use the same type as
    /// the theme list. It then broadcasts the theme's Seq under the "THEME" token.
    /// </summary>
    [RelayCommand]
    public void GoToThemeListMain(Array8 themeInfo)
    {
        ThemeInfo ti = new ThemeInfo()
        {
            Title = themeInfo.Title,
            ThemeTitle = themeInfo.ThemeName,
            Seq = themeInfo.Seq,
            Song = themeInfo.Song,
            ImgUrl = themeInfo.ImgUrl,
        };
        this.TJThemeSelectSub = ti;

        // Receivers registered for "THEME" get the sequence as a string. They are expected to call
        // GetThemeSubData with it.
        WeakReferenceMessenger.Default.Send(themeInfo.Seq.ToString(), "THEME");
    }

    /// <summary>
    /// Resets the Selected flag on the five home song lists. Theme, latest and AI lists are left as
    /// they are. Null or empty lists are skipped.
    /// </summary>
    public void DeselectAllItems()
    {

        if (TJRecommandItems != null && TJRecommandItems.Count > 0)
        {
            foreach (var item in TJRecommandItems)
            {
                item.Selected = false;
            }
        }

        if (TJRecentSongItems != null && TJRecentSongItems.Count > 0)
        {
            foreach (var item in TJRecentSongItems)
            {
                item.Selected = false;
            }
        }
        if (TJAIItems != null && TJAIItems.Count > 0)
        {
            foreach (var item in TJAIItems)
            {
                item.Selected = false;
            }
        }

        if (TJPopularItems != null && TJPopularItems.Count > 0)
        {
            foreach (var item in TJPopularItems)
            {
                item.Selected = false;
            }
        }

        if (TJYesterdayItems != null && TJYesterdayItems.Count > 0)
        {
            foreach (var item in TJYesterdayItems)
            {
                item.Selected = false;
            }
        }


    }

    /// <summary>
    /// Loads the home screen. When the user is not logged in and a session is saved, it hands over
    /// to SetLogin and returns. SetLogin calls this method again once IsLogin is true. With no
    /// saved session, the home data is loaded anonymously.
    /// </summary>
    public async void GetMainData()
    {

        try
        {
            // The session lookup runs only when not logged in, so the second call from SetLogin
            // goes straight to the API.
            if (!IsLogin)
            {
                settingService = MauiProgram._serviceProvider.GetRequiredService<SettingService>();
                var sessid = await settingService.Get<string>("SESSION");
                if (!string.IsNullOrEmpty(sessid))
                {
                    // The stored session is encrypted by SetLogin, so it is decrypted here before
                    // reuse.
                    var sessidDec = StringCipher.Decrypt(sessid);
                    SetLogin(sessidDec);
                    // Returning here still runs the finally block. IsReady becomes true before
                    // SetLogin has finished, and SetLogin then sets it false again after its first
                    // await.
                    return;
                }
            }

            // A null result leaves every collection unchanged, and IsReady is still set in
            // finally.
            mainDataList = await apiService.GetTJ200ServiceAsync();
            if (mainDataList == null)
            {
                return;
            }
            TJRecommandItems = new ObservableCollection<SongInfoBase>(mainDataList.A1);
            TJRecentSongItems = new ObservableCollection<SongInfoBase>(mainDataList.A2);
            // Theme images are cached on disk. If the file already exists, its local path replaces
            // the URL; otherwise DownloadImage's return value replaces it.
            foreach (var previewItem in mainDataList.A8)
            {
                var filePath = UtilFuncs.GetDownFilePath(previewItem.ImgUrl);
                if (!File.Exists(filePath))
                {
                    previewItem.ImgUrl = UtilFuncs.DownloadImage(previewItem.ImgUrl);
                    MauiProgram.logger.Debug("Main 테마 Image Download - " + previewItem.ImgUrl);
                }
                else
                {
                    previewItem.ImgUrl = filePath;
                }
            }
            ThemeItems = new ObservableCollection<Array8>(mainDataList.A8);
            ArtistItems = new ObservableCollection<Array5>(mainDataList.A5);
            TJPopularItems = new ObservableCollection<SongInfoBase>(mainDataList.A6);
            // Gives popular songs a 1-based rank: the first item gets Order 1, the tenth gets 10.
            for (int i = 0; i < TJPopularItems.Count; i++)
            {
                TJPopularItems[i].Order = i + 1;
            }
            TJAIItems = new ObservableCollection<SongInfoBase>(mainDataList.A3);
            TJYesterdayItems = new ObservableCollection<SongInfoBase>(mainDataList.A9);
            TJFavoriteGenreItems = new ObservableCollection<Array4>(mainDataList.A4);
            // Replaced on each load so that views from an earlier load are not kept alongside the
            // new ones.
            TjFavoriteGenreViews = new ObservableCollection<ContentView>();
            TJLegendItems = new ObservableCollection<Array10>(mainDataList.A10);
         

            // One FavoriteGenreItem view per genre. The index picks the stroke color, so genres 1,
            // 4 and 7 share the first color.
            for (int i = 0; i < TJFavoriteGenreItems.Count; i++)
            {
                //MainPage에서의 Genre Item에 대한 View 구성
                FavoriteGenreItem v = new FavoriteGenreItem(TJFavoriteGenreItems[i]);
                v.StrokeColor = Color.FromArgb(strokecolor[i % 3]);
                this.TjFavoriteGenreViews.Add(v);
            }

        }
        finally
        {
            IsReady = true;
        }

    }


    /// <summary>
    /// Loads the first page of up to 40 songs for the given month. It resets pageNo to 1 so
    /// LoadMoreLatestItem continues from page 2. Errors are logged, and the ready flag is restored
    /// in every case.
    /// </summary>
    internal async void GetLatestData(string yyyymm)
    {
        this.yyyymm = yyyymm;
        // The month and page are stored before the request, so paging uses this month even if the
        // request fails.
        this.pageNo = 1;
        try
        {
            var result = await this.apiService.GetTJ310ServiceAsync(pageNo, 40, yyyymm);
            if (result != null)
            {
                TJLatestItems = new ObservableCollection<SongInfoBase>(result.SongInfoList);

            }
        }
        catch (Exception ex)
        {
            MauiProgram.logger.Error(ex);
        }
        finally
        {
            UtilFuncs.SetReady(true);
        }



    }

    /// <summary>
    /// Appends the next 40-song page when the bound SfListView asks for more items. The command
    /// argument must be that list view, or nothing happens.
    /// </summary>
    [RelayCommand]
    public async Task LoadMoreLatestItem(object obj)
    {

        // If the first page returned fewer than 40 songs, there are no more pages. Only the total
        // count is checked, so more pages are requested as long as at least 40 items are loaded.
        if (TJLatestItems == null || TJLatestItems.Count < 40)
        {
            return;
        }

        // Paging is possible only after GetLatestData has set pageNo to 1.
        if (pageNo == 0)
            return;

        var listView = obj as Syncfusion.Maui.ListView.SfListView;
        if (listView == null)
        {
            return;
        }
        var totCnt = listView.DataSource.Items.Count;
        if (totCnt < 40)
        {
            return;
        }
        // Shows the list's lazy-loading indicator until the request finishes. It is cleared at the
        // end on both paths.
        listView.IsLazyLoading = true;

        // The page is advanced before the request and stepped back if the result is null. For
        // example, a failed page-3 request leaves pageNo at 2, so the next scroll asks for page 3
        // again.
        pageNo++;
        UtilFuncs.SetReady(false);
        await Task.Delay(100);
        var result = await this.apiService.GetTJ310ServiceAsync(pageNo, 40, yyyymm);
        if (TJLatestItems != null && result != null)
        {
            foreach (var item in result.SongInfoList)
            {
                TJLatestItems.Add(item);
            }
        }
        else
        {
            pageNo--;
        }
        UtilFuncs.SetReady(true);

        listView.IsLazyLoading = false;
    }

    /// <summary>
    /// Chooses the personalized section. With five or more recent songs it loads AI recommendations
    /// from TJ301. With fewer, it fills TJAiTop100Items through GetTop100ForAi.
    /// </summary>
    public async void GetAItData()
    {
        try
        {
            // The recent-song count comes from the song-list view model, which is created on first
            // use.
            mainSongListViewModel ??= MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();
            CountRecentSong = await this.mainSongListViewModel.GetRecentSongs();

            // Same rule as OnCountRecentSongChanged. It is set here explicitly so the check below
            // reads it right away.
            this.IsCountRecentSong = CountRecentSong > 4;

            if (IsCountRecentSong)
            {
                //맞춤곡
                var res = await apiService.GetTJ301ServiceAsync();
                if (res == null)
                {
                    return;
                }

                TJAIRecommandItems = new ObservableCollection<SongInfoBase>(res.A1);

                TJAIGenreItems = new ObservableCollection<TJ301AIGenre>(res.A2);

                TJAIWeekItems = new ObservableCollection<SongInfoBase>(res.A3);

                TJAILastYearItems = new ObservableCollection<SongInfoBase>(res.A4);

                // Each genre's song list is cut to its first five entries. For example, a list of
                // 8 has 3 removed, starting at index 5.
                foreach (var item in TJAIGenreItems)
                {
                    if (item.Songlist.Count > 5)
                    {
                        item.Songlist.RemoveRange(5, item.Songlist.Count - 5);
                    }
                }

                // The three taste panels (A, B, C) are filled only when at least three genres came
                // back. With two or fewer, they keep their previous values.
                if (TJAIGenreItems.Count > 2)
                {
                    SonglistA = new ObservableCollection<SonInfoPlayCount>(this.TJAIGenreItems[0].Songlist);
                    SonglistB = new ObservableCollection<SonInfoPlayCount>(this.TJAIGenreItems[1].Songlist);
                    SonglistC = new ObservableCollection<SonInfoPlayCount>(this.TJAIGenreItems[2].Songlist);

                    // The taste code is upper-cased before UtilFuncs.GetGenreText maps it to
                    // display text.
                    TasteA = UtilFuncs.GetGenreText(this.TJAIGenreItems[0].Taste.ToUpper());
                    TpA = this.TJAIGenreItems[0].Tp;
                    RnA = this.TJAIGenreItems[0].Rn;
                    TCntA = this.TJAIGenreItems[0].TCnt;
                    TasteB = UtilFuncs.GetGenreText(this.TJAIGenreItems[1].Taste.ToUpper());
                    TpB = this.TJAIGenreItems[1].Tp;
                    RnB = this.TJAIGenreItems[1].Rn;
                    TCntB = this.TJAIGenreItems[1].TCnt;
                    TasteC = UtilFuncs.GetGenreText(this.TJAIGenreItems[2].Taste.ToUpper());
                    TpC = this.TJAIGenreItems[2].Tp;
                    RnC = this.TJAIGenreItems[2].Rn;
                    TCntC = this.TJAIGenreItems[2].TCnt;
                }
            }
            else
            {
                // Not awaited. The finally block sets IsReady before the top list has arrived.
                GetTop100ForAi();
            }
        }
        finally
        {
            IsReady = true;
        }
    }

    /// <summary>
    /// Fills TJAiTop100Items from a TJ300 request and numbers the items from 1. The list is cleared
    /// first, so a null result leaves it empty.
    /// </summary>
    private async void GetTop100ForAi()
    {
        var res = await this.apiService.GetTJ300ServiceAsync(1, 10, "PS", "B", "ALLALL");
        TJAiTop100Items.Clear();
        if (res == null)
        {
            return;
        }
        for (int i = 0; i < res.SongInfoList.Count; i++)
        {
            SongInfoBase info = res.SongInfoList[i];
            info.Order = i + 1;
            this.TJAiTop100Items.Add(info);
        }
    }

    /// <summary>
    /// Loads the weekly AI sub list for PageNo_AISub with a page size of 40. On a null result or an
    /// exception, the current list is kept. The ready flag is off during the request.
    /// </summary>
    public async void GetAISubWeekData()
    {
        UtilFuncs.SetReady(false);
        try
        {
            var result = await apiService.GetTJ303ServiceAsync(0, PageNo_AISub, 40);

            // A new collection replaces the old one, so views bound to the property get a change
            // notification rather than item events.
            if (result != null)
            {
                TJAISubItems = new ObservableCollection<SongInfoBase>(result.SongInfoList);
                return;
            }


            return;

        }
        catch (Exception ex)
        {
            MauiProgram.logger.Error(ex);
            return;
        }
        finally
        {
            UtilFuncs.SetReady(true);
        }


    }

    /// <summary>
    /// Loads the AI recommendation sub list for PageNo_AISub. Unlike the weekly variant, it clears
    /// the current collection first, so a null result leaves it empty.
    /// </summary>
    internal async void GetAISubData()
    {
        UtilFuncs.SetReady(false);
        try
        {
            var result = await apiService.GetTJ302ServiceAsync(PageNo_AISub, 40);

            // This clears the existing instance, and on success a new instance is assigned, so
            // both collection events and a property change are raised.
            TJAISubItems.Clear();
            if (result != null)
            {
                TJAISubItems = new ObservableCollection<SongInfoBase>(result.SongInfoList);
                return;
            }


            return;

        }
        catch (Exception ex)
        {
            MauiProgram.logger.Error(ex);
            return;
        }
        finally
        {
            UtilFuncs.SetReady(true);
        }


    }

    [RelayCommand]
    public async Task LoadMoreLatestItem1(object obj)
    {
    }

    /// <summary>
    /// Loads the theme list and the songs of the first two themes. It runs only once: after
    /// TJThemeItem1 is set, later calls just switch back to the list view.
    /// </summary>
    internal async void GetThemeData()
    {

        try
        {
            // Switches the screen out of the single-theme sub view before the early return, so
            // revisiting the page shows the list.
            IsThemeSub = false;
            if (TJThemeItem1 != null)
            {
                return;
            }
            else
            {
                var res = await this.apiService.GetTJ304ServiceAsync();

                // An empty or null theme list ends the load, and IsReady is still set in finally.
                if (res == null || res.TJ304List.Count < 1)
                {
                    MauiProgram.logger.Debug("GetTJ304ServiceAsync - No Result");
                    return;
                }

                // Same disk cache as the home themes. Each ImgUrl ends up as a local path, either
                // existing or downloaded.
                foreach (var themeInfo in res.TJ304List)
                {
                    var filePath = UtilFuncs.GetDownFilePath(themeInfo.ImgUrl);
                    if (!File.Exists(filePath))
                    {
                        themeInfo.ImgUrl = UtilFuncs.DownloadImage(themeInfo.ImgUrl);
                    }
                    else
                    {
                        themeInfo.ImgUrl = filePath;
                    }
                    MauiProgram.logger.Debug(this.GetType().FullName + " - " + themeInfo.ImgUrl);
                }

                // One entry per Seq, keeping the first. The query is deferred, so it runs when
                // TJThemeItems is built below, after the two Remove calls. The themes taken as
                // TJThemeItem1 and TJThemeItem2 are therefore not in it.
                IEnumerable<ThemeInfo> uniqueList = res.TJ304List
                        .GroupBy(t => t.Seq)
                        .Select(g => g.First());


                // The first theme is always present here because of the count check above.
                TJThemeItem1 = res.TJ304List.FirstOrDefault();
                res.TJ304List.Remove(TJThemeItem1);

                TJThemeItem2 = res.TJ304List.FirstOrDefault();
                res.TJ304List.Remove(TJThemeItem2);


                // Enumerating uniqueList here is what applies the grouping.
                TJThemeItems = new ObservableCollection<ThemeInfo>(uniqueList);


                var res1 = await this.apiService.GetTJ305ServiceAsync(1, 5, TJThemeItem1.Seq.ToString());

                if (res1 != null)
                {
                    TJThemeItems1 = new ObservableCollection<SongInfoBase>(res1.SongInfoList);
                }

                // With only one theme, TJThemeItem2 is null and its song request is skipped, so
                // TJThemeItems2 keeps its previous value.
                var res2 = TJThemeItem2 == null ? null : await this.apiService.GetTJ305ServiceAsync(1, 5, TJThemeItem2.Seq.ToString());

                if (res2 != null)
                {
                    TJThemeItems2 = new ObservableCollection<SongInfoBase>(res2.SongInfoList);
                }

            }
        }
        finally
        {
            IsReady = true;
        }
    }



    /// <summary>
    /// Switches to the single-theme view and loads up to 50 songs for the given Seq. A null result
    /// clears the current list instead of keeping another theme's songs.
    /// </summary>
    internal async void GetThemeSubData(string seq)
    {
        IsThemeSub = true;
        var res = await this.apiService.GetTJ305ServiceAsync(1, 50, seq);
        if (res != null)
        {
            TJThemeItemsSub = new ObservableCollection<SongInfoBase>(res.SongInfoList);
        }
        else
        {
            if (TJThemeItemsSub != null)
                this.TJThemeItemsSub.Clear();
        }
        // Unlike the other loaders, there is no try/finally here, so an exception from the request
        // skips this line.
        IsReady = true;
    }

    /// <summary>
    /// Used from the theme list. It stores the chosen theme for the sub screen header and
    /// broadcasts its Seq the same way GoToThemeListMain does.
    /// </summary>
    [RelayCommand]
    public void GoToThemeList(ThemeInfo themeInfo)
    {
        this.TJThemeSelectSub = themeInfo;
        WeakReferenceMessenger.Default.Send(themeInfo.Seq.ToString(), "THEME");
    }

    /// <summary>
    /// Adds every song of the open theme to the reservation store, then reloads the reserved list.
    /// Logged-out users get the need-login message instead.
    /// </summary>
    [RelayCommand]
    public async Task PlayAllThemeList()
    {
        if (!IsLogin)
        {
            MainMessagePopup();
            return;
        }

        if (TJThemeItemsSub == null)
        {
            return;
        }
        // Songs are saved one at a time, awaited, from last to first.
        foreach (var item in TJThemeItemsSub.Reverse())
        {
            var save = await UtilFuncs.dBService.SaveItem(item, true);
        }
        // Reloads from the store after all saves have finished.
        mainSongListViewModel.GetReservedSongs();
    }




    [RelayCommand]
    public void ShowMainPlayer()
    {
        this.IsShowMainPlayer = !this.IsShowMainPlayer;
    }

    /// <summary>
    /// Keeps the personalized-section switch in step with the count. For example, 4 recent songs
    /// gives false and 5 gives true.
    /// </summary>
    partial void OnCountRecentSongChanged(int value)
    {
        this.IsCountRecentSong = CountRecentSong > 4;

    }

    partial void OnIsShowMainPlayerChanging(bool oldValue, bool newValue)
    {
        var mainPlayer = MauiProgram._serviceProvider.GetRequiredService<MainPlayerViewModel>();
    }

    /// <summary>
    /// Refuses to open the main player panel while the player view model is in mini or full mode.
    /// Setting the value back to false runs this handler again, where it does nothing.
    /// </summary>
    partial void OnIsShowMainPlayerChanged(bool oldValue, bool newValue)
    {
        var mainPlayer = MauiProgram._serviceProvider.GetRequiredService<MainPlayerViewModel>();

        if (newValue)
        {
            if (mainPlayer.IsMiniMode || mainPlayer.IsFullMode)
            {
                this.IsShowMainPlayer = false;
            }
        }
    }

    /// <summary>
    /// Closes the need-login message and opens the login dialog as a Mopups page. The dialog gets
    /// this view model, presumably to call SetLogin.
    /// </summary>
    [RelayCommand]
    public async void Login()
    {
        this.IsOpenNeedLoginMessage = false;
        var popup = new TJLoginDlg(this);

        await MopupService.Instance.PushAsync(popup, true);
    }

    /// <summary>
    /// Does not log out directly. It opens the shared message popup with a confirmation text and
    /// cancel button, and leaves _logout for MessagePopupClose to run on "YES".
    /// </summary>
    [RelayCommand]
    public void LogOut(object btnHome = null)
    {

        this.IsOpenMessage = true;
        this.IsCancelButtonVisible = true;
        this.MessageContent = "로그아웃 하시겠습니까?";
        _delegateFunc = new DelegateFunc(_logout);
    }

    /// <summary>
    /// Clears all login state: paid flag, in-memory session, saved session, period and ticket
    /// display. It then empties the reserved songs, closes the player if shown, and broadcasts
    /// "LOGOUT". Saving an empty session means the next GetMainData does not log in again.
    /// </summary>
    private void _logout()
    {
        AppSettings.PAIDUSER = false;
        AppSettings.SessId = string.Empty;
        settingService = MauiProgram._serviceProvider.GetRequiredService<SettingService>();
        settingService.Save("SESSION", string.Empty);
        Period = string.Empty;
        IsLogin = false;
        this.TicketCount = "-";

        if (mainSongListViewModel == null)
        {
            mainSongListViewModel = MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();
        }

        // Reserved songs belong to the session, so they are all deleted and the list is marked
        // empty.
        mainSongListViewModel.DeleteReservedALL();
        mainSongListViewModel.EmptyResevedList = true;

        if (IsShowMainPlayer)
        {
            mainSongListViewModel.mainPlayerViewModel.ClosePlayer();
        }

        WeakReferenceMessenger.Default.Send(string.Empty, "LOGOUT");
    }

    /// <summary>
    /// Checks the session with the server first, so an expired session leads to logout instead of
    /// opening the shop. On success, the shop opens in the external browser with the session id
    /// attached.
    /// </summary>
    [RelayCommand]
    public async void ShopOpen()
    {
        var logincheck = await CheckSessionIdAsync();
        if (logincheck)
        {
            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync("https://shop.example/Main.tjc?mp=shop_1&accessSessId=" + AppSettings.SessId + "&accessRoute=WINDOWS");
            this.IsOpenNeedPaidMessage = false;
        }
    }

    /// <summary>
    /// Returns false without a server call when not logged in. If the server rejects the session,
    /// it shows an expiry message and runs _logout before returning false.
    /// </summary>
    internal async Task<bool> CheckSessionIdAsync()
    {
        if (!IsLogin)
        {
            return false;
        }
        var res = await UtilFuncs.CheckSessionIdAsync();
        if (!res)
        {
            UtilFuncs.MessageBox("로그인 세션이 만료 되었습니다.\n 다시 로그인해주세요.");
            _logout();
        }
        return res;
    }

    /// <summary>
    /// Completes a login for a plain session id. It stores the encrypted id, fetches the period and
    /// account info, sets the ticket display and paid flag, then loads home data and the user's
    /// song lists. If account info fails, it logs out again.
    /// </summary>
    internal async void SetLogin(string sessid)
    {
        try
        {
            // Stored encrypted, matching the Decrypt call in GetMainData.
            var sessidEnc = StringCipher.Encrypt(sessid);
            settingService = MauiProgram._serviceProvider.GetRequiredService<SettingService>();

            await settingService.Save("SESSION", sessidEnc);
            // The loading flag is lowered only after the session is saved. It is raised again in
            // finally.
            IsReady = false;



            AppSettings.SessId = sessid;
            // AppSettings.SessId is set first because the following service calls use the current
            // session.
            Period = await this.apiService.GetTJ99ServiceAsync();
            var myinfo = await apiService.GetTJ6ServiceAsync();

            if (myinfo != null)
            {
                // Auto-settlement "Y" (compared in upper case) shows the subscription label.
                // Otherwise the remaining days are shown, for example "12".
                if (myinfo.AutoSettleSts.ToUpper().Equals("Y"))
                {
                    TicketCount = "구독";
                }
                else
                {
                    TicketCount = myinfo.RemainDay.ToString();
                }

                this.NickName = myinfo.NickName;
                // The paid flag is only set to true here; _logout clears it.
                if (myinfo.RemainDay > 0 || myinfo.AutoSettleSts.ToUpper().Equals("Y"))
                {
                    AppSettings.PAIDUSER = true;
                }

                // IsLogin must be true before GetMainData is called, or GetMainData would read the
                // saved session again and call SetLogin once more. The TJ398 cache request is
                // started without being awaited.
                this.IsLogin = true;

                //맞춤곡 Cache
                this.apiService.GetTJ398ServiceAsync();

                //곡리스트 + 맞춤곡 정보 가져오기
                GetMainData();

                if (mainSongListViewModel == null)
                {
                    mainSongListViewModel = MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();
                }
                mainSongListViewModel.GetReservedSongs();
                // The awaited count goes through CountRecentSong, whose change handler updates
                // IsCountRecentSong.
                var count = await mainSongListViewModel.GetRecentSongs();
                this.CountRecentSong = count;
                mainSongListViewModel.GetFavoriteSongFolders();
            }
            else
            {
                MauiProgram.logger.Error("사용자 정보 가져오기 실패");
                TicketCount = "-";
                _logout();

            }

            

            
        }
        finally
        {
            IsReady = true;
        }
    }

    /// <summary>
    /// Refreshes the ticket display and paid flag from the server for a logged-in user, and returns
    /// AppSettings.PAIDUSER. When not logged in, it returns the current flag without a request. A
    /// failed lookup logs out, which sets the flag to false.
    /// </summary>
    public async Task<bool> CheckPaidUserAsync()
    {
        if (this.IsLogin)
        {
            var myinfo = await apiService.GetTJ6ServiceAsync();

            if (myinfo != null)
            {
                if (myinfo.AutoSettleSts.ToUpper().Equals("Y"))
                {
                    TicketCount = "구독";
                }
                else
                {
                    TicketCount = myinfo.RemainDay.ToString();
                }

                if (myinfo.RemainDay > 0 || myinfo.AutoSettleSts.ToUpper().Equals("Y"))
                {
                    AppSettings.PAIDUSER = true;
                }

            }
            else
            {
                MauiProgram.logger.Error("사용자 정보 가져오기 실패");
                TicketCount = "-";
                _logout();
            }
        }
        return AppSettings.PAIDUSER;
    }

    /// <summary>
    /// Fades a view to full opacity over 250 ms; FadeOutAsync does the reverse to zero.
    /// </summary>
    async Task FadeInAsync(View view)
    {
        await view.FadeTo(1, 250);
    }

    async Task FadeOutAsync(View view)
    {
        await view.FadeTo(0, 250);
    }

    /// <summary>
    /// Shows the need-login message. PlayAllThemeList uses it as its logged-out response.
    /// </summary>
    [RelayCommand]
    public void MainMessagePopup()
    {
        this.IsOpenNeedLoginMessage = true;
    }

    /// <summary>
    /// Closes both the need-login and need-paid messages together.
    /// </summary>
    [RelayCommand]
    public void MainMessagePopupClose()
    {
        this.IsOpenNeedLoginMessage = false;
        this.IsOpenNeedPaidMessage = false;
    }

    [RelayCommand]
    public void MessagePopup()
    {
        this.IsOpenMessage = true;
    }

    /// <summary>
    /// Single close path for the shared message popup. It passes the answer to any awaiting
    /// ShowPopupAsync caller and runs the stored delegate only for "YES".
    /// </summary>
    [RelayCommand]
    public void MessagePopupClose(string yesno)
    {
        this.IsOpenMessage = false;
        this.MessageContent = string.Empty;
        // The task is completed and then cleared, so it is completed at most once.
        this.PopupResponseTask?.SetResult(yesno);
        this.PopupResponseTask = null;
        if (yesno.Equals("YES"))
        {
            if (_delegateFunc != null)
            {
                _delegateFunc();
            }
        }

        _delegateFunc = null;
    }

    /// <summary>
    /// Awaitable variant of the message popup. The returned task finishes with the string passed to
    /// MessagePopupClose, for example "YES" when the confirm button sends that value. isCancel
    /// controls whether the cancel button is shown.
    /// </summary>
    public Task<string> ShowPopupAsync(string message, bool isCancel)
    {
        this.MessageContent = message;
        this.IsOpenMessage = true;
        this.IsCancelButtonVisible = isCancel;
        this.PopupResponseTask = new TaskCompletionSource<string>();
        return PopupResponseTask.Task;
    }

}
