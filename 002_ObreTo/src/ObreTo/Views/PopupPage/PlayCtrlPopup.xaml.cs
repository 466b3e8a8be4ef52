/*
 * A song-action popup appears next to a tapped song. It offers play, reserve, priority reserve and
 * add-to-favorite actions. The song to act on is stored at construction, and the panel is shifted
 * to the tap position when one is given. Every action first dismisses all popups, then shows the
 * login message and stops if the user is not logged in. Otherwise the action runs through shared
 * services and refreshes the matching list on the main view model. When the popup unloads, the
 * song's Selected flag is cleared.
 */
using Microsoft.Maui.Graphics;
using Mopups.Services;
using ObreTo.Controls;
using ObreTo.Models;
using ObreTo.ViewModels;
using static ObreTo.UtilFuncs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Devices;
using Microsoft.Maui;
using Mopups.Pages;
using Mopups.Interfaces;
using ObreTo.Services;

namespace ObreTo.Views.PopupPage;

public partial class PlayCtrlPopup : Mopups.Pages.PopupPage
{
    SongInfoBase songInfo;
    private MainViewModel MainViewModel = MauiProgram._serviceProvider.GetRequiredService<MainViewModel>();
    private TJApiService apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();

    public PlayCtrlPopup()
    {
        InitializePopup();
    }
    /// <summary>
    /// 애창곡 조회
    /// </summary>
    public PlayCtrlPopup(FavoriteGenreItem song)
    {
        InitializePopup(song.item, song.CurrentPosition);
    }

    /// <summary>
    /// 노래차트에서
    /// </summary>
    public PlayCtrlPopup(ChartSongItem chartSong)
    {
        InitializePopup(chartSong.SongInfo, chartSong.CurrentPosition);
    }
    public PlayCtrlPopup(Point position, SongInfoBase songinfo)
    {
        InitializePopup(songinfo, position);
    }    

    /// <summary>
    /// With no arguments, SongInfo stays null and the panel keeps its XAML position.
    /// </summary>
    private void InitializePopup( SongInfoBase? songinfo = null, Point position = default)
    {
        InitializeComponent();
        this.BindingContext = this;
        this.SongInfo = songinfo;
        // A position of exactly (0,0) equals default, so it is treated as no position and leaves
        // the margin unchanged.
        if (position != default)
        {
            // The clamp works in scaled units. With density 2, Y 500 and window height 1100:
            // y=1000 and height=220. Since 1100-220=880 is less than 1000, y becomes 880, and
            // 880/2 gives a top margin of 440.
            double y = position.Y * DeviceDisplay.Current.MainDisplayInfo.Density;
            double height = 110 * DeviceDisplay.Current.MainDisplayInfo.Density;
            if (MauiProgram._appWin.Size.Height - height < y)
            {
                y = MauiProgram._appWin.Size.Height - height;
            }    
            y /= DeviceDisplay.Current.MainDisplayInfo.Density;
            PlayCtrl.Margin = new Thickness(position.X, y, 0, 0);
        }
        // Clears the song's selection highlight once the popup leaves the screen, whichever action
        // closed it.
        this.Unloaded += PlayCtrlPopup_Unloaded;
    }

    private void PlayCtrlPopup_Unloaded(object? sender, EventArgs e)
    {
        try
        {
            if (SongInfo != null)
            {
                SongInfo.Selected = false;
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    public SongInfoBase? SongInfo
    {
        get { return this.songInfo; }
        set
        {
            this.songInfo = value;
        }
    }

    private void PlayStart(object sender, TappedEventArgs e)
    {
        // The popup is dismissed before the login check, so it closes even when the action is
        // refused.
        MopupService.Instance.PopAllAsync(true);

        if (!MainViewModel.IsLogin)
        {
            MainViewModel.MainMessagePopup();
            return;
        }
        else
        {
            UtilFuncs.ShowPlayer(this.songInfo);
        }    
    }
    private void Reservation(object sender, TappedEventArgs e)
    {
        MopupService.Instance.PopAllAsync(true);

        if (!MainViewModel.IsLogin)
        {
            MainViewModel.MainMessagePopup();
            return;
        }
        dBService.SaveItem(songInfo, false);
        MainViewModel.mainSongListViewModel.GetReservedSongs();
    }

    private void ReservationPriority(object sender, TappedEventArgs e)
    {
        MopupService.Instance.PopAllAsync(true);

        if (!MainViewModel.IsLogin)
        {
            MainViewModel.MainMessagePopup();
            return;
        }
        // This differs from Reservation only in passing true to SaveItem.
        dBService.SaveItem(songInfo, true);
        MainViewModel.mainSongListViewModel.GetReservedSongs();
    }

    private async void AddFavorite(object sender, TappedEventArgs e)
    {
        await MopupService.Instance.PopAllAsync(true);

        if (!MainViewModel.IsLogin)
        {
            MainViewModel.MainMessagePopup();
            return;
        }
        // Stores the song's own Tempo, Pitch and Gender with an empty final argument. The
        // favorites list is reloaded only when the call returns true.
        if (await apiService.AddFavoriteSongAsync(songInfo, songInfo.Tempo, songInfo.Pitch, songInfo.Gender, ""))
        {
            MainViewModel.mainSongListViewModel.GetFavoriteSongs();
        }
    }
}
