/*
 * A popup page whose content is defined entirely in its paired XAML markup.
 */
using RGPopup.Maui.Pages;
using RGPopup.Maui.Animations;
using Microsoft.Maui.Controls.Xaml;
using RGPopup.Maui.Enums;
using RGPopup.Maui.Converters.TypeConverters;
using Microsoft.Maui.Graphics;
using RGPopup.Maui.Extensions;

namespace JalsaVan.Views;

public partial class NoteSuggestionPage: PopupPage
{
	public NoteSuggestionPage()
	{
		// Loads the controls declared in XAML; without this call the popup shows empty.
		this.InitializeComponent();
	}
}
