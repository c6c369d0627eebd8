/*
 * Lists the policies for the signed-in card and switches the app to the one the user taps.
 * Arriving on the page loads the list using identifiers and the token held in Helpers.Settings. A
 * tap fetches a new token for the chosen policy's client code, overwrites those same settings and
 * restarts navigation at the home page. The next list request is built from whatever a switch has
 * written there.
 */
using System.Collections;
using CommunityToolkit.Maui.Alerts;
using JalsaVan.Constants;
using JalsaVan.Interfaces;
using JalsaVan.Models.MemberDetailModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace JalsaVan.ViewModels
{
	public class SwitchAccountPageViewModel : ViewModelBase
	{
		private IEventTracker GoogleAnalyticsTracker;

		public SwitchAccountPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
		{
			NavigationService = navigationService;
			this.restClient = restclient;
			this.dialogService = pageDialogService;
			this.TabToswitch = new DelegateCommand<object>(async (item) => await TapCommandClickedEvent(item));
			GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();

			// PolicyCount is read only here, so the flag reflects the count at construction; any
			// count above 1, such as 2, sets it.
			if (Helpers.Settings.PolicyCount > 1)
			{
				isMoreAccount = true;
			}
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			// GetPolicyList is async void, so this returns before the list arrives and its result
			// surfaces later through ListData.
			GetPolicyList();
		}

		public override void OnNavigatingTo(NavigationParameters parameters)
		{
			base.OnNavigatingTo(parameters);
		}

		public DelegateCommand<object> TabToswitch { get; set; }

		private PolicyListResponse objResModel;
		public bool isNodata
		{
			get => _isNodata;
			set
			{
				SetProperty(ref _isNodata, value);
			}
		}

		private bool _isMoreAccount;
		public bool isMoreAccount
		{
			get => _isMoreAccount;
			set
			{
				SetProperty(ref _isMoreAccount, value);
			}
		}

		private bool _isNodata = true;

		private IList _lst;

		/// <summary>
		/// A non-generic IList because GetPolicyList fills it with anonymous objects that bindings
		/// read by property name.
		/// </summary>
		public IList ListData
		{
			get { return _lst; }
			set
			{
				SetProperty(ref _lst, value);
			}
		}

		private async void GetPolicyList()
		{
			try
			{
				objResModel = await restClient.GetAsync<PolicyListResponse>(AppConstants.FG_BaseURl + AppConstants.PolicyList + "/" + Helpers.Settings.CardId + "/" + Helpers.Settings.CorporateGroupID + "/" + Helpers.Settings.EmployeeNo + "/" + Helpers.Settings.AuthToken, false);
				if (objResModel != null && objResModel.PolicyList.Count > 0)
				{
					// The two flags are strings and always opposite: with Settings.PolicyNo "P2"
					// and policies P1 and P2, P1 gets Selected "false" and SelectedClick "true",
					// P2 the reverse. An empty or missing list leaves ListData as it was.
					ListData = objResModel.PolicyList.Select(x => new { x.ClientCode, x.ClientId, x.ClientName, x.PolicyInfoId, x.PolicyNo, x.PolicyType, x.ProductName, Selected = x.PolicyNo == Helpers.Settings.PolicyNo ? "true" : "false", SelectedClick = x.PolicyNo == Helpers.Settings.PolicyNo ? "false" : "true" }).ToList();
				}
				RaisePropertyChanged("ListData");
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
			finally
			{
				// Runs whether the request succeeded or threw, so isNodata drops from its initial
				// true once the request finishes.
				isNodata = false;
			}
		}

		private async Task TapCommandClickedEvent(object obj)
		{
			try
			{
				IsBusy = true;
				if (obj != null)
				{
					// The command parameter is compared as a string with each PolicyNo, and the
					// first match supplies the client code and details used below.
					var data = objResModel.PolicyList.FirstOrDefault(x => x.PolicyNo == Convert.ToString(obj));

					IsBusy = true;
					AccountToken accountToken = new AccountToken()
					{
						UID = data.ClientCode
					};
					var accountNewToken = await restClient.PostAsync<AccountNewToken>(AppConstants.FG_BaseURl + AppConstants.SetAccountToken, accountToken, false);

					// Settings change only when a new token comes back, and they are written
					// before navigating so the home page reads the switched policy, CardId and
					// AuthToken.
					if (data.PolicyNo != null && accountNewToken != null && accountNewToken.vchTokenNumber != null)
					{
						Helpers.Settings.UserID = data.ClientId ?? "";
						Helpers.Settings.ProposerName = data.ClientName;
						Helpers.Settings.PolicyNo = data.PolicyNo;
						Helpers.Settings.ProductName = data.ProductName;
						Helpers.Settings.CardId = data.ClientCode;
						Helpers.Settings.PolicyInfoId = data.PolicyInfoId;
						Helpers.Settings.AuthToken = accountNewToken.vchTokenNumber;
						Helpers.Settings.LoginPreference = "Login";

						// The leading slash makes this an absolute Prism navigation, which
						// replaces the navigation stack instead of pushing onto it.
						await NavigationService.NavigateAsync("/NavigationPage/HomePage");

						Dictionary<string, string> eventParams = new Dictionary<string, string>();
						eventParams.Add("User ID", Helpers.Settings.UserID);
						eventParams.Add("Perposer Name", Helpers.Settings.ProposerName);
						eventParams.Add("Client Code", data.ClientCode);
					}
					else
					{
						await Toast.Make("You have already selected.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
					}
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
