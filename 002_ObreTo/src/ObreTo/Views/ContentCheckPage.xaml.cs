/*
 * Backs the content check page with data from TJApiService, which it takes from MauiProgram's
 * service provider when it is built. One part pages through the main chart: GetDataAsync starts
 * again at page 1, and GetNextData keeps asking for the next page, both adding songs to
 * TJChartSubItems and both sharing the nPage counter. The other part loads fixed lists: ten-song
 * main and PRS charts, and a hundred-song sub chart chosen by generation, genre or PRS. Each sub
 * loader turns on one of IsGeneration, IsGenre or IsPRS and turns off the other two.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using MvvmHelpers;
using System.Collections.ObjectModel;
using System.Diagnostics;
using ObreTo.Models;
using ObreTo.Services;
using ObreTo.ViewModels;

namespace ObreTo.Views;

public partial class ContentCheckViewModel : ViewModels.BaseViewModel
{
    /// <summary>
    /// Resolved once in the constructor; every loader below depends on it.
    /// </summary>
    TJApiService apiService { get; set; }
    /// <summary>
    /// Only grows through AddRange in the two paging commands, and only ClearData empties it.
    /// </summary>
    public ObservableRangeCollection<SongInfoBase> TJChartSubItems { get; set; } = new ObservableRangeCollection<SongInfoBase>();

    [ObservableProperty]
    bool isRefreshing;

    [ObservableProperty]
    string countGetData = "20";

    [ObservableProperty]
    string exeTime = string.Empty;

    [ObservableProperty]
    bool isReady;

    [ObservableProperty]
    bool isSub;

    bool isGeneration;

    bool isPRS;
    bool isGenre;

    /// <summary>
    /// Next page to request; GetDataAsync sets it to 1 and each parsed request moves it on by one.
    /// </summary>
    int nPage = 1;

    [ObservableProperty]
    string strGeneration = "전체 세대";

    [ObservableProperty]
    string strGenre = "발라드";

    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJChart100SubItems;

    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJChart100Items;

    [ObservableProperty]
    ObservableCollection<SongInfoBase> tJChartPRSItems;

    public ContentCheckViewModel()
    {
        // GetRequiredService throws if TJApiService is not registered, so this null check is never
        // reached in the paging commands.
        this.apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
    }

    [RelayCommand]
    public void ClearData()
    {
        TJChartSubItems.Clear();
    }

    [RelayCommand]
    public async Task GetNextData()
    {
        try
        {
            Stopwatch sw = Stopwatch.StartNew();            

            if (this.apiService == null)
            {
                return;
            }

            // When parsing fails, nPage stays the same but ExeTime is still updated.
            if (int.TryParse(CountGetData, out int count))
            {
                var chart = await this.apiService.GetTJ300ServiceAsync(nPage, count, "PS", "B", "ALLALL");
                nPage++;
                // A null chart or song list adds nothing instead of throwing.
                TJChartSubItems.AddRange(chart?.SongInfoList ?? new());
            }

            sw.Stop();
            ExeTime = sw.Elapsed.TotalSeconds.ToString();

        }
        finally
        {
            // Runs on the early return and on exceptions too, so the refresh indicator is always
            // switched off.
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    public async Task GetDataAsync()
    {
        try
        {
            // Resets paging only; songs already in TJChartSubItems stay, and the new page is added
            // after them.
            nPage = 1;
            Stopwatch sw = Stopwatch.StartNew();            

            if (this.apiService == null)
            {
                return;
            }

            if (int.TryParse(CountGetData, out int count))
            {
                var chart = await this.apiService.GetTJ300ServiceAsync(nPage, count, "PS", "B", "ALLALL");
                nPage++;
                TJChartSubItems.AddRange(chart?.SongInfoList ?? new());
            }

            sw.Stop();
            ExeTime = sw.Elapsed.TotalSeconds.ToString();

        }
        finally
        {
            IsRefreshing = false;
        }
    }

    public bool IsGeneration
    {
        get { return isGeneration; }
        set 
        { 
            isGeneration = value;
            OnPropertyChanged("IsGeneration");
        }
    }

    public bool IsPRS
    {
        get { return isPRS; }
        set
        {
            isPRS = value;
            OnPropertyChanged("IsPRS");
        }
    }

    public bool IsGenre
    {
        get { return isGenre; }
        set
        {
            isGenre = value;
            OnPropertyChanged("IsGenre");
        }
    }

    public void ClearSubItem()
    {
        if (TJChart100SubItems != null)
        {
            TJChart100SubItems.Clear();
        }
    }

    public async Task GetChartMainData()
    {
        this.IsSub = false;
        this.StrGeneration = "전체 세대";
        this.IsSub = false;

        var result = await this.apiService.GetTJ300ServiceAsync(1, 10, "PS", "B", "ALLALL");
        // Makes a new collection instead of changing the old one, so the generated property raises
        // a change and bound views rebind.
        TJChart100Items = new ObservableCollection<SongInfoBase>(result?.SongInfoList ?? new());
        // The main chart and the PRS chart load one after the other, not at the same time.
        await GetChartMainPRSData();

    }

    public async Task GetChartMainPRSData()
    {
        var result = await this.apiService.GetTJ300ServiceAsync(1, 10, "PRS", "B", "ALLALL");
        TJChartPRSItems = new ObservableCollection<SongInfoBase>(result?.SongInfoList ?? new());
    }

    public async Task GetChartSubData100(string agtype)
    {
        this.IsGeneration = true;
        this.IsGenre = false;
        this.IsPRS = false;

        // The comparison is exact and case-sensitive; any other value shows its own text followed
        // by the suffix.
        if (agtype.Equals("ALLALL"))
        {
            this.StrGeneration = "전체 세대";
        }
        else
        {
            this.StrGeneration = agtype + "대";
        }

        // Checks run in order and the first match wins: "30" gives label "30대" and type "ALL30",
        // while values with no decade such as "ALLALL" fall back to "ALLALL".
        if (agtype.Contains("10"))
        {
            agtype = "ALL10";
        }
        else if (agtype.Contains("20"))
        {
            agtype = "ALL20";
        }
        else if (agtype.Contains("30"))
        {
            agtype = "ALL30";
        }
        else if (agtype.Contains("40"))
        {
            agtype = "ALL40";
        }
        else if (agtype.Contains("50"))
        {
            agtype = "ALL50";
        }
        else if (agtype.Contains("60"))
        {
            agtype = "ALL60";
        }
        else
        {
            agtype = "ALLALL";
        }

        var result = await this.apiService.GetTJ300ServiceAsync(1, 100, "PS", "B", agtype);
        TJChart100SubItems = new ObservableCollection<SongInfoBase>(result?.SongInfoList ?? new());
    }

    public async Task GetChartSubGenreData(string genre)
    {
        this.IsGeneration = false;
        this.IsGenre = true;
        this.IsPRS = false;

        // The label uses the upper-cased genre, but the request below sends the genre exactly as
        // given.
        this.StrGenre = UtilFuncs.GetGenreText(genre.ToUpper());

        var result = await this.apiService.GetTJ300ServiceAsync(1, 100, "GS", genre, "ALLALL");
        TJChart100SubItems = new ObservableCollection<SongInfoBase>(result?.SongInfoList ?? new());
    }

    public async Task GetChartSubPRSData()
    {
        this.IsGeneration = false;
        this.IsGenre = false;
        this.IsPRS = true;

        // Empties the current list before the request, so a view bound to it shows nothing while
        // the request runs.
        if (TJChart100SubItems != null)
        {
            TJChart100SubItems.Clear();
        }
        var result = await this.apiService.GetTJ300ServiceAsync(1, 100, "PRS", "B", "ALLALL");
        TJChart100SubItems = new ObservableCollection<SongInfoBase>(result?.SongInfoList ?? new());
    }
}
