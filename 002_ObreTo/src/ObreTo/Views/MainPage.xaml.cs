/*
 * Hosts the app's main screen: it swaps which of seven content views is visible, keeps a
 * back-navigation history, and shows a popup of actions for a selected song. Navigation is driven
 * by WeakReferenceMessenger string messages, each keyed by a token such as "HOME" or "SEARCH".
 * Each handler pushes a "TOKEN/argument" entry onto MainViewStack and then calls the matching
 * Set...Content method. Each Set...Content method hides every view through initContent, shows one,
 * and asks MainViewModel to load its data. The Back key replays the previous history entry by
 * sending its message again, and the action handlers share the selected song held in songInfo.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Graphics.Canvas.Text;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using System.Windows.Input;
using ObreTo.Controls;
using ObreTo.Models;
using ObreTo.Services;
using ObreTo.ViewModels;
using Windows.System;
using Application = Microsoft.Maui.Controls.Application;

namespace ObreTo.Views;

public partial class MainPage : ContentPage
{
	private MainViewModel MainViewModel { get; set; }

	/// <summary>
	/// Song chosen in the action popup; ShowPlayCtrl sets it and the play, reserve and favorite
	/// handlers act on it.
	/// </summary>
	private SongInfoBase songInfo;

	/// <summary>
	/// Resolved from the service provider the first time AddFavorite needs it and reused after
	/// that; ShowNotice uses its own local instead.
	/// </summary>
	private TJApiService apiService;

	/// <summary>
	/// Navigation history of "TOKEN/argument" strings, newest on top; the bottom "HOME/" entry
	/// pushed at registration is never popped by BackPage.
	/// </summary>
	private Stack<string> MainViewStack { get; set; } = new Stack<string>();

	public MainPage( MainViewModel mainViewModel )
	{
		MauiProgram.logger.Info("MainPage Start");

		// Errors during setup are logged and rethrown, so a page that fails to build is not
		// silently used.
		try
		{
			InitializeComponent();

			// The page and its bindings share one view model instance, so the handlers below
			// change the same state the XAML binds to.
			BindingContext = MainViewModel = mainViewModel;

			RegisterMessengers();
		}
		catch (Exception e)
		{
			MauiProgram.logger.Error(e);
			throw;
		}
	}

	public void SetMiniPlayer()
	{
		// Moves the player control out of its default grid into MainGrid and sizes it to
		// MainGrid's current size; a control can have only one parent, so it is removed before
		// being added.
		DefaultPlayerGrid.Remove(MainPlayer);
		MainGrid.Add(MainPlayer);
		MainPlayer.WidthRequest = MainGrid.Width;
		MainPlayer.HeightRequest = MainGrid.Height;

		MainPlayer.WidthRequest = MainGrid.Width;
	}

	/// <summary>
	/// Each handler is registered with a string token, so a message is routed by its token and the
	/// payload string is the view's argument (keyword, theme number, sort label, sub-chart or
	/// empty).
	/// </summary>
	private void RegisterMessengers()
	{
		MainViewStack.Push(string.Format("HOME/"));

		WeakReferenceMessenger.Default.Register<string, string>(this, "HOME"
			, (r, m) =>
			{
				// Entries are rebuilt as "TOKEN/" + argument, which is the shape BackPage splits
				// on '/' to send the message again.
				MainViewStack.Push(string.Format("HOME/" + m));

				SetMainContent();
			});

		WeakReferenceMessenger.Default.Register<string, string>(this, "SEARCH"
			, (r, m) =>
			{
				MainViewStack.Push(string.Format("SEARCH/{0}", m));

				SetSearchContent(m);
			});

		WeakReferenceMessenger.Default.Register<string, string>(this, "THEME"
			, (r, m) =>
			{
				MainViewStack.Push(string.Format("THEME/" + m));

				SetThemeContent(m);
			});

		WeakReferenceMessenger.Default.Register<string,string>(this, "LEGEND"
			, (r, m) =>
			{
				MainViewStack.Push(string.Format("LEGEND/" + m));

				SetLegendContent(m);
			});
		// LEGENDSORT and LEGEND end in the same SetLegendContent call; only the token stored in
		// the history differs.
		WeakReferenceMessenger.Default.Register<string, string>(this, "LEGENDSORT"
			, (r, m) =>
			{
				MainViewStack.Push(string.Format("LEGENDSORT/" + m));

				SetLegendContent(m);
			});

		WeakReferenceMessenger.Default.Register<string, string>(this, "AI"
			, (r, m) =>
			{
				MainViewStack.Push(string.Format("AI/" + m));

				SetAIContent();
			});
		WeakReferenceMessenger.Default.Register<string, string>(this, "AISUB"
			, (r, m) =>
			{
				MainViewStack.Push(string.Format("AISUB/" + m));

				// Resets the top bar buttons and then highlights the AI button; no content view is
				// switched here.
				mainTopView.initTopContentBtn();
				mainTopView.SelAIContent();
			});

		WeakReferenceMessenger.Default.Register<string, string>(this, "LATEST"
			, (r, m) =>
			{
				MainViewStack.Push(string.Format("LATEST/" + m));

				SetLatestContent();
			});

		WeakReferenceMessenger.Default.Register<string, string>(this, "POPULAR"
			, (r, m) =>
			{
				MainViewStack.Push(string.Format("POPULAR/" + m));
				SetChartContent();
				// An empty argument shows the chart from its reset state; a non-empty one marks
				// the page ready, highlights the chart button and opens that sub-chart.
				if (string.IsNullOrWhiteSpace(m))
				{
					ChartView.Reset();
				}
				else
				{
					UtilFuncs.SetReady(true);
					mainTopView.initTopContentBtn();
					mainTopView.SelChartContent();
					ChartView.SetSub(m);
				}

			});

		WeakReferenceMessenger.Default.Register<string, string>(this, "READY"
			, (r, m) =>
			{
				// Any message starting with "t" in any case counts as true, e.g. "True" gives true
				// and "false" gives false.
				MainViewModel.IsReady = m.ToLower().StartsWith("t");
			});

		WeakReferenceMessenger.Default.Register<string, string>(this, "PLAYER"
			, (r, m) =>
			{
				MainViewModel.IsShowMainPlayer =m.ToLower().StartsWith("t");
			});

		WeakReferenceMessenger.Default.Register<MainSongListViewModel>(this
			, (r, m) =>
			{
				// Stores the song-list view model that the reservation and favorite handlers later
				// refresh, then flips the player's visibility on each such message.
				MainViewModel.mainSongListViewModel = m;
				MainViewModel.IsShowMainPlayer = !MainViewModel.IsShowMainPlayer;
			});

		WeakReferenceMessenger.Default.Register<SongInfoBase>(this
			, (r, m) =>
			{
				MainViewModel.IsShowMainPlayer = true;
			});
	}

	/// <summary>
	/// Shows the home content first, then starts the version check and the notice check; both are
	/// async void, so neither is awaited and their popups may appear later.
	/// </summary>
	private void UI_Loaded( object sender, EventArgs e )
	{
		this.SetMainContent();

		CheckVersion();
		ShowNotice();

		//***** KEY ****/
		var window = base.Handler?.PlatformView as Microsoft.UI.Xaml.UIElement;
		if (window != null)
		{
			window.KeyDown += NativeView_KeyDown;
			window.KeyUp += NativeView_KeyUp;
		}
	}

	/// <summary>
	/// Pops the current entry, then pops the previous one and sends its message again; the handler
	/// for that message pushes the entry back. Example: with "HOME/", "SEARCH/abc" and "THEME/5",
	/// "THEME/5" and "SEARCH/abc" are popped, "abc" is sent with token "SEARCH", and the stack ends
	/// as "HOME/" and "SEARCH/abc".
	/// </summary>
	private void BackPage()
	{
		if (MainViewStack.Count > 1)
		{
			MainViewStack.Pop();
			mainTopView.initTopContentBtn();
			// entry[1] is the text after the token up to any further slash; for "HOME/" it is the
			// empty string.
			var entry = MainViewStack.Pop().Split('/');

			switch (entry[0])
			{
				default:
					WeakReferenceMessenger.Default.Send(entry[1], entry[0]);
					break;
			}
		}
	}

	private void NativeView_KeyUp( object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e )
	{
		// Only the Back key leads to an action; every other listed key falls through with no
		// effect.
		switch (e.Key)
		{
			case VirtualKey.Back:
				BackPage();
				break;
			case VirtualKey.None:
				break;
			case VirtualKey.LeftButton:
				break;
			case VirtualKey.RightButton:
				break;
			case VirtualKey.Cancel:
				break;
			case VirtualKey.MiddleButton:
				break;
			case VirtualKey.XButton1:
				break;
			case VirtualKey.XButton2:
				break;
			case VirtualKey.Clear:
				break;
			case VirtualKey.Shift:
				break;
			case VirtualKey.Control:
				break;
			case VirtualKey.Menu:
				break;
			case VirtualKey.Pause:
				break;
			case VirtualKey.CapitalLock:
				break;
			case VirtualKey.Kana:
				break;
			case VirtualKey.Junja:
				break;
			case VirtualKey.Final:
				break;
			case VirtualKey.Hanja:
				break;
			case VirtualKey.Escape:
				break;
			case VirtualKey.Convert:
				break;
			case VirtualKey.NonConvert:
				break;
			case VirtualKey.Accept:
				break;
			case VirtualKey.ModeChange:
				break;
			case VirtualKey.Space:
				break;
			case VirtualKey.PageUp:
				break;
			case VirtualKey.PageDown:
				break;
			case VirtualKey.End:
				break;
			case VirtualKey.Home:
				break;
			case VirtualKey.Left:
				break;
			case VirtualKey.Up:
				break;
			case VirtualKey.Right:
				break;
			case VirtualKey.Down:
				break;
			case VirtualKey.Select:
				break;
			case VirtualKey.Print:
				break;
			case VirtualKey.Execute:
				break;
			case VirtualKey.Snapshot:
				break;
			case VirtualKey.Insert:
				break;
			case VirtualKey.Delete:
				break;
			case VirtualKey.Help:
				break;
			case VirtualKey.Number0:
				break;
			case VirtualKey.Number1:
				break;
			case VirtualKey.Number2:
				break;
			case VirtualKey.Number3:
				break;
			case VirtualKey.Number4:
				break;
			case VirtualKey.Number5:
				break;
			case VirtualKey.Number6:
				break;
			case VirtualKey.Number7:
				break;
			case VirtualKey.Number8:
				break;
			case VirtualKey.Number9:
				break;
			case VirtualKey.A:
				break;
			case VirtualKey.B:
				break;
			case VirtualKey.C:
				break;
			case VirtualKey.D:
				break;
			case VirtualKey.E:
				break;
			case VirtualKey.F:
				break;
			case VirtualKey.G:
				break;
			case VirtualKey.H:
				break;
			case VirtualKey.I:
				break;
			case VirtualKey.J:
				break;
			case VirtualKey.K:
				break;
			case VirtualKey.L:
				break;
			case VirtualKey.M:
				break;
			case VirtualKey.N:
				break;
			case VirtualKey.O:
				break;
			case VirtualKey.P:
				break;
			case VirtualKey.Q:
				break;
			case VirtualKey.R:
				break;
			case VirtualKey.S:
				break;
			case VirtualKey.T:
				break;
			case VirtualKey.U:
				break;
			case VirtualKey.V:
				break;
			case VirtualKey.W:
				break;
			case VirtualKey.X:
				break;
			case VirtualKey.Y:
				break;
			case VirtualKey.Z:
				break;
			case VirtualKey.LeftWindows:
				break;
			case VirtualKey.RightWindows:
				break;
			case VirtualKey.Application:
				break;
			case VirtualKey.Sleep:
				break;
			case VirtualKey.NumberPad0:
				break;
			case VirtualKey.NumberPad1:
				break;
			case VirtualKey.NumberPad2:
				break;
			case VirtualKey.NumberPad3:
				break;
			case VirtualKey.NumberPad4:
				break;
			case VirtualKey.NumberPad5:
				break;
			case VirtualKey.NumberPad6:
				break;
			case VirtualKey.NumberPad7:
				break;
			case VirtualKey.NumberPad8:
				break;
			case VirtualKey.NumberPad9:
				break;
			case VirtualKey.Multiply:
				break;
			case VirtualKey.Add:
				break;
			case VirtualKey.Separator:
				break;
			case VirtualKey.Subtract:
				break;
			case VirtualKey.Decimal:
				break;
			case VirtualKey.Divide:
				break;
			case VirtualKey.F1:
				break;
			case VirtualKey.F2:
				break;
			case VirtualKey.F3:
				break;
			case VirtualKey.F4:
				break;
			case VirtualKey.F5:
				break;
			case VirtualKey.F6:
				break;
			case VirtualKey.F7:
				break;
			case VirtualKey.F8:
				break;
			case VirtualKey.F9:
				break;
			case VirtualKey.F10:
				break;
			case VirtualKey.F11:
				break;
			case VirtualKey.F12:
				break;
			case VirtualKey.F13:
				break;
			case VirtualKey.F14:
				break;
			case VirtualKey.F15:
				break;
			case VirtualKey.F16:
				break;
			case VirtualKey.F17:
				break;
			case VirtualKey.F18:
				break;
			case VirtualKey.F19:
				break;
			case VirtualKey.F20:
				break;
			case VirtualKey.F21:
				break;
			case VirtualKey.F22:
				break;
			case VirtualKey.F23:
				break;
			case VirtualKey.F24:
				break;
			case VirtualKey.NavigationView:
				break;
			case VirtualKey.NavigationMenu:
				break;
			case VirtualKey.NavigationUp:
				break;
			case VirtualKey.NavigationDown:
				break;
			case VirtualKey.NavigationLeft:
				break;
			case VirtualKey.NavigationRight:
				break;
			case VirtualKey.NavigationAccept:
				break;
			case VirtualKey.NavigationCancel:
				break;
			case VirtualKey.NumberKeyLock:
				break;
			case VirtualKey.Scroll:
				break;
		}
	}

	private void NativeView_KeyDown( object sender, KeyRoutedEventArgs e )
	{
	}

	/// <summary>
	/// Shows the notice popup at most once per stored check. A missing "CheckNotice" value defaults
	/// to five days ago, so TotalDays is about 5, which is over 1, and the service is asked for the
	/// notice.
	/// </summary>
	private async void ShowNotice()
	{
		var apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();

		if ( apiService is not null)
		{
			SettingService settings = MauiProgram._serviceProvider.GetRequiredService<SettingService>();

			DateTime lastNotice = await settings.Get<DateTime>("CheckNotice", DateTime.Now.AddDays(-5));

			TimeSpan subTime = DateTime.Now - lastNotice;

			if (subTime.TotalDays > 1 )
			{
				// The popup is shown only when the service returns a non-null result.
				if( await apiService.GetTJ860ServiceAsync() is not null )
				{
					var popup = new Views.PopupPage.NoticeWebDlg();
					Application.Current.MainPage.ShowPopup(popup);
				}
			}
		}
	}

	/// <summary>
	/// Compares the server's app version with the installed one and offers an update popup when the
	/// server's is newer; any failure, including an AppsVersion string that Version cannot parse,
	/// is logged instead of thrown.
	/// </summary>
	private async void CheckVersion()
	{
		try
		{
			var res = await UtilFuncs.CheckVersionAsync();

			if (res is null)
				return;

			var server = new Version(res.AppsVersion);

			MauiProgram.logger.Info("CurrentVersion : {0}", global::Microsoft.Maui.ApplicationModel.AppInfo.Current.VersionString);
			MauiProgram.logger.Info("ServerVersion : {0}", server.ToString());

			// CompareTo is greater than 0 only when the server version is higher, e.g. server
			// 1.2.0 against installed 1.1.5 shows the popup, and an equal version does not.
			if( server.CompareTo(global::Microsoft.Maui.ApplicationModel.AppInfo.Current.Version) > 0 )
			{
				var popup = new Views.PopupPage.UpdateInfoPopup();
				Application.Current.MainPage.ShowPopup(popup);
			}
		}
		catch (Exception ex)
		{
			MauiProgram.logger.Error(ex);
		}
	}
	/// <summary>
	/// Hides all seven content views and scrolls to the top without animation; callers then make
	/// exactly one view visible. The method is async void, so the scroll may finish after the
	/// caller has moved on.
	/// </summary>
	public async void initContent()
	{
		MainView.IsVisible=false;
		ChartView.IsVisible=false;
		LatestView.IsVisible=false;
		AIView.IsVisible=false;
		ThemeView.IsVisible=false;
		LegendView.IsVisible=false;
		SearchView.IsVisible=false;

		await MainContentScroll.ScrollToAsync(0,0,false);
  }

	public void SetMainContent()
	{
		// IsReady is cleared before the data request so the page reads as not ready while new
		// content loads.
		this.MainViewModel.IsReady = false;
		this.initContent();
		this.MainView.IsVisible = true;
		this.MainViewModel.GetMainData();
	}

	public void SetSearchContent(string SearchKeyword)
	{
		Analytics.TrackEvent("SetSearchContent-" + SearchKeyword);

		this.MainViewModel.IsReady = false;

		this.MainViewModel.SearchKeyword = SearchKeyword;
		this.initContent();
		this.mainTopView.initTopContentBtn();
		this.mainTopView.OpenSeachEntry();
		this.SearchView.IsVisible = true;
		// The search is started but not awaited, so this method returns before results arrive.
		this.SearchView.SearchSongAsync(SearchKeyword);
	}

	/// <summary>
	/// Unlike the other Set...Content methods this does not clear IsReady; the POPULAR handler
	/// decides readiness afterwards.
	/// </summary>
	public void SetChartContent()
	{
		Analytics.TrackEvent("SetChartContent");

		this.initContent();
		this.ChartView.IsVisible = true;
	}

	public void SetLatestContent()
	{
		Analytics.TrackEvent("SetLatestContent");

		this.MainViewModel.IsReady = false;

		this.initContent();
		this.LatestView.IsVisible = true;

		// The request uses the current year and two-digit month joined with no separator, six
		// digits in all.
		var clickDate = DateTime.Now.ToString("yyyyMM");

		this.MainViewModel.GetLatestData(clickDate);
	}

	public void SetAIContent()
	{
		Analytics.TrackEvent("SetAIContent");

		this.MainViewModel.IsReady = false;

		this.MainViewModel.IsAISub = false;
		this.initContent();
		this.AIView.IsVisible = true;
		this.MainViewModel.GetAItData();
	}
	private void SetThemeContent(string themeSeq)
	{
		Analytics.TrackEvent("SetThemeContent-" + themeSeq);

		this.MainViewModel.IsReady = false;

		this.initContent();
		this.ThemeView.IsVisible = true;

		// An empty or whitespace theme argument loads the theme list; any other value is passed on
		// as the theme to open in the sub view.
		if (string.IsNullOrWhiteSpace(themeSeq))
		{
			this.MainViewModel.IsThemeSub = false;
			this.MainViewModel.GetThemeData();
		}
		else
		{
			mainTopView.initTopContentBtn();
			mainTopView.SelThemContent();
			this.MainViewModel.IsThemeSub = true;
			this.MainViewModel.GetThemeSubData(themeSeq);
		}
	}
	/// <summary>
	/// "PICK" and "NOW" open their own legend modes; the three sort labels set LegendSort and sort
	/// with indices 0, 1 and 2 in that order; any other value, including the empty one, shows the
	/// default legend list.
	/// </summary>
	public void SetLegendContent(string pick)
	{
		Analytics.TrackEvent("SetLegendContent-" + pick);

		this.initContent();
		this.LegendView.IsVisible = true;

		if (pick.Equals("PICK"))
		{
			LegendView.SetPICK();
			return;
		}else if(pick.Equals("NOW"))
		{
			LegendView.SetNow();
			return;
		}

		switch (pick)
		{
			case "최신순":
				LegendView.contentViewModel.LegendSort = pick;
				LegendView.contentViewModel.SortLegendData(0);
				break;
			case "인기순":
				LegendView.contentViewModel.LegendSort = pick;
				LegendView.contentViewModel.SortLegendData(1);
				break;
			case "댓글순":
				LegendView.contentViewModel.LegendSort = pick;
				LegendView.contentViewModel.SortLegendData(2);
				break;
			default:
				LegendView.SetLegend();
				break;
		}
	}

	/// <summary>
	/// Uses the same label-to-index mapping as SetLegendContent but leaves the visible view and the
	/// history unchanged.
	/// </summary>
	public void LegendSort( string sort )
	{
		Analytics.TrackEvent("LegendSort-" + sort);

		switch (sort)
		{
			case "최신순":
				LegendView.contentViewModel.LegendSort = sort;
				LegendView.contentViewModel.SortLegendData(0);
				break;
			case "인기순":
				LegendView.contentViewModel.LegendSort = sort;
				LegendView.contentViewModel.SortLegendData(1);
				break;
			case "댓글순":
				LegendView.contentViewModel.LegendSort = sort;
				LegendView.contentViewModel.SortLegendData(2);
				break;
			default:
				LegendView.SetLegend();
				break;
		}
	}

	public SongInfoBase SongInfo
	{
		get => this.songInfo;
		set
		{
			this.songInfo = value;
		}
	}

	/// <summary>
	/// Page.IsBusy serves as a re-entry guard so a repeated tap is ignored while one action runs;
	/// each exit path resets it.
	/// </summary>
	private void PlayStart( object sender, Microsoft.Maui.Controls.TappedEventArgs e )
	{
		if (IsBusy)
			return;
		IsBusy = true;

		this.sfPopupPlayCtrl.IsOpen = false;

		// Without a login the view model's message popup is shown and the action stops.
		if (MainViewModel.IsLogin is false)
		{
			MainViewModel.MainMessagePopup();
			IsBusy = false;
			return;
		}

		UtilFuncs.ShowPlayer(songInfo);

		IsBusy = false;
	}

	private async void Reservation( object sender, Microsoft.Maui.Controls.TappedEventArgs e )
	{
		if (IsBusy)
			return;
		IsBusy = true;

		this.sfPopupPlayCtrl.IsOpen = false;

		if (MainViewModel.IsLogin is false)
		{
			MainViewModel.MainMessagePopup();
			IsBusy = false;
			return;
		}
		// The second argument is false here and true in ReservationPriority; it is the only
		// difference between the two reservation paths before the reserved list is refreshed.
		await UtilFuncs.dBService.SaveItem(songInfo, false);

		MainViewModel.mainSongListViewModel.GetReservedSongs();

		IsBusy = false;
	}

	private async void ReservationPriority( object sender, Microsoft.Maui.Controls.TappedEventArgs e )
	{
		if (IsBusy)
			return;
		IsBusy = true;

		this.sfPopupPlayCtrl.IsOpen = false;

		if (MainViewModel.IsLogin is false)
		{
			MainViewModel.MainMessagePopup();
			IsBusy = false;
			return;
		}

		await UtilFuncs.dBService.SaveItem(songInfo, true);

		MainViewModel.mainSongListViewModel.GetReservedSongs();

		IsBusy = false;
	}

	private async void AddFavorite( object sender, Microsoft.Maui.Controls.TappedEventArgs e )
	{
		if (IsBusy)
			return;
		IsBusy = true;

		this.sfPopupPlayCtrl.IsOpen = false;

		if (MainViewModel.IsLogin is false)
		{
			MainViewModel.MainMessagePopup();
			IsBusy = false;
			return;
		}

		if (apiService is null)
			apiService = MauiProgram._serviceProvider.GetRequiredService<TJApiService>();

		// Sends the song with its own tempo, pitch and gender plus an empty string; the favorites
		// list is reloaded only when the call returns true.
		if (await apiService.AddFavoriteSongAsync(songInfo, songInfo.Tempo, songInfo.Pitch, songInfo.Gender, ""))
		{
			MainViewModel.mainSongListViewModel.GetFavoriteSongs();
		}

		IsBusy = false;
	}

	/// <summary>
	/// Saves the chosen song and opens the action popup 25 units above the tap point, then widens
	/// it to 434; the Closed handler shrinks it back to 1.
	/// </summary>
	internal void ShowPlayCtrl( Microsoft.Maui.Graphics.Point pos, SongInfoBase sel )
	{
		SongInfo = sel;

		this.sfPopupPlayCtrl.Show(pos.X, pos.Y - 25);
		this.sfPopupPlayCtrl.WidthRequest = 434;
	}

	private void sfPopupPlayCtrl_Closed( object sender, EventArgs e )
	{
		// Clears the selection flag on the song that opened the popup; no song has been chosen if
		// the popup never opened through ShowPlayCtrl.
		if (SongInfo is not null)
			SongInfo.Selected = false;

		sfPopupPlayCtrl.WidthRequest = 1;
	}

	private void TapGestureRecognizer_Tapped( object sender, Microsoft.Maui.Controls.TappedEventArgs e )
	{

	}
}
