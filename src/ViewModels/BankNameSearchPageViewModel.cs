/*
 * Searches banks by name and hands the chosen bank back to the previous page through the shared
 * Utils.BankDetails. A search posts the text with the card id and token. It then fills lstModel
 * and a "Search Result(n)" caption, turns IsSearchByFieldIsValid off and IsSearchClearIsValid on;
 * clearing reverses the list and both flags. Tapping a result stores it, resets the branch details
 * and navigates back.
 */
using CommunityToolkit.Maui.Alerts;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Microsoft.Maui.Controls;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    public class BankNameSearchPageViewModel : ViewModelBase
    {
        #region Properties...
        /// <summary>
        /// Starts true, matching the state right after a clear.
        /// </summary>
        private bool _IsSearchByFieldIsValid = true;

        private bool _IsStateFieldIsValid;
        public bool IsStateFieldIsValid
        {
            get => _IsStateFieldIsValid;
            set => SetProperty(ref _IsStateFieldIsValid, value);
        }
        public bool IsSearchByFieldIsValid
        {
            get => _IsSearchByFieldIsValid;
            set => SetProperty(ref _IsSearchByFieldIsValid, value);
        }

        private bool _IsSearchClearIsValid;
        public bool IsSearchClearIsValid
        {
            get => _IsSearchClearIsValid;
            set => SetProperty(ref _IsSearchClearIsValid, value);
        }

        private bool _IsCityFieldIsValid;
        public bool IsCityFieldIsValid
        {
            get => _IsCityFieldIsValid;
            set => SetProperty(ref _IsCityFieldIsValid, value);
        }


        public string _SearchResult;
        public string SearchResult
        {
            get => _SearchResult;
            set => SetProperty(ref _SearchResult, value);
        }
        private string _Name;
        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        public DelegateCommand<BankName> TapCommand { get; set; }
        public DelegateCommand buttonSearchCommand { get; set; }
        public DelegateCommand buttonSearchClearCommand { get; set; }


        private ObservableCollection<BankName> _lstModel;
        public ObservableCollection<BankName> lstModel
        {
            get => _lstModel;
            set => SetProperty(ref _lstModel, value);
        }

        private BankName _objModelSelectedItem;
        public BankName objModelSelectedItem
        {
            get => _objModelSelectedItem;
            set => SetProperty(ref _objModelSelectedItem, value);
        }
        #endregion

        #region Constructor..
        public BankNameSearchPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            // The search and clear commands can run only while the base IsEnabled flag is true;
            // the tap command has no such check.
            buttonSearchCommand = new DelegateCommand(() => OnSubmitButtonCommandTapped(), () => IsEnabled);
            TapCommand = new DelegateCommand<BankName>(async (item) => await TapCommandClickedEvent(item));
            buttonSearchClearCommand = new DelegateCommand(() => OnSearchClearButtonCommandTapped(), () => IsEnabled);
        }
        #endregion

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }

        /// <summary>
        /// A null item does nothing and the page stays open.
        /// </summary>
        private async Task TapCommandClickedEvent(BankName objModel)
        {
            try
            {
                IsBusy = true;

                if (objModel != null)
                {
                    Utils.BankDetails = objModel;
                    // A fresh BankBranch replaces the stored branch, so a branch picked under a
                    // previous bank is not carried over with the new one.
                    Utils.BankBranchDetails = new BankBranch();
                    await NavigationService.GoBackAsync();
                }
            }
            catch (Exception)
            {
                await Toast.Make("Something went wrong, but don't worry we captured for analysis! Thanks.").Show();
            }
            finally { IsBusy = false; }
        }

        public async void OnSubmitButtonCommandTapped()
        {
            try
            {
                IsBusy = true;

                // Null or empty text only shows a prompt; no request is sent.
                if (!string.IsNullOrEmpty(Name))
                {
                    SearchBankRequest searchBankRequest = new SearchBankRequest();
                    searchBankRequest.SearchTxt = Name;
                    searchBankRequest.CardID = Settings.CardId;
                    searchBankRequest.token = Settings.AuthToken;
                    BankNameResponse bankNameResponse = await restClient.PostAsync<BankNameResponse>(AppConstants.FG_BaseURl + AppConstants.BankName, searchBankRequest, false);

                    // Only a null response or a null list counts as no match. An empty list is
                    // shown as "Search Result(0)" with no toast.
                    if (bankNameResponse != null && bankNameResponse.BankNameList != null)
                    {
                        // The caption shows the count of returned banks; three entries give
                        // "Search Result(3)".
                        SearchResult = "Search Result(" + bankNameResponse.BankNameList.Count + ")";
                        lstModel = bankNameResponse.BankNameList;
                        RaisePropertyChanged("lstModel");
                        IsSearchByFieldIsValid = false;
                        RaisePropertyChanged("IsSearchByFieldIsValid");
                        IsSearchClearIsValid = true;
                        RaisePropertyChanged("IsSearchClearIsValid");
                    }
                    else
                    {
                        await Toast.Make("Sorry ! No record found in your search criteria.").Show();
                    }

                }
                else
                {
                    await Toast.Make("Please enter Bank Name.").Show();
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message.ToString();
                await Toast.Make("Something went wrong, but don't worry we captured for analysis! Thanks.").Show();
            }
            finally { IsBusy = false; }
        }

        /// <summary>
        /// Only the list and the two flags are reset; Name and the SearchResult caption keep their
        /// values.
        /// </summary>
        public void OnSearchClearButtonCommandTapped()
        {
            lstModel = null;
            RaisePropertyChanged("lstModel");

            IsSearchByFieldIsValid = true;
            RaisePropertyChanged("IsSearchByFieldIsValid");
            IsSearchClearIsValid = false;
            RaisePropertyChanged("IsSearchClearIsValid");

        }
    }
}
