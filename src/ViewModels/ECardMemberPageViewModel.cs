/*
 * Takes an ECardModel from the navigation parameters, fetches the member details for its card
 * number, and builds an encrypted download link for the card. When the user downloads, SaveURL
 * posts that link and its salt to the server and then opens it in the browser. The Salt string is
 * created once per view model instance and is used both to encrypt the link and in the post, so
 * the two always match.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.CommonUtilit;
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
    public class ECardMemberPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Empty until FillECardMembersData gets a non-null response. ButtonDownloadClicked does
        /// nothing while it is empty.
        /// </summary>
        private string DownloadCardURL;
        #region Commands
        public DelegateCommand buttonDownloadCommand { get; set; }
        #endregion

        IEventTracker GoogleAnalyticsTracker;
        /// <summary>
        /// A timestamp taken when the instance is created, in the format yyyyMMddhhmmss ("hh" is
        /// the 12-hour clock). It keeps the same value for the lifetime of the view model.
        /// </summary>
        string Salt = DateTime.Now.ToString("yyyyMMddhhmmss");
        public ECardMemberPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            // The command can run only while the base IsEnabled value is true.
            buttonDownloadCommand = new DelegateCommand(() =>
            {
                ButtonDownloadClicked();
            }, () => IsEnabled);
        }

        private List<ECardMemberModel>? _lstECardMemberModel;
        public List<ECardMemberModel>? lstECardMemberModel
        {
            get { return _lstECardMemberModel; }
            set { SetProperty(ref _lstECardMemberModel, value); }
        }


        private ECardModel? _objECardModel;
        public ECardModel? objECardModel
        {
            get { return _objECardModel; }
            set { SetProperty(ref _objECardModel, value); }
        }

        public override void OnNavigatedTo(INavigationParameters? parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters != null)
            {
                objECardModel = (ECardModel)parameters["objECardModel"];
                // The member lookup runs only when a model arrived and its card number is not
                // blank.
                if (objECardModel != null && !string.IsNullOrWhiteSpace(objECardModel.CardNo))
                {
                    FillECardMembersData();
                }
            }
        }

        #region Methods
        private async void FillECardMembersData()
        {
            try
            {
                IsBusy = true;
                // The endpoint returns a single member, which is wrapped in a one-item list for
                // binding.
                List<ECardMemberModel> lstResECardMemberModel = new List<ECardMemberModel>();
                var resECard = await restClient.GetAsync<ECardMemberModel>(AppConstants.FG_BaseURl + AppConstants.ECardMember + objECardModel.CardNo + "/" + Settings.CardId + "/" + Settings.AuthToken, false);

                if (resECard != null)
                {
                    if (lstECardMemberModel == null)
                    {
                        lstECardMemberModel = new List<ECardMemberModel>();
                    }
                    lstResECardMemberModel.Add(resECard);

                    // The plain link carries the query iType=1&SearchTxt=<card number>.
                    DownloadCardURL = AppConstants.DOWNLOADECARD + "hbfgletter/cECardOnline.aspx?iType=1&SearchTxt=" + objECardModel.CardNo;
                    // Splits at '?', then encrypts the query part with AES using Salt and puts it
                    // back after the '?'. For example, "…/cECardOnline.aspx?iType=1&SearchTxt=123"
                    // becomes "…/cECardOnline.aspx?" + EncryptAES("iType=1&SearchTxt=123", Salt).
                    DownloadCardURL = DownloadCardURL.Split('?')[0] + "?" + new EncryptDecryptQueryString().EncryptAES(DownloadCardURL.Split('?')[1], Salt);
                }
                // A null response leaves an empty list here rather than null, and DownloadCardURL
                // is not built.
                lstECardMemberModel = lstResECardMemberModel;
                RaisePropertyChanged("lstECardMemberModel");
            }
            catch (Exception ex)
            {
                ex.ToString();
                await Toast.Make("Please try again.Something went to wrong.", ToastDuration.Short, 14).Show();
            }
            finally
            {
                IsBusy = false;
            }
        }
        private void ButtonDownloadClicked()
        {
            try
            {
                if (!string.IsNullOrEmpty(DownloadCardURL))
                {
                    SaveURL(DownloadCardURL, Salt);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        #endregion

        #region Webservice Call
        /// <summary>
        /// The encrypted URL and its salt are posted before launching, and the launch happens
        /// whatever the post returns; if the post throws, the browser is not opened and a failure
        /// message shows.
        /// </summary>
        private async void SaveURL(string URL, string salt)
        {
            try
            {
                IsBusy = true;

                SaveURLData data = new SaveURLData();
                data.CardID = Settings.CardId;
                data.token = Settings.AuthToken;
                data.Salt = salt;
                data.URL = URL;
                await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.SaveEncriptURL, data, false);
                // Opens the field value, which is the same string ButtonDownloadClicked passed as
                // URL.
                await Launcher.OpenAsync(DownloadCardURL);
                IsBusy = false;

            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.ToString();
                await Toast.Make("Please try again.Something went to wrong.", ToastDuration.Short, 14).Show();
            }
        }
        #endregion
    }
}
