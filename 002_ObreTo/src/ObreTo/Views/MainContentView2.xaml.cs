/*
 * Code-behind for a MAUI content view whose constructor builds the layout declared in its XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using ObreTo.Pages;

namespace ObreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainContentView2 : ContentView
    {
        public MainContentView2()
        {
            // Creates the XAML-declared elements, so named controls are usable only after this
            // call.
            InitializeComponent();
        }

        private void ContentView_SizeChanged(object sender, EventArgs e)
        {
        }
    }
}
