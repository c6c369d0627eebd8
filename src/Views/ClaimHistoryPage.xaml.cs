/*
 * Code-behind for a XAML content page whose constructor loads its markup.
 */
namespace JalsaVan.Views;

public partial class ClaimHistoryPage : ContentPage
{
	public ClaimHistoryPage()
	{
		// Creates the controls declared in the page's XAML.
		InitializeComponent();
	}
}
