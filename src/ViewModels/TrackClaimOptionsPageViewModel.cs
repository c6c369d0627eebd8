/*
 * Offers two claim types, Reimbursement ("R") and Cashless ("C"), for the member held in
 * Utils.MemberDetails. Tapping one resets the shared Utils.IsVisited and Utils.ClaimNo and stores
 * the chosen id in Utils.ClaimType. It then fetches the member's claims of that type and opens
 * TrackClaimCardStatusDetail with the list. The downstream pages read those Utils values to pick
 * their title and to decide whether a visit loads data.
 */
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.ViewModels;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;


namespace JalsaVan.ViewModels
{
    [SuppressMessage("Minor Code Smell", "S1125:Boolean literals should not be redundant", Justification = "<Pending>")]
    public class TrackClaimOptionsPageViewModel : ViewModelBase
    {
        #region PropertyString
        private Member _objMember;
        private List<TrackClaimOptionsModel> _lstTrackClaimOptionsModel;
        private List<TrackClaimCardDetailResponse> _lstTrackClaimCardDetailResponse;
        #endregion
        #region .ctor
        public DelegateCommand<TrackClaimOptionsModel> TapCommand { set; get; }

        public TrackClaimOptionsPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            TapCommand = new DelegateCommand<TrackClaimOptionsModel>(async item => await TapCommandClickedEvent(item));

            // The options are built only if member details exist when the view model is
            // constructed. Otherwise the list stays null and the page shows no options.
            if (Utils.MemberDetails != null)
            {
                FillCaimOptions();
            }
        }
        #endregion ctor

        #region
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters != null)
            {
                // Clearing IsVisited for a member with a card number makes the status page take a
                // fresh list on its next first visit.
                objMember = (Member)parameters["objMember"];
                if (objMember != null && !string.IsNullOrWhiteSpace(objMember.CardNo))
                {
                    Utils.IsVisited = false;
                }
                // Clearing ClaimNo steers the status page into its list branch instead of its
                // single-claim branch.
                Utils.ClaimNo = "";
            }
        }

        public Member objMember { get { return _objMember; } set { SetProperty(ref _objMember, value); } }
        public List<TrackClaimOptionsModel> lstTrackClaimOptionsModel { get { return _lstTrackClaimOptionsModel; } set { SetProperty(ref _lstTrackClaimOptionsModel, value); } }
        public List<TrackClaimCardDetailResponse> lstTrackClaimCardDetailResponse { get { return _lstTrackClaimCardDetailResponse; } set { SetProperty(ref _lstTrackClaimCardDetailResponse, value); } }
        #endregion
        #region
        /// <summary>
        /// Appends the two fixed options to the list, creating it if needed. ClaimOptionsValue is
        /// the text later placed in the request URL.
        /// </summary>
        private void FillCaimOptions()
        {
            if (lstTrackClaimOptionsModel == null)
            {
                lstTrackClaimOptionsModel = new List<TrackClaimOptionsModel>();
            }
            lstTrackClaimOptionsModel.Add(new TrackClaimOptionsModel { ClaimOptionsID = "R", ClaimOptionsValue = "Reimbursement", objMember = Utils.MemberDetails });
            lstTrackClaimOptionsModel.Add(new TrackClaimOptionsModel { ClaimOptionsID = "C", ClaimOptionsValue = "Cashless", objMember = Utils.MemberDetails });
        }
        private async Task TapCommandClickedEvent(TrackClaimOptionsModel objTrackClaimOptionsModel)
        {
            try
            {
                // The same resets as OnNavigatedTo are repeated for every tap, so each selection
                // starts a fresh status-page visit.
                Utils.IsVisited = false;
                Utils.ClaimNo = "";
                if (objTrackClaimOptionsModel != null && objTrackClaimOptionsModel.objMember != null && !string.IsNullOrWhiteSpace(objTrackClaimOptionsModel.objMember.CardNo))
                {
                    // Only this id ("R" or "C") is kept in Utils. Both downstream pages treat "C"
                    // as cashless and anything else as reimbursement.
                    Utils.ClaimType = objTrackClaimOptionsModel.ClaimOptionsID;
                    if (await FillPatientDetail(objTrackClaimOptionsModel) && lstTrackClaimCardDetailResponse != null && lstTrackClaimCardDetailResponse.Count > 0)
                    {
                        NavigationParameters param = new NavigationParameters
                        {
                            { "lstTrackClaimCardDetailResponse", lstTrackClaimCardDetailResponse.ToList() },


                        };
                        await NavigationService.NavigateAsync("TrackClaimCardStatusDetail", param);

                    }
                    else
                    {
                        await dialogService.DisplayAlertAsync("Alert!", "No Record Found.", "Ok");
                    }
                }
                else
                {
                    // This alert covers a null option, a missing member or a blank card number. A
                    // failed or empty fetch gets "No Record Found" instead.
                    await dialogService.DisplayAlertAsync("Alert!", "Data not Available.", "Ok");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        #endregion
        #region
        /// <summary>
        /// Requests base + TackClaimPatientDetail + CardNo/ClaimOptionsValue/CardId/AuthToken. For
        /// example, the Reimbursement option sends ".../&lt;card&gt;/Reimbursement/...". The result
        /// is true only when the returned list is non-empty.
        /// </summary>
        private async Task<bool> FillPatientDetail(TrackClaimOptionsModel objTrackClaimOptionsModel)
        {
            bool result = false;
            try
            {
                IsBusy = true;
                // The empty list is replaced by the request result. A null response leaves the
                // property null, which the caller checks again.
                if (lstTrackClaimCardDetailResponse == null)
                {
                    lstTrackClaimCardDetailResponse = new List<TrackClaimCardDetailResponse>();
                }
                // Ids other than "R" and "C" skip the request, return false, and keep any previous
                // list.
                if (objTrackClaimOptionsModel.ClaimOptionsID == "R" || objTrackClaimOptionsModel.ClaimOptionsID == "C")
                {
                    lstTrackClaimCardDetailResponse = await restClient.GetAsync<List<TrackClaimCardDetailResponse>>(AppConstants.FG_BaseURl + AppConstants.TackClaimPatientDetail +
                        objTrackClaimOptionsModel.objMember.CardNo + "/" + objTrackClaimOptionsModel.ClaimOptionsValue +
                        "/" + Settings.CardId + "/" + Settings.AuthToken, false);
                    if (lstTrackClaimCardDetailResponse != null && lstTrackClaimCardDetailResponse.Count > 0)
                    {
                        result = true;
                    }
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            // IsBusy is reset outside the try block, so it is also cleared after an exception.
            IsBusy = false;
            return result;
        }
        #endregion
    }
}
