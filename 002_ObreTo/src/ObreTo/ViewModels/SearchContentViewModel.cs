/*
 * Drives a song search screen backed by TJApiService. SearchSongAsync fetches page 1 for a keyword
 * and keeps the whole result in tJ101Result. It shows the A0 list and publishes a total for each
 * of the five lists. ChangeSearch picks which of A0–A4 is shown from a tab name and remembers that
 * tab. LoadMoreSearchItemAsync fetches the next page, appends each of its lists to the stored
 * result, then calls ChangeSearch again with the remembered tab. UtilFuncs.SetReady(false) and
 * SetReady(true) bracket each fetch.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Maui.ListView;
using ObreTo.Models;
using ObreTo.Services;

namespace ObreTo.ViewModels;
public partial class SearchContentViewModel : BaseViewModel
{
    [ObservableProperty]
    ObservableCollection<SongInfoSearch> tJSearchItems = new();

    [ObservableProperty]
    int totalCount;

    [ObservableProperty]
    int proCount;

    [ObservableProperty]
    int titleCount;

    [ObservableProperty]
    int songCount;

    [ObservableProperty]
    int pRSCount;

    TJApiService apiService { get; set; }

    TJ200Result mainDataList { get; set; }
    /// <summary>
    /// Holds every page fetched so far for the current keyword; stays null until a search returns
    /// data.
    /// </summary>
    TJ101Result tJ101Result;
    string searchKey = string.Empty;
    /// <summary>
    /// Null until ChangeSearch runs, which sends it to the default case and shows A0.
    /// </summary>
    string selectTab;
    /// <summary>
    /// Zero before any search, and paging refuses to run while it is zero.
    /// </summary>
    int pageNo;

    MainSongListViewModel mainSongListViewModel { get; set; }

    public SearchContentViewModel()
    {
        apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
    }


    internal async Task SearchSongAsync(string searchKeyword)
    {
        searchKey = searchKeyword;
        pageNo = 1;
        TJSearchItems.Clear();
        UtilFuncs.SetReady(false);
        tJ101Result = await apiService.GetTJ101ServiceAsync(searchKeyword, pageNo);

        // The counts are reset before the null check, so a failed fetch shows zeros.
        TotalCount = TitleCount = SongCount = ProCount = PRSCount = 0;

        if (tJ101Result != null)
        {
            // Assigning a new collection through the generated property raises a change
            // notification; filling the old one in place would not.
            TJSearchItems = new ObservableCollection<SongInfoSearch>(tJ101Result.A0);

            // Each list's total is read from the TotalCnt of its first item.
            if (tJ101Result.A0.Count > 0)
                TotalCount = tJ101Result.A0[0].TotalCnt;

            if (tJ101Result.A1.Count > 0)
                TitleCount = tJ101Result.A1[0].TotalCnt;

            if (tJ101Result.A2.Count > 0)
                SongCount = tJ101Result.A2[0].TotalCnt;

            if (tJ101Result.A3.Count > 0)
                ProCount = tJ101Result.A3[0].TotalCnt;

            if (tJ101Result.A4.Count > 0)
                PRSCount = tJ101Result.A4[0].TotalCnt;
        }
        UtilFuncs.SetReady(true);
    }

    [RelayCommand]
    public async Task LoadMoreSearchItemAsync(object obj)
    {

        // Paging stops when the accumulated A0 list holds fewer than 40 items, or when the list
        // view shows fewer than 40.
        if (tJ101Result == null || tJ101Result.A0.Count < 40)
            return;

        if (pageNo == 0)
            return;

        SfListView listView = obj as SfListView;

        if (listView == null)
            return;

        if (listView.DataSource.Items.Count < 40)
            return;

        listView.IsLazyLoading = true;

        // Recorded before the append so the view can scroll back near where the user was.
        int currentItemCountBeforeLoad = TJSearchItems.Count;
        pageNo++;
        UtilFuncs.SetReady(false);
        await Task.Delay(100);
        TJ101Result moreSongsResult = await apiService.GetTJ101ServiceAsync(searchKey, pageNo);
        bool isAdded = false;
        if (tJ101Result != null && moreSongsResult != null)
        {
            if (moreSongsResult.A0.Count > 0)
            {
                tJ101Result.A0.AddRange(moreSongsResult.A0);
                isAdded = true;
            }
            if (moreSongsResult.A1.Count > 0)
                tJ101Result.A1.AddRange(moreSongsResult.A1);

            if (moreSongsResult.A2.Count > 0)
                tJ101Result.A2.AddRange(moreSongsResult.A2);

            if (moreSongsResult.A3.Count > 0)
                tJ101Result.A3.AddRange(moreSongsResult.A3);

            if (moreSongsResult.A4.Count > 0)
                tJ101Result.A4.AddRange(moreSongsResult.A4);
        }
        else
        {
            // The page number is rolled back so the next attempt asks for the same page again.
            pageNo--;
            UtilFuncs.SetReady(true);
            listView.IsLazyLoading = false;
            return;
        }

        // Rebuilds the displayed collection from the merged lists for the current tab.
        ChangeSearch(selectTab);

        UtilFuncs.SetReady(true);
        listView.IsLazyLoading = false;
        if (isAdded)
        {
            await Task.Delay(50);
            // Example: with 40 items before the load, this scrolls to index 20 of the rebuilt
            // collection.
            SongInfoSearch t = TJSearchItems[currentItemCountBeforeLoad / 2];
            listView.ScrollTo(t);
        }
    }

    [RelayCommand]
    public void ChangeSearch(string selectTab)
    {
        if (tJ101Result == null)
            return;

        // Stored so that later pages keep showing the same tab.
        this.selectTab = selectTab;
        switch (selectTab)
        {
            case "Pro":
                TJSearchItems = new ObservableCollection<SongInfoSearch>(tJ101Result.A3);
                break;
            case "Title":
                TJSearchItems = new ObservableCollection<SongInfoSearch>(tJ101Result.A1);
                break;
            case "Song":
                TJSearchItems = new ObservableCollection<SongInfoSearch>(tJ101Result.A2);
                break;
            case "PRS":
                TJSearchItems = new ObservableCollection<SongInfoSearch>(tJ101Result.A4);
                break;
            // Also covers a null or unknown tab name.
            default:
                TJSearchItems = new ObservableCollection<SongInfoSearch>(tJ101Result.A0);
                break;
        }

    }
}
