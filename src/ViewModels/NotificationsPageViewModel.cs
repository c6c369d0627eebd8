/*
 * Loads the notification list for the signed-in card each time the page is navigated to. It
 * exposes the list as DataList and sets the IsNorecord flag, which drives the empty state. The
 * fetch runs in the background, with IsBusy set around the request.
 */
using CommunityToolkit.Maui.Alerts;
using JalsaVan.CommonUtilit;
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

namespace JalsaVan.ViewModels
{
    public class NotificationsPageViewModel : ViewModelBase
    {
        private bool _IsNorecord;
        public bool IsNorecord
        {
            get { return _IsNorecord; }
            set { SetProperty(ref _IsNorecord, value); }
        }

        private List<Notification> _DataList;
        public List<Notification> DataList
        {
            get { return _DataList; }
            set { SetProperty(ref _DataList, value); }
        }



        public NotificationsPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // GetDetail is async void, so navigation finishes before the list arrives, and every
            // return to the page fetches the list again.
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

                // The card id fills two path segments in a row, followed by the auth token.
                NotificationResponse response = await restClient.GetAsync<NotificationResponse>(AppConstants.FG_BaseURl + AppConstants.Notification + "/" + Settings.CardId + "/" + Settings.CardId + "/" + Settings.AuthToken);

                // Only a null response or a failed fetch sets the no-records flag; an empty list
                // still counts as having records.
                if (response != null)
                {
                    IsNorecord = false;
                    DataList = response.NotificationList;
                }
                else
                {
                    IsNorecord = true;
                }
            }
            catch (Exception x)
            {
                // A failed fetch shows a short retry toast and marks the page as having no
                // records, while DataList keeps its previous contents.
                x.ToString();
                IsNorecord = true;
                await Toast.Make("Please try again.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
