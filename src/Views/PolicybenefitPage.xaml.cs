/*
 * Code-behind for a XAML content page whose constructor only loads its markup.
 */
namespace JalsaVan.Views
{
    public partial class PolicybenefitPage : ContentPage
    {
        public PolicybenefitPage()
        {
            InitializeComponent();
        }
    }
}
