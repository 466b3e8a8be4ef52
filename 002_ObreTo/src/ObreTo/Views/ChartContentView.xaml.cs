/*
 * Code-behind for the chart view. The constructor resolves ChartContentViewModel from the service
 * container as the BindingContext and collects the genre Borders. Reset and SetSub load main or
 * detail data. SetSub routes a parameter to a top-100, PRS or genre load and highlights the chosen
 * genre. The left and right buttons step currentGenre through genreList and scroll to it. Song
 * taps use the same two-step ItemTapped-then-tap check as the AI view.
 */
using Microsoft.Extensions.DependencyInjection;
using Mopups.Pages;
using Mopups.Services;
using ObreTo.Controls;
using ObreTo.ViewModels;
using ObreTo.Models;

using Syncfusion.Maui.ListView;
using CommunityToolkit.Mvvm.Messaging;
using ObreTo.Helpers;
using ObreTo.Views.PopupPage;

namespace ObreTo.Views;

public partial class ChartContentView : ContentView
{
    #region Field
    ChartContentViewModel chartContentViewModel;
    /// <summary>
    /// Filled in layout order, so an index here equals currentGenre.
    /// </summary>
    List<Border> genreList = new();   //장르리스트 스크롤에 필요한 배열

    /*
     * 팝업을 출력하면서 필요한 변수
     * touched_song : touch시작시점에 누른 곡을 기억하는 변수 팝업을 출력할최종 touch에서 누른 곡이 touch시작시점에 곡과 같은지를 확인하는 변수
     */
    SongInfoBase touched_song;

    /*
    * 장르스크롤에서 좌우 버튼을 누를 때 필요한 변수로 현재보고 있는 장르가 몇번째 인지를 정리
    */
    int currentGenre = 0;
    /// <summary>
    /// Assumed widths of one genre item and of the whole strip. Together with the visible width,
    /// they fix the last index right-scrolling can reach.
    /// </summary>
    double _scrollItemWidth = 152;
    double _scrollWidth = 2212;
    #endregion

    #region UI Control Definitions
    #endregion

    #region Constructor
    public ChartContentView()
    {
        InitializeComponent();

        BindingContext = chartContentViewModel =
            MauiProgram._serviceProvider.GetRequiredService<ChartContentViewModel>();

        foreach (Microsoft.Maui.IView ctrl in GenreListLayout.Children)
        {
            if (ctrl is Border)
            {
                genreList.Add(ctrl as Border);
            }
        }
    }
    #endregion

