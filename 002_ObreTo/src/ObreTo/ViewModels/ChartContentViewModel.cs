/*
 * Loads karaoke chart lists from TJApiService into observable collections for the chart screens,
 * numbering each song's Order by its rank from 1. The main-page lists (ten popular songs, then ten
 * PRS songs) are fetched only while their collections are empty, so later calls reuse them. The
 * generation, genre and PRS sub-views all refill the one shared TJChart100SubItems with up to 100
 * songs. IsGeneration, IsGenre and IsPRS record which of those filled it. IsReady is false during
 * most loads and true once they finish.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using ObreTo.Models;
using ObreTo.Services;

namespace ObreTo.ViewModels; 

public partial class ChartContentViewModel : BaseViewModel {
	[ObservableProperty] bool isReady = false;
	[ObservableProperty] string strGeneration = "전체 세대";
	[ObservableProperty] string strGenre = "발라드";
	[ObservableProperty] bool isSub = false;
	[ObservableProperty] ImageSource img_genre;
	[ObservableProperty] ObservableCollection<SongInfoBase> tJChart100SubItems = new();
    [ObservableProperty] ObservableCollection<SongInfoBase> tJChart100Items = new();
    [ObservableProperty] ObservableCollection<SongInfoBase> tJChartPRSItems = new();

    /// <summary>
    /// Resolved once in the constructor from the app-wide service provider; GetRequiredService
    /// throws if TJApiService is not registered.
    /// </summary>
    private TJApiService apiService { get; set; }
    bool isGeneration = false;
	public bool IsGeneration {
        get { return isGeneration; }
        set { isGeneration = value; OnPropertyChanged("IsGeneration"); }
    }

    bool isPRS = false;
    public bool IsPRS {
        get { return isPRS; }
        set { isPRS = value; OnPropertyChanged("IsPRS"); }
    }

    bool isGenre = false;
    public bool IsGenre {
        get { return isGenre; }
        set { isGenre = value; OnPropertyChanged("IsGenre"); }
    }

    public ChartContentViewModel() {
        apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
        // Default genre banner until GetChartSubGenreData sets one from the genre code.
        Img_genre = ImageSource.FromFile("bg_b.png");
    }

    public void ClearSubItem() {
        if (TJChart100SubItems != null)
            TJChart100SubItems.Clear();
    }

    public async Task GetChartMainData() {
        IsReady = false;
        IsSub = false;
        StrGeneration = "전체 세대";
        IsSub = false;

        // Cached: a non-empty list skips the request, but labels are still reset and the PRS load
        // still runs.
        if (TJChart100Items.Count < 1) {
            TJSongInfoListResult result = await apiService.GetTJ300ServiceAsync(1, 10, "PS", "B", "ALLALL");
            TJChart100Items.Clear();

            // A null result fails this test and also skips the else loop, because comparing an int
            // with a null int? is false.
            if (result?.SongInfoList.Count == 10) {
                // Adds ranks in the order 1,6,2,7,3,8,4,9,5,10, so the collection alternates
                // between the two halves while each song keeps its true rank; at i = 2 it adds
                // index 2 with Order 3, then index 7 with Order 8.
                for (int i = 0; i < result.SongInfoList.Count / 2; i++) {
                    var item = result.SongInfoList[i];
                    item.Order = i + 1;
                    TJChart100Items.Add(item);

                    var item1 = result.SongInfoList[i + 5];
                    item1.Order = i + 5 + 1;
                    TJChart100Items.Add(item1);
                }
            } else {
                for (int i = 0; i < result?.SongInfoList.Count; i++) {
                    var item = result.SongInfoList[i];
                    item.Order = i + 1;
                    TJChart100Items.Add(item);
                }
            }
        }

        // Runs after the popular list, and only then is IsReady set true here.
        await GetChartMainPRSData();
        IsReady = true;
    }

    public async Task GetChartMainPRSData() {
        IsReady = false;
        if (TJChartPRSItems.Count < 1) {
            TJSongInfoListResult result = await apiService.GetTJ300ServiceAsync(1, 10, "PRS", "B", "ALLALL");
            TJChartPRSItems.Clear();
            for (int i = 0; i < result?.SongInfoList.Count; i++) {
                var item = result.SongInfoList[i];
                item.Order = i + 1;
                TJChartPRSItems.Add(item);
            }
        }

        IsReady = true;
    }

    public async Task GetChartSubData100(string agtype) {
        IsReady = false;
        IsGeneration = true;
        IsGenre = false;
        IsPRS = false;

        // Label examples: "ALLALL", "0" or "전체" give "전체 세대"; "20" gives "20대".
        if (agtype.Equals("ALLALL") || agtype.Equals("0") || agtype.Equals("전체"))
            StrGeneration = "전체 세대";
        else
            StrGeneration = agtype + "대";

        // First matching substring wins, checked from 10 up to 60: "20" and "ALL20" both become
        // "ALL20", and any code matching none of them falls back to "ALLALL".
        if (agtype.Contains("10"))
            agtype = "ALL10";
        else if (agtype.Contains("20"))
            agtype = "ALL20";
        else if (agtype.Contains("30"))
            agtype = "ALL30";
        else if (agtype.Contains("40"))
            agtype = "ALL40";
        else if (agtype.Contains("50"))
            agtype = "ALL50";
        else if (agtype.Contains("60"))
            agtype = "ALL60";
        else
            agtype = "ALLALL";

        // Fetched on every call, with no caching, unlike the main lists.
        TJSongInfoListResult result = await apiService.GetTJ300ServiceAsync(1, 100, "PS", "B", agtype);
            TJChart100SubItems.Clear();
            for (int i = 0; i < result?.SongInfoList.Count; i++) {
                var item = result.SongInfoList[i];
                item.Order = i + 1;
                TJChart100SubItems.Add(item);
            }

        IsReady = true;
    }

    public async Task GetChartSubGenreData(string genre) {
        IsGeneration = false;
        IsGenre = true;
        IsPRS = false;

        // The genre is upper-cased only for the label lookup; the banner file name and the API
        // request use it as passed.
        StrGenre = UtilFuncs.GetGenreText(genre.ToUpper());
        string imgName = String.Format("bn_" + genre + ".png");
        Img_genre = ImageSource.FromFile(imgName);

        TJSongInfoListResult result = await apiService.GetTJ300ServiceAsync(1, 100, "GS", genre, "ALLALL");
            TJChart100SubItems.Clear();
            for (int i = 0; i < result?.SongInfoList.Count; i++) {
            result.SongInfoList[i].Order = i + 1;
                TJChart100SubItems.Add(result.SongInfoList[i]);
            }
    }

    public async Task GetChartSubPRSData() {
        IsReady = false;
        IsGeneration = false;
        IsGenre = false;
        IsPRS = true;

        // Empties the shared list before the request so the previous sub-view's songs are not
        // shown while waiting.
        if (TJChart100SubItems != null)
            TJChart100SubItems.Clear();

        TJSongInfoListResult result = await apiService.GetTJ300ServiceAsync(1, 100, "PRS", "B", "ALLALL");
        TJChart100SubItems.Clear();
        for (int i = 0; i < result?.SongInfoList.Count; i++) {
            var item = result.SongInfoList[i];
            item.Order = i + 1;
            TJChart100SubItems.Add(item);
        }

        IsReady = true;
    }
}
