/*
 * Fetches the list of downloadable forms each time the page is navigated to and opens a chosen
 * form's link in the browser. The card id and auth token from Settings go into the GET path.
 * IsBusy is set while the request is in flight.
 */
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;

namespace JalsaVan.ViewModels
{
    public class DownloadFormPageViewModel : ViewModelBase
    {
        public DelegateCommand<DownloadForm> DownloadCommand { get; set; }

        private bool _IsNorecord;
        /// <summary>
        /// Set to true only when the response itself is null. A non-null response with an empty or
        /// null form list still sets it to false.
        /// </summary>
        public bool IsNorecord
        {
            get { return _IsNorecord; }
            set { SetProperty(ref _IsNorecord, value); }
        }

        private List<DownloadForm> _DataList;
        public List<DownloadForm> DataList
        {
            get { return _DataList; }
            set { SetProperty(ref _DataList, value); }
        }

        public DownloadFormPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;


            DownloadCommand = new DelegateCommand<DownloadForm>((item) =>
            {
                OnDownloadCommand(item);
            });

        }
        /// <summary>
        /// A form with no PageLink is ignored. Launcher.OpenAsync is started without being awaited.
        /// </summary>
        private void OnDownloadCommand(DownloadForm data)
        {
            if (data.PageLink != null)
            {
                Launcher.OpenAsync(data.PageLink);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            GetDetail();
        }

        /// <summary>
        /// Only passes through to the base class; all loading happens in OnNavigatedTo.
        /// </summary>
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }

        #region Webservice Call
        private async void GetDetail()
        {
            try
            {
                IsBusy = true;
                // The path is built as base + DownloadForm + "/" + cardId + "/" + token.
                var response = await restClient.GetAsync<DownloadResponse>(AppConstants.FG_BaseURl + AppConstants.DownloadForm + "/" + Settings.CardId + "/" + Settings.AuthToken, false);
                if (response != null)
                {
                    IsNorecord = false;
                    DataList = response.DownloadFormList;
                }
                else
                {
                    IsNorecord = true;
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded, so the list keeps its earlier value and no message
                // appears.
                ex.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
