/*
 * MAUI page code-behind that only builds its XAML-defined view.
 */
using Prism.Navigation;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace JalsaVan.Views;

public partial class BankNameSearchPage : ContentPage
{
	public BankNameSearchPage()
	{
		// Must run before any named XAML element is accessed.
		InitializeComponent();
	}
}
