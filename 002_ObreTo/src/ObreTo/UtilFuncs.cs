/*
 * Static helpers shared across the app: UI notices and popups, messenger broadcasts, string and
 * color conversions, recording file names and their parsing, process launching, HTTP downloads,
 * API checks, and a native Windows version query. MakeRecFileName joins fields with '_' after
 * ConvertFileName has replaced underscores and spaces in the song and singer. This lets
 * ParseFileName split the name back into those fields. Shared state is limited to the static paths
 * under the user profile and one LocalDBService instance created when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http.Json;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;

using ObreTo.ViewModels;
using System.Diagnostics;
using ObreTo.Models;
using Microsoft.Maui.Graphics;
using Font = Microsoft.Maui.Font;
using ObreTo.Views.PopupPage;
using Microsoft.Extensions.DependencyInjection;
using ObreTo.Services;
using ObreTo.Views;

namespace ObreTo
{
    static public class UtilFuncs
    {
        /// <summary>
        /// The sequential layout, Unicode charset and fixed 128-character buffer keep the
        /// marshalled size and field offsets matching what RtlGetVersion writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
        }
        [DllImport("ntdll.dll", SetLastError = true)]
        private static extern int RtlGetVersion(ref OSVERSIONINFOEX versionInfo);

        /// <summary>
        /// Read once at type initialization. If USERPROFILE is unset, the null concatenates as
        /// empty, so the derived paths start at the drive root.
        /// </summary>
        public static string UserProfilePath = Environment.GetEnvironmentVariable("USERPROFILE");
        public static string RecSavedPath = UserProfilePath + @"\Velmora";
        public static string LogPath = UserProfilePath + @"\Velmora\logs";

        public static LocalDBService dBService = new LocalDBService();

        /// <summary>
        /// Walks up the Parent chain, summing each visual ancestor's X and Y (each relative to its
        /// own parent), until MainPage is reached; MainPage's own offset is not added. A button at
        /// X 10 inside a layout at X 20 on MainPage gives X 30. Non-visual elements are skipped,
        /// and if no MainPage ancestor exists the result is (0,0).
        /// </summary>
        public static Point GetPositionOnPage(this VisualElement ve)
        {
            double x = 0;
            double y = 0;
            for (Element currentExaminedElement = ve; currentExaminedElement != null; currentExaminedElement = currentExaminedElement.Parent)
            {
                if (!(currentExaminedElement is VisualElement visualCurrentExaminedElement))
                {
                    continue;
                }

                if (currentExaminedElement is MainPage)
                {
                    return new Point(x, y);
                }

                // Accumulate positions
                x += visualCurrentExaminedElement.X;
                y += visualCurrentExaminedElement.Y;
            }

            return new Point();
        }
        /// <summary>
        /// Awaits until the popup closes and passes back whatever result it closed with, as an
        /// untyped object for the caller to cast.
        /// </summary>
        public static async Task<object> ShowSelectFavoriteFolderPopup()
        {
            SelectFavoriteSongFolderPopup popup = new SelectFavoriteSongFolderPopup();
            return await App.Current.MainPage.ShowPopupAsync(popup);
        }
        /// <summary>
        /// The alert is not awaited, so this returns before the user dismisses it.
        /// </summary>
        public static void MessageBox(String str)
        {
            App.Current.MainPage.DisplayAlert("알림", str, "확인");
        }
        public static async void ToastShow(string context)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            await Toast.Make(context, ToastDuration.Short, 24).Show(cancellationTokenSource.Token);

        }
        /// <summary>
        /// The snackbar shows for three seconds, and its Close button is given a null action.
        /// </summary>
        public static async void SnackbarShow(string context)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var snackbarOptions = new SnackbarOptions
            {
                BackgroundColor = Colors.Red,
                TextColor = Colors.Green,
                ActionButtonTextColor = Colors.Yellow,
                CornerRadius = new CornerRadius(10),
                Font = Font.SystemFontOfSize(14),
                ActionButtonFont = Font.SystemFontOfSize(14),
                CharacterSpacing = 0.5
            };

            await Snackbar.Make(context, null, "Close", TimeSpan.FromSeconds(3), snackbarOptions).Show(cancellationTokenSource.Token);

        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input and writes each of the 32 digest bytes as two
        /// uppercase hex digits, giving a 64-character string.
        /// </summary>
        public static string SHA256Hash(string data)
        {
            string hash = string.Empty;

            using (SHA256 sha256 = SHA256.Create())
            {
                var baseData = Encoding.UTF8.GetBytes(data);
                var hashedByte = sha256.ComputeHash(baseData);

                foreach (var item in hashedByte)
                {
                    hash += $"{item:X2}";
                }
            }

            return hash;
        }
        /// <summary>
        /// Broadcasts "True" or "False" as a string on the "READY" token, so only recipients
        /// registered for that token receive it.
        /// </summary>
        public static void SetReady(bool isReady)
        {
            WeakReferenceMessenger.Default.Send<string, string>(isReady.ToString(), "READY");
        }
        public static void ShowPlayer(ObreTo.Models.SongInfoBase songinfo)
        {
            WeakReferenceMessenger.Default.Send(songinfo);
        }
        /// <summary>
        /// Any exception while creating or showing the popup is shown to the user and logged,
        /// instead of leaving this async void method.
        /// </summary>
        public static async void ShowPlayerSettingPopup()
        {
            try
            {
                SettingPlayPopup popup = new SettingPlayPopup();
                var result = await App.Current.MainPage.ShowPopupAsync(popup);
            }
            catch (Exception exc)
            {
                MessageBox(exc.Message);
                MauiProgram.logger.Error(exc);
            }

        }
        public static string GetNowYYYYMM()
        {
            return DateTime.Now.ToString("yyyyMM");
        }

        /// <summary>
        /// Accepts only values that fit a 32-bit signed integer, so "1.5" and "3000000000" both
        /// give false.
        /// </summary>
        public static bool IsNumeric(string input)
        {
            return Int32.TryParse(input, out _);
        }

        /// <summary>
        /// Unknown genre codes map to an empty string instead of throwing.
        /// </summary>
        public static string GetGenreText(string genre)
        {
            if (Constants.GenreText.ContainsKey(genre))
            {
                return Constants.GenreText[genre];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Alpha is not included, so a semi-transparent color comes back opaque after a round trip
        /// through ConvertStringToColor.
        /// </summary>
        public static string ConvertColorToString(Microsoft.Maui.Graphics.Color color)
        {
            return color.ToArgbHex(false) ?? "";
        }

        /// <summary>
        /// If parsing throws, the error is logged and Transparent is returned.
        /// </summary>
        public static Microsoft.Maui.Graphics.Color ConvertStringToColor(string colorString)
        {
            Microsoft.Maui.Graphics.Color returnColor = Colors.Transparent;
            try
            {
                returnColor = Microsoft.Maui.Graphics.Color.FromArgb(colorString);
            }
            catch (Exception ex)
            {
                MauiProgram.logger.Error(ex);
                returnColor = Colors.Transparent;
            }
            return returnColor;
        }

        /// <summary>
        /// Each run of the listed characters collapses to one '-', while each space becomes its own
        /// '-': "a__b c" gives "a-b-c" and "a  b" gives "a--b". Removing '_' keeps song and singer
        /// from adding separators that ParseFileName would split on.
        /// </summary>
        public static string ConvertFileName(string originalString)
        {
            // 치환하고자 하는 문자들을 문자열로 선언
            string specialCharacters = @"_+\\?*<"":>/";

            // 특수문자들을 Regex 형태로 변환

            string regexSpecialCharacters = @"[" + Regex.Escape(specialCharacters) + @"]+";

            // Regex로 원본 문자열의 특수문자를 '-'로 치환
            originalString = Regex.Replace(originalString, regexSpecialCharacters, @"-");

            // 원본 문자열의 공백을 '-'로 치환
            originalString = Regex.Replace(originalString, @"[ ]", @"-");

            return originalString;
        }
        /// <summary>
        /// Builds date_time_song_singer_pro_rand plus the extension. The date uses yy.MM.dd and the
        /// time HH.mm, both in the invariant culture, and rand is 0 to 99. pro is inserted as
        /// given, without ConvertFileName.
        /// </summary>
        public static string MakeRecFileName(string song, string singer, string pro, bool isVideo)
        {
            DateTime nowtime = DateTime.Now;
            string strDate = nowtime.ToString("yy.MM.dd_HH.mm", CultureInfo.InvariantCulture);
            song = ConvertFileName(song);
            singer = ConvertFileName(singer);
            Random r = new Random();
            int rand = r.Next(100);
            string extTail = isVideo ? ".mp4" : ".mp3";
            return strDate + "_" + song + "_" + singer + "_" + pro + "_" + rand + extTail;
        }

        /// <summary>
        /// Relies on the MakeRecFileName layout: parts 0 to 4 are date, time, song, singer and pro,
        /// and part 5 (the random number and extension) is ignored. A time of "14.05" becomes
        /// "14:05". With fewer than five parts the dictionary is returned empty, so callers must
        /// check keys before reading.
        /// </summary>
        public static Dictionary<string, string> ParseFileName(string fileName)
        {
            var returnDic = new Dictionary<string, string>();

            string[] splitedFileName = fileName.Split('_');

            if (splitedFileName.Length >= 5)
            {
                returnDic["date"] = splitedFileName[0];
                returnDic["time"] = splitedFileName[1].Replace(".", ":");
                var tjsong = splitedFileName[2];
                var tjsinger = splitedFileName[3];
                returnDic["song"] = tjsong;
                returnDic["singer"] = tjsinger;
                returnDic["pro"] = splitedFileName[4];
            }
            return returnDic;
        }

        /// <summary>
        /// Runs the ffmpeg executable from Constants with no window, reads all of standard output,
        /// then waits for exit, blocking the calling thread until the process ends. Standard error
        /// is not captured. Execute below does the same for any executable path.
        /// </summary>
        public static string FFmpegExecute(string parameters)
        {
            string output = string.Empty;
            using (Process process = new Process())
            {
                process.StartInfo.UseShellExecute = false;

                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.FileName = Constants.GetFfmpegFile();
                process.StartInfo.Arguments = parameters;

                process.Start();

                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }

            return output;
        }
        public static string Execute(string exePath, string parameters)
        {
            string output = string.Empty;
            using (Process process = new Process())
            {
                process.StartInfo.UseShellExecute = false;

                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.FileName = exePath;
                process.StartInfo.Arguments = parameters;

                process.Start();

                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }

            return output;
        }

        /// <summary>
        /// Formats a key offset as signed text: 3 gives "+3", -2 gives "-2", and 0 gives an empty
        /// string.
        /// </summary>
        public static string DecisionPitch(string pBase, int nKey)
        {
            string newpitch = "";
            if (nKey > 0)
            {
                newpitch = "+" + nKey.ToString();
            }
            else if (nKey < 0)
            {
                newpitch = nKey.ToString();
            }
            return newpitch;
        }

        /// <summary>
        /// Blocks on the request and saves the body under the URL's last path segment in app data,
        /// overwriting a same-named file, then returns that path. Any exception is logged and an
        /// empty string is returned.
        /// </summary>
        public static string DownloadImage(string imageUrl)
        {
            try
            {
                string downFilePath = GetDownFilePath(imageUrl);
                using (HttpClient httpClient = new HttpClient())
                {
                    var response = httpClient.GetAsync(imageUrl).Result;
                    System.IO.File.WriteAllBytes(downFilePath, response.Content.ReadAsByteArrayAsync().Result);
                }
                MauiProgram.logger.Debug("DownloadImage - " + downFilePath);
                return downFilePath;


            }
            catch (Exception ex)
            {
                MauiProgram.logger.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Keeps only the text after the last separator, so a URL ending in /covers/a.png maps to
        /// a.png inside AppDataDirectory. Different URLs with the same last segment share one file.
        /// </summary>
        public static string GetDownFilePath(string filePath)
        {
            string appDataPath = FileSystem.AppDataDirectory;
            string fileName = System.IO.Path.GetFileName(filePath);
            return System.IO.Path.Combine(appDataPath, fileName);
        }
        /// <summary>
        /// Any existing file is deleted first, so a non-success status returns false with no file
        /// left at fileName. Network and IO exceptions are not caught here.
        /// </summary>
        public static bool FileDownload(string url, string fileName)
        {
            if (System.IO.File.Exists(fileName))
            {
                System.IO.File.Delete(fileName);
            }

            HttpClient webclient = new HttpClient();
            var response = webclient.GetAsync(url).Result;
            if (!response.IsSuccessStatusCode)
            {
                return false;
            }
            System.IO.File.WriteAllBytes(fileName, response.Content.ReadAsByteArrayAsync().Result);
            return (System.IO.File.Exists(fileName));
        }

        /// <summary>
        /// "abc" gives 4 bytes: three UTF-8 bytes plus the terminator. Non-ASCII characters take
        /// several bytes each.
        /// </summary>
        public static IntPtr ConvertStringToIntPtr(string str)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str + "\0"); // null 문자 추가하여 문자열 종료 표시

            // GC가 옮기지 않는 비관리 메모리에 복사 (사용 후 Marshal.FreeHGlobal로 해제)
            IntPtr ptr = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, ptr, bytes.Length);
            return ptr;
        }

        /// <summary>
        /// Passes the stored AppSettings.SessId to GetTJ997ServiceAsync and returns its boolean, or
        /// false when no service is obtained.
        /// </summary>
        public static async Task<bool> CheckSessionIdAsync()
        {
            TJApiService? tjApiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();

            if (tjApiService != null )
            {
                return await tjApiService.GetTJ997ServiceAsync(AppSettings.SessId);
            }
            return false;
        }
        /// <summary>
        /// Returns the GetTJ999ServiceAsync result, or null when no service is obtained.
        /// </summary>
        public static async Task<TJ999Result?> CheckVersionAsync()
        {
            TJApiService tjApiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();
            if (tjApiService != null )
            {
                return await tjApiService.GetTJ999ServiceAsync();
            }
            return null;

        }

        /// <summary>
        /// Doubles every straight or curly single quote, all of which PowerShell treats as
        /// single-quote delimiters, so the path stays one literal inside '...'. The command is sent
        /// as Base64 of UTF-16LE (Encoding.Unicode), the form -EncodedCommand expects, which avoids
        /// further quoting in Arguments. runas with UseShellExecute requests elevation, and the
        /// method returns without waiting for the install.
        /// </summary>
        public static void InstallMsixPackage(string packagePath)
        {
            string quotedPath = Regex.Replace(packagePath ?? string.Empty, "['\u2018\u2019\u201A\u201B]", "$0$0");
            string powerShellCommand = $"Add-AppPackage -Path '{quotedPath}'";
            string encodedCommand = Convert.ToBase64String(Encoding.Unicode.GetBytes(powerShellCommand));

            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                FileName = "powershell.exe",
                Arguments = $"-NoProfile -ExecutionPolicy Unrestricted -EncodedCommand {encodedCommand}",
                UseShellExecute = true,
                Verb = "runas"  // PowerShell을 관리자 권한으로 실행
            };
            Process.Start(processStartInfo);
        }

        /// <summary>
        /// dwOSVersionInfoSize must be filled in before the call. The result is formatted as
        /// major.minor.build, for example "Windows 10.0.19045".
        /// </summary>
        public static string GetWindowsVersion()
        {
            OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
            osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));

            RtlGetVersion(ref osVersionInfo);

            return $"Windows {osVersionInfo.dwMajorVersion}.{osVersionInfo.dwMinorVersion}.{osVersionInfo.dwBuildNumber}";
        }
    }
}
