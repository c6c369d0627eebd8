/*
 * Loads the premium rate list for the signed-in card each time the page is navigated to, and
 * exposes it together with a no-record flag. GetDetail is async void, so OnNavigatedTo returns
 * before the request finishes. IsBusy covers the wait, and any exception is swallowed.
 */
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Views;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections;

namespace JalsaVan.ViewModels
{
    public class GSTPremiunRatePageViewModel : ViewModelBase
    {
        private bool _IsNorecord;
        public bool IsNorecord
        {
            get { return _IsNorecord; }
            set
            {
                SetProperty(ref _IsNorecord, value);
            }
        }

        private IList _RateList;
        public IList RateList
        {
            get { return _RateList; }
            set
            {
                SetProperty(ref _RateList, value);
            }
        }



        public GSTPremiunRatePageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            GetDetail();
        }

        private async void GetDetail()
        {
            try
            {
                IsBusy = true;

                // The path carries the card id and the auth token from Settings as two segments.
                var premiumRateResponse = await restClient.GetAsync<ParentPremiumResponse>(AppConstants.FG_BaseURl + AppConstants.En_PremiumRate + "/" + Settings.CardId + "/" + Settings.AuthToken);

                if (premiumRateResponse != null)
                {
                    // Any non-null response counts as having records, even if ParentPremiumList is
                    // null or empty.
                    IsNorecord = false;
                    RateList = premiumRateResponse.ParentPremiumList;
                }
                else
                {
                    IsNorecord = true;
                }

                // Raised on both branches, so bindings read RateList again even when the response
                // was null.
                RaisePropertyChanged("RateList");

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
