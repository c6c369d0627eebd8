/*
 * A MAUI content page; its constructor only loads the layout declared in its XAML.
 */
namespace JalsaVan.Views;

public partial class AddBillingPage : ContentPage
{
	public AddBillingPage()
	{
		InitializeComponent();
	}
}
