/*
 * Loads a ContentCheckViewModel as the page's binding context and keeps it for scroll handling. A
 * tap records its position and broadcasts the page through the weak-reference messenger. Scrolling
 * asks the view model for the next data batch once the visible range nears the list's end and the
 * command allows it.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Extensions;
using Syncfusion.Maui.Popup;
using ObreTo.Statics;
using ObreTo.ViewModels;
using ObreTo.Views.Server;
using ObreTo.Controls;
using ObreTo.Models;

namespace ObreTo.Views;


public partial class InfiniteScrollCheckPage : ContentPage
{
    ContentCheckViewModel contentCheckVM { get; set; }
    public InfiniteScrollCheckPage()
	{
		InitializeComponent();
		// The same instance serves bindings and the scroll handler, so both see one item list.
		BindingContext = contentCheckVM = new ContentCheckViewModel();
    }


    private void Drop_Tapped(object sender, TappedEventArgs e)
    {

    }

    private void GenerationMoreBtn_Clicked(object sender, EventArgs e)
    {
     
    }

    private void GenreBtn_Clicked(object sender, EventArgs e)
    {

    }

    private void PRSMoreBtn_Clicked(object sender, EventArgs e)
    {

    }
    public Point CurrentPosition { get; private set; }
    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // Get the tap position relative to the main page
        var position = e.GetPosition(Application.Current.MainPage);
        // With no position, the previous CurrentPosition stays and is still sent.
        if (position.HasValue)
        {
            CurrentPosition = position.Value;
        }
        WeakReferenceMessenger.Default.Send(this);

    }

    private void GenreDrop_Tapped(object sender, TappedEventArgs e)
    {

    }

    private void CollectionView_RemainingItemsThresholdReached(object sender, EventArgs e)
    {
    }

    private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
    {
        // This amounts to 2×last − first > count. With 100 items, first 85 and last 95 gives 95 >
        // 90, so it loads; first 40 and last 50 gives 50 > 90, so it does not.
        if(e.LastVisibleItemIndex > (contentCheckVM.TJChartSubItems.Count - e.LastVisibleItemIndex + e.FirstVisibleItemIndex) && contentCheckVM.GetNextDataCommand.CanExecute(null))
        {
            contentCheckVM.GetNextDataCommand.Execute(null);
        }
    }
}
