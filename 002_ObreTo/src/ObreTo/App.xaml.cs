/*
 * The MAUI application: app-wide styles from App.xaml, and a first window that shows the splash
 * page (which then puts MainPage in place). The main window's AppWindow is kept for the popups
 * that size themselves to it.
 */
using ObreTo.Views;
using ObreTo.WinUI;

namespace ObreTo;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        var window = new Window(new SplashPage());
        window.Created += (s, e) => MauiProgram._appWin = window.GetActiveAppWindow();
        return window;
    }
}
