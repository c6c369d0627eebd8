/*
 * A MAUI content page whose constructor only builds the controls declared in XAML.
 */
namespace JalsaVan.Views;

public partial class AddParentDependentPage : ContentPage
{
	public AddParentDependentPage()
	{
		InitializeComponent();
	}
}
