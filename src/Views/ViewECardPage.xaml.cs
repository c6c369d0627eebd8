/*
 * Page whose constructor builds its layout from the XAML markup.
 */
using Prism.Mvvm;

namespace JalsaVan.Views
{

    public partial class ViewECardPage : ContentPage
    {
        public ViewECardPage()
        {
            try
            {
                // Exceptions from loading are caught and ignored, so construction itself never
                // throws.
                InitializeComponent();
            }
            catch (Exception ex)
            {

            }
        }
    }
}
