/*
 * Shows the bills of the claim held in Settings.ClaimInfoId, fetched again each time the page is
 * navigated to. Add and edit put a BillingDetails into the static Utils.BillingDetails and open
 * AddBillingPage. Delete posts a request to the server and, only after it succeeds, removes the
 * bill from the cached response. Final submit posts the claim and returns to the previous page.
 * The flags finished, IsFinalSubmitted, IsNorecord and isFinal are always set together, either
 * from the fetched data or after the last bill is deleted.
 */
using System;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace JalsaVan.ViewModels
{
    public class ManageBillingListPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The last fetched result. Edit and delete look bills up in its BillList, so both depend
        /// on GetBillingDetail having finished with a non-null response.
        /// </summary>
        BillDetailsResponse response;

        public DelegateCommand ButtonAddCommand { get; set; }
        public DelegateCommand ButtonFinalCommand { get; set; }
        public DelegateCommand<BillingDetails> ButtonDeleteCommand { get; set; }
        public DelegateCommand<BillingDetails> ButtonEditCommand { get; set; }

        bool _finished;
        public bool finished
        {
            get { return _finished; }
            set
            {
                SetProperty(ref _finished, value);
            }
        }
        bool _IsFinalSubmitted;
        public bool IsFinalSubmitted
        {
            get { return _IsFinalSubmitted; }
            set
            {
                SetProperty(ref _IsFinalSubmitted, value);
            }
        }

        bool _IsNorecord;
        public bool IsNorecord
        {
            get { return _IsNorecord; }
            set
            {
                SetProperty(ref _IsNorecord, value);
            }
        }

        System.Collections.IList _BillingList;
        public System.Collections.IList BillingList
        {
            get { return _BillingList; }
            set
            {
                SetProperty(ref _BillingList, value);
            }
        }

        bool _isFinal;
        public bool isFinal
        {
            get { return _isFinal; }
            set
            {
                SetProperty(ref _isFinal, value);
            }
        }

        /// <summary>
        /// Resolved through DependencyService in the constructor.
        /// </summary>
        IEventTracker GoogleAnalyticsTracker;

        public ManageBillingListPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            ButtonAddCommand = new DelegateCommand(async () => await OnButtonAddCommand(), () => IsEnabled);
            ButtonFinalCommand = new DelegateCommand(async () => await OnButtonFinalCommand(), () => IsEnabled);
            // Unlike add and final submit, the edit and delete commands have no can-execute
            // condition, so IsEnabled does not block them.
            ButtonDeleteCommand = new DelegateCommand<BillingDetails>(item => OnButtonDeleteCommand(item));
            ButtonEditCommand = new DelegateCommand<BillingDetails>(item => OnButtonEditCommand(item));
            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();
        }

        /// <summary>
        /// Reloading on every arrival means that returning from AddBillingPage shows the server's
        /// current list.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            GetBillingDetail();
        }


        public async Task OnButtonAddCommand()
        {
            // A fresh, empty BillingDetails is stored for the add page, whereas edit stores an
            // existing bill taken from the response.
            Utils.BillingDetails = new BillingDetails();
            IsEnabled = false;
            await NavigationService.NavigateAsync("AddBillingPage");
            IsEnabled = true;
        }

        async void OnButtonEditCommand(BillingDetails data)
        {
            // The bill is looked up by intClaimExpenseBreakupId in the cached response instead of
            // using the tapped item, and the lookup yields null when no id matches.
            Utils.BillingDetails = response.BillList.FirstOrDefault(x => x.intClaimExpenseBreakupId == data.intClaimExpenseBreakupId);
            await NavigationService.NavigateAsync("AddBillingPage");
        }

        async void OnButtonDeleteCommand(BillingDetails data)
        {
            // The server deletion comes first, and the local list is changed only when it reports
            // success.
            if (!await DeleteBilling(data.intClaimExpenseBreakupId))
            {
                await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
                return;
            }
            var billToRemove = response.BillList.FirstOrDefault(x => x.intClaimExpenseBreakupId == data.intClaimExpenseBreakupId);
            response.BillList.Remove(billToRemove);
            // When the last bill is removed, the flags are set to the same values GetBillingDetail
            // uses for a null response.
            if (response.BillList.Count > 0)
            {
                BillingList = response.BillList;
            }
            else
            {
                IsFinalSubmitted = true;
                IsNorecord = true;
                isFinal = false;
            }
            // BillingList still refers to the same list instance, so SetProperty would see no
            // change. This explicit raise makes the view redraw after the removal.
            RaisePropertyChanged("BillingList");
            Toast.Make(AppStrings.SUCCESSFULLY_DETEDTED, ToastDuration.Short, 14).Show();
        }

        async Task<bool> DeleteBilling(string ClaimExpenseBreakupId)
        {
            try
            {
                BillRequest request = new BillRequest();
                request.CardID = Settings.CardId;
                request.token = Settings.AuthToken;
                request.ClaimInfoId = Settings.ClaimInfoId;
                request.strMode = "D";
                request.ClaimExpenseBreakupId = ClaimExpenseBreakupId;
                var data = await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.DeleteBilling, request);
                // Succeeds only with a non-null response whose Code is 200. Exceptions also return
                // false, so the caller shows a single failure alert.
                return data != null && data.Code == 200;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
        }

        public async Task OnButtonFinalCommand()
        {
            try
            {
                IsBusy = true;
                IsEnabled = false;
                BillRequest request = new BillRequest();
                request.CardID = Settings.CardId;
                request.token = Settings.AuthToken;
                request.FinalSubmitStatus = 1;
                request.CreatedBy = Settings.UserID;
                request.CreatedDate = DateTime.Now;
                request.IPAddress = "1";
                request.ClaimInfoId = Settings.ClaimInfoId;

                var data = await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.FinalSubmit, request);
                // Any non-null response is shown as a success here, with a null Message shown as
                // empty text. The Code is not examined.
                if (data != null)
                {
                    await dialogService.DisplayAlertAsync("Success", data.Message == null ? "" : data.Message, "Ok");
                    await this.NavigationService.GoBackAsync();
                }
                else
                {
                    await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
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
        async void GetBillingDetail()
        {
            try
            {
                IsBusy = true;
                // The request path is the billing endpoint followed by claim id, card id and auth
                // token, separated by '/'.
                response = await restClient.GetAsync<BillDetailsResponse>(AppConstants.FG_BaseURl + AppConstants.BillingDetails + Settings.ClaimInfoId + "/" + Settings.CardId + "/" + Settings.AuthToken);

                if (response != null)
                {
                    IsNorecord = false;

                    BillingList = response.BillList;

                    // Only the first bill's intFinalSubmitStatus decides the flags. "1" gives
                    // finished true and IsFinalSubmitted false, and any other value gives the
                    // reverse. For an empty list FirstOrDefault yields null, which also takes the
                    // else branch.
                    if (response.BillList.Select(x => x.intFinalSubmitStatus).FirstOrDefault() == "1")
                    {
                        IsFinalSubmitted = false;
                        finished = true;
                    }
                    else
                    {
                        IsFinalSubmitted = true;
                        finished = false;
                    }
                    // isFinal is true whenever a response arrived, even one whose bill list is
                    // empty.
                    isFinal = true;

                }
                else
                {
                    IsFinalSubmitted = true;
                    IsNorecord = true;
                    isFinal = false;
                    finished = false;
                }
                // Raised explicitly in both branches, so the list is refreshed even when the
                // assignment above changed nothing.
                RaisePropertyChanged("BillingList");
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
