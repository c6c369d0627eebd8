/*
 * A MAUI page whose constructor only builds its markup-defined controls.
 */
using Microsoft.Maui.Controls.Shapes;

namespace JalsaVan.Views;

public partial class NotificationsPage :ContentPage
{
	public NotificationsPage()
	{
		InitializeComponent();
	}
}
