/*
 * A MAUI content page; the constructor only runs InitializeComponent for its XAML layout.
 */
using Microsoft.Maui.Controls;

namespace JalsaVan.Views
{
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
        }
    }
}
