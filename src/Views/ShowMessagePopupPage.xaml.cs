/*
 * Registers bundled font files with MAUI at assembly level, each under an alias that a FontFamily
 * value in XAML or code can name, and declares a popup page built on RGPopup's PopupPage. The
 * ExportFont attributes apply to the whole assembly, so every page can use these aliases, not only
 * this one. An alias must match the FontFamily string exactly for the font to be found. The page
 * itself only loads its XAML-defined layout.
 */
using Prism.Mvvm;
using RGPopup.Maui.Animations;
using RGPopup.Maui.Pages;
using Application = Microsoft.Maui.Controls.Application;

[assembly: ExportFont("comfortaa.bold.ttf", Alias = "Comfortaa-Bold")]
[assembly: ExportFont("comfortaa.light.ttf", Alias = "Comfortaa-Light")]
[assembly: ExportFont("comfortaa.medium.ttf", Alias = "Comfortaa-Medium")]
[assembly: ExportFont("comfortaa.regular.ttf", Alias = "Comfortaa-Regular")]
[assembly: ExportFont("comfortaa.semibold.ttf", Alias = "Comfortaa-Semibold")]
[assembly: ExportFont("exo.2.black.ttf", Alias = "Exo2-Black")]
[assembly: ExportFont("exo.2.bold.ttf", Alias = "Exo2-Bold")]
[assembly: ExportFont("exo.2.extra.bold.ttf", Alias = "Exo2-ExtraBold")]
[assembly: ExportFont("exo.2.extra.light.ttf", Alias = "Exo2-ExtraLight")]
[assembly: ExportFont("exo.2.light.ttf", Alias = "Exo2-Light")]
[assembly: ExportFont("exo.2.medium.ttf", Alias = "Exo2-Medium")]
[assembly: ExportFont("exo.2.regular.ttf", Alias = "Exo2-Regular")]
[assembly: ExportFont("exo.2.semi.bold.ttf", Alias = "Exo2-SemiBold")]
[assembly: ExportFont("exo.2.thin.ttf", Alias = "Exo2-Thin")]
[assembly: ExportFont("inter_500medium.otf", Alias = "Inter500")]
[assembly: ExportFont("playfair.ttf", Alias = "Playfair-Regular")]
[assembly: ExportFont("quicksand.bold.ttf", Alias = "Quicksand-Bold")]
[assembly: ExportFont("quicksand.light.ttf", Alias = "Quicksand-Light")]
[assembly: ExportFont("quicksand.medium.ttf", Alias = "Quicksand-Medium")]
[assembly: ExportFont("quicksand.regular.ttf", Alias = "Quicksand-Regular")]
[assembly: ExportFont("quicksand.semibold.ttf", Alias = "Quicksand-Semibold")]
[assembly: ExportFont("rajdhani.bold.ttf", Alias = "Rajdhani-Bold")]
[assembly: ExportFont("rajdhani.light.ttf", Alias = "Rajdhani-Light")]
[assembly: ExportFont("rajdhani.medium.ttf", Alias = "Rajdhani-Medium")]
[assembly: ExportFont("rajdhani.regular.ttf", Alias = "Rajdhani-Regular")]
[assembly: ExportFont("rajdhani.semibold.ttf", Alias = "Rajdhani-SemiBold")]
[assembly: ExportFont("SourceCodePro-Bold.otf", Alias = "SourceCodePro-Bold")]
[assembly: ExportFont("SourceCodePro-Light.otf", Alias = "SourceCodePro-Light")]
[assembly: ExportFont("SourceCodePro-Medium.otf", Alias = "SourceCodePro-Medium")]
[assembly: ExportFont("SourceCodePro-Regular.otf", Alias = "SourceCodePro-Regular")]
[assembly: ExportFont("SourceCodePro-Semibold.otf", Alias = "SourceCodePro-SemiBold")]
[assembly: ExportFont("FiraGo.ttf", Alias = "FiraGo")]
namespace JalsaVan.Views;

public partial class ShowMessagePopupPage : PopupPage
{
    /// <summary>
    /// The class is partial: its other half is generated from the matching XAML file and supplies
    /// InitializeComponent.
    /// </summary>
    public ShowMessagePopupPage()
    {
        // Builds the visual tree declared in XAML and assigns any named elements. Code that
        // touches those elements must run after this call, or they are still null.
        InitializeComponent();
    }
}
