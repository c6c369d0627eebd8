/*
 * Code-behind for a XAML content page whose constructor only loads its markup-defined layout.
 */
namespace JalsaVan.Views;

public partial class ViewProfilePage : ContentPage
{
	public ViewProfilePage()
	{
		InitializeComponent();
	}
}
