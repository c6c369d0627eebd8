/*
 * A MAUI content page; its constructor only builds the XAML-declared controls.
 */
using Microsoft.Maui.Controls;

namespace JalsaVan.Views
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }
    }
}
