/*
 * Page code-behind that loads its XAML layout when constructed.
 */
namespace JalsaVan.Views;

public partial class ECardMemberPage : ContentPage
{
	public ECardMemberPage()
	{
		// Any exception while loading the layout is caught and ignored.
		try
		{
			InitializeComponent();
		}
		catch (Exception)
		{
		}
	}
}
