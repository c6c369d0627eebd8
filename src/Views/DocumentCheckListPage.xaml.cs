/*
 * Code-behind for a XAML content page that only loads its markup.
 */
namespace JalsaVan.Views;

public partial class DocumentCheckListPage : ContentPage
{
	public DocumentCheckListPage()
	{
		// Builds the page's controls from its XAML; without this the page stays empty.
		InitializeComponent();
	}
}
