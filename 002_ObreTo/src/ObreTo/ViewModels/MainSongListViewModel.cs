/*
 * Manages the three song lists of the main screen: reserved songs read from the local database,
 * favourite songs fetched by folder through TJApiService, and recent songs fetched through that
 * same service. Each loader returns early when MainViewModel reports no login, rebuilds its
 * observable collection for binding, and derives display values such as the gender and key labels.
 * Reserved-song deletions update the database and then the in-memory list, keeping
 * EmptyResevedList in step. Playback starts by sending a song, or this whole view model, through
 * WeakReferenceMessenger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using ObreTo.Models;
using ObreTo.Services;

namespace ObreTo.ViewModels;

public partial class MainSongListViewModel : BaseViewModel
{
    private TJApiService apiService { get; set; }

    /// <summary>
    /// Both view models are resolved from the service provider on every access rather than stored,
    /// and GetRequiredService throws if either is not registered.
    /// </summary>
    public MainPlayerViewModel mainPlayerViewModel => MauiProgram._serviceProvider.GetRequiredService<MainPlayerViewModel>();
    public MainViewModel mainViewModel => MauiProgram._serviceProvider.GetRequiredService<MainViewModel>();

    #region 예약곡
    /// <summary>
    /// The toolkit generates a public ReservedSongs property that raises change notifications; code
    /// below replaces collections through such generated properties so bound views see the new
    /// instance.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SongInfoLocal> reservedSongs = new ObservableCollection<SongInfoLocal>();

    [ObservableProperty]
    ObservableCollection<Object> selectedReservedSongs = new ObservableCollection<Object>();

    /// <summary>
    /// Starts true to match the initially empty reserved list.
    /// </summary>
    [ObservableProperty]
    bool emptyResevedList = true;
    #endregion

    #region 애창곡
    [ObservableProperty]
    private string strFavorateDrop = string.Empty;

    [ObservableProperty]
    private ObservableCollection<SongInfoFavorite> songinfofavorite = new ObservableCollection<SongInfoFavorite>();
    [ObservableProperty]
    ObservableCollection<Object> selectedSonginfofavorite = new ObservableCollection<Object>();

    [ObservableProperty]
    private ObservableCollection<FavoriteFolder> favoriteFolders = new ObservableCollection<FavoriteFolder>();
    [ObservableProperty]
    private FavoriteFolder selectedFavoriteFolder;
    #endregion

    #region 최근곡
    [ObservableProperty]
    private ObservableCollection<SongInfoBase> songinfoRecent = new ObservableCollection<SongInfoBase>();

    [ObservableProperty]
    private ObservableCollection<Object> selectedSonginfoRecent = new ObservableCollection<Object>();

    [ObservableProperty]
    private string strRecentSongCount = string.Empty;

    [ObservableProperty]
    private string strRecentSOngSelected = string.Empty;
    #endregion


    public MainSongListViewModel()
    {
        apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();

        // Each new instance empties the local reserved-song store and list, so reservations do not
        // carry over from an earlier session.
        _dellReservedSongAll();
    }
    async void _dellReservedSongAll()
    {
        await UtilFuncs.dBService.DeleteItemsAsync();
        ReservedSongs.Clear();
    }
    #region 예약곡
    [RelayCommand]
    void PlayStart(string param)
    {
        // Sends the first selected reserved song, or the first reserved song when nothing is
        // selected, as a SongInfoBase message.
        if (ReservedSongs.Count > 0)
            WeakReferenceMessenger.Default.Send<SongInfoBase>((SongInfoLocal)(SelectedReservedSongs.FirstOrDefault() ?? ReservedSongs[0]));
    }
    [RelayCommand]
    void Reserve(string param)
    { 
    }
    [RelayCommand]
    void ReservePriority(string param)
    {
    }
    [RelayCommand]
    void DelReserve(string param)
    {
    }
    [RelayCommand]
    void DelFavoriate(string param)
    {
    }
    public async void GetReservedSongs()
    {
        if (!mainViewModel.IsLogin)
            return;
        var songinfos = await UtilFuncs.dBService.GetItemsAsync();
        ReservedSongs.Clear();
        foreach (var item in songinfos)
        {
            // When TransformYn is Y the gender flips (0 becomes 1, any other value becomes 0);
            // otherwise Gender is copied unchanged.
            if (item.TransformYn == FsYn.Y)
            {
                if (item.Gender == 0)
                    item.SettingGender = 1;
                else
                    item.SettingGender = 0;
            }
            else
            {
                item.SettingGender = item.Gender;
            }
            // Builds a signed key label from Pitch, for example -3 gives "-3", 2 gives "+2" and 0
            // leaves an empty string.
            item.SettingKey = "";
            if (item.Pitch < 0)
            {
                item.SettingKey = "-" + (-item.Pitch).ToString();
            }
            else if (item.Pitch > 0)
            {
                item.SettingKey = "+" + item.Pitch.ToString();
            }
            ReservedSongs.Add(item);
        }

        EmptyResevedList = ReservedSongs.Count < 1;
    }

    [RelayCommand]
    public async Task<int> DelReservedSong(SongInfoLocal songinfo)
    {
        // The database row is deleted by ID before the list entry is removed; the method returns
        // whatever count DeleteItemAsync reports.
        var number = await UtilFuncs.dBService.DeleteItemAsync(songinfo.ID);
        ReservedSongs.Remove(songinfo);
        EmptyResevedList = ReservedSongs.Count < 1;
        return number;
    }

    [RelayCommand]
    public async void DeleteReservedALL()
    {

        // Reverse buffers the items first, so removing each one from ReservedSongs inside the loop
        // does not disturb the enumeration.
        foreach (SongInfoLocal item in ReservedSongs.Reverse())
        {
            await DelReservedSong(item);
            System.Threading.Thread.Sleep(50);
        }
        EmptyResevedList = true;
    }

    [RelayCommand]
    public void StartAll()
    {
        OnPropertyChanged("EmptyResevedList");
        if (ReservedSongs == null || ReservedSongs.Count() < 1) {
            UtilFuncs.MessageBox("예약곡이 없습니다.");
            return;
        }
        // Sends this view model itself, so recipients registered for MainSongListViewModel receive
        // the whole reserved list.
        WeakReferenceMessenger.Default.Send(this);
    }
    #endregion

    #region 애창곡
    [RelayCommand]
    public void FavorateDrop()
    {
        UtilFuncs.MessageBox("FavorateDrop");
    }

    public async void GetFavoriteSongFolders()
    {
        if (!mainViewModel.IsLogin)
            return;
        var favoritefolder = await apiService.GetTJ202ServiceAsync();
        // A null or empty folder result triggers GetTJ299ServiceAsync, and the folder request is
        // repeated only when that call returns true.
        if (favoritefolder == null || favoritefolder.Result.Count < 1)
        {
            var result = await apiService.GetTJ299ServiceAsync();
            if (result)
            {
                favoritefolder = await apiService.GetTJ202ServiceAsync();
            }
        }

        if (favoritefolder == null || favoritefolder.Result.Count < 1)
        {
            UtilFuncs.MessageBox("애창곡 폴더 만들기에 실패했습니다.시스템 관리자에게 문의 해주세요.");
            return;
        }
        FavoriteFolders = new ObservableCollection<FavoriteFolder>(favoritefolder.Result[0]);

        // Loading the folders also loads the songs of the first folder.
        GetFavoriteSongs(FavoriteFolders[0]);
    }

    public async Task<bool> SetFavoriteFoldersSort()
    {
        string seqs = string.Empty;
        foreach (FavoriteFolder item in FavoriteFolders)
        {
            // Joins folder Seq values in their current display order with a trailing comma, for
            // example 3, 1, 2 gives "3,1,2,".
            seqs += item.Seq + ",";
        }
        return await apiService.SetTJ206ServiceAsync(seqs);
    }


    public void GetFavoriteSongs()
    {
        // Nothing is loaded when no folder is selected.
        if (SelectedFavoriteFolder != null)
        {
            GetFavoriteSongs(SelectedFavoriteFolder);
        }
    }
    public async void GetFavoriteSongs(FavoriteFolder favoriteFolder)
    {
        SelectedFavoriteFolder = favoriteFolder;
        // Requests songs for the folder's Seq with the arguments 1 and 20; a null response leaves
        // the previous list and label unchanged.
        var favoritesonginfo = await apiService.GetTJ204ServiceAsync(favoriteFolder.Seq, 1, 20);
        if (favoritesonginfo == null)
            return;

        if (favoritesonginfo.Result.Count > 0)
        {
            Songinfofavorite.Clear();
            foreach (SongInfoFavorite item in favoritesonginfo.Result[0])
            {
                int settingGender=item.Gender;
                // Gender follows the same flip rule as reserved songs, while Settingkey is
                // computed by DecisionPitch from Basekey and Pitch in both branches.
                if (item.TransformYn == FsYn.Y)
                {
                    if (item.Gender == 0) settingGender = 1;
                    else settingGender = 0;
                    item.Settingkey = UtilFuncs.DecisionPitch(item.Basekey,item.Pitch);
                }
                else
                {
                    item.Settingkey = UtilFuncs.DecisionPitch(item.Basekey,item.Pitch);
                }
                
                item.SettingGender = settingGender;
                
                Songinfofavorite.Add(item);
            }
        }
        else
        {
            Songinfofavorite = new ObservableCollection<SongInfoFavorite>();
        }
        // Label shows the folder title and its song count, for example a folder titled "Ballads"
        // holding 5 songs gives "Ballads(5)".
        StrFavorateDrop = $"{SelectedFavoriteFolder.Title}({Songinfofavorite.Count})";
    }
    #endregion

    #region 최근곡
    [RelayCommand]
    public void SelectRecentSongAll()
    {
        // Acts as a toggle: when every recent song is already selected (including when both lists
        // are empty), all are deselected; otherwise every item is marked Selected and added to the
        // selection.
        if (SelectedSonginfoRecent.Count == SonginfoRecent.Count)
        {
            SelectedSonginfoRecent.Clear();
            foreach (SongInfoBase changeItem in SonginfoRecent)
            {
                changeItem.Selected = false;
            }

        }
        else
        {
            SelectedSonginfoRecent.Clear();
            foreach (SongInfoBase changeItem in SonginfoRecent)
            {
                changeItem.Selected = true;
                SelectedSonginfoRecent.Add(changeItem);
            }
        }

    }

    public async Task<int> GetRecentSongs()
    {
        if (!mainViewModel.IsLogin)
            return 0;
        // The list is cleared before the request, so a null or empty response leaves it empty and
        // returns 0; the login check alone returns 0 without clearing.
        SonginfoRecent.Clear();
        var recentsonginfo = await apiService.GetTJ201ServiceAsync(1, 20);
        if (recentsonginfo == null || recentsonginfo.Result == null) return 0;
        if (recentsonginfo.Result.Count < 1)
        {
            return 0;
        }
        else
        {
            SonginfoRecent = new ObservableCollection<SongInfoBase>(recentsonginfo.Result[0]);
            return SonginfoRecent.Count;
        }

    }
    #endregion
}
