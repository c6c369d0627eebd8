/*
 * MAUI page whose content is declared in its XAML markup.
 */
using Microsoft.Maui.Controls;

namespace JalsaVan.Views
{
    public partial class DownloadFormPage : ContentPage
    {
        public DownloadFormPage()
        {
            // Loads the XAML layout; named controls exist only after this call.
            InitializeComponent();
        }
    }
}
