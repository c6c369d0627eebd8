/*
 * Page code-behind whose constructor only builds the UI defined in XAML.
 */
using JalsaVan.Converters;
using JalsaVan.ViewModels;
using Prism.Behaviors;

namespace JalsaVan.Views;

public partial class TrackClaimPage : ContentPage
{
	public TrackClaimPage()
	{
		InitializeComponent();
	}
}
