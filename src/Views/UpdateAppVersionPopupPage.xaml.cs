/*
 * Popup page that loads its XAML layout, then binds it to a new view model created with each page
 * instance.
 */
namespace JalsaVan.Views;

public partial class UpdateAppVersionPopupPage : RGPopup.Maui.Pages.PopupPage
{
	public UpdateAppVersionPopupPage()
	{
		InitializeComponent();
        BindingContext = new ViewModels.UpdateAppVersionPopupPageViewModel();
    }
}
