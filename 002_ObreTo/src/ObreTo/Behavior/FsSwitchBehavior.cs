/*
 * Behavior for FsSwitch that keeps the attached switch before running the base attach logic; its
 * tap handler has no body.
 */
using Microsoft.Extensions.Logging;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;
using ObreTo.Controls;

namespace ObreTo.Behavior;
public class FsSwitchBehavior : Microsoft.Maui.Controls.Behavior<FsSwitch>
{
    FsSwitch fsSwitch;

    int sortorder = 0;
    SfPopup popupLayout;

    protected override void OnAttachedTo(FsSwitch fs)
    {
        fsSwitch = fs;           
        base.OnAttachedTo(fsSwitch);
    }

    private void ListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        

    }
}
