/*
 * A MAUI content page; construction only loads the layout declared in its XAML.
 */
namespace JalsaVan.Views;

public partial class PrePostClaimPage : ContentPage
{
	public PrePostClaimPage()
	{
		InitializeComponent();
	}
}
