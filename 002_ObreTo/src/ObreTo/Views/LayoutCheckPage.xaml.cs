/*
 * Code-behind for a page whose content comes entirely from its compiled XAML.
 */
namespace ObreTo.Views;


using ObreTo.Models;
using ObreTo.Views.Preference;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LayoutCheckPage : ContentPage
{

    public LayoutCheckPage()
    {
        this.InitializeComponent();
    }
}
