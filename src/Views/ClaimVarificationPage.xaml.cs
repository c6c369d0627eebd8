/*
 * A MAUI content page whose constructor just loads the layout from its XAML.
 */
using Microsoft.Maui.Controls;

namespace JalsaVan.Views
{
    public partial class ClaimVarificationPage : ContentPage
    {
        public ClaimVarificationPage()
        {
            InitializeComponent();
        }
    }
}
