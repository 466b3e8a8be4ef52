/*
 * Code-behind for a song list view whose BindingContext is expected to be MainViewModel. A play
 * control opens only through two steps: SfListView_ItemTapped stores the tapped song in
 * touched_song, then TapGestureRecognizer_Tapped compares it with the selected item and clears it.
 * The "more" handlers switch the view model to its sub-list mode, notify messenger recipients and
 * load the first page.
 */
using CommunityToolkit.Maui.Markup;
using Microsoft.Extensions.DependencyInjection;
using ObreTo.ViewModels;
using Syncfusion.Maui.ListView;
using ObreTo.Models;
using CommunityToolkit.Mvvm.Messaging;

namespace ObreTo.Views;

public partial class AIContentView : ContentView
{
    #region Field
    /// <summary>
    /// Song from the latest ItemTapped; null means no tap is pending.
    /// </summary>
    SongInfoBase touched_song;
    /// <summary>
    /// Used while the nickname label is visible; ShortTailText is used when it is hidden.
    /// </summary>
    const string FullTailText = "님이 좋아하는 노래를 불러주세요.";
    const string ShortTailText = "좋아하는 노래를 불러주세요.";
    #endregion

    #region Constructor
    public AIContentView()
    {
        InitializeComponent();
    }
    #endregion

    #region UI Event Function
    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // Position relative to the main page, so the play control appears where the finger landed.
        Point? point = e.GetPosition(Application.Current.MainPage);

        if(sender is SfListView listView)
        {
            var selItem = listView.SelectedItem as SongInfoBase;
            // Matching on Pro confirms that the tapped row is the selected row before the control
            // is shown.
            if (touched_song != null &&
                touched_song.Pro == selItem.Pro)
            {
                MauiProgram._serviceProvider.GetRequiredService<MainPage>().ShowPlayCtrl(point.Value, selItem);
            }
        }
        // Cleared on every tap, so each play control needs a fresh ItemTapped first.
        touched_song = null;
    }

    private void SfListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        touched_song = e.DataItem as SongInfoBase;
    }

    void SfListView_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
    {
        if (sender is SfListView listView)
        {
            var selectedSong = listView.SelectedItem as SongInfoBase;
            if (selectedSong != null)
                selectedSong.Selected = true;

            // Rows that lost selection get their flag reset, so only the current row stays marked.
            foreach (var removed in e.RemovedItems)
            {
                var removedSong = removed as SongInfoBase;
                removedSong.Selected = false;
            }
        }
    }

    private void btnMoreTop100_Clicked(object sender, EventArgs e)
    {
        // The string is the message and "POPULAR" is the token; only recipients registered for
        // that token receive it.
        WeakReferenceMessenger.Default.Send("전체", "POPULAR");
    }

    private void AIRecommandMore_Clicked(object sender, EventArgs e)
    {
        if (this.BindingContext is MainViewModel vm)
        {
            vm.IsAISub = true;
            vm.AISubTile = "AI추천곡";
            WeakReferenceMessenger.Default.Send("AI", "AISUB");
            // The page number is reset before loading, so the sub list starts from its first page.
            vm.PageNo_AISub = 1;
            vm.GetAISubData();
        }
    }

    private void AIWeekMore_Clicked(object sender, EventArgs e)
    {
        if (this.BindingContext is MainViewModel vm)
        {
            vm.IsAISub = true;
            vm.AISubTile = "1주일간 많이 부른 노래";
            WeakReferenceMessenger.Default.Send("AI", "AISUB");
            vm.PageNo_AISub = 1;
            vm.GetAISubWeekData();
        }
    }

    private void MessageLayout_SizeChanged(object sender, EventArgs e)
    {
        if(this.BindingContext is MainViewModel viewModel)
        {
            ApplyNickNameLengthLogic(viewModel.NickName);
        }
    }

    /// <summary>
    /// A null or empty name, or one longer than 7 characters, hides the nickname label and uses the
    /// short tail. For example, an 8-character name is hidden, while a 7-character one is shown
    /// with the full tail.
    /// </summary>
    private void ApplyNickNameLengthLogic(string nickName)
    {
        if(string.IsNullOrEmpty(nickName))
        {
            LabelNickName.IsVisible = false;
            LabelPart2.Text = ShortTailText;
            return;
        }

        //닉네임이 7글자를 초과하면 2줄로 출력해야 함.
        if(nickName.Length > 7)
        {
            LabelNickName.IsVisible = false;
            LabelPart2.Text = ShortTailText;
        }
        else
        {
            LabelNickName.IsVisible = true;
            LabelPart2.Text = FullTailText;
        }
    }

    #endregion
}
