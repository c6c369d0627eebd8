/*
 * An RGPopup popup page whose constructor only loads its XAML-declared layout.
 */
namespace JalsaVan.Views;

public partial class IntimationDeclarationPopupPage : RGPopup.Maui.Pages.PopupPage
{
    public IntimationDeclarationPopupPage()
    {
        InitializeComponent();
    }
}
