/*
 * Fetches the escalation contacts for the current card and lets the user start an email to a
 * contact's address. The list loads each time the page is navigated to, and IsBusy is held while
 * the request runs. Starting an email uses the platform email composer and shows an alert if the
 * device does not support it.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    public class EscalationMatrixPageViewModel : ViewModelBase
    {
        #region Commands
        public DelegateCommand<EscalationMatrixModel> emailCommand { get; set; }
        #endregion

        public EscalationMatrixPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            // The async lambda awaits the handler, so composer errors are handled inside
            // OnEmailCommandClicked.
            emailCommand = new DelegateCommand<EscalationMatrixModel>(async (item) =>
            {
                await OnEmailCommandClicked(item);
            });
        }

        private ObservableCollection<EsModel> _EmailList;
        public ObservableCollection<EsModel> EmailList
        {
            get { return _EmailList; }
            set { SetProperty(ref _EmailList, value); }
        }

        private ObservableCollection<EscalationMatrixModel> _lstEscalationMatrixModel;
        /// <summary>
        /// Replaced only when the server returns at least one contact. Otherwise it keeps its
        /// previous value.
        /// </summary>
        public ObservableCollection<EscalationMatrixModel> lstEscalationMatrixModel
        {
            get { return _lstEscalationMatrixModel; }
            set { SetProperty(ref _lstEscalationMatrixModel, value); }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            FillEscalationMatrixData();
        }

        #region Methods
        public async void FillEscalationMatrixData()
        {
            try
            {
                IsBusy = true;

                // No "/" is added between EsclationDetail and the card id, so the path is base +
                // EsclationDetail + cardId + "/" + token.
                var resEscalationMatrixModel = await restClient.GetAsync<ObservableCollection<EscalationMatrixModel>>(AppConstants.FG_BaseURl + AppConstants.EsclationDetail + Settings.CardId + "/" + Settings.AuthToken, false);

                if (resEscalationMatrixModel != null && resEscalationMatrixModel.Count > 0)
                {
                    lstEscalationMatrixModel = resEscalationMatrixModel;
                    RaisePropertyChanged("lstEscalationMatrixModel");
                }
            }
            catch (Exception)
            {
                // A failure shows a message; finally still clears IsBusy.
                await Toast.Make("Please try again.Something went to wrong.", ToastDuration.Short, 14).Show();
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// A null contact or an empty vchEmail does nothing. Otherwise the composer opens with the
        /// one address, an empty subject and an empty body.
        /// </summary>
        public async Task OnEmailCommandClicked(EscalationMatrixModel objEscalationMatrixModel)
        {
            try
            {
                if (objEscalationMatrixModel != null && !string.IsNullOrEmpty(objEscalationMatrixModel.vchEmail))
                {
                    var recipients = new List<string>();
                    recipients.Add(objEscalationMatrixModel.vchEmail);
                    await Email.ComposeAsync(new EmailMessage
                    {
                        Subject = "",
                        Body = "",
                        To = recipients
                    });
                }

            }
            catch (FeatureNotSupportedException fbsEx)
            {
                fbsEx.ToString();
                // Shown when the device has no email support.
                await dialogService.DisplayAlertAsync("Error", "Email Option is not supported on this device.", "Ok");
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
