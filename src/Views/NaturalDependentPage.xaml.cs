/*
 * A MAUI content page whose constructor just runs InitializeComponent on its XAML.
 */
namespace JalsaVan.Views;

public partial class NaturalDependentPage : ContentPage
{
	public NaturalDependentPage()
	{
		InitializeComponent();
	}
}
