/*
 * MAUI page code-behind whose constructor only builds its XAML-declared layout.
 */
using Microsoft.Maui.Controls;

namespace JalsaVan.Views
{
    public partial class TrackClaimCardStatusDetail : ContentPage
    {
        public TrackClaimCardStatusDetail()
        {
            // Named XAML elements stay unset until this call runs.
            InitializeComponent();
        }
    }
}
