/* Stand-in for Microsoft.ui.xaml.dll's XamlCheckProcessRequirements: the process can always host the
   console stand-in of XAML, so the check has nothing to do. */
void XamlCheckProcessRequirements(void)
{
}
