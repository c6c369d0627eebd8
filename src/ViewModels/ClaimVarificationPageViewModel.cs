/*
 * Verifies a claimant's mobile number with a one-time code before claim tracking opens. Each
 * assignment to MobileNumber runs a ten-digit check that sets an error text and a flag. Send posts
 * the number to the send-OTP endpoint, keeps the code returned in the response Message, and starts
 * a 60-second countdown that blocks sending until it ends, after which ResendTab can post again.
 * Save compares the typed code with the kept one, updates the shared Utils claim state, navigates
 * to the claim detail page and then posts a verification log with the number and the chosen
 * relation. IsBusy and IsEnabled are lowered around each call and restored afterwards.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    public class ClaimVarificationPageViewModel : ViewModelBase
    {
        private IEventTracker GoogleAnalyticsTracker;

        /// <summary>
        /// Starts as the empty-number message so error text exists before the user types; the
        /// MobileNumber setter overwrites it on each change.
        /// </summary>
        private string _Mobileerror = "Mobile no is required.";
        /// <summary>
        /// Inverted sense: true means the number is missing or not exactly ten digits, and IsValid
        /// returns its negation. It starts false, so an untouched field counts as valid until the
        /// setter runs.
        /// </summary>
        private bool _IsMobileNumberFieldIsValid = false;
        private string _MobileNumber;

        private List<Member> relationList;
        /// <summary>
        /// CId of the selected relation; the claim log sends it as a string, which is empty text
        /// while it is null.
        /// </summary>
        private int? relationValue;
        private string relationName;
        private int relationSelectedIndex;

        private string _MobileOTP;
        private bool _MobileVerified = false;
        private bool _isresend = false;
        /// <summary>
        /// Code kept from the last successful send, taken from the response Message and set to
        /// empty when the server reports failure; Save compares MobileOTP against it.
        /// </summary>
        private string sMobileOTP;

        private bool _IsEnabledSend = true;
        private string _otpcolor = "#cb191d";
        private string _countter = "60 second.";
        /// <summary>
        /// Remaining countdown time; the starttime setter switches resend and send state whenever
        /// it is positive or not.
        /// </summary>
        private TimeSpan _starttime;
        /// <summary>
        /// Generation number of the running countdown; each StartTimerCount increments it so
        /// callbacks from an older timer can tell they are stale.
        /// </summary>
        private int _countdownRun;

        private Member _RelationSelectedItem = null;
        /// <summary>
        /// Read once at construction and read again at the start of each save, so the check uses
        /// the connection state at that moment.
        /// </summary>
        NetworkAccess accessType = Connectivity.Current.NetworkAccess;

        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand SendCommand { get; set; }
        /// <summary>
        /// Takes a command parameter that must parse as an int; only the value 1 triggers a send.
        /// </summary>
        public DelegateCommand<object> ResendTab { get; set; }

        public bool IsMobileNumberFieldIsValid
        {
            get
            {
                return _IsMobileNumberFieldIsValid;
            }
            set { SetProperty(ref _IsMobileNumberFieldIsValid, value, nameof(IsMobileNumberFieldIsValid)); }
        }

        public string Mobileerror
        {
            get { return _Mobileerror; }
            set { SetProperty(ref _Mobileerror, value, nameof(Mobileerror)); }
        }
        public string MobileNumber
        {
            get
            {
                return _MobileNumber;
            }
            set
            {
                SetProperty(ref _MobileNumber, value, nameof(MobileNumber));
                // Validation runs on every assignment. Whitespace-only counts as missing; anything
                // else must be exactly ten digits, checked on the untrimmed value, so "0123456789"
                // passes, "01234" gets the invalid message, and a ten-digit number with a leading
                // space also fails.
                if (_MobileNumber != null && _MobileNumber.Trim().Length > 0)
                {
                    if (Regex.IsMatch(_MobileNumber, "^\\d{10}$"))
                    {
                        // Only the flag is cleared; Mobileerror keeps whatever text it last held.
                        IsMobileNumberFieldIsValid = false;
                    }
                    else
                    {
                        Mobileerror = "Invalid Mobile Number.";
                        IsMobileNumberFieldIsValid = true;
                    }
                }
                else
                {
                    Mobileerror = "Mobile no is required.";
                    IsMobileNumberFieldIsValid = true;
                }
            }
        }

        public List<Member> RelationList
        {
            get
            {
                return relationList;
            }
            set
            {
                SetProperty(ref relationList, value, nameof(RelationList));
            }
        }
        public int? RelationValue
        {
            set
            {
                SetProperty(ref relationValue, value, nameof(RelationValue));
            }
            get => relationValue;
        }
        public string RelationName
        {
            set
            {
                SetProperty(ref relationName, value, nameof(RelationName));
            }
            get => relationName;
        }
        public int RelationSelectedIndex
        {
            set
            {
                SetProperty(ref relationSelectedIndex, value, nameof(RelationSelectedIndex));
                // Copies the item, its Name and its CId into the other relation properties so all
                // four stay in step. The index goes straight into RelationList, so it must lie in
                // 0..Count-1; -1 or an index past the end throws.
                RelationSelectedItem = RelationList[relationSelectedIndex];
                RelationName = RelationList[relationSelectedIndex].Name;
                RelationValue = RelationList[relationSelectedIndex].CId;
            }
            get => relationSelectedIndex;
        }

        public string MobileOTP
        {
            get
            {
                return _MobileOTP;
            }
            set
            {
                SetProperty(ref _MobileOTP, value, nameof(MobileOTP));
            }
        }

        public bool MobileVerified
        {
            get
            {
                return _MobileVerified;
            }
            set { SetProperty(ref _MobileVerified, value, nameof(MobileVerified)); }
        }

        public bool Isresend
        {
            get
            {
                return _isresend;
            }
            set { SetProperty(ref _isresend, value, nameof(Isresend)); }
        }

        public bool IsEnabledSend
        {
            get
            {
                return _IsEnabledSend;
            }
            set
            {
                SetProperty(ref _IsEnabledSend, value, nameof(IsEnabledSend));
            }
        }

        public string otpcolor
        {
            get { return _otpcolor; }
            set { SetProperty(ref _otpcolor, value, nameof(otpcolor)); }
        }

        /// <summary>
        /// Countdown text, rewritten on each tick as the remaining whole seconds plus " second",
        /// e.g. "59 second".
        /// </summary>
        public string countter
        {
            get { return _countter; }
            set { SetProperty(ref _countter, value, nameof(countter)); }
        }

        public TimeSpan starttime
        {
            get
            {
                return _starttime;
            }
            set
            {
                SetProperty(ref _starttime, value, nameof(starttime));
                // Any positive remaining time hides resend, disables send and sets the countdown
                // color; zero or less reverses all three. StartTimerCount assigns through this
                // property, so the UI state follows every tick.
                if (_starttime.TotalSeconds > 0)
                {
                    Isresend = false;
                    otpcolor = "#cb191d";
                    IsEnabledSend = false;
                }
                else
                {
                    Isresend = true;
                    IsEnabledSend = true;
                    otpcolor = "#008000";
                }
            }
        }

        public Member RelationSelectedItem
        {
            set
            {
                SetProperty(ref _RelationSelectedItem, value, nameof(RelationSelectedItem));
            }
            get => _RelationSelectedItem;
        }

        public ClaimVarificationPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            relationList = new List<Member>();

            // SaveCommand's can-execute check reads IsEnabled, and SendCommand's reads
            // IsEnabledSend, which the countdown sets to false while it runs.
            SaveCommand = new DelegateCommand(async () => await OnSaveCommand(), () => IsEnabled);
            SendCommand = new DelegateCommand(async () => await OnSendCommand(), () => IsEnabledSend);
            ResendTab = new DelegateCommand<object>((item) => OnResendOTPCommand(item));
            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();

            // Fixed relation choices; OnNavigatedTo selects the one named Self, which sits at
            // index 0 here.
            relationList.Add(new Member { CId = 1, Name = "Self" });
            relationList.Add(new Member { CId = 2, Name = "Broker/Agent" });
            relationList.Add(new Member { CId = 3, Name = "Corporate HR" });
            
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if(relationList.Count > 0)
            {
                // Looks the entry up by name; the RelationSelectedIndex setter needs a real index,
                // and IndexOf gives -1 when no entry matches.
                RelationSelectedIndex = relationList.IndexOf(relationList.FirstOrDefault(x => x.Name == "Self"));
            }
            
        }
        private async void OnResendOTPCommand(object item)
        {
            try
            {
                // A null parameter or one that isn't an integer throws here and lands in the
                // catch, which shows "Please try again."
                int counter = int.Parse(item.ToString());
                if (counter == 1)
                {
                    // Unlike Send, resend checks only that the number is non-empty, not the
                    // ten-digit rule, and leaves MobileVerified unchanged.
                    if (!String.IsNullOrEmpty(MobileNumber))
                    {
                        IsBusy = true;
                        IsEnabled = false;
                        // Built the same way as in OnSendCommand, with an empty EmailID and
                        // UpdateCategory "0".
                        UpdateEmailMobileNo objRequest = new UpdateEmailMobileNo();
                        objRequest.ClientCode = Settings.CardId;
                        objRequest.token = Settings.AuthToken;
                        objRequest.EmailID = "";
                        objRequest.MobileNo = MobileNumber;
                        objRequest.UpdateCategory = Convert.ToString(0);

                        var response = await restClient.PostAsync<Common>(Constants.AppConstants.FG_BaseURl + AppConstants.SendOTP, objRequest);
                        if (response != null)
                        {
                            if (response.Status.Equals(AppStrings.MessageSUCCESS))
                            {
                                await Toast.Make("OTP has been sent successfully.", ToastDuration.Short).Show();
                                // The server's Message carries the code that Save later compares
                                // against.
                                sMobileOTP = response.Message;
                                StartTimerCount();
                            }
                            else
                            {
                                await Toast.Make(response.Message, ToastDuration.Short).Show();
                                sMobileOTP = "";
                            }
                        }
                        // Reached after any response, including null, in which case no toast is
                        // shown.
                        IsBusy = false;
                        IsEnabled = true;
                    }
                    else
                    {
                        await Toast.Make("Please Enter Mobile No", ToastDuration.Short).Show();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                IsBusy = false;
                IsEnabled = true;
                await Toast.Make("Please try again.", ToastDuration.Short).Show();
            }
        }

        private async Task OnSendCommand()
        {
            try
            {
                IsBusy = true;
                IsEnabled = false;

                // IsValid reflects the last MobileNumber assignment, so a malformed number is
                // rejected here before any request is made.
                if (!String.IsNullOrEmpty(MobileNumber) && IsValid())
                {
                    UpdateEmailMobileNo objRequest = new UpdateEmailMobileNo();
                    objRequest.ClientCode = Settings.CardId;
                    objRequest.token = Settings.AuthToken;
                    objRequest.EmailID = "";
                    objRequest.MobileNo = MobileNumber;
                    objRequest.UpdateCategory = Convert.ToString(0);

                    var response = await restClient.PostAsync<Common>(Constants.AppConstants.FG_BaseURl + AppConstants.SendOTP, objRequest);
                    if (response != null)
                    {
                        if (response.Status.Equals(AppStrings.MessageSUCCESS))
                        {
                            await Toast.Make("OTP has been sent successfully.", ToastDuration.Short).Show();
                            sMobileOTP = response.Message;
                            // MobileVerified records only that a code was sent, not that it was
                            // typed correctly.
                            MobileVerified = true;
                            StartTimerCount();
                        }
                        else
                        {
                            await Toast.Make(response.Message, ToastDuration.Short).Show();
                            sMobileOTP = "";
                            MobileVerified = false;
                        }
                    }
                }
                else
                {
                    await Toast.Make("Please Enter vaild Mobile No", ToastDuration.Short).Show();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                await Toast.Make("Please try again.", ToastDuration.Short).Show();
            }
            finally
            {
                // Runs on every path, including the invalid-number toast and exceptions, so the
                // page never stays busy.
                IsBusy = false; IsEnabled = true;
            }
        }

        /// <summary>
        /// Posts the verification log with mode "A". A pending TrackClaimNo takes priority and is
        /// copied into Utils.ClaimNo; otherwise Utils.ClaimNo is sent. A server failure shows the
        /// server's message, exceptions are swallowed, and nothing about the outcome reaches the
        /// caller.
        /// </summary>
        private async Task SaveClaimLog()
        {
            try
            {
                if (!String.IsNullOrEmpty(MobileNumber))
                {

                    ClaimLogData objRequest = new ClaimLogData();
                    objRequest.CardID = Settings.CardId;
                    objRequest.token = Settings.AuthToken;
                    objRequest.strMode = "A";
                    // When called from OnSaveCommand, TrackClaimNo has already been moved into
                    // ClaimNo and cleared, so the else branch sends that same number.
                    if (!string.IsNullOrEmpty(Utils.TrackClaimNo))
                    {
                        Utils.ClaimNo = Utils.TrackClaimNo;
                        objRequest.ClaimNo = Utils.TrackClaimNo;
                    }
                    else
                    {
                        objRequest.ClaimNo = Utils.ClaimNo;
                    }
                    objRequest.MobileNo = MobileNumber;
                    objRequest.RelationwithPatient = RelationValue.ToString();

                    var response = await restClient.PostAsync<Common>(Constants.AppConstants.FG_BaseURl + AppConstants.SaveClaimVerifiedLog, objRequest);
                    if (response != null)
                    {
                        if (!response.Status.Equals(AppStrings.MessageSUCCESS))
                        {
                            await Toast.Make(response.Message, ToastDuration.Short).Show();
                            return;
                        }
                    }
                }
                else
                {
                    await Toast.Make("Please Enter valid Mobile No", ToastDuration.Short).Show();
                    return;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Returns true exactly when IsMobileNumberFieldIsValid is false, that is, when the last
        /// assigned number was ten digits.
        /// </summary>
        private bool IsValid()
        {
            bool IsValid = true;
            if (IsMobileNumberFieldIsValid == true) IsValid = false;

            else IsValid = true;

            return IsValid;
        }
        private void StartTimerCount()
        {
            // The property, not the field, so its setter hides the resend link until the count
            // reaches 0 second. One countdown at a time: a new one restarts at 60 and the earlier
            // timer stops at its next tick.
            int run = ++_countdownRun;
            starttime = TimeSpan.FromSeconds(60);
            countter = starttime.TotalSeconds + " second";
            // Dispatcher.StartTimer repeats the callback every second while it returns true.
            // Trace: 60, then 59 after the first tick, down to 0 on the sixtieth tick, which
            // returns false and, through the starttime setter, turns send and resend back on.
            Application.Current.Dispatcher.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (run != _countdownRun) return false;
                starttime = starttime.Subtract(TimeSpan.FromSeconds(1));
                countter = starttime.TotalSeconds + " second";
                return starttime.TotalSeconds > 0;
            });
        }
        private async Task OnSaveCommand()
        {
            try
            {
                IsBusy = true;
                IsEnabled = false;
                // Refreshed here so a connection lost after the page opened is caught before any
                // work.
                accessType = Connectivity.Current.NetworkAccess;
                if (accessType == NetworkAccess.Internet)
                {
                    if (!string.IsNullOrEmpty(MobileOTP))
                    {
                        // Exact, case-sensitive comparison of the typed code with the kept one; if
                        // no send succeeded, sMobileOTP is null or empty and no non-empty input
                        // matches.
                        if (MobileOTP.Equals(sMobileOTP))
                        {
                            if (!string.IsNullOrEmpty(Utils.TrackClaimNo))
                            {
                                Utils.ClaimNo = Utils.TrackClaimNo;
                            }
                            // Updates the shared Utils claim state: the claim number moves from
                            // TrackClaimNo into ClaimNo, and TrackClaimNo is then cleared.
                            Utils.IsVisited = false;
                            Utils.isVerified = true;
                            Utils.TrackClaimNo = string.Empty;

                            await Toast.Make(AppStrings.PLEASE_UPLOAD_DOCUMENT_FIRST, ToastDuration.Short).Show();
                            // Navigation comes before the log is saved; SaveClaimLog runs after
                            // NavigateAsync completes and reports problems only by toast.
                            await NavigationService.NavigateAsync("TrackClaimCardStatusDetail");

                            await SaveClaimLog();
                        }
                        else
                        {
                            await Toast.Make("OTP not match.", ToastDuration.Short).Show();
                        }
                    }
                    else
                    {
                        await Toast.Make("OTP required.", ToastDuration.Short).Show();
                    }
                }
                else
                {
                    await Toast.Make(AppStrings.NO_INTERNET_CONNECTION, ToastDuration.Short).Show();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            finally
            {
                IsBusy = false; IsEnabled = true;
            }
        }
    }
}
