/*
 * Loads one claim's processing history when the page is navigated to and exposes it as DataList.
 * IsNorecord switches the page to its empty state. The claim number is read from
 * Utils.TrackClaimNo at load time.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Maui.Alerts;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace JalsaVan.ViewModels
{
    public class ClaimHistoryPageViewModel : ViewModelBase
    {
        private bool _IsNorecord;
        public bool IsNorecord
        {
            get { return _IsNorecord; }
            set { SetProperty(ref _IsNorecord, value); }
        }

        private List<ClaimHistory> _DataList;
        public List<ClaimHistory> DataList
        {
            get { return _DataList; }
            set { SetProperty(ref _DataList, value); }
        }

        public ClaimHistoryPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            this.NavigationService = navigationService;
            this.restClient = restclient;
            this.dialogService = pageDialogService;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // GetDetail is async void, so navigation completes before the data arrives.
            GetDetail();
        }

        private async void GetDetail()
        {
            try
            {
                IsBusy = true;

                // The request path is the base URL plus ClaimHistory, followed by TrackClaimNo,
                // CardId and AuthToken as slash-separated segments.
                var response = await restClient.GetAsync<ClaimHistoryResponse>(AppConstants.FG_BaseURl + AppConstants.ClaimHistory + "/" + Utils.TrackClaimNo + "/"+ Settings.CardId + "/" +  Settings.AuthToken, false);
                // A null response, a null list and an empty list all count as no records; DataList
                // then keeps whatever it held before.
                if (response != null && response.ClaimProcessList != null && response.ClaimProcessList.Count > 0)
                {
                    IsNorecord = false;
                    DataList = response.ClaimProcessList;
                }
                else
                {
                    //no record found
                    IsNorecord = true;
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
                // Errors also show the empty state, alongside a retry toast.
                IsNorecord = true;
                await Toast.Make(AppStrings.Please_try_again).Show();
            }
            finally
            {
              IsBusy = false;
             }

        }
    }
}
