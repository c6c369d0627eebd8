/*
 * Backs a downtime popup by copying a title and message from static CommonUtilit.Utils values
 * once, in the constructor, so those must be set before the popup is created.
 */
using Prism.Commands;

namespace JalsaVan.ViewModels
{
	public class SystemDowntimescheduledPopupPageViewModel : ViewModelBase
	{
		private string? _lblTitle;

		public string lblTitle
		{
			get => _lblTitle;
			set
			{
				SetProperty(ref _lblTitle, value);
			}
		}

		private string? _lblMessage;

		public string lblMessage
		{
			get => _lblMessage;
			set
			{
				SetProperty(ref _lblMessage, value);
			}
		}

		public SystemDowntimescheduledPopupPageViewModel()
		{
			lblTitle = CommonUtilit.Utils.SystemTitle;
			lblMessage = CommonUtilit.Utils.SystemMessage;

		}
	}
}
