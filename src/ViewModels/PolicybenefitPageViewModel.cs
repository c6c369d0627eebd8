/*
 * Fetches the policy benefit entries for the signed-in employee's corporate group and card each
 * time the page is navigated to, and exposes them as DataList with an IsNorecord flag.
 * DownloadCommand receives one list entry and hands its FilePath to the system launcher.
 */
using CommunityToolkit.Maui.Alerts;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;

namespace JalsaVan.ViewModels
{
    public class PolicybenefitPageViewModel : ViewModelBase
    {
        public DelegateCommand<Policybenefit> DownloadCommand { get; set; }

        private bool _IsNorecord;
        public bool IsNorecord
        {
            get { return _IsNorecord; }
            set { SetProperty(ref _IsNorecord, value); }
        }

        private List<Policybenefit> _DataList;
        public List<Policybenefit> DataList
        {
            get { return _DataList; }
            set { SetProperty(ref _DataList, value); }
        }



        public PolicybenefitPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            // The command parameter is the Policybenefit item the command was invoked for.
            DownloadCommand = new DelegateCommand<Policybenefit>((data) => OnDownloadCommand(data));

        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            GetDetail();
        }
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

        }

        private async void GetDetail()
        {
            try
            {
                IsBusy = true;

                // The path segments are the corporate group id, the employee number, the card id
                // twice, and then the auth token.
                PolicybenefitResponse response = await restClient.GetAsync<PolicybenefitResponse>(AppConstants.FG_BaseURl + AppConstants.PolicyBenefit + "/" + Settings.CorporateGroupID + "/" + Settings.EmployeeNo + "/" + Settings.CardId + "/" + Settings.CardId + "/" + Settings.AuthToken);

                // A null response marks the page as having no records, but an empty list still
                // counts as having records.
                if (response != null)
                {
                    IsNorecord = false;
                    DataList = response.PolicybenefitList;
                }
                else
                {
                    IsNorecord = true;
                }
            }
            catch (Exception x)
            {
                // Unlike a null response, an exception is swallowed without touching IsNorecord,
                // so both it and DataList keep their earlier values.
                x.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnDownloadCommand(Policybenefit data)
        {
            // A null path does nothing. Otherwise the path is opened with the system's default
            // handler, and the returned task is discarded, so a failure to open is not observed
            // here.
            if (data.FilePath != null)
            {
                _ = Launcher.OpenAsync(data.FilePath);
            }
        }
    }
}
