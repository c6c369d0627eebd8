/*
 * Shows the details of one tracked claim, taken from the shared
 * Utils.lstTrackClaimCardResponseDetail list that the status-detail view model fills before it
 * navigates here. OnNavigatedTo copies fields of the first entry into private state and into
 * Settings, sets the page title and the pre/post flag, and can call the claim-form-upload endpoint
 * once. Each tab command checks Status before acting. The claim letter and claim form are refused
 * for a deficient claim, while file upload and billing also need an allowed status and an amount
 * within Utils.limitAmount. The claim-form path encrypts the query string, posts it through
 * SaveURL and then opens it in the system launcher.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.ViewModels;
using Microsoft.Maui.Platform;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace JalsaVan.ViewModels
{
    [SuppressMessage("Major Code Smell", "S1116:Empty statements should be removed", Justification = "<Pending>")]
    [SuppressMessage("Performance", "HAA0401:Possible allocation of reference type enumerator", Justification = "<Pending>")]
    public class TrackClaimCardDetailsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the detail rows shown by the page. OnNavigatedTo sets it from Utils, and only its
        /// first row supplies the claim-level fields below.
        /// </summary>
        private List<TrackClaimCardResponseDetail> _lstTrackClaimCardResponseDetail;

        public DelegateCommand TabDownloadCommand { set; get; }
        public DelegateCommand TabDownloadCliamFormCommand { set; get; }
        public DelegateCommand TabFileUploadCommand { set; get; }
        public DelegateCommand AddPrePostCalimCommand { set; get; }

        public DelegateCommand TabBillingCommand { set; get; }
        /// <summary>
        /// Button caption for the billing tab. It starts as AppStrings.POCEED_BILLING and nothing
        /// in this class changes it.
        /// </summary>
        string _txtBilling = AppStrings.POCEED_BILLING;
        public string txtBilling { get { return _txtBilling; } set { SetProperty(ref _txtBilling, value); } }

        string _CardNo;
        public String CardNo { get { return _CardNo; } set { SetProperty(ref _CardNo, value); } }
        string _MemberName;
        public String MemberName { get { return _MemberName; } set { SetProperty(ref _MemberName, value); } }
        bool _isClaimProcess;
        public bool isClaimProcess { get { return _isClaimProcess; } set { SetProperty(ref _isClaimProcess, value); } }
        string _PageTitle;
        public string PageTitle { get { return _PageTitle; } set { SetProperty(ref _PageTitle, value); } }

        public List<TrackClaimCardResponseDetail> lstTrackClaimCardResponseDetail { get { return _lstTrackClaimCardResponseDetail; } set { SetProperty(ref _lstTrackClaimCardResponseDetail, value); } }
        /// <summary>
        /// Status of the first detail row. Every tab handler compares it with AppStrings status
        /// constants to decide whether to act or to show the PERMISSION toast.
        /// </summary>
        string Status;
        string DownloadCardURL;
        string LetterURL;
        string ProductCode;
        string ClaimForm;
        /// <summary>
        /// Nullable claim amount. Upload and billing compare it with Utils.limitAmount, and a null
        /// amount fails that comparison.
        /// </summary>
        double? ClaimAmount;
        IEventTracker GoogleAnalyticsTracker;
        bool _isPrePost;
        public bool isPrePost { get { return _isPrePost; } set { SetProperty(ref _isPrePost, value); } }
        public TrackClaimCardDetailsPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            MemberName = Settings.MemberName;
            TabDownloadCommand = new DelegateCommand(() => { TabClaimLetterDownloadClicked(); });
            TabDownloadCliamFormCommand = new DelegateCommand(TabClaimFormClicked);
            TabFileUploadCommand = new DelegateCommand(TabFileUploadClicked);
            TabBillingCommand = new DelegateCommand(TabBillingClicked);
            AddPrePostCalimCommand = new DelegateCommand(() => { OnAddPrePostCalimCommand(); });
            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();
        }
        /// <summary>
        /// Reads the shared Utils list rather than the navigation parameter; an empty list leaves
        /// Status null, which offers no pre/post claim.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            lstTrackClaimCardResponseDetail = Utils.lstTrackClaimCardResponseDetail;
            // String concatenation treats null as empty, so a row with CardNo "12345" shows
            // "(12345)", and an empty list or a null card number shows "()".
            CardNo = "(" + (Utils.lstTrackClaimCardResponseDetail.Select(x => x.CardNo).FirstOrDefault()) + ")";

            LetterURL = Utils.lstTrackClaimCardResponseDetail.Select(x => x.LetterURL).FirstOrDefault();

            // Settings.ClaimInfoId and Settings.DCNNumber set here are read later by the
            // claim-form URL and by the default upload call.
            Settings.ClaimInfoId = Utils.lstTrackClaimCardResponseDetail.Select(x => x.intClaimInfoId).FirstOrDefault();

            ProductCode = Utils.lstTrackClaimCardResponseDetail.Select(x => x.productCode).FirstOrDefault();
            ClaimAmount = Utils.lstTrackClaimCardResponseDetail.Select(x => x.Amount).FirstOrDefault();
            if (ProductCode != null)
            {
                // LobCode keeps the first two characters of the product code, so "AB1234" gives
                // "AB".
                Settings.LobCode = ProductCode.Substring(0, 2);
            }
            Settings.DCNNumber = Utils.lstTrackClaimCardResponseDetail.Select(x => x.DCNNo).FirstOrDefault();

            Status = Utils.lstTrackClaimCardResponseDetail.Select(x => x.Status).FirstOrDefault();

            RaisePropertyChanged("lstTrackClaimCardDetailResponse");

            // Utils.ClaimType is set by the options page, where "C" stands for Cashless. Any other
            // value, including null or empty, is shown as reimbursement and turns claim processing
            // on.
            if (!string.IsNullOrEmpty(Utils.ClaimType) && Utils.ClaimType.Equals("C"))
            {
                isClaimProcess = false;
                PageTitle = "Cashless Claim";
            }
            else
            {
                PageTitle = "Reimbursement Claim";
                isClaimProcess = true;
            }
            // Only these five final or authorized statuses allow a pre/post claim. Any other
            // status, including null, clears the flag.
            if (Status != null && (Status.Equals("Paid") || Status.Equals("Paid By Bank") || Status.Equals("Repudiated") ||
                Status.Equals("Rejected") || Status.Equals("Authorized")))
            {
                isPrePost = true;
            }
            else
            {
                isPrePost = false;
            }
            // The status-detail view model sets this flag when it opens a claim directly from
            // Utils.ClaimNo. getDefaultClaimFormUpload clears it on success or on an exception, so
            // the call is not repeated on later visits.
            if (Utils.IsDefaultClaimFormUploaded == true)
            {
                getDefaultClaimFormUpload(Utils.lstTrackClaimCardResponseDetail.Select(x => x.PolicyType).FirstOrDefault(),
                      Utils.lstTrackClaimCardResponseDetail.Select(x => x.SchemeCode).FirstOrDefault(), ProductCode, Settings.ClaimInfoId, Settings.DCNNumber, Settings.UserID);
            }

        }
        private async void OnAddPrePostCalimCommand()
        {
            try
            {
                await NavigationService.NavigateAsync("PrePostClaimPage");
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        /// <summary>
        /// Builds the claim-form viewer URL for the current claim and hands it to SaveURL. A claim
        /// whose status is deficient gets only the PERMISSION toast.
        /// </summary>
        private void TabClaimFormClicked()
        {
            try
            {
                if (!Status.Equals(AppStrings.STATUS_DEFICIENT))
                {
                    var toast = Toast.Make("Please wait, while featching details.", ToastDuration.Short, 14);
                    toast.Show();
                    // This timestamp string is the salt for the query encryption and is also sent
                    // to the server in SaveURL, so both must use the same value.
                    string salt = DateTime.Now.ToString("yyyyMMddhhmmss");
                    DownloadCardURL = string.Empty;
                    ClaimForm = AppConstants.DOWNLOADECARD + "hbfgletter/ViewLetter.aspx?CId=" + Settings.ClaimInfoId + "&Pcode=" + ProductCode + "&Scode=0&st=" + AppConstants.CLAIM_FORM_PROCESSID + "&eType=" + Settings.Type;
                    // Keeps the part before '?' and replaces the query with its encrypted form.
                    // For example, "base?CId=7&Pcode=P1…" becomes "base?" plus
                    // EncryptAES("CId=7&Pcode=P1…", salt).
                    ClaimForm = ClaimForm.Split('?')[0] + "?" +
                       new EncryptDecryptQueryString().EncryptAES(ClaimForm.Split('?')[1], salt);
                    // SaveURL is async void and is not awaited, so this handler returns before the
                    // post and the launch happen.
                    SaveURL(ClaimForm, salt);
                }
                else
                {
                    var toast = Toast.Make(AppStrings.PERMISSION, ToastDuration.Short, 14);
                    toast.Show();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

        }
        /// <summary>
        /// Posts the encrypted URL, salt, card id and auth token to the SaveEncriptURL endpoint and
        /// ignores what comes back. The browser opens only after the post completes without
        /// throwing. If the post fails, the launch is skipped and IsBusy is cleared.
        /// </summary>
        private async void SaveURL(string URL, string salt)
        {
            try
            {
                IsBusy = true;
                SaveURLData saveURLData = new SaveURLData();
                saveURLData.CardID = Settings.CardId;
                saveURLData.token = Settings.AuthToken;
                saveURLData.Salt = salt;
                saveURLData.URL = URL;
                await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.SaveEncriptURL, saveURLData, false);
                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(ClaimForm);
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.ToString();
            }
        }
        /// <summary>
        /// Opens the upload page only for an intimated claim or one that needs more documents, and
        /// only when the amount is within the limit. For example, 5000 against a limit of 10000
        /// navigates, while a larger or null amount falls through to the PERMISSION toast.
        /// </summary>
        private async void TabFileUploadClicked()
        {
            try
            {
                if (Status.Equals(AppStrings.STATUS_Intimated) || Status.Equals(AppStrings.STATUS_ADDITIONAL_DOCUMENT_REQUIRED))
                {
                    if (ClaimAmount <= Utils.limitAmount)
                    {
                        // The upload page starts with a new, empty shared document list, so
                        // documents picked for an earlier claim are not carried over.
                        Utils.DocumentFinalList = new ObservableCollection<Document>();
                        await NavigationService.NavigateAsync("FileUploadListPage");
                        // Returning here skips the PERMISSION toast below, which is the outcome
                        // for every other path.
                        return;
                    }
                }
                var toast = Toast.Make(AppStrings.PERMISSION, ToastDuration.Short, 14);
                await toast.Show();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        /// <summary>
        /// Uses a narrower test than upload: only the intimated status with an amount within the
        /// limit shows the BILLING toast. Every other case shows PERMISSION.
        /// </summary>
        private void TabBillingClicked()
        {
            try
            {
                if (Status.Equals(AppStrings.STATUS_Intimated))
                {
                    if (ClaimAmount <= Utils.limitAmount)
                    {
                        var toast = Toast.Make(AppStrings.BILLING, ToastDuration.Short, 14);
                        toast.Show();
                        return;
                    }
                }
                var toast1 = Toast.Make(AppStrings.PERMISSION, ToastDuration.Short, 14);
                toast1.Show();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        /// <summary>
        /// Calls the claim-form-upload endpoint with the path segments policy type, scheme,
        /// product, claim info id, DCN and user id, in that order. A null or non-200 response
        /// leaves Utils.IsDefaultClaimFormUploaded true, so the next OnNavigatedTo calls it again.
        /// </summary>
        private async void getDefaultClaimFormUpload(string PolicyTypeCode, string SchemeCode, string ProductCode, string ClaimInfoId, string DCNNumber, string UserId)
        {
            try
            {
                var response = await restClient.GetAsync<CommonResponse>(AppConstants.FG_CLAIM_FORM_UPLOAD + AppConstants.Claim_ClaimFormUpload + '/' + PolicyTypeCode + '/' + SchemeCode + '/' + ProductCode + '/' + ClaimInfoId + '/' + DCNNumber + '/' + UserId, false);
                if (response != null && response.Code == 200)
                {

                    Utils.IsDefaultClaimFormUploaded = false;
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
                Utils.IsDefaultClaimFormUploaded = false;
            }
        }
        /// <summary>
        /// Opens the claim letter URL from the first detail row without awaiting the launch. A
        /// missing or empty URL shows a "not available" toast, and a deficient status shows
        /// PERMISSION instead.
        /// </summary>
        private void TabClaimLetterDownloadClicked()
        {
            try
            {
                if (!Status.Equals(AppStrings.STATUS_DEFICIENT))
                {
                    DownloadCardURL = string.Empty;
                    DownloadCardURL = LetterURL;
                    if (!string.IsNullOrEmpty(DownloadCardURL))
                    {
                        Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(DownloadCardURL);
                    }
                    else
                    {
                        var toast = Toast.Make("Sorry ! Claim Letter is not available.", ToastDuration.Short, 14);
                        toast.Show();
                    }
                }
                else
                {
                    var toast = Toast.Make(AppStrings.PERMISSION, ToastDuration.Short, 14);
                    toast.Show();
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
    }
}
