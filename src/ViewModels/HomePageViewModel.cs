/*
 * Drives the home page. A tapped tile's number picks a destination page or action, and separate
 * commands log out, switch account or open notifications. Construction subscribes to AutoLogout,
 * starts an app version check and decides whether benefits are shown. Each navigation to the page
 * then fires four unawaited async void requests: token check, first-time password, scheduled
 * downtime and notification count. These finish in whatever order the server answers, and two of
 * them can push popups. Shared state lives in Settings and in the static CommonUtilit.Utils
 * fields, which this class both reads and resets.
 */
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Prism.AppModel;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using RGPopup.Maui.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;


namespace JalsaVan.ViewModels
{
    public class HomePageViewModel : ViewModelBase, IApplicationLifecycleAware
    {
        string Tag;
        private IEventTracker GoogleAnalyticsTracker;
        public DelegateCommand<object> TappGestureCommand { get; set; }
        public DelegateCommand LogoutCommand { get; set; }

        public DelegateCommand SwitchAccount { get; set; }

        public DelegateCommand Notifications { get; set; }

        private bool _IsNotificationBadgeCircleShow;
        public bool IsNotificationBadgeCircleShow
        {
            get { return _IsNotificationBadgeCircleShow; }
            set
            {
                SetProperty(ref _IsNotificationBadgeCircleShow, value);
            }
        }

        private string _MyNotificationCount;
        public string MyNotificationCount
        {
            get { return _MyNotificationCount; }
            set
            {
                SetProperty(ref _MyNotificationCount, value);
            }
        }

        private List<Notification> _DataList;
        public List<Notification> DataList
        {
            get { return _DataList; }
            set
            {
                SetProperty(ref _DataList, value);
            }
        }


        public Microsoft.Maui.Controls.INavigation Navigation { get; }

        private bool _isbenefitShow;

        public bool isbenefitShow
        {
            get { return _isbenefitShow; }
            set
            {
                SetProperty(ref _isbenefitShow, value);
            }
        }

        private string _copyrights;

        public string copyrights
        {
            get { return _copyrights; }
            set
            {
                SetProperty(ref _copyrights, value);
            }
        }



        public HomePageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService, IEventAggregator eventAggregator)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            ea = eventAggregator;
            Title = "Home Page";
            Tag = this.GetType().Name;
            TappGestureCommand = new DelegateCommand<object>((ob) =>
            {
                OnTappGestureCommand(ob);
            });

            LogoutCommand = new DelegateCommand(() =>
            {
                OnLogoutCommand();
            });

            SwitchAccount = new DelegateCommand(() =>
            {
                OnSwitchAccount();
            });

            Notifications = new DelegateCommand(() =>
            {
                OnNotifications();
            });
            // Any publish of AutoLogout runs OnSessionLogOutCommand, which clears the stored login
            // and returns to LoginPage.
            ea.GetEvent<AutoLogout>().Subscribe(OnSessionLogOutCommand);

            // Runs once per view model instance rather than on each navigation, and is not
            // awaited.
            AppVersionUpdate();

            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();

            // Resets a shared flag each time a home page view model is created.
            CommonUtilit.Utils.IsDefaultClaimFormUploaded = false;

            // The year is read once at construction, so a page left open across the new year keeps
            // showing the earlier year.
            copyrights = "Copyright © " + DateTime.Now.Year.ToString() + ".Northwind Assurance Co. All Rights Reserved.Insurance is the subject matter of the solicitation.";


            // Only Type "G" turns benefits on; any other value leaves isbenefitShow at its default
            // of false.
            if (Settings.Type.Equals("G"))
            {
                isbenefitShow = true;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // None of these four calls is awaited. Each starts its request in this order, and
            // navigation finishes without waiting for them.
            MethodIsCreatedToCheckAuthTokenExpireOrNot();
            // ClaimNo is cleared on every navigation to this page.
            CommonUtilit.Utils.ClaimNo = string.Empty;

            IsFirstTimePasswordUpdated();

            SystemDowntime();

            getNotificationCount();
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }

