namespace JalsaVan.Views;

public partial class IntimationSuccessPopupPage : RGPopup.Maui.Pages.PopupPage
{
    public IntimationSuccessPopupPage(string message)
    {
        InitializeComponent();
        lblMessage.Text = message;
        // Built with new, not by navigation, so the page hands its view model its navigation service.
        BindingContext = new ViewModels.IntimationSuccessPopupPageViewModel(Prism.Navigation.Xaml.Navigation.GetNavigationService(this));
    }
}
