/*
 * Popup page whose content comes from its XAML markup.
 */
using RGPopup.Maui.Animations;
using RGPopup.Maui.Enums;
using RGPopup.Maui.Pages;

namespace JalsaVan.Views;

public partial class FileNotePopupPage : PopupPage
{
    public FileNotePopupPage()
    {
        // Builds the controls that the XAML declares.
        InitializeComponent();
    }
}
