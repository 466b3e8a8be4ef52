/*
 * Shows the splash for one second after it loads, then replaces the application's main page with
 * MainPage from the service provider; the timer stops on its first tick, so the swap runs once.
 */
namespace ObreTo.Views;

public partial class SplashPage : ContentPage
{
    TimeSpan _countdownTimeout => TimeSpan.FromSeconds(1);
    IDispatcherTimer _countdownTimer { get; set; }
    public SplashPage()
    {
        InitializeComponent();

        Loaded += (s, e) =>
        {
            _countdownTimer = LoadingLayout.Dispatcher.CreateTimer();

            _countdownTimer.Interval = _countdownTimeout;
            _countdownTimer.Tick += (s, e) =>
            {
                _countdownTimer.Stop();

                Application.Current.MainPage = MauiProgram._serviceProvider.GetRequiredService<MainPage>();
            };
            _countdownTimer.Start();
        };
    }
}
