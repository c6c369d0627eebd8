/*
 * Code-behind for a MAUI page whose content is defined in XAML.
 */
namespace JalsaVan.Views
{
    public partial class WellnessPage : global::Microsoft.Maui.Controls.ContentPage
    {
        public WellnessPage()
        {
            // Builds the XAML-declared controls; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
