using System.Runtime.CompilerServices;


namespace JalsaVan.Views
{
    public partial class TrackClaimCardDetailsPage : global::Microsoft.Maui.Controls.ContentPage
    {
        public TrackClaimCardDetailsPage()
        {
            // Builds the XAML content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
