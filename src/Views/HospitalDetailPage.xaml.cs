/*
 * Code-behind for a XAML page whose constructor only loads its markup.
 */
namespace JalsaVan.Views;

public partial class HospitalDetailPage : ContentPage
{
	public HospitalDetailPage()
	{
		// Builds the controls declared in the matching XAML file.
		InitializeComponent();
	}
}
