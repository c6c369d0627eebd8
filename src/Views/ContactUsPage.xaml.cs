/*
 * Code-behind for a MAUI page whose constructor only loads its XAML layout.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace JalsaVan.Views
{
    public partial class ContactUsPage : ContentPage
    {
        public ContactUsPage()
        {
            // Must run before any XAML-named control is used.
            InitializeComponent();
        }
    }
}
