/*
 * Mopups popup page whose TipCtrl can be placed at a given point, used as its left and top margin.
 */
using CommunityToolkit.Maui.Markup;
using Mopups.Pages;

namespace ObreTo.Views.PopupPage;

public partial class TipPopup : Mopups.Pages.PopupPage
{
	private Point? popupPosition;

	public TipPopup()
	{
		InitializeComponent();
	}

	public TipPopup(Point p)
	{
		InitializeComponent();
		TipCtrl.Margin = new Thickness(p.X, p.Y, 0, 0);
	}	
}
