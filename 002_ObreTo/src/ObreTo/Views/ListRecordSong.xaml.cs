/*
 * Lists recorded audio or video files from a chosen folder and lets the user play one, delete one,
 * delete all, or open the folder in Windows Explorer. The current mode lives only in the two tab
 * buttons' IsEnabled flags: a disabled voice button means audio mode, and RefreshData reads that
 * flag to reload the matching set. Each load clears the same FileList, reads the folder from the
 * setting service (default UtilFuncs.RecSavedPath), filters by extension and rebinds the list
 * view. Delete errors are logged and shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using ObreTo.Controls;
using ObreTo.Models;
using ObreTo.Services;
using ObreTo.Views.PopupPage;

namespace ObreTo.Views;

public partial class ListRecordSong : ContentView
{
    private readonly SettingService settingService;
    /// <summary>
    /// One instance for the view's lifetime; loads clear and refill it rather than replacing it.
    /// </summary>
    public ObservableCollection<RecordFileInfo> FileList { get; set; }

    public ListRecordSong()
    {
        InitializeComponent();
       
        FileList = new ObservableCollection<RecordFileInfo>();
        // Start in voice mode; a disabled button marks the active tab, and RefreshData relies on
        // that.
        btnVoice.IsEnabled = false;
        btnVideo.IsEnabled = true;

        settingService = MauiProgram._serviceProvider.GetRequiredService<SettingService>();
        // LoadVoiceFiles is async void, so the constructor returns before the list is filled;
        // items appear once the awaited setting read completes.
        LoadVoiceFiles();
    }

    private async Task LoadFilesByExtensions(string[] extensions)
    {
        FileList.Clear();

        string strDir = await settingService.Get<string>("SELECTED_FOLDER", UtilFuncs.RecSavedPath);

        try
        {
            if (Directory.Exists(strDir))
            {
                // Only files directly in the folder are listed; subfolders are not searched.
                string[] files = Directory.GetFiles(strDir);

                foreach (var file in files)
                {
                    var extension = Path.GetExtension(file);
                    // GetExtension keeps the dot, so "a.wav" gives ".wav" and matches; the
                    // comparison is case-sensitive, so "a.WAV" is skipped.
                    if (extensions.Contains(extension))
                    {
                        RecordFileInfo info = new RecordFileInfo(file);
                        FileList.Add(info);
                    }
                }
            }
            else
            {
                // 해당 폴더가 없을 때
                UtilFuncs.MessageBox("폴더를 찾을 수 없습니다.");
            }
        }
        catch (Exception e)
        {
            MauiProgram.logger.Error(e);
        }

        // Runs even when the folder is missing or an error was caught, so the view then shows the
        // emptied list.
        FileListView.ItemsSource = FileList;
    }


    internal void RefreshData()
    {
        // An enabled video button means voice mode is active, so voice files are reloaded.
        if (btnVideo.IsEnabled)
            LoadVoiceFiles();
        else
            LoadVideoFiles();
    }

    /// <summary>
    /// Async void, so callers cannot await it; the list fills later.
    /// </summary>
    private async void LoadVoiceFiles()
    {
        await LoadFilesByExtensions(new string[] { ".mp3", ".wav" });
    }

    private async void LoadVideoFiles()
    {
        await LoadFilesByExtensions(new string[] { ".mp4" });
    }

    private void btnVoice_Tapped(object sender, TappedEventArgs e)
    {
        btnDelAll.Text = " 녹음파일 전체 삭제";

        btnVoice.IsEnabled = false;
        btnVideo.IsEnabled = true;

        LoadVoiceFiles();
    }

    private void btnVideo_Tapped(object sender, TappedEventArgs e)
    {
        btnDelAll.Text = " 녹화파일 전체 삭제";

        btnVoice.IsEnabled = true;
        btnVideo.IsEnabled = false;

        LoadVideoFiles();
    }

    /// <summary>
    /// 탐색기 열어주기
    /// </summary>
    private async void btnExplorer_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The path is quoted so a folder name with spaces reaches Explorer as one argument.
            Process.Start("explorer.exe", "\"" + await settingService.Get<string>("SELECTED_FOLDER", UtilFuncs.RecSavedPath) + "\"");
        }
        catch (Exception xe)
        {
            MauiProgram.logger.Error(xe);
        }
    }

    private void btnDelRecordFile_Clicked(object sender, EventArgs e)
    {
        if (sender is ImageButton button && button.CommandParameter is RecordFileInfo file)
        {
            // The entry leaves the list before the delete is tried, so it disappears even if the
            // file is missing or the delete fails.
            FileList.Remove(file);
            try
            {
                if (File.Exists(file.FullPath))
                {
                    File.Delete(file.FullPath);
                }
                else
                {
                    // 파일이 존재하지 않는 경우 처리
                    UtilFuncs.MessageBox("파일이 존재하지 않습니다.");
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                MauiProgram.logger.Error(ex);
                // 권한 문제
                UtilFuncs.MessageBox($"접근 권한이 없습니다: {ex.Message}");
            }
            catch (IOException ex)
            {
                MauiProgram.logger.Error(ex);
                // 입출력 예외 처리
                UtilFuncs.MessageBox($"입출력 예외가 발생했습니다: {ex.Message}");
            }
            catch (Exception ex)
            {
                MauiProgram.logger.Error(ex);
                // 기타 예외 처리
                UtilFuncs.MessageBox($"오류: {ex.Message}");
            }
        }
    }

    /// <summary>
    /// 미디어 컨트롤
    /// </summary>
    private void RecordFilePlay_Tapped(object sender, TappedEventArgs e)
    {
        // The parameter is the tapped row's RecordFileInfo; anything else is ignored.
        if (e.Parameter is RecordFileInfo item)
        {
            PlayerToolkitDlg dlg = new PlayerToolkitDlg(item);
            Application.Current.MainPage.ShowPopup(dlg);
        }
    }

    /// <summary>
    /// 녹음/녹화파일 전체 삭제
    /// </summary>
    private async void btnDelAll_Clicked(object sender, EventArgs e)
    {
        // The mode is read from the button text, which btnVideo_Tapped sets to the video label;
        // any other text gives the audio message.
        string strMsg = btnDelAll?.Text?.Contains("녹화") == true ? "녹화파일을 모두 삭제하시겠습니까?\n삭제 후에는 파일이 복구되지 않습니다." : "녹음파일을 모두 삭제하시겠습니까?\n삭제 후에는 파일이 복구되지 않습니다.";

        bool answer = await Application.Current.MainPage.DisplayAlert("", strMsg, "삭제", "취소");

        if (!answer)
            return;

        // Checked only after the user confirms, so an empty list still asks first.
        if (FileList == null || FileList.Count == 0)
        {
            UtilFuncs.MessageBox("삭제할 파일이 없습니다.");
            return;
        }

        int successCount = 0;
        int fileNotFoundCount = 0;
        int errorCount = 0;

        // Each file is handled on its own; a failure on one does not stop the rest.
        foreach (var file in FileList)
        {
            try
            {
                if (File.Exists(file.FullPath))
                {
                    File.Delete(file.FullPath);
                    successCount++;
                }
                else
                {
                    fileNotFoundCount++;
                    UtilFuncs.MessageBox("파일이 존재하지 않습니다.");
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                errorCount++;
                MauiProgram.logger.Error(ex);
                // 권한 문제
                UtilFuncs.MessageBox($"접근 권한이 없습니다: {ex.Message}");
            }
            catch (IOException ex)
            {
                errorCount++;
                MauiProgram.logger.Error(ex);
                // 입출력 예외 처리
                UtilFuncs.MessageBox($"입출력 예외가 발생했습니다: {ex.Message}");
            }
            catch (Exception ex)
            {
                errorCount++;
                MauiProgram.logger.Error(ex);
                // 기타 예외 처리
                UtilFuncs.MessageBox($"오류: {ex.Message}");
            }
        }

        // Clears every entry, including files that failed to delete; those stay on disk and
        // reappear on the next load.
        FileList.Clear();

        // Only successes are counted; with 5 files, 1 missing and 1 locked, the toast reports 3.
        UtilFuncs.ToastShow($"{successCount}개 항목이 삭제되었습니다");
    }
}
