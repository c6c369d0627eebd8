namespace JalsaVan.Views;

public partial class IntimationSuccessPopupPage : RGPopup.Maui.Pages.PopupPage
{
	public IntimationSuccessPopupPage(string message)
	{
		InitializeComponent();
		lblMessage.Text = message;
		BindingContext = new ViewModels.IntimationSuccessPopupPageViewModel();
	}
}
