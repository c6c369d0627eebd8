/*
 * Backs a bank branch search. The user types text, and the search posts it with the card id, token
 * and the bank code held in Utils.BankDetails. Matching branches fill an observable list with a
 * count label. Tapping a branch stores it in Utils.BankBranchDetails and navigates back, so the
 * earlier page reads the choice from that shared state. A clear command hides the results and
 * shows the search input again.
 */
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
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    public class IFSCSearchPageViewModel : ViewModelBase
    {
        private bool _IsStateFieldIsValid;

        private bool _IsSearchClearIsValid;

        private bool _IsCityFieldIsValid;

        public string _SearchResult;

        private bool _IsSearchByFieldIsValid = true;

        /// <summary>
        /// Search text, sent as SearchTxt; the message for empty text asks for an IFSC code.
        /// </summary>
        private string _Name;

        /// <summary>
        /// Branches from the last successful search; null before any search and after clearing.
        /// </summary>
        private ObservableCollection<BankBranch> _lstModel;

        private BankBranch _objModelSelectedItem;

        public bool IsStateFieldIsValid
        {
            get
            {
                return this._IsStateFieldIsValid;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsStateFieldIsValid, value, "IsStateFieldIsValid");
            }
        }

        public bool IsSearchByFieldIsValid
        {
            get
            {
                return this._IsSearchByFieldIsValid;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsSearchByFieldIsValid, value, "IsSearchByFieldIsValid");
            }
        }

        public bool IsSearchClearIsValid
        {
            get
            {
                return this._IsSearchClearIsValid;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsSearchClearIsValid, value, "IsSearchClearIsValid");
            }
        }

        public bool IsCityFieldIsValid
        {
            get
            {
                return this._IsCityFieldIsValid;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsCityFieldIsValid, value, "IsCityFieldIsValid");
            }
        }

        public string SearchResult
        {
            get
            {
                return this._SearchResult;
            }
            set
            {
                base.SetProperty<string>(ref this._SearchResult, value, "SearchResult");
            }
        }

        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                base.SetProperty<string>(ref this._Name, value, "Name");
            }
        }

        /// <summary>
        /// Receives the tapped branch and passes it to TapCommandClickedEvent.
        /// </summary>
        public DelegateCommand<BankBranch> TapCommand { get; set; }

        public DelegateCommand buttonSearchCommand { get; set; }

        public DelegateCommand buttonSearchClearCommand { get; set; }

        public ObservableCollection<BankBranch> lstModel
        {
            get
            {
                return this._lstModel;
            }
            set
            {
                base.SetProperty<ObservableCollection<BankBranch>>(ref this._lstModel, value, "lstModel");
            }
        }

        public BankBranch objModelSelectedItem
        {
            get
            {
                return this._objModelSelectedItem;
            }
            set
            {
                base.SetProperty<BankBranch>(ref this._objModelSelectedItem, value, "objModelSelectedItem");

            }
        }

        public IFSCSearchPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            base.NavigationService = navigationService;
            base.restClient = restclient;
            base.dialogService = pageDialogService;
            this.buttonSearchCommand = new DelegateCommand(() => this.OnSubmitButtonCommandTapped(), () => base.IsEnabled);
            this.TapCommand = new DelegateCommand<BankBranch>(async (BankBranch item) => await this.TapCommandClickedEvent(item));
            this.buttonSearchClearCommand = new DelegateCommand(() => this.OnSearchClearButtonCommandTapped(), () => base.IsEnabled);
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }

        /// <summary>
        /// A null item does nothing. Otherwise the branch is put into Utils.BankBranchDetails
        /// before GoBackAsync, so it is in place when the previous page returns.
        /// </summary>
        private async Task TapCommandClickedEvent(BankBranch objModel)
        {
            try
            {
                this.IsBusy = true;
                if (objModel != null)
                {
                    Utils.BankBranchDetails = objModel;

                    await this.NavigationService.GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        public async void OnSubmitButtonCommandTapped()
        {
            try
            {
                this.IsBusy = true;
                // Only null or empty text is refused; whitespace-only text is sent as entered.
                if (!string.IsNullOrEmpty(Name))
                {
                    // Utils.BankDetails must be set beforehand. If it is null, reading its code
                    // throws, and the catch shows the generic failure toast.
                    SearchBankRequest searchBankRequest = new SearchBankRequest()
                    {
                        SearchTxt = Name,
                        CardID = Settings.CardId,
                        token = Settings.AuthToken,
                        BankCode = Utils.BankDetails.vchMstBankCode
                    };
                    BankBranchResponse bankBranchResponse = await this.restClient.PostAsync<BankBranchResponse>(AppConstants.FG_BaseURl + AppConstants.BankBranch, searchBankRequest, false);
                    // A reply with a non-null but empty list does not count as no record: it shows
                    // "Search Result(0)" and an empty list.
                    if (bankBranchResponse == null || bankBranchResponse.BankBranchNameList == null)
                    {
                        await Toast.Make("Sorry ! No record found in your search criteria.", ToastDuration.Short, 14.0).Show();
                    }
                    else
                    {
                        this.SearchResult = "Search Result(" + bankBranchResponse.BankBranchNameList.Count.ToString() + ")";
                        this.lstModel = bankBranchResponse.BankBranchNameList;
                        base.RaisePropertyChanged("lstModel");
                        this.IsSearchByFieldIsValid = false;
                        base.RaisePropertyChanged("IsSearchByFieldIsValid");
                        this.IsSearchClearIsValid = true;
                        base.RaisePropertyChanged("IsSearchClearIsValid");
                    }
                }
                else
                {
                    await Toast.Make("Please enter Bank IFSC Code.", ToastDuration.Short, 14.0).Show();
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                await Toast.Make("Something went wrong, but don't worry we captured for analysis! Thanks.", ToastDuration.Short, 14.0).Show();
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Clearing keeps Name and the count label, so the same text can be searched again.
        /// </summary>
        public void OnSearchClearButtonCommandTapped()
        {
            this.lstModel = null;
            base.RaisePropertyChanged("lstModel");
            this.IsSearchByFieldIsValid = true;
            base.RaisePropertyChanged("IsSearchByFieldIsValid");
            this.IsSearchClearIsValid = false;
            base.RaisePropertyChanged("IsSearchClearIsValid");
        }

    }
}
