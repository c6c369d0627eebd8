/*
 * Runs the login screen: the page binds the user name, password and captcha entry, and the view
 * model shows a code generated on the device that the user must type back. The login command
 * checks connectivity, then that the three fields are filled, then that the captcha matches. It
 * then sends the password to an encrypt endpoint and posts the returned value with the trimmed
 * user name to the auth endpoint. A successful result is stored in Settings and leads to the
 * policy list or the home page, and every failure ends in a toast. IsEnabled gates the command for
 * the whole run.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace JalsaVan.ViewModels
{
    public class LoginPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set true only when a login attempt finds the user name blank; nothing in this class sets
        /// it back to false.
        /// </summary>
        bool _InvalidEmailAddress;
        public bool InvalidEmailAddress
        {
            get { return _InvalidEmailAddress; }
            set { SetProperty(ref _InvalidEmailAddress, value); }
        }
        /// <summary>
        /// Set true only when a login attempt finds the password blank; nothing in this class
        /// clears it.
        /// </summary>
        bool _InvalidPassword;
        public bool InvalidPassword
        {
            get { return _InvalidPassword; }
            set { SetProperty(ref _InvalidPassword, value); }
        }
        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }

        string userName;
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        string password;
        string _appversionName;
        public string AppversionName
        {
            get { return _appversionName; }
            set { SetProperty(ref _appversionName, value); }
        }

        /// <summary>
        /// Resolved through DependencyService in the constructor rather than injected like the
        /// other services.
        /// </summary>
        IEventTracker GoogleAnalyticsTracker;

        public DelegateCommand LoginCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }

        /// <summary>
        /// Captured at construction, but OnLoginCommand reads it again at the start of each
        /// attempt, so a connection lost after the page opened is still detected.
        /// </summary>
        NetworkAccess accessType = Connectivity.Current.NetworkAccess;
        string _generatedCode;

        /// <summary>
        /// The captcha the user must retype. It is replaced on refresh and after a rejected login,
        /// so an old code can't be reused.
        /// </summary>
        public string generatedcode
        {
            get { return _generatedCode; }
            set
            {
                SetProperty(ref _generatedCode, value);
            }
        }

        /// <summary>
        /// The captcha as typed by the user. It must equal generatedcode exactly, by ordinal and
        /// case-sensitive comparison, so "AbC12" does not match "abc12".
        /// </summary>
        string _captchadata;
        public string captchadata
        {
            get { return _captchadata; }
            set
            {
                SetProperty(ref _captchadata, value);
            }
        }

        public LoginPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            Title = "Login";



            // The can-execute delegate only reads IsEnabled when asked, which is why
            // OnLoginCommand calls RaiseCanExecuteChanged after every change to IsEnabled.
            LoginCommand = new DelegateCommand(async () => await OnLoginCommand(), () => IsEnabled);
            RefreshCommand = new DelegateCommand(() => OnRefreshCommand());
            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();
            AppversionName = "App version: " + VersionTracking.CurrentVersion;
            // A code exists before the first login attempt, so generatedcode.Equals in
            // OnLoginCommand has a value to compare against.
            generatedcode = new LaunchWellnessAppUtility().GenerateCode(5);
        }
        private void OnRefreshCommand()
        {
            generatedcode = new LaunchWellnessAppUtility().GenerateCode(5);
        }

        /// <summary>
        /// Each check runs only if the one before it passed: connectivity, then required fields,
        /// then captcha, then password encryption, then authentication, then navigation.
        /// </summary>
        private async Task OnLoginCommand()
        {
            try
            {
                IsBusy = true;
                // Disabling the command before the first await stops a second tap from starting a
                // parallel login while the requests are running.
                IsEnabled = false;
                LoginCommand.RaiseCanExecuteChanged();
                accessType = Connectivity.Current.NetworkAccess;
                if (accessType == NetworkAccess.Internet)
                {
                    // All three fields must be non-blank. Otherwise the else-if chain below names
                    // only the first missing field, in the order user name, password, captcha.
                    if (!String.IsNullOrWhiteSpace(UserName) && !String.IsNullOrWhiteSpace(password) && !String.IsNullOrWhiteSpace(captchadata))
                    {
                        if (generatedcode.Equals(captchadata))
                        {
                            // The password is Base64-encoded from its UTF-8 bytes and then
                            // URL-escaped, because Base64 can contain '+', '/' and '='. For
                            // example, "pass" becomes "cGFzcw==", which is sent as "cGFzcw%3D%3D".
                            var pass = Convert.ToBase64String(Encoding.UTF8.GetBytes(Password));
                            var encryptpassdata = await restClient.GetAsync<EncryptPasswordResponseModel>(AppConstants.FG_BaseURl + AppConstants.EncryptData + Uri.EscapeDataString(pass));

                            // An empty Message means the server did not encrypt the password, so
                            // the user is asked to retry and the captcha is kept. A null response
                            // throws here and ends in the catch block.
                            if (!string.IsNullOrEmpty(encryptpassdata.Message))
                            {
                                LoginApiRequestModel logindata = new LoginApiRequestModel();
                                logindata.UID = UserName.Trim();
                                logindata.UserPass = encryptpassdata.Message;

                                var authoutput = await restClient.PostAsync<LoginApiResponseModel>(AppConstants.FG_BaseURl + AppConstants.AuthUserName, logindata);
                                // An empty status is the success path. A non-empty status shows
                                // the server's MSGCODE as the toast text.
                                if (string.IsNullOrEmpty(authoutput.status))
                                {
                                    // A card id and a token are both required. Without either one
                                    // the result is treated as wrong credentials.
                                    if (!String.IsNullOrEmpty(authoutput.CardId) && !String.IsNullOrEmpty(authoutput.vchTokenNumber))
                                    {
                                        // These values are saved before the policy-count branch,
                                        // so they are already in Settings whichever page opens
                                        // next.
                                        Settings.Type = authoutput.Type;
                                        Settings.CardId = authoutput.CardId;
                                        Settings.AuthToken = authoutput.vchTokenNumber;
                                        Settings.CorporateGroupID = authoutput.vchCorporateGroupID;
                                        Settings.EmployeeNo = authoutput.vchemployeenumber;
                                        Settings.PolicyInfoId = authoutput.PolicyInfoId;
                                        Settings.PolicyCount = authoutput.PolicyCount;

                                        // With more than one policy the user picks one on the list
                                        // page. With zero or one policy the remaining user details
                                        // are stored here and the app goes home.
                                        if (authoutput.PolicyCount > 1)
                                        {
                                            await NavigationService.NavigateAsync("PolicyListLoginPage");
                                        }
                                        else
                                        {
                                            Settings.LoginPreference = "Login";
                                            Settings.UserID = authoutput.InsurerId;
                                            Settings.ProposerName = authoutput.PerposerName;
                                            Settings.PolicyNo = authoutput.PolicyNo;
                                            Settings.ProductName = authoutput.ProductName;
                                            // The leading slash makes this absolute Prism
                                            // navigation, which replaces the stack so that Back
                                            // does not return to the login page.
                                            await NavigationService.NavigateAsync("/NavigationPage/HomePage");


                                            var parameters = new Dictionary<string, string>();
                                            parameters.Add("User ID", authoutput.InsurerId);
                                            parameters.Add("Perposer Name", authoutput.PerposerName);
                                            parameters.Add("Login Id", UserName);
                                        }

                                    }
                                    else
                                    {
                                        // After a rejected login the captcha is replaced and the
                                        // entry cleared, so the user must read and type a fresh
                                        // code.
                                        await Toast.Make("Wrong username or password", ToastDuration.Short, 14).Show();
                                        generatedcode = new LaunchWellnessAppUtility().GenerateCode(5);
                                        captchadata = string.Empty;
                                    }
                                }
                                else
                                {
                                    await Toast.Make(authoutput.MSGCODE, ToastDuration.Short, 14).Show();
                                    generatedcode = new LaunchWellnessAppUtility().GenerateCode(5);
                                    captchadata = string.Empty;
                                }
                            }
                            else
                            {
                                await Toast.Make("Please try again.", ToastDuration.Short, 14).Show();
                            }
                        }
                        else
                        {
                            await Toast.Make("Invalid Captcha code", ToastDuration.Short, 14).Show();
                        }
                    }
                    else if (String.IsNullOrWhiteSpace(UserName))
                    {
                        await Toast.Make("Enter User Name", ToastDuration.Short, 14).Show();
                        InvalidEmailAddress = true;
                        // SetProperty raises no notification when the value is already true, so
                        // this explicit raise re-signals the error on repeated attempts.
                        RaisePropertyChanged("InvalidEmailAddress");
                    }
                    else if (String.IsNullOrWhiteSpace(password))
                    {
                        await Toast.Make("Enter Password", ToastDuration.Short, 14).Show();
                        InvalidPassword = true;
                        RaisePropertyChanged("InvalidPassword");
                    }
                    else if (String.IsNullOrWhiteSpace(captchadata))
                    {
                        await Toast.Make("Enter Captcha", ToastDuration.Short, 14).Show();
                    }
                }
                else
                {
                    await Toast.Make("No internet connection", ToastDuration.Short, 14).Show();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                await Toast.Make("Please try again.Something went to wrong.", ToastDuration.Short, 14).Show();
            }
            finally
            {
                // Runs on every outcome, including after a successful navigation, so the command
                // is always re-enabled and its can-execute state refreshed.
                IsBusy = false;
                IsEnabled = true;
                LoginCommand.RaiseCanExecuteChanged();
            }
        }

        public static bool EmailIsValid(string email)
        {
            return Regex.IsMatch(email, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
        }


    }
}
