/*
 * Defines a MAUI content page whose constructor only loads its XAML layout.
 */
namespace JalsaVan.Views {
    public partial class HealthTipsPage : global::Microsoft.Maui.Controls.ContentPage {
        
        public HealthTipsPage() {
            // Builds the controls declared in this page's XAML markup.
            this.InitializeComponent();
        }
    }
}
