/*
 * A MAUI content page; construction just runs InitializeComponent to load its XAML layout.
 */
namespace JalsaVan.Views;

public partial class ChangeEmailMobilePage : ContentPage
{
	public ChangeEmailMobilePage()
	{
		InitializeComponent();
	}
}
