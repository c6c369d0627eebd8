/*
 * A MAUI content page whose constructor only builds its XAML-declared controls.
 */
namespace JalsaVan.Views;

public partial class TopUpPage : ContentPage
{
	public TopUpPage()
	{
		InitializeComponent();
	}
}
