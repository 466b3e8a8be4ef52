/*
 * Builds the MAUI app: the App class, and the services, view models and main page as singletons in
 * the service provider that the rest of the code reads through _serviceProvider. It also holds the
 * NLog logger (configured by the Windows head before this runs), the main window's AppWindow and the
 * mini and full player windows, which the Open* methods open as new app windows.
 */
using NLog;
using ObreTo.Services;
using ObreTo.ViewModels;
using ObreTo.Views;

namespace ObreTo;

public static class MauiProgram
{
    public static IServiceProvider _serviceProvider;
    public static Logger logger = LogManager.GetLogger("ObreTo");

    public static Microsoft.UI.Windowing.AppWindow _appWin;
    public static Window _playerMaxWindow;
    public static Window _playerMinWindow;

    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        builder.Services.AddSingleton<TJApiService>();
        builder.Services.AddSingleton<SettingService>();
        builder.Services.AddSingleton<MainViewModel>();
        builder.Services.AddSingleton<MainPlayerViewModel>();
        builder.Services.AddSingleton<MainSongListViewModel>();
        builder.Services.AddSingleton<SearchContentViewModel>();
        builder.Services.AddSingleton<ChartContentViewModel>();
        builder.Services.AddSingleton<LegendContentViewModel>();
        builder.Services.AddSingleton<MainPage>();

        var app = builder.Build();
        _serviceProvider = app.Services;
        return app;
    }

    public static Window OpenMaxPlayerWindow()
    {
        return OpenPlayerWindow("MAX");
    }

    public static Window OpenMiniPlayerWindow()
    {
        return OpenPlayerWindow("MINI");
    }

    static Window OpenPlayerWindow(string mode)
    {
        // The page goes in once the window is open and the caller holds it, as on Windows, where the page loads
        // after OpenWindow has returned (PlayerPage's Loaded reads MauiProgram._playerMaxWindow).
        var window = new Window();
        Application.Current.OpenWindow(window);
        window.Dispatcher.Dispatch(() => window.Page = new PlayerPage(mode));
        return window;
    }
}
