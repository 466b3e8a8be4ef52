/*
 * Hosts the player view in its own page, bound to the MainPlayerViewModel resolved from the app's
 * static service provider. On load, it switches the view to a mini or maximized layout based on
 * the mode string given at construction. The maximized mode also maximizes the native window.
 */
using CommunityToolkit.Maui.Views;
using ObreTo.ViewModels;
using Microsoft.Maui.Controls.PlatformConfiguration.TizenSpecific;
using ObreTo.WinUI;
using Microsoft.Extensions.DependencyInjection;

namespace ObreTo;

public partial class PlayerPage : ContentPage
{
	#region
	public PlayerPage()
	{
		InitializeComponent();
        BindingContext = MauiProgram._serviceProvider.GetRequiredService<MainPlayerViewModel>();
	}
    public PlayerPage(string mode)
    {
        InitializeComponent();
        Mode = mode;
        BindingContext = MauiProgram._serviceProvider.GetRequiredService<MainPlayerViewModel>();
    }

    #endregion
    public string Mode { get; }

    private void ContentPage_Loaded(object sender, EventArgs e)
    {

        this.playerView.IsPlayerMode = true;
        // Matching is exact and case-sensitive. A null Mode from the parameterless constructor, or
        // any other string, leaves only IsPlayerMode set.
        if (Mode == "MINI")
        {
            playerView.SetMiniUI();
        }
        else if (Mode == "MAX")
        {
            playerView.SetMaxUI();
            Microsoft.UI.Windowing.AppWindow appWindow = MauiProgram._playerMaxWindow.GetActiveAppWindow();
            if (appWindow != null)
            {
                if (appWindow.Presenter is Microsoft.UI.Windowing.OverlappedPresenter overlappedPresenter)
                {
                    overlappedPresenter.Maximize();
                }
            }
        }
    }
}
