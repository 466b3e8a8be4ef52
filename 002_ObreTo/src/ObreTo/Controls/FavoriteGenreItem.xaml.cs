/*
 * Shows one favourite-genre entry built from an Array4 record: a radial progress with Taste as
 * title and Tp as value, an Mr marker, the song title, the singer and the Rn count with a time
 * suffix. Tapping the text or the radial records the tap point relative to the main page. It then
 * asks the MainPage from the app's service provider to show play controls at that point for this
 * record.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Mopups.Services;
using NLog;
using ObreTo.Db;
using ObreTo.Models;
using ObreTo.Properties;
using ObreTo.Views;

namespace ObreTo.Controls;

public partial class FavoriteGenreItem : ContentView
{
    public static readonly BindableProperty StrokeColorProperty =
        BindableProperty.Create(
            "StrokeColor", typeof(Microsoft.Maui.Graphics.Color), typeof(FavoriteGenreItem),
            Microsoft.Maui.Graphics.Colors.Blue, BindingMode.TwoWay);


	/// <summary>
	/// Set only by the parameterized constructor; the parameterless one leaves it null, and the tap
	/// handlers pass it on as is.
	/// </summary>
	public Models.Array4 item;

    public Microsoft.Maui.Graphics.Color StrokeColor
    {
        get { return (Microsoft.Maui.Graphics.Color)GetValue(StrokeColorProperty); }
        set { SetValue(StrokeColorProperty, value); }
    }

    public FavoriteGenreItem()
	{
		InitializeComponent();
	}

	public FavoriteGenreItem(Models.Array4 item)
	{
		InitializeComponent();

		this.item = item;

        ProgRadial.Title = item.Taste;
        ProgRadial.Value = 0;
        // A Tp that does not parse as an integer, such as "abc", leaves the value at 0.
        if (int.TryParse(item.Tp, out int val))
        {
            this.ProgRadial.Value = val;
        }

        this.Mr.IsVisible = item.Mr == Models.FsYn.Y;

        SongTitle!.Text = item.Title;
        Singer!.Text = item.Song;
        Rn!.Text = item.Rn.ToString() + ObreTo.Properties.Resources.str_time;
    }

    /// <summary>
    /// SongTitleやSingerをタップしたとき
    /// </summary>
    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        Point? touchPoint = e.GetPosition(Application.Current.MainPage);

        if (touchPoint != null)
        {
            CurrentPosition = touchPoint ?? new Point(0, 0);
        }

        // GetRequiredService throws if MainPage is not registered in the service provider.
        MauiProgram._serviceProvider!.GetRequiredService<MainPage>().ShowPlayCtrl(CurrentPosition, item);
    }

    /// <summary>
    /// 「タップされた座標」を保持するプロパティ
    /// </summary>
    public Point CurrentPosition { get; private set; }

    private async void GenrenRadial_Tapped(object sender, TappedEventArgs e)
    {
        Point? touchPoint = e.GetPosition(Application.Current.MainPage);

        if (touchPoint != null)
        {
            CurrentPosition = touchPoint ?? new Point(0, 0);
        }

        MauiProgram._serviceProvider!.GetRequiredService<MainPage>().ShowPlayCtrl(CurrentPosition, item);
    }
}
