/*
 * Code-behind for a XAML page whose constructor only builds its markup-defined UI.
 */
using JalsaVan.ViewModels;

namespace JalsaVan.Views
{
    public partial class SwitchAccountPage : ContentPage
    {
        public SwitchAccountPage()
        {
            // Loads the XAML markup, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
