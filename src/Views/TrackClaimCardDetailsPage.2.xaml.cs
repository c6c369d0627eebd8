using Prism.Navigation;
using JalsaVan.ViewModels;

namespace JalsaVan.Views;
public partial class TrackClaimCardDetailsPage : ContentPage
{

    /// <summary>
    /// View model is attached by Prism's AutowireViewModel in XAML, not here.
    /// </summary>
    public TrackClaimCardDetailsPage()
    {
        // Must run first; it builds the XAML tree and its bindings.
        InitializeComponent();
    }
}
