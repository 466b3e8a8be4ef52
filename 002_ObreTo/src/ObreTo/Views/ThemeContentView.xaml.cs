/*
 * Handles the theme list: it tracks tapped and selected songs the same way as the search panel to
 * open the main page's play control. It switches the grid between two and three columns as the
 * list width changes. It also shifts two kinds of images upward when they load.
 */
using Syncfusion.Maui.ListView;
using ObreTo.Models;
using Microsoft.Extensions.DependencyInjection;

namespace ObreTo.Views;

public partial class ThemeContentView : ContentView
{
    private SongInfoBase touched_song;
    public ThemeContentView()
	{
		InitializeComponent();
    }
    private void sfListTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        var position = e.GetPosition(Application.Current.MainPage).Value;
        SfListView listView = sender as SfListView;
        if (listView != null)
        {
            var song = listView.SelectedItem as SongInfoBase;
            // A play control opens only when the item recorded by ItemTapped has the same Pro as
            // the current selection; the field is then cleared below.
            if (touched_song != null && touched_song.Pro == song.Pro)
            {
                MauiProgram._serviceProvider.GetRequiredService<MainPage>().ShowPlayCtrl(position, song);
            }
        }
        touched_song = null;
    }
    private void SfListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        touched_song = e.DataItem as SongInfoBase;
    }
    private void SfListView_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
    {
        SfListView lv = sender as SfListView;
        if (lv != null)
        {
            (lv.SelectedItem as SongInfoBase).Selected = true;
            foreach (var item in e.RemovedItems)
            {
                (item as SongInfoBase).Selected = false;
            }
        }
    }

    private void sfThemeList_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName.Equals("Width"))
        {
            GridLayout gridViewLayout = new GridLayout();
            // For example, a width of 1400 gives three columns and a width of 1300 or less gives
            // two.
            if (sfThemeList.Width > 1300)
            {
                gridViewLayout.SpanCount = 3;
            } 
            else
            {
                gridViewLayout.SpanCount = 2;
            }
            var gridlayout = sfThemeList.ItemsLayout as GridLayout;
            // The layout is swapped only when the column count actually changes, not on every
            // width change; nothing happens if ItemsLayout is not a GridLayout.
            if (gridlayout != null && gridlayout.SpanCount != gridViewLayout.SpanCount)
            {
                sfThemeList.ItemsLayout = gridViewLayout;
            }
        }
    }

    private void ImageToCenter_Loaded(object sender, EventArgs e)
    {
        Image goImage = sender as Image;
        if (goImage != null)
        {
            // The negative top margin moves the image 240 units up from its laid-out position.
            goImage.Margin = new Thickness(0, -240, 0, 0);
        }
    }

    private void ReImgToCenter_Loaded(object sender, EventArgs e)
    {
        Image goImage = sender as Image;
        if (goImage != null)
        {
            // Same upward shift as above but by 200 units.
            goImage.Margin = new Thickness(0, -200, 0, 0);
        }
    }
}
