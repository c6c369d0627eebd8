using JalsaVan.ViewModels;
using JalsaVan.Converters;


namespace JalsaVan.Views;

/// <summary>
/// This code defines the `BranchDetailsPage` class which is responsible for managing the user interface of the Branch Details screen. It sets up the initial layout of the page.
/// </summary>
/// <remarks>
/// The page uses XAML to define its UI components and binds them to various properties of the ViewModel for dynamic data handling.
/// </remarks>
public partial class BranchDetailsPage : ContentPage
{
    /// <summary>
    /// Initializes a new instance of the BranchDetailsPage class and sets up its components.
    /// </summary>
    public BranchDetailsPage()
    {
        // No BindingContext is set here; Prism's AutowireViewModel supplies it, and the row taps
        // reach its commands through BranchDetailsPageID.
        InitializeComponent();
    }
}
