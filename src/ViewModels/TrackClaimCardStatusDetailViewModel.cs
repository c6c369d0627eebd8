/*
 * Lists a member's claims of one type and, when a row is tapped, fetches that claim's detail rows
 * and opens the details page. It can also load a single claim straight from Utils.ClaimNo.
 * Utils.IsVisited decides what a repeat visit does. The first arrival loads data, while a return
 * keeps the existing list or, in the single-claim case, goes back to root. FillClaimStatusDetail
 * stores the fetched rows in Utils.lstTrackClaimCardResponseDetail, which the details page reads.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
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
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    [SuppressMessage("Minor Code Smell", "S1125:Boolean literals should not be redundant", Justification = "<Pending>")]
    public class TrackClaimCardStatusDetailViewModel : ViewModelBase
    {
        #region PropertyString

        string _PageTitle;
        public string PageTitle
        {
            get { return _PageTitle; }
            set { SetProperty(ref _PageTitle, value); }
        }

        private List<TrackClaimCardDetailResponse> _lstTrackClaimCardDetailResponse;
        private List<TrackClaimCardResponseDetail> _lstTrackClaimCardResponseDetail;

        #endregion

        #region .ctor
        public DelegateCommand<TrackClaimCardDetailResponse> TabClaimCommand { set; get; }
        public DelegateCommand<TrackClaimCardDetailResponse> TabClaimStausCommand { set; get; }
        public TrackClaimCardStatusDetailViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            // Both commands wrap Task-returning handlers in async lambdas, and each handler
            // catches its own exceptions.
            TabClaimCommand = new DelegateCommand<TrackClaimCardDetailResponse>(async item => await TapCommandClickedEvent(item));
            TabClaimStausCommand = new DelegateCommand<TrackClaimCardDetailResponse>(async item => await TapClaimStatusCommandEvent(item));
        }
        #endregion ctor

        #region

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (!string.IsNullOrEmpty(Utils.ClaimType) && Utils.ClaimType.Equals("C"))
            {
                PageTitle = "Cashless Claim";
            }
            else
            {
                PageTitle = "Reimbursement Claim";
            }
            // A non-empty Utils.ClaimNo means the page was opened for one specific claim, which is
            // loaded as "Reimbursement" rather than picked from a list.
            if (!string.IsNullOrEmpty(Utils.ClaimNo))
            {
                // FillClaimStatusDetail sets IsVisited to true. So when the user comes back from
                // the details page, the else branch clears ClaimNo and returns to root instead of
                // loading the claim again.
                if (!Utils.IsVisited)
                {
                    // getDetails is started without being awaited. The toast and the
                    // IsDefaultClaimFormUploaded flag are set while it runs, and the details page
                    // later reads that flag to trigger the default claim-form upload.
                    getDetails(Utils.ClaimNo, "Reimbursement");
                    var toast = Toast.Make("Please Upload Document First.", ToastDuration.Short, 14);
                    toast.Show();
                    Utils.IsDefaultClaimFormUploaded = true;
                }
                else
                {
                    Utils.ClaimNo = string.Empty;
                    NavigationService.GoBackToRootAsync();
                }
            }
            else
            {
                // The list is taken from the navigation parameter only on the first arrival. A
                // return from the details page finds IsVisited true and keeps the list already
                // shown.
                if (!Utils.IsVisited)
                {
                    Utils.IsVisited = true;
                    lstTrackClaimCardDetailResponse = (List<TrackClaimCardDetailResponse>)parameters["lstTrackClaimCardDetailResponse"];
                }
            }
        }

        public List<TrackClaimCardDetailResponse> lstTrackClaimCardDetailResponse { get { return _lstTrackClaimCardDetailResponse; } set { SetProperty(ref _lstTrackClaimCardDetailResponse, value); } }
        public List<TrackClaimCardResponseDetail> lstTrackClaimCardResponseDetail { get { return _lstTrackClaimCardResponseDetail; } set { SetProperty(ref _lstTrackClaimCardResponseDetail, value); } }

        /// <summary>
        /// Stores the tapped row's verification flag and claim number in Utils for later pages,
        /// then loads its details using the row's own claim type. A null row or a blank claim
        /// number does nothing.
        /// </summary>
        private async Task TapCommandClickedEvent(TrackClaimCardDetailResponse objTrackClaimCardDetailResponse)
        {
            try
            {
                if (objTrackClaimCardDetailResponse != null && !string.IsNullOrWhiteSpace(objTrackClaimCardDetailResponse.claimNo))
                {
                    Utils.isVerified = objTrackClaimCardDetailResponse.isVerified;
                    Utils.TrackClaimNo = objTrackClaimCardDetailResponse.claimNo;
                    await getDetails(objTrackClaimCardDetailResponse.claimNo, objTrackClaimCardDetailResponse.ClaimType);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        /// <summary>
        /// Does not fetch anything here. It only records the claim number in Utils.TrackClaimNo for
        /// ClaimHistoryPage, which it then opens.
        /// </summary>
        private async Task TapClaimStatusCommandEvent(TrackClaimCardDetailResponse objTrackClaimCardDetailResponse)
        {
            try
            {
                if (objTrackClaimCardDetailResponse != null && !string.IsNullOrWhiteSpace(objTrackClaimCardDetailResponse.claimNo))
                {
                    Utils.TrackClaimNo = objTrackClaimCardDetailResponse.claimNo;
                    await NavigationService.NavigateAsync("ClaimHistoryPage");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        #endregion

        /// <summary>
        /// Navigates only when the fetch succeeded and returned at least one row. Otherwise,
        /// including after a swallowed request exception, it shows the "No Record Found" alert.
        /// </summary>
        private async Task getDetails(string ClaimNO, string cliamType)
        {
            if (await FillClaimStatusDetail(ClaimNO, cliamType)
                    && lstTrackClaimCardResponseDetail != null && lstTrackClaimCardResponseDetail.Count > 0)
            {
                NavigationParameters param = new NavigationParameters
                        {
                            { "lstTrackClaimCardResponseDetail", lstTrackClaimCardResponseDetail },
                        };
                await NavigationService.NavigateAsync("TrackClaimCardDetailsPage", param);

            }
            else
            {
                await dialogService.DisplayAlertAsync("Alert!", "No Record Found.", "Ok");
            }

        }
        /// <summary>
        /// Requests base + TackClaimCardNoSelectMemb + claimNo/ClaimType/Mobile/CardId/AuthToken.
        /// Returns true only for a non-empty list, which it also copies to Utils.
        /// </summary>
        private async Task<bool> FillClaimStatusDetail(string claimNo, string ClaimType)
        {
            bool result = false;
            try
            {
                // IsVisited is set before the request, so even a failed fetch counts as a visit
                // for OnNavigatedTo.
                Utils.IsVisited = true;
                IsBusy = true;
                var claimDetails = await restClient.GetAsync<List<TrackClaimCardResponseDetail>>(AppConstants.FG_BaseURl + AppConstants.TackClaimCardNoSelectMemb + claimNo + "/" + ClaimType + "/Mobile/" + Settings.CardId + "/" + Settings.AuthToken, false);
                if (claimDetails != null && claimDetails.Count > 0)
                {
                    lstTrackClaimCardResponseDetail = claimDetails;
                    Utils.lstTrackClaimCardResponseDetail = lstTrackClaimCardResponseDetail;
                    result = true;
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            // IsBusy is cleared after the try block, so it is reset whether the request succeeded
            // or threw.
            IsBusy = false;
            return result;
        }

    }
}
