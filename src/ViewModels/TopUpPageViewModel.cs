/*
 * Lets the user pick a top-up sum insured, quotes its premium, saves it and then submits it.
 * Navigation starts GetSI, which loads the options and, when there are any, GetSIDetails, which
 * restores a top-up saved earlier. Choosing an option through SISelectedIndex starts GetTopUp,
 * which fills the premium, tax and total. Add posts those on-screen amounts and goes back, while
 * the final submit posts only a flag. Every request is addressed with CardId and AuthToken from
 * Helpers.Settings, and IsBusy and IsEnabled are shared by all these asynchronous steps.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Alerts;
using JalsaVan.Constants;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace JalsaVan.ViewModels
{
	public class TopUpPageViewModel : ViewModelBase
	{
		public DelegateCommand ButtonFinalCommand { get; set; }
		public DelegateCommand ButtonAddCommand { get; set; }


		private bool _IsFinalSubmitted = true;
		public bool IsFinalSubmitted { get => _IsFinalSubmitted; set => SetProperty(ref _IsFinalSubmitted, value); }

		private string _PageTitle;
		public string PageTitle { get => _PageTitle; set => SetProperty(ref _PageTitle, value); }

		private string _Submit = AppStrings.ADD;
		public string Submit { get => _Submit; set => SetProperty(ref _Submit, value); }

		private double _TopAmount;
		public double TopAmount { get => _TopAmount; set => SetProperty(ref _TopAmount, value); }

		private double _GSTAmount;
		public double GSTAmount { get => _GSTAmount; set => SetProperty(ref _GSTAmount, value); }

		private double _TotalAmount;
		public double TotalAmount { get => _TotalAmount; set => SetProperty(ref _TotalAmount, value); }

		private bool _IsSIFieldIsValid;
		public bool IsSIFieldIsValid { get => _IsSIFieldIsValid; set => SetProperty(ref _IsSIFieldIsValid, value); }

		private bool isTopupAdded;

		private string Mode = string.Empty;

		private bool _isSumitted = true;
		public bool isSumitted { get => _isSumitted; set => SetProperty(ref _isSumitted, value); }

		private ObservableCollection<SumInsured> _SIList;
		public ObservableCollection<SumInsured> SIList { get => _SIList; set => SetProperty(ref _SIList, value); }

		private SumInsured _SIModelSelectedItem;
		public SumInsured SIModelSelectedItem { get => _SIModelSelectedItem; set => SetProperty(ref _SIModelSelectedItem, value); }

		int _SISelectedIndex = -1;
		public int SISelectedIndex
		{
			get => _SISelectedIndex;
			set
			{
				SetProperty(ref _SISelectedIndex, value);
				// -1 is the no-selection value and changes nothing here, and neither does an index
				// set while SIList is null or empty.
				if (_SISelectedIndex != -1 && SIList != null && SIList.Count > 0)
				{
					SIModelSelectedItem = SIList[_SISelectedIndex];
					// IsSIFieldIsValid is cleared for a positive sum with a quote to fetch and
					// raised for a null item or a sum of 0, the same value OnButtonAddCommand
					// raises when nothing is selected.
					if (SIModelSelectedItem != null && SIModelSelectedItem.TopUp_SumInsured > 0)
					{
						// GetTopUp is fire-and-forget, so the premium, tax and total update later;
						// Add stays disabled until they have.
						GetTopUp(SIModelSelectedItem.TopUp_SumInsured);
						IsSIFieldIsValid = false;
					}
					else
					{
						IsSIFieldIsValid = true;
					}
				}
			}
		}


		public TopUpPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
		{
			NavigationService = navigationService;
			this.restClient = restclient;
			this.dialogService = pageDialogService;

			// Both commands are gated on IsEnabled, which the request methods switch off while
			// they run and back on in their finally blocks.
			ButtonAddCommand = new DelegateCommand(async () => await OnButtonAddCommand(), () => IsEnabled);
			ButtonFinalCommand = new DelegateCommand(async () => await OnButtonFinalCommand(), () => IsEnabled);

		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			// GetSI is async void and returns at its first await, so the title and ADD label below
			// are set before any response, and a later UPDATE from GetSIDetails therefore wins.
			GetSI();
			try
			{
				PageTitle = "Top Up";
				Submit = AppStrings.ADD;
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
		}

		private async void GetSI()
		{
			try
			{
				IsBusy = true;
				var objResModel = await restClient.GetAsync<SIResponse>(AppConstants.FG_BaseURl + AppConstants.En_SI + "/" + Helpers.Settings.CardId + "/" + Helpers.Settings.AuthToken, false);

				if (objResModel != null)
				{
					// A non-null response replaces the list even when it is empty; details are
					// fetched only when there is at least one option to select.
					SIList = objResModel.SumInsuredList;
					if (objResModel.SumInsuredList.Count > 0)
					{
						// Not awaited, so IsBusy is cleared in the finally below while this
						// request may still be running.
						GetSIDetails();
					}

				}
				RaisePropertyChanged("SIList");
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
			finally
			{
				IsBusy = false;
			}
		}

		public async Task OnButtonFinalCommand()
		{
			try
			{

				// isTopupAdded is set only by GetSIDetails, so final submission needs a top-up
				// already saved on the server when the page loaded.
				if (isTopupAdded)
				{
					// Returns true only for OK; CANCEL skips the request, and the finally still
					// re-enables the commands.
					if (await dialogService.DisplayAlertAsync("Alert !", AppStrings.ALERT_DEPENDENT, "OK", "CANCEL"))
					{
						IsBusy = true;
						IsEnabled = false;
						var obj = new SaveTopUP
						{
							vchclientcode = Helpers.Settings.CardId,
							token = Helpers.Settings.AuthToken,
							intTopUpFinalSubmitted = 1
						};
						var result = await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.En_TopUpFinal, obj, false);

						// Only a response with code 200 counts as success.
						if (result != null && result.Code == 200)
						{
							await dialogService.DisplayAlertAsync("Success", "Data has been sumitted successfully.", "Ok");
							await NavigationService.GoBackAsync();
						}
						else
						{
							await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
						}
					}
				}
				else
				{
					await Toast.Make("Please Add the Top-Up first.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
				}
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
			finally
			{
				IsBusy = false;
				IsEnabled = true;
			}
		}

		private async void GetSIDetails()
		{
			try
			{
				var response = await restClient.GetAsync<SIDetailResponse>(AppConstants.FG_BaseURl + AppConstants.SIDetail + "/" + Helpers.Settings.CardId + "/" + Helpers.Settings.AuthToken, false);
				if (response != null && response.Data != null && response.Data.TopUpSI > 0)
				{
					// If no option has the saved sum, IndexOf gives -1 and the setter changes
					// nothing; otherwise setting the index starts GetTopUp, whose quote replaces
					// the amounts assigned below when it returns.
					var savedSI = SIList.FirstOrDefault(x => x.TopUp_SumInsured == response.Data.TopUpSI);
					SISelectedIndex = SIList.IndexOf(savedSI);
					Submit = AppStrings.UPDATE;
					TopAmount = response.Data.TopUpPremium;
					GSTAmount = response.Data.TopUp_GST;
					TotalAmount = response.Data.TotalTopUp_Premium;
					// A saved TopUpFinalSubmitted of 1 turns both IsFinalSubmitted and isSumitted
					// false; any other value, such as 0, leaves both true.
					IsFinalSubmitted = response.Data.TopUpFinalSubmitted == 1 ? false : true;
					if (!IsFinalSubmitted)
					{
						isSumitted = false;
					}
					isTopupAdded = true;
				}
			}
			catch (Exception ex)
			{
				ex.ToString();
			}

		}

		private async void GetTopUp(int amount)
		{
			try
			{
				//{CardId}/{SI}/{Token}
				IsBusy = true;
				IsEnabled = false;
				var objResModel = await restClient.GetAsync<TopUpSIResponse>(AppConstants.FG_BaseURl + AppConstants.En_TopUp + "/" + Helpers.Settings.CardId + "/" + amount.ToString() + "/" + Helpers.Settings.AuthToken, false);

				if (objResModel != null)
				{
					// Only the first PremiumValueBySI entry is used, and an empty list sets all
					// three amounts to 0.
					TopAmount = objResModel.PremiumValueBySI.Select(x => x.TopUp_Premium).FirstOrDefault();
					GSTAmount = objResModel.PremiumValueBySI.Select(x => x.TopUp_GST).FirstOrDefault();
					TotalAmount = objResModel.PremiumValueBySI.Select(x => x.TotalTopUp_Premium).FirstOrDefault();
				}
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
			finally
			{
				IsBusy = false;
				IsEnabled = true;
			}
		}

		private async Task OnButtonAddCommand()
		{
			try
			{
				IsBusy = true;
				IsSIFieldIsValid = false;

				// Without a selection no request is sent and IsSIFieldIsValid is raised instead.
				if (SISelectedIndex != -1)
				{
					var objSaveTopUP = new SaveTopUP
					{
						vchclientcode = Helpers.Settings.CardId,
						intcreatedBy = Helpers.Settings.UserID,
						vchIPAddress = "1",
						mnyTopUpSI = SIModelSelectedItem.TopUp_SumInsured,
						enumTopUPPremium = "1",
						TopUpPremium = TopAmount,
						TopUp_GST = GSTAmount,
						TotalTopUp_Premium = TotalAmount,
						vchCardID = Helpers.Settings.CardId,
						token = Helpers.Settings.AuthToken
					};

					// The saved amounts are the ones on screen; GetTopUp keeps Add disabled until
					// they match the quote.
					var objResModel = await restClient.PostAsync<Models.Common>(AppConstants.FG_BaseURl + AppConstants.En_TopUpSave, objSaveTopUP, false);

					// Any non-null response counts as saved: the shared isTopUpSelected flag is
					// set, the server's message is shown and the page closes.
					if (objResModel != null)
					{
						CommonUtilit.Utils.isTopUpSelected = true;
						await Toast.Make(objResModel.Message, CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
						await NavigationService.GoBackAsync();
					}
					else
					{
						await Toast.Make("Please try again.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
					}
				}
				else
				{
					IsSIFieldIsValid = true;
				}
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
			finally
			{
				IsBusy = false;
			}
		}
	}
}
