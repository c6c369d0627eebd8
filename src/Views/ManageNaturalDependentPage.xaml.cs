/*
 * Page that receives its view model through the constructor and binds to it.
 */
using JalsaVan.ViewModels;

namespace JalsaVan.Views;

public partial class ManageNaturalDependentPage : ContentPage
{
	public ManageNaturalDependentPage(ManageNaturalDependentPageViewModel viewModel)
	{
		// Set before InitializeComponent, so XAML bindings resolve against it as they are created.
		BindingContext = viewModel;
		InitializeComponent();
	}
}
