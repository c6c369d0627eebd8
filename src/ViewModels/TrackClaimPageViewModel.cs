/*
 * Loads the member list for the stored card from the REST service and exposes it for binding, then
 * forwards a tapped member to the claim-options page. The constructor starts the load without
 * awaiting it, so lstMember is null until the response arrives. A tap writes the chosen member
 * into Settings.MemberName and the shared Utils.MemberDetails before navigating. OnNavigatedTo
 * clears Utils.MemberDetails whenever this page is shown, so that shared slot holds a member only
 * between a tap and the next return here.
 */
using JalsaVan.Constants;
using JalsaVan.CommonUtilit;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Alerts;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Text.Json;

namespace JalsaVan.ViewModels
{
    public class TrackClaimPageViewModel : ViewModelBase
    {
        #region "Declaration"

        public DelegateCommand<Member> TapCommand { get; set; }
        List<Member> _lstMember;

        #endregion

        #region "Parameterised Constructor"

        public TrackClaimPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            TapCommand = new DelegateCommand<Member>(async (item) => await TapCommandClickedEvent(item));
            // Started without awaiting: the constructor returns at the first await inside
            // GetTrackClaimDetail, and the result lands on lstMember later.
            GetTrackClaimDetail();
        }

        #endregion

        #region Override Methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Utils.MemberDetails = null;
        }

        #endregion

        #region Properties
        public List<Member> lstMember
        {
            get { return _lstMember; }
            set { SetProperty(ref _lstMember, value); }
        }

        #endregion


        #region "Methods"

        /// <summary>
        /// Used to Get TrackClaim Details
        /// </summary>
        private async void GetTrackClaimDetail()
        {
            try
            {
                IsBusy = true; 

                // The card id and token are appended as path segments, e.g. CardId 42 and token
                // abc give base + ViewMember + "42/abc".
                MemberDetailModel model = await restClient.GetAsync<MemberDetailModel>(AppConstants.FG_BaseURl + AppConstants.ViewMember + Settings.CardId + "/" + Settings.AuthToken, false);
                if (model != null)
                {
                    // A null or empty Member list leaves lstMember unchanged, so the view keeps
                    // its previous list, which is null on the first load.
                    if (model.Member != null && model.Member.Count > 0)
                    {
                        lstMember = model.Member;
                    }                  
                }

                RaisePropertyChanged("lstMember");
            }
            catch (Exception ex)
            {
                await Toast.Make("Please try again.", ToastDuration.Short, 14).Show();
              
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Tap Command Clicked Event
        /// </summary>
        /// <param name="objMember"></param>
        /// <returns></returns>
        private async Task TapCommandClickedEvent(Member objMember)
        {

            try
            {

                if (objMember != null)
                {
                 
                    // Both shared values are set before NavigateAsync so the options page can read
                    // them as soon as it loads; the member also travels as the objMember
                    // parameter.
                    Settings.MemberName = objMember.Name;
                    Utils.MemberDetails = objMember;
                    NavigationParameters param = new NavigationParameters
                    {
                        {"objMember", objMember }
                    };
                    await NavigationService.NavigateAsync("TrackClaimOptionsPage",param);
                }
            }
            catch(Exception ex)
            {

              
            }
        }

        #endregion
    }
}
