/*
 * Defines the MAUI application object; its constructor loads the class's companion XAML markup.
 */
using Microsoft.Maui.Controls;

namespace JalsaVan
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
