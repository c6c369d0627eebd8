/*
 * Loads the e-card list for the stored card from the REST service and opens the member page for a
 * tapped card. The constructor starts the load without awaiting it, so lstECardModel stays null
 * until the response arrives. If the service returns nothing, the user sees a no-record toast and
 * is sent back to the previous page. IsBusy is raised for the load and for each tap, and cleared
 * at the end of both.
 */
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Alerts;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Text.Json;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    public class ViewECardPageViewModel : ViewModelBase
    {
        #region "Declaration"

        List<ECardModel> _lstECardModel;
        public DelegateCommand<ECardModel> TapCommand { get; set; }

        #endregion

        #region "Parameterised Constructor"

        public ViewECardPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            TapCommand = new DelegateCommand<ECardModel>(async (item) => await TapCommandClickedEvent(item));
            GetECardDetail();
        }

        #endregion

        #region Override Methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Takes the concrete NavigationParameters type to match the base method; it only forwards
        /// to the base, which refreshes IsNotConnected.
        /// </summary>
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }

        #endregion

        #region Properties
        public List<ECardModel> lstECardModel
        {
            get { return _lstECardModel; }
            set { SetProperty(ref _lstECardModel, value); }
        }

        #endregion


        #region "Methods"

        /// <summary>
        /// Used to Get ECard Details
        /// </summary>
        private async void GetECardDetail()
        {
            try
            {
                IsBusy = true;

                // The path is base + ECard + CardId + "/" + AuthToken, e.g. card 42 and token abc
                // end in "42/abc".
                CardDetails model = await restClient.GetAsync<CardDetails>(AppConstants.FG_BaseURl + AppConstants.ECard + Settings.CardId + "/" + Settings.AuthToken, false);
                
                if (model != null)
                {
                    // Only a null response counts as no record; a response whose ECard is null or
                    // empty is assigned as is, and the page stays open.
                    lstECardModel = model.ECard;
                }
                else
                {
                    await Toast.Make(AppStrings.NO_RECORD_FOUND, ToastDuration.Short, 14).Show();
                    await NavigationService.GoBackAsync();
                }

                RaisePropertyChanged("lstECardModel");
            }
            catch (Exception ex)
            {

            }

            // Placed after the try rather than in finally; because the catch takes every
            // Exception, this line is still reached when the request fails.
            IsBusy = false;
        }

        /// <summary>
        /// Tap Command Clicked Event
        /// </summary>
        /// <param name="objECardModel"></param>
        /// <returns></returns>
        private async Task TapCommandClickedEvent(ECardModel objECardModel)
        {

            try
            {
                IsBusy = true;
                if (objECardModel != null)
                {

                    NavigationParameters param = new NavigationParameters
                    {
                        {"objECardModel", objECardModel }
                    };
                    await NavigationService.NavigateAsync("ECardMemberPage", param);
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

    }
}
