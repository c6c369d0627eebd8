/*
 * Drives the screen for adding or updating one bill line of an expense claim. On navigation it
 * loads the billing heads from the server. If the shared Utils.BillingDetails record carries a
 * breakup id, it fills the form from that record and switches to update mode; otherwise the form
 * stays empty in add mode. The button validates head, bill number and amount, then posts a
 * BillRequest built from these fields plus card, token and claim ids from Settings, and reports
 * the result by alert. The IsXxxFieldIsValid flags are set true when a field fails, so the view
 * can show an error.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using JalsaVan.CommonUtilit;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Prism.Mvvm;
using CommunityToolkit.Maui.Alerts;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Models;
using JalsaVan.Interfaces;
using JalsaVan.Views;
namespace JalsaVan.ViewModels
{
    /// <summary>
    /// View model for the add/update bill screen. Utils.BillingDetails decides the mode: a non-empty
    /// intClaimExpenseBreakupId means update, anything else means add.
    /// </summary>
    public class AddBillingPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Button caption; OnNavigatingTo replaces it with AppStrings.UPDATE in update mode.
        /// </summary>
        string _Submit = AppStrings.ADD;
        string _PageTitle;
        public string PageTitle { get => _PageTitle; set => SetProperty(ref _PageTitle, value); }
        public string Submit { get => _Submit; set => SetProperty(ref _Submit, value); }
        public DelegateCommand ButtonAddCommand { get; set; }
        /// <summary>
        /// Mode and ClaimExpenseBreakupId go into the request as strMode and ClaimExpenseBreakupId.
        /// Both stay empty for an add, and OnNavigatingTo fills them from Utils.BillingDetails for
        /// an update.
        /// </summary>
        string Mode = string.Empty;
        string ClaimExpenseBreakupId = string.Empty;
        private string _BillNumber;
        public string BillNumber
        {
            get { return _BillNumber; }
            set
            {
                SetProperty(ref _BillNumber, value);
                // Raises the error flag while the text is null or whitespace and clears it as soon
                // as anything else is typed, so the warning disappears during entry; Isvalid sets
                // the same flag again on submit.
                if (_BillNumber != null && !string.IsNullOrWhiteSpace(_BillNumber))
                    this.IsBillNumberFieldIsValid = false;
                else
                    this.IsBillNumberFieldIsValid = true;
            }
        }

        private bool _IsBillNumberFieldIsValid;
        public bool IsBillNumberFieldIsValid
        {
            get => _IsBillNumberFieldIsValid; set
            {
                SetProperty(ref _IsBillNumberFieldIsValid, value);
            }
        }

        private bool _IsBillingDateFieldIsValid;
        public bool IsBillingDateFieldIsValid
        {
            get => _IsBillingDateFieldIsValid; set
            {
                SetProperty(ref _IsBillingDateFieldIsValid, value);
            }
        }

        /// <summary>
        /// Defaults to the moment the view model is created; update mode overwrites it with the
        /// parsed stored bill date.
        /// </summary>
        private DateTime _BillingDate = DateTime.Now;
        public DateTime BillingDate
        {
            get => _BillingDate; set
            {
                SetProperty(ref _BillingDate, value);
            }
        }

        /// <summary>
        /// Captured once at construction and not changed by the code here.
        /// </summary>
        private DateTime _MaxDate = DateTime.Now;
        public DateTime MaxDate
        {
            get => _MaxDate; set
            {
                SetProperty(ref _MaxDate, value);
            }
        }

        private string _BillAmount;
        public string BillAmount
        {
            get { return _BillAmount; }
            set
            {
                SetProperty(ref _BillAmount, value);
                // Same check as BillNumber: only presence is tested, so any non-blank text,
                // numeric or not, clears the error.
                if (_BillAmount != null && !string.IsNullOrWhiteSpace(_BillAmount))
                    this.IsBillAmountFieldIsValid = false;
                else
                    this.IsBillAmountFieldIsValid = true;
            }
        }

        private bool _IsBillAmountFieldIsValid;
        public bool IsBillAmountFieldIsValid
        {
            get => _IsBillAmountFieldIsValid; set
            {
                SetProperty(ref _IsBillAmountFieldIsValid, value);
            }
        }


        private bool _IsBillingHeadFieldIsValid;
        public bool IsBillingHeadFieldIsValid
        {
            get => _IsBillingHeadFieldIsValid; set
            {
                SetProperty(ref _IsBillingHeadFieldIsValid, value);
            }
        }

        private ObservableCollection<Billing> _BillingHeadList;
        public ObservableCollection<Billing> BillingHeadList
        {
            get => _BillingHeadList;
            set
            {
                SetProperty(ref _BillingHeadList, value);
            }
        }

        /// <summary>
        /// Holds the description text of a head preselected by GetBillingHeadDetail; nothing else
        /// here sets it.
        /// </summary>
        string _BillSelectedItem;
        public string BillSelectedItem
        {
            get { return _BillSelectedItem; }
            set
            {
                SetProperty(ref _BillSelectedItem, value);
            }
        }
        /// <summary>
        /// Its vchExpenseTypeCode becomes BillHead in the request; it is set only through the
        /// BillingHeadSelectedIndex setter.
        /// </summary>
        Billing _BillHeadModelSelectedItem;
        public Billing BillHeadModelSelectedItem
        {
            get { return _BillHeadModelSelectedItem; }
            set
            {
                SetProperty(ref _BillHeadModelSelectedItem, value);
            }
        }
        /// <summary>
        /// Starts at -1, meaning no head picked yet.
        /// </summary>
        int _BillingHeadSelectedIndex = -1;
        public int BillingHeadSelectedIndex
        {
            get { return _BillingHeadSelectedIndex; }
            set
            {
                SetProperty(ref _BillingHeadSelectedIndex, value);
                // Index -1 or a missing or empty list is ignored, keeping the previous selection.
                // Otherwise the index goes straight into BillingHeadList, e.g. 2 picks the third
                // head, and the error flag clears when that head has a non-empty description.
                if (_BillingHeadSelectedIndex != -1 && BillingHeadList != null && BillingHeadList.Count > 0)
                {
                    BillHeadModelSelectedItem = BillingHeadList[_BillingHeadSelectedIndex];
                    if (BillHeadModelSelectedItem != null && BillHeadModelSelectedItem.vchExpenseTypeDesc.Length > 0)
                        this.IsBillingHeadFieldIsValid = false;
                    else
                        this.IsBillingHeadFieldIsValid = true;
                }
            }
        }
        IEventTracker GoogleAnalyticsTracker;
        public AddBillingPageViewModel(INavigationService navigationService, IRestClient restclient, Prism.Services.IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            // CanExecute reads IsEnabled from the base class, which OnButtonAddCommand turns off
            // while a request runs and back on in its finally block.
            ButtonAddCommand = new DelegateCommand(async () => await OnButtonAddCommand(), () => IsEnabled);
            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();

        }

        // Prism for MAUI does not call OnNavigatingTo, so the page's loading starts here.
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            OnNavigatingTo(parameters as NavigationParameters);
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // GetBillingHeadDetail is async void and not awaited, so the fields below are set
            // while the head list is still being fetched; the stored head is preselected later,
            // when that reply arrives.
            GetBillingHeadDetail();
            try
            {
                // A non-empty breakup id in the shared record is what selects update mode.
                if (!string.IsNullOrEmpty(Utils.BillingDetails.intClaimExpenseBreakupId))
                {
                    BillNumber = Utils.BillingDetails.vchBillNo;
                    BillAmount = Utils.BillingDetails.mnyBillAmount;
                    Mode = "Update";
                    ClaimExpenseBreakupId = Utils.BillingDetails.intClaimExpenseBreakupId;
                    // The stored date is day-first: with "dd/MM/yyyy", "05/03/…" reads as the
                    // fifth day of the third month. Text in another shape throws into the catch
                    // below, leaving Mode and the id set but the title and caption unchanged.
                    BillingDate = DateTime.ParseExact(Utils.BillingDetails.dtBillDate, "dd/MM/yyyy",
                                       new System.Globalization.CultureInfo("en-US"),
                                       System.Globalization.DateTimeStyles.None);
                    Submit = AppStrings.UPDATE;
                    PageTitle = "Update Billing";
                }
                else
                {
                    PageTitle = "Add Billing";
                    Submit = AppStrings.ADD;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed; the page keeps whatever state it reached.
                ex.ToString();
            }
        }

        public async Task OnButtonAddCommand()
        {
            try
            {
                // Invalid input only updates the error flags; no request is sent and no alert
                // appears.
                if (Isvalid())
                {
                    IsBusy = true;
                    IsEnabled = false;
                    BillRequest request = new BillRequest();
                    request.CardID = Settings.CardId;
                    request.token = Settings.AuthToken;
                    // Isvalid has already confirmed BillHeadModelSelectedItem is non-null, so its
                    // code can be read here.
                    request.BillHead = BillHeadModelSelectedItem.vchExpenseTypeCode;
                    request.BillNo = BillNumber;
                    request.BillDate = BillingDate;
                    request.BillAmount = BillAmount;
                    request.strMode = Mode;
                    request.ClaimInfoId = Settings.ClaimInfoId;
                    request.ClaimExpenseBreakupId = ClaimExpenseBreakupId;
                    // Posted without encryption to one add/update endpoint; the mode travels in
                    // strMode.
                    var Result = await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.AddUpdateBill, request, applyEncryption:false);
                    if (Result != null)
                    {
                        // Code 200 shows the server message, goes back and returns, and finally
                        // still re-enables the button. Code 18 shows the server message as an
                        // alert. Any other code, or a null reply, gets the generic retry alert.
                        if (Result.Code == 200)
                        {
                            await dialogService.DisplayAlertAsync("Success", Result.Message ?? "", "Ok");
                            
                            await NavigationService.GoBackAsync();
                            return;
                        }
                        else if (Result.Code == 18)
                        {
                            await dialogService.DisplayAlertAsync("Alert !", Result.Message ?? "", "Ok");
                        }
                        else if (Result.Code != 200)
                        {
                            await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
                        }
                       
                        
                    }
                    else
                        await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");

                }


            }
            catch (Exception e)
            {
                // A network failure or unreadable reply shows the retry alert; finally then
                // re-enables the button.
                e.ToString();
                await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
            }
            finally
            {
                this.IsBusy = false;
                this.IsEnabled = true;
            }
        }
        async void GetBillingHeadDetail()
        {
            try
            {
                IsBusy = true;
                // The head list URL ends with the card id and auth token as path segments; the
                // call is not encrypted.
                var Response = await restClient.GetAsync<BillHeadResponse>(AppConstants.FG_BaseURl + AppConstants.BillingHead + Settings.CardId + "/" + Settings.AuthToken, applyEncryption: false);
                // A null reply or an empty list leaves BillingHeadList as it was.
                if (Response != null && Response.BillHead != null && Response.BillHead.Count > 0)
                {
                    BillingHeadList = Response.BillHead;
                    // A head is preselected only when the shared record names a head code, which
                    // is the case when editing.
                    if (!string.IsNullOrEmpty(Utils.BillingDetails.vchExpenseTypeCode))
                    {
                        var data = BillingHeadList.FirstOrDefault(x => x.vchExpenseTypeCode == Utils.BillingDetails.vchExpenseTypeCode);
                        BillSelectedItem = data.vchExpenseTypeDesc;
                        // Setting the index last runs its setter, which copies
                        // BillingHeadList[index] into BillHeadModelSelectedItem and clears the
                        // head error; that setter needs the list assigned first.
                        BillingHeadSelectedIndex = BillingHeadList.IndexOf(data);
                    }
                }
                // Raised explicitly even when the list was not replaced.
                RaisePropertyChanged("BillingHeadList");
            }

            catch (Exception e)
            {
                e.ToString();
            }
            finally
            {
                IsBusy = false;
            }

        }
        /// <summary>
        /// Checks all three fields without stopping at the first failure, so every error flag is
        /// refreshed on one press. Only presence is tested, and the billing date is not checked
        /// here.
        /// </summary>
        private bool Isvalid()
        {
            bool isValid = true;
            if (BillHeadModelSelectedItem == null)
            {
                this.IsBillingHeadFieldIsValid = true;
                isValid = false;
            }
            else
            {
                this.IsBillingHeadFieldIsValid = false;
            }
            if (string.IsNullOrWhiteSpace(BillNumber))
            {
                this.IsBillNumberFieldIsValid = true;
                isValid = false;
            }
            else
            {
                this.IsBillNumberFieldIsValid = false;
            }
            if (String.IsNullOrWhiteSpace(BillAmount))
            {
                this.IsBillAmountFieldIsValid = true;
                isValid = false;
            }
            else
            {
                this.IsBillAmountFieldIsValid = false;
            }
            return isValid;
        }

    }
}
