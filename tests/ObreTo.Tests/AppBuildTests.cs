/*
 * Builds the whole app in this process and checks its wiring through one service provider. The
 * first window opens on the splash page. The main page and five of its panes share one view model.
 * The chart, legend, search and player panes each get a view model of their own.
 */
using Microsoft.Extensions.DependencyInjection;
using ObreTo.ViewModels;
using ObreTo.Views;
using Xunit;

// The app keeps its state in statics (service provider, Application.Current, dispatcher, messenger):
// test classes of this assembly run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObreTo.Tests;

public class AppBuildTests
{
    [Fact]
    public void CreateMauiApp_JoinsMainPageWithItsViewModelAndPanes()
    {
        // Points the app's home at a new temporary folder, so no real user's settings are read or
        // written; the variable stays set for the rest of this test process.
        Environment.SetEnvironmentVariable("OBRETO_HOME", Directory.CreateTempSubdirectory("obreto-tests").FullName);
        Microsoft.Maui.WinUIHost.SetUpThread();

        var mauiApp = MauiProgram.CreateMauiApp();
        // The static provider the app keeps; the first assert below shows it is the very one the
        // built app exposes.
        var services = MauiProgram._serviceProvider;
        // The window is created with no activation state, and its first page is the splash page
        // rather than MainPage.
        var firstWindow = (Window)services.GetRequiredService<IApplication>().CreateWindow(null);
        var page = services.GetRequiredService<MainPage>();

        Assert.Same(mauiApp.Services, services);
        Assert.IsType<SplashPage>(firstWindow.Page);
        Assert.Same(services.GetRequiredService<MainViewModel>(), page.BindingContext);
        foreach (var pane in new[] { "mainTopView", "MainView", "LatestView", "AIView", "ThemeView" })
        {
            Assert.Same(page.BindingContext, page.FindByName<ContentView>(pane).BindingContext);
        }
        // Chart and player view models are resolved from the container and must be those
        // instances; legend and search are checked only by type.
        Assert.Same(services.GetRequiredService<ChartContentViewModel>(), page.FindByName<ChartContentView>("ChartView").BindingContext);
        Assert.IsType<LegendContentViewModel>(page.FindByName<LegendContentView>("LegendView").BindingContext);
        Assert.IsType<SearchContentViewModel>(page.FindByName<SearchContentView>("SearchView").BindingContext);
        Assert.Same(services.GetRequiredService<MainPlayerViewModel>(), page.FindByName<PlayerView>("MainPlayer").BindingContext);
    }
}
