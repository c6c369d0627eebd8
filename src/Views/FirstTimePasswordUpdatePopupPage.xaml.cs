/*
 * A popup page that builds its XAML layout, then binds it to a new view model.
 */
using RGPopup.Maui.Animations;
using RGPopup.Maui.Extensions;

namespace JalsaVan.Views;

public partial class FirstTimePasswordUpdatePopupPage : RGPopup.Maui.Pages.PopupPage
{
	public FirstTimePasswordUpdatePopupPage()
	{
		InitializeComponent();
        BindingContext = new ViewModels.FirstTimePasswordUpdatePopupPageViewModel();
    }
}
