/*
 * MAUI page code-behind whose constructor only builds the XAML-declared controls.
 */
using JalsaVan.Helpers;
using Microsoft.Maui.Layouts;
namespace JalsaVan.Views;
public partial class GSTPremiunRatePage : ContentPage
{
	public GSTPremiunRatePage()
	{
		InitializeComponent();
	}
}
