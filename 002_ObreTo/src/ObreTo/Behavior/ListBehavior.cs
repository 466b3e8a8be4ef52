/*
 * Behavior for an SfListView that keeps the attached list and subscribes to its tap and
 * scroll-state events. Both handlers have empty bodies, so attaching it changes nothing visible.
 */
using Microsoft.Extensions.Logging;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;
using ObreTo.Controls;

namespace ObreTo.Behavior;
public class ListBehavior : Microsoft.Maui.Controls.Behavior<SfListView>
{
    SfListView ListView;
    private int sortorder = 0;
    private SfPopup popupLayout;
    protected override void OnAttachedTo(SfListView listView)
    {
        // The list is stored so that later handlers can reach it.
        ListView = listView;
        ListView.ItemTapped += ListView_ItemTapped;
        ListView.ScrollStateChanged += ListView_ScrollStateChanged;        
        base.OnAttachedTo(listView);
    }

    protected override void OnDetachingFrom(SfListView listView)
    {
        listView.ItemTapped -= ListView_ItemTapped;
        listView.ScrollStateChanged -= ListView_ScrollStateChanged;
        ListView = null;
        base.OnDetachingFrom(listView);
    }

    private void ListView_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
    {         
        
    }

    private void ListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        

    }
}
