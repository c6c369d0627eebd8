/*
 * Code-behind for a MAUI content page that only loads its XAML layout.
 */
using Microsoft.Maui.Controls;

namespace JalsaVan.Views;

public partial class IFSCSearchPage : ContentPage
{
    public IFSCSearchPage()
    {
        InitializeComponent();
    }
}