    #region UI Event Function
    void ContentView_SizeChanged(object sender, EventArgs e)
    {
    }
    void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        IReadOnlyList<object>? current = e.CurrentSelection;
        IReadOnlyList<object>? prev = e.PreviousSelection;
    }

    void CollectionView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if(e.PropertyName == "SelectedItem")
        {

        }
    }
    private void PointerGestureRecognizer_PointerEntered(object sender, PointerEventArgs e)
    {
        Point ? point = e.GetPosition(null);
    }
    #endregion

    #region DropDown Controls Events
    private void Drop_Tapped(object sender, TappedEventArgs e)
    {
        VisualElement element = sender as VisualElement;
        if(element != null)
        {
            Point parentTopLeft = element.GetPositionOnPage();
            // The popup is anchored just below the tapped element: an element at (20, 300) with
            // height 40 gives (20, 340). The push is not awaited, so the handler returns at once.
            DropDownPupupAge dropDownPupupAge = new DropDownPupupAge(
                new Point(parentTopLeft.X, parentTopLeft.Y + element.Height));
            _ = MopupService.Instance.PushAsync(dropDownPupupAge);
        }
    }

    private void GenreDrop_Tapped(object sender, TappedEventArgs e)
    {
        VisualElement element = sender as VisualElement;
        if (element != null)
        {
            Point parentTopLeft = element.GetPositionOnPage();
            // Placed the same way as the age dropdown.
            DropDownPupupGenre dropDownPupupGenre = new DropDownPupupGenre(
                new Point(parentTopLeft.X, parentTopLeft.Y + element.Height));
            _ = MopupService.Instance.PushAsync(dropDownPupupGenre);
        }
    }
    #endregion

    #region Function
    internal async void Reset()
    {
        // 페이지 들어오면 새로고침
        await chartContentViewModel.GetChartMainData();
        // Set only after the main chart data has finished loading.
        UtilFuncs.SetReady(true);
    }

    /*
    * 세부 정보를 보여줄 sub탭의 데이터를 param에 따라 불러오는 함수
    */
    internal async void SetSub(string param)
    {
        chartContentViewModel.IsSub = true;
        // Previous sub items are cleared before the new load, so old rows don't show during it.
        chartContentViewModel.ClearSubItem();
        // Numeric values, "ALLALL" and the same string the AI view's top-100 button sends go to
        // the top-100 load. "PRS" has its own load. Anything else is treated as a genre id, which
        // is upper-cased, loaded and highlighted.
        if (UtilFuncs.IsNumeric(param) || param.Equals("ALLALL") || param.Equals("전체"))
        {
            await chartContentViewModel.GetChartSubData100(param);
        }
        else if (param.Equals("PRS"))
        {
            await chartContentViewModel.GetChartSubPRSData();
        }
        else
        {
            await chartContentViewModel.GetChartSubGenreData(param.ToUpper());
            selectGenre(param.ToUpper());
        }
    }

    /// <summary>
    /// Compares the genre id with each Border's StyleId after removing "border". The match gets the
    /// RoundBorder style, is centred in the strip and becomes currentGenre; all others get
    /// TransRoundBorder. If nothing matches, currentGenre keeps its old value.
    /// </summary>
    private void selectGenre(string genreID)
    {
        int index = 0;
        foreach (var item in genreList)
        {
            if (item.StyleId.ToString().Replace("border", "").Equals(genreID))
            {
                item.SetDynamicResource(VisualElement.StyleProperty, "RoundBorder");
                GenreScroll.ScrollToAsync(item, ScrollToPosition.Center, true);
                currentGenre = index;
            }
            else
            {
                item.SetDynamicResource(VisualElement.StyleProperty, "TransRoundBorder");
            }
            index++;
        }

        // With a visible width of 390: (2212 - 390) / 152 = 11.98, truncated to 11. So
        // currentGenre is clamped to 11 and the right button is hidden.
        double max = (int)((_scrollWidth - GenreScroll.Width) / _scrollItemWidth);
        if (currentGenre >= max)
        {
            currentGenre = (int)max;
            RightScrollBtn.IsVisible = false;
        }
        else
        {
            RightScrollBtn.IsVisible = true;
        }
    }
    #endregion Function

    #region Event
    private void GenreBtn_Clicked(object sender, EventArgs e)
    {
        if (sender is ImageButton genreButton)
        {
            string genreID = genreButton.CommandParameter.ToString();
            // Sends the button's CommandParameter text with token "POPULAR". The PRS and ALLALL
            // buttons below send fixed values that SetSub handles in their own branches.
            WeakReferenceMessenger.Default.Send(genreID, "POPULAR");
        }
    }


    private void PRSMoreBtn_Clicked(object sender, EventArgs e)
    {
        if (sender is Button btn)
        {
            string genreID = "PRS";
            WeakReferenceMessenger.Default.Send(genreID, "POPULAR");
        }
    }

    private void GenerationMoreBtn_Clicked(object sender, EventArgs e)
    {
        if (sender is Button btn)
        {
            string genreID = "ALLALL";
            WeakReferenceMessenger.Default.Send(genreID,"POPULAR");
        }
    }

    /// <summary>
    ///  리스트 선택 변경 이벤트 처리
    /// </summary>
    private void SfListView_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
    {   //sf리스트뷰에서 아이템을 선택하면 선택된 아이템만 남기고, 이전 선택된 아이템을 선택 전 상태로 해주는 과정
        //selection이 Multiple가 아니라 Single이므로 무조건 선택된 1개의 아이템만 남으므로 안의 foreach구문도 1개의 아이템만 접근하게 됨.
        if (sender is SfListView listView)
        {
            var selectedSong = listView.SelectedItem as SongInfoBase;
            if (selectedSong != null)
                selectedSong.Selected = true;

            foreach (var removed in e.RemovedItems)
            {
                var removedSong = removed as SongInfoBase;
                removedSong.Selected = false;
            }
        }
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        Point? point = e.GetPosition(Application.Current.MainPage);

        if (sender is SfListView listView)
        {
            var selItem = listView.SelectedItem as SongInfoBase;
            // Both the pending tap and the selection must exist and share the same Pro before the
            // play control is shown.
            if (touched_song != null && selItem != null &&
                touched_song.Pro == selItem.Pro)
            {
                MauiProgram._serviceProvider.GetRequiredService<MainPage>().ShowPlayCtrl(point.Value, selItem);
            }
        }
        // Reset after every tap, so the next play control needs a new ItemTapped.
        touched_song = null;
    }

    private void SfListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        touched_song = e.DataItem as SongInfoBase;
    }
    #endregion //Event


    #region Genre Scroll
    private async void LeftScroll_Clicked(object sender, EventArgs e)
    {
        // Here max is not truncated: with width 390 it is 11.98, so the right button is shown
        // while currentGenre is below 12.98. At index 0 the handler stops; otherwise it steps one
        // genre left and centres that Border.
        var max = (_scrollWidth - GenreScroll.Width) / _scrollItemWidth;
        if (currentGenre < max + 1) //마지막 장르로 이동시 오른쪽버튼 비활성
        {
            RightScrollBtn.IsVisible = true;
        }
        else
        {
            RightScrollBtn.IsVisible = false;
        }

        if (currentGenre == 0)
        {
            return;
        }
        currentGenre--;
        await GenreScroll.ScrollToAsync(genreList[currentGenre], ScrollToPosition.Center, true);
    }
    private async void RightScroll_Clicked(object sender, EventArgs e)
    {
        // Uses the same truncated limit as selectGenre. At or past it, the right button is hidden
        // and nothing scrolls; otherwise the index moves one right and that Border is centred.
        var max = (int)((_scrollWidth - GenreScroll.Width) / _scrollItemWidth);
        if (currentGenre >= max)
        {
            RightScrollBtn.IsVisible = false;
            return;
        }

        currentGenre++;
        await GenreScroll.ScrollToAsync(genreList[currentGenre], ScrollToPosition.Center, true);
    }

    private void GenreScroll_Scrolled(object sender, ScrolledEventArgs e)
    {
        // A ScrollX below 1 means the strip is at its start, with nothing further to the left.
        if (e.ScrollX < 1) //처음 위치로 이동시 왼쪽버튼 비활성
        {
            LeftScrollBtn.IsVisible = false;
        }
        else
        {
            LeftScrollBtn.IsVisible = true;
        }
    }
    #endregion Genre Scroll

}
