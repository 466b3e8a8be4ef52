/*
 * Drives the Legend, PICK and NOW tabs, where each select command sets exactly one of SelLegend,
 * SelPICK and SelNOW and starts a load. PICK and NOW fill TJLegendSubItems from the TJ410 service,
 * while the Legend path fills TJLegendChallengeItems from TJ400, each asking for page 1 with 40
 * entries. Loads are async void, so callers cannot await them; completion is signalled only
 * through UtilFuncs.SetReady.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using ObreTo.Models;
using ObreTo.Services;

namespace ObreTo.ViewModels; 

public partial class LegendContentViewModel : BaseViewModel {
    private TJApiService apiService { get; set; }
    private TJ200Result mainDataList { get; set; }
    private MainSongListViewModel mainSongListViewModel { get; set; }

    [ObservableProperty] bool selLegend = false;
    [ObservableProperty] bool selPICK = false;
    [ObservableProperty] bool selNOW = false;
    [ObservableProperty] ObservableCollection<Array10> tJLegendSubItems;
    [ObservableProperty] ObservableCollection<LegendItem> tJLegendChallengeItems;
    [ObservableProperty] string legendSort = "최신순";

    public LegendContentViewModel() {
        apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
    }

    [RelayCommand]
    private void SelectLegend() {
        SelLegend = true;
        SelPICK = false;
        SelNOW = false;

        // The Legend tab loads the "NOW" list type, the same list as sort option 0.
        GetLegendData("NOW");
    }

    [RelayCommand]
    private void SelectPICK() {
        SelLegend = false;
        SelPICK = true;
        SelNOW = false;
        GetPICKNOWData("PICK");
    }

    [RelayCommand]
    private void SelectNOW() {
        SelLegend = false;
        SelPICK = false;
        SelNOW = true;
        GetPICKNOWData("NOW");
    }

    internal async void GetPICKNOWData(string listType) {
        UtilFuncs.SetReady(false);

        var allSongList = await apiService.GetTJ410ServiceAsync(listType, 1, 40);
        // 응답 전에 다른 탭으로 바뀌었으면 그 탭의 요청이 목록과 준비 상태를 맡는다.
        if (listType == "PICK" ? !SelPICK : !SelNOW)
            return;
        // A null response leaves the previous list in place.
        if (allSongList != null)
            TJLegendSubItems = new(allSongList.TJ410List);

        UtilFuncs.SetReady(true);
    }

    internal async void GetLegendData(string listType) {
        UtilFuncs.SetReady(false);

        var allSongList = await apiService.GetTJ400ServiceAsync(listType, 1, 40);
        if (allSongList != null)
            TJLegendChallengeItems = new(allSongList.TJ400List);

        UtilFuncs.SetReady(true);
    }

    /// <summary>
    /// 0 reloads "NOW" and 1 reloads "PICK" from the server, 2 reorders the loaded list locally,
    /// and any other value does nothing.
    /// </summary>
    public void SortLegendData(int nSort = 0) {
        if (nSort == 0) {
            GetLegendData("NOW");
            return;
        } else if (nSort == 1) {
            GetLegendData("PICK");
            return;
        } else if (nSort == 2) {
            // Sorts into a separate list first, because clearing the collection would otherwise
            // empty the sequence being sorted.
            List<LegendItem> results = TJLegendChallengeItems.OrderByDescending(x => x.RecommCnt).ToList();
            // Refills the same collection instance in place, so bindings receive Clear and Add
            // notifications instead of a replaced property.
            TJLegendChallengeItems.Clear();
            foreach (var item in results)
                TJLegendChallengeItems.Add(item);

            UtilFuncs.SetReady(true);
        }
    }
}
