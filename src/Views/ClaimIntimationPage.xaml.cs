/*
 * A MAUI content page; its constructor only builds the controls its XAML declares.
 */
using Microsoft.Maui.Controls;

namespace JalsaVan.Views
{
    public partial class ClaimIntimationPage : ContentPage
    {
        public ClaimIntimationPage()
        {
            InitializeComponent();
        }
    }
}
