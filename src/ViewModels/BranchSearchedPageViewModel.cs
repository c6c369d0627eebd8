/*
 * Searches branches by a typed term, shows the matches with a count, and fetches the detail
 * records for a tapped branch. It then navigates to BranchDetailsPage with those records. The
 * search runs once from the constructor and again each time buttonSearchCommand runs. Both REST
 * paths append the term or branch id, then Settings.CardId and Settings.AuthToken. A tap sets
 * objBranchSearchModel before FillBranchDetailDataAsync runs, because that method reads the branch
 * id from it. IsBusy is set for the length of each request and cleared in finally.
 */
using CommunityToolkit.Maui.Alerts;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Views;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    public class BranchSearchedPageViewModel: ViewModelBase
    {
        public DelegateCommand buttonSearchCommand { get; set; }
        public DelegateCommand<BranchSearchModel> TapCommand { get; set; }
        /// <summary>
        /// Bound to the search box; a null or whitespace value makes the search use "a" as its
        /// term.
        /// </summary>
        string _SearchField;
        public string SearchField
        {
            get { return _SearchField; }
            set { SetProperty(ref _SearchField, value); }
        }

        /// <summary>
        /// Text in the form "Search Result(3)", set only when the search returns a non-null list.
        /// </summary>
        public string _SearchResult;
        public string SearchResult
        {
            get { return _SearchResult; }
            set { SetProperty(ref _SearchResult, value); }
        }

        private List<BranchSearchModel> _lstBranchSearchModel;
        public List<BranchSearchModel> lstBranchSearchModel
        {
            get { return _lstBranchSearchModel; }
            set { SetProperty(ref _lstBranchSearchModel, value); }
        }

        List<BranchSearchRecordDetailModel> _lstBranchSearchRecordDetailModel;
        public List<BranchSearchRecordDetailModel> lstBranchSearchRecordDetailModel
        {
            get { return _lstBranchSearchRecordDetailModel; }
            set { SetProperty(ref _lstBranchSearchRecordDetailModel, value); }
        }

        private BranchSearchModel _objBranchSearchModel;
        public BranchSearchModel objBranchSearchModel
        {
            get { return _objBranchSearchModel; }
            set { SetProperty(ref _objBranchSearchModel, value); }
        }

        public BranchSearchedPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            buttonSearchCommand = new DelegateCommand(() =>
            {
                OnSubmitButtonCommandTapped();
            }, () => IsEnabled);
            // The tapped item is passed through; items with BranchId 0 or less are ignored.
            TapCommand = new DelegateCommand<BranchSearchModel>(async (item) => { await TapCommandClickedEvent(item); });
            // Loads an initial result list as soon as the view model is built, before any
            // navigation; the constructor does not wait for it.
            OnSubmitButtonCommandTapped();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Declared async void so the command and the constructor can start it without awaiting,
        /// which is why every exception is caught inside.
        /// </summary>
        public async void OnSubmitButtonCommandTapped()
        {
            try
            {
                IsBusy = true;
                string searchTerm;
                // The null check is already covered by IsNullOrWhiteSpace, which is true for null.
                if (SearchField != null && !string.IsNullOrWhiteSpace(SearchField))
                {
                    searchTerm = this.SearchField;
                }
                else { searchTerm = "a"; }
                var lstBranchSearchModelResult = await restClient.GetAsync<List<BranchSearchModel>>(AppConstants.FG_BaseURl + AppConstants.BranchSearchDetails + searchTerm + "/" + Settings.CardId + "/" + Settings.AuthToken, isLoadingAllowed: false);

                // An empty result shows "Search Result(0)" and an empty list; a null result leaves
                // the previous list and count on screen.
                if (lstBranchSearchModelResult != null)
                {
                    SearchResult = "Search Result(" + lstBranchSearchModelResult.Count + ")";

                    this.lstBranchSearchModel = lstBranchSearchModelResult;
                    // SetProperty raises no notification when the same list instance is assigned
                    // again, so this call makes the view refresh in every case.
                    RaisePropertyChanged(nameof(lstBranchSearchModel));
                }
            }
            catch (Exception ex)
            {
                // A failed request leaves the previous results and count on screen; finally still
                // clears IsBusy.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
        private async Task TapCommandClickedEvent(BranchSearchModel objReqBranchSearchModel)
        {
            try
            {
                if (objReqBranchSearchModel != null && objReqBranchSearchModel.BranchId > 0)
                {
                    // Must be assigned before the call below, which builds its request URL from
                    // this field's BranchId.
                    this.objBranchSearchModel = objReqBranchSearchModel;
                    await FillBranchDetailDataAsync();
                }
            }
            catch (Exception ex)
            {
                // Shows a short toast with text size 14 for exceptions from this method itself,
                // since FillBranchDetailDataAsync catches its own.
                await Toast.Make("Something went wrong, but don't worry we captured for analysis! Thanks.", CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
            }
        }

        public async Task FillBranchDetailDataAsync()
        {
            try
            {
                IsBusy = true;
                var lstBranchSearchRecordDetailModelResult = await restClient.GetAsync<List<BranchSearchRecordDetailModel>>(AppConstants.FG_BaseURl + AppConstants.BranchStateDetails + this.objBranchSearchModel.BranchId.ToString() + "/" + Settings.CardId + "/" + Settings.AuthToken, isLoadingAllowed: false);

                // A null or empty result keeps the user on this page with no message.
                if (lstBranchSearchRecordDetailModelResult != null && lstBranchSearchRecordDetailModelResult.Count > 0)
                {
                    this.lstBranchSearchRecordDetailModel = lstBranchSearchRecordDetailModelResult;

                    // Repeats the outer check, so it always passes for the list just assigned.
                    if (lstBranchSearchRecordDetailModel != null && lstBranchSearchRecordDetailModel.Count > 0)
                    {
                        NavigationParameters navigationParameters = new NavigationParameters();
                        navigationParameters.Add("lstBranchSearchRecordDetailModel", lstBranchSearchRecordDetailModel);
                        // The list instance itself is passed under the key that
                        // BranchDetailsPageViewModel.OnNavigatedTo reads.
                        await NavigationService.NavigateAsync(nameof(BranchDetailsPage), navigationParameters);
                    }
                    // Raised only after NavigateAsync has completed.
                    RaisePropertyChanged(nameof(lstBranchSearchRecordDetailModel));
                }
            }
            catch (Exception ex)
            { ex.ToString(); }
            finally
            {
                // Cleared even when the request throws; the exception is only turned into a string
                // and not shown.
                IsBusy = false;
            }
        }
    }
}
