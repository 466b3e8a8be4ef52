/*
 * Check button control; the code only loads its markup in the constructor.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ObreTo.Controls;

public partial class FsCheckButton : ContentView
{
    public FsCheckButton()
    {
        InitializeComponent();
    }
}