        private async void getNotificationCount()
        {
            try
            {
                // Reset first, so a request that fails or throws leaves the shared count at "0",
                // and the catch then shows that value.
                CommonUtilit.Utils.NotificationCounts = "0";
                var notificationResponse = await restClient.GetAsync<NotificationResponse>(AppConstants.FG_BaseURl + AppConstants.Notification + "/" + Settings.CardId + "/" + Settings.CardId + "/" + Settings.AuthToken);

                if (notificationResponse != null)
                {
                    IsNotificationBadgeCircleShow = true;
                    // A null NotificationList throws here and lands in the catch, which hides the
                    // badge.
                    var count = notificationResponse.NotificationList.Count;
                    // Counts over 99 are capped for display: 150 becomes "99+" and 42 becomes
                    // "42".
                    if (count > 99)
                    {
                        CommonUtilit.Utils.NotificationCounts = "99+";
                    }
                    else
                    {
                        CommonUtilit.Utils.NotificationCounts = Convert.ToString(count);
                    }
                    MyNotificationCount = CommonUtilit.Utils.NotificationCounts;
                }
                else
                {
                    // On a null response the badge is hidden, but MyNotificationCount keeps its
                    // previous value.
                    IsNotificationBadgeCircleShow = false;
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
                IsNotificationBadgeCircleShow = false;
                MyNotificationCount = CommonUtilit.Utils.NotificationCounts;
            }
        }

        //Using this method I am trying to check if Auth Token is valide or Not
        //If not the sesson will logout automatically.
        private async void MethodIsCreatedToCheckAuthTokenExpireOrNot()
        {
            try
            {
                var profileResponse = await restClient.GetAsync<MemberDetailModel>(AppConstants.FG_BaseURl + AppConstants.ViewMember + Settings.CardId + "/" + Settings.AuthToken);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Clears the login preference, token and card id. It then navigates with a path starting
        /// with "/", which in Prism is absolute navigation and replaces the stack with LoginPage.
        /// </summary>
        private void OnSessionLogOutCommand()
        {
            try
            {

                var NullValue = string.Empty;
                Settings.LoginPreference = NullValue;
                Settings.AuthToken = NullValue;
                Settings.CardId = NullValue;
                NavigationService.NavigateAsync("/LoginPage");

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Does the same steps as OnSessionLogOutCommand, but is reached from the user's own logout
        /// command.
        /// </summary>
        private void OnLogoutCommand()
        {
            try
            {

                var NullValue = string.Empty;
                Settings.LoginPreference = NullValue;
                Settings.AuthToken = NullValue;
                Settings.CardId = NullValue;
                NavigationService.NavigateAsync("/LoginPage");

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        private void OnSwitchAccount()
        {
            try
            {
                NavigationService.NavigateAsync(nameof(SwitchAccountPage));

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        private void OnNotifications()
        {
            try
            {
                NavigationService.NavigateAsync(nameof(NotificationsPage));

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// The tile tag arrives as an object and is parsed as an int. A non-numeric tag throws
        /// FormatException, which nothing here catches, and a number outside 1 to 12 does nothing.
        /// </summary>
        private void OnTappGestureCommand(object ob)
        {

            var tag = int.Parse(ob.ToString());

            switch (tag)
            {

                case 1:
                    NavigationService.NavigateAsync(nameof(ViewProfilePage));
                    break;
                case 2:
                    NavigationService.NavigateAsync(nameof(ViewECardPage));
                    break;
                case 3:


                    // Bank details and claim numbers are cleared before the claim check.
                    // CheckClaimIntimation then replaces the bank objects with new empty ones.
                    CommonUtilit.Utils.BankDetails = null;
                    CommonUtilit.Utils.BankBranchDetails = null;
                    CommonUtilit.Utils.TrackClaimNo = "";
                    CommonUtilit.Utils.ClaimNo = "";
                    CheckClaimIntimation();
                    break;
                case 4:
                    NavigationService.NavigateAsync(nameof(HospitalSearchPage));
                    break;
                case 5:
                    NavigationService.NavigateAsync(nameof(TrackClaimPage));
                    break;
                case 6:
                    NavigationService.NavigateAsync(nameof(ContactUsPage));
                    break;
                case 7:
                    NavigationService.NavigateAsync(nameof(BranchSearchedPage));
                    break;
                case 8:
                    NavigationService.NavigateAsync(nameof(EscalationMatrixPage));
                    break;
                case 9:
                    NavigationService.NavigateAsync(nameof(SecondMedicPage));
                    break;
                case 10:
                    string Iv = string.Empty;
                    string encryptedSecurityKey = string.Empty;
                    LaunchWellnessAppUtility GenLaunchWellnessApp = new LaunchWellnessAppUtility();
                    // The Iv returned by GenerateCoupon(16) is used both as the encryption input
                    // and as the key query value in the launch URL.
                    Iv = GenLaunchWellnessApp.GenerateCoupon(16);
                    if (!string.IsNullOrWhiteSpace(Iv))
                    {
                        // Settings.UserID is encrypted with Iv. The URL is the configured base,
                        // then the encrypted value, then "&key=" and Iv.
                        encryptedSecurityKey = GenLaunchWellnessApp.EncryptStringOut(Settings.UserID, Iv);
                        if (!string.IsNullOrWhiteSpace(encryptedSecurityKey))
                        {
                            var url = AppConstants.WellnessMobileAppLaunchBaseUrl + encryptedSecurityKey + "&key=" + Iv;

                            if (!string.IsNullOrWhiteSpace(url))
                            {
                                // The external browser is opened without awaiting, and the
                                // returned task is discarded.
                                _ = Browser.OpenAsync(url, BrowserLaunchMode.External);
                            }
                        }
                    }
                    // The log is sent whether or not the browser opened, so empty Iv or key values
                    // are sent when generation or encryption gave nothing.
                    SaveWellnessLog(Iv, encryptedSecurityKey);
                    break;
                case 11:
                    NavigationService.NavigateAsync(nameof(DownloadFormPage));
                    break;
                case 12:
                    NavigationService.NavigateAsync(nameof(Views.PolicybenefitPage));
                    break;

            }
        }
        /// <summary>
        /// Posts the platform name, the wellness module type, the Iv and the encrypted token. A
        /// null response throws on response.Code and is swallowed along with every other error.
        /// </summary>
        private async void SaveWellnessLog(string SecureIVKey, string Token)
        {
            try
            {

                Wellness md = new Wellness()
                {
                    App = DeviceInfo.Platform.ToString(),
                    ModuleType = AppStrings.WELLNESS,
                    SecureIVKey = SecureIVKey,
                    Token = Token
                };

                CommonResponse response = await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.WellnessLog, md);
                var status = response.Code;
                if (status != null)
                {
                    var res = AppStrings.SUCCESS;
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
            }

        }

        /// <summary>
        /// Compares only the first MobileVersion entry's VersionName with the installed version
        /// string. Any difference, higher or lower, pushes the update popup. A null response throws
        /// at the Count check and is swallowed.
        /// </summary>
        public async void AppVersionUpdate()
        {
            try
            {
                var Response = await restClient.GetAsync<AppUpdateResponse>(AppConstants.FG_BaseURl + AppConstants.AppUpdate + DeviceInfo.Platform);
                if (Response.MobileVersion.Count > 0)
                {
                    if (!Response.MobileVersion[0].VersionName.Equals(VersionTracking.CurrentVersion))
                    {
                        var nextPage = new UpdateAppVersionPopupPage();
                        await PopupNavigation.Instance.PushAsync(nextPage);

                    }
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }

        }

        /// <summary>
        /// Gives the claim flow fresh empty bank objects, then asks the server whether this card
        /// and policy may raise a claim.
        /// </summary>
        private async void CheckClaimIntimation()
        {
            try
            {
                CommonUtilit.Utils.BankDetails = new Models.BankName();
                CommonUtilit.Utils.BankBranchDetails = new Models.BankBranch();

                ClaimIntimationResponse MyClaimIntimationResponse = await restClient.GetAsync<ClaimIntimationResponse>(AppConstants.FG_BaseURl + AppConstants.CheckClaim + "/" + Settings.CardId + "/" + Settings.PolicyInfoId + "/" + Settings.AuthToken);

                if (MyClaimIntimationResponse != null)
                {
                    // Only the first entry's Flag is used. An empty list yields the default, which
                    // is not 1, so the alert shows. A null IntimationFlag list throws, and then no
                    // alert appears.
                    var IntimationFlag = MyClaimIntimationResponse.IntimationFlag.Select(x => x.Flag).FirstOrDefault();
                    if (IntimationFlag == 1)
                    {
                        await NavigationService.NavigateAsync(nameof(ClaimIntimationPage));

                    }
                    else
                    {
                        await dialogService.DisplayAlertAsync("Alert !", "Permission is not allowed", "Ok");
                    }
                }
                else
                {
                    await dialogService.DisplayAlertAsync("Alert !", "Permission is not allowed", "Ok");
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
            }



        }

        private async void IsFirstTimePasswordUpdated()
        {
            try
            {

                // A non-null response with PasswordChanged false pushes the first-time password
                // popup; a null response pushes nothing.
                var Response = await restClient.GetAsync<FirstTimeUser>(AppConstants.FG_BaseURl + AppConstants.FirstTime_PasswordChanged + "/" + Settings.CardId + "/" + Settings.AuthToken);

                if (Response != null && !Response.PasswordChanged)
                {
                    var page = new FirstTimePasswordUpdatePopupPage();
                    await PopupNavigation.Instance.PushAsync(page);
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        private async void SystemDowntime()
        {
            try
            {
                var Response = await restClient.GetAsync<SystemdownResponse>(AppConstants.FG_BaseURl + AppConstants.SystemDowntime + "/" + Settings.CardId + "/" + Settings.AuthToken);

                if (Response != null)
                {
                    // IsScheduled is compared with the string "1"; any other value, or null Data,
                    // shows nothing.
                    if (Response.Data != null && Response.Data.IsScheduled == "1")
                    {
                        // The title and message go into the shared Utils fields before the popup
                        // page is constructed, so they are already set when it is created.
                        CommonUtilit.Utils.SystemTitle = Response.Data.Title;
                        CommonUtilit.Utils.SystemMessage = Response.Data.msg;
                        var nextPage = new SystemDownTimeScheduledPopupPage();
                        await PopupNavigation.Instance.PushAsync(nextPage);
                    }
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        /// <summary>
        /// Required by IApplicationLifecycleAware; resuming and sleeping do nothing here.
        /// </summary>
        public void OnResume()
        {
        }

        public void OnSleep()
        {
        }
    }
}
