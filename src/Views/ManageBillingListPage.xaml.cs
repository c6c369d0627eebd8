/*
 * Code-behind for a XAML content page; its constructor builds the markup-defined UI.
 */
namespace JalsaVan.Views;

public partial class ManageBillingListPage : ContentPage
{
    public ManageBillingListPage()
    {
        InitializeComponent();
    }
}
