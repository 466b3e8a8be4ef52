/*
 * Reports a tap on a chart song row by recording the tap point relative to the main page, then
 * broadcasting this control through the default weak-reference messenger.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Microsoft.Extensions.Logging;
using NLog;

namespace ObreTo.Controls;

public partial class ChartSongItemTemplate : ContentView
{
	public ChartSongItemTemplate()
	{
		InitializeComponent();
	}

    /// <summary>
    /// 「タップされた座標」を保持するプロパティ
    /// </summary>
    public Point CurrentPosition { get; private set; }

    /// <summary>
    /// Contents部をタップしたとき
    /// </summary>
    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        Point? touchPoint = e.GetPosition(Application.Current.MainPage);

        if (touchPoint != null)
        {
            CurrentPosition = touchPoint ?? new Point(0, 0);
        }

        // Sent after CurrentPosition is updated, so a recipient reading it sees this tap's point.
        WeakReferenceMessenger.Default.Send<Controls.ChartSongItemTemplate>(this);
    }
}
