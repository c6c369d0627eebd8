/*
 * A MAUI content page whose constructor only loads its XAML-declared layout.
 */
namespace JalsaVan.Views;

public partial class ChangePasswordPage : ContentPage
{
	public ChangePasswordPage()
	{
		InitializeComponent();
	}
}
