/*
 * Code-behind for a XAML page that holds no logic.
 */
namespace JalsaVan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrackClaimOptionsPage : ContentPage
    {
        public TrackClaimOptionsPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
