/*
 * Validates and submits a password change. The NewPass setter checks strength on each change and
 * sets errorNewPass and IsNewPassFieldIsValid. ChangePassCommand checks connectivity and runs
 * IsValid for blank fields. It then requires the confirmation to equal the new password and the
 * new password to differ from the old one, and only then posts to the ChangesPassword endpoint. On
 * a success status it shows the server message and navigates back.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using JalsaVan.Interfaces;

using Prism.Services;
using System.Threading.Tasks;
using JalsaVan.Helpers;
using CommunityToolkit.Maui.Alerts;
using JalsaVan.Models;
using Newtonsoft.Json;
using JalsaVan.Constants;
using System.Text.RegularExpressions;
using Microsoft.Maui.Networking;

namespace JalsaVan.ViewModels
{
    public class ChangePasswordPageViewModel : ViewModelBase
    {
        
        public DelegateCommand ChangePassCommand { get; set; }
        private string _OldPass;
        public string OldPass
        {
            get { return _OldPass; }
            set { SetProperty(ref _OldPass, value); }
        }

        /// <summary>
        /// As with the other field flags, true means this field's error should show.
        /// </summary>
        private bool _IsOldPassFieldIsValid;
        public bool IsOldPassFieldIsValid
        {
            get { return _IsOldPassFieldIsValid; }
            set { SetProperty(ref _IsOldPassFieldIsValid, value); }
        }

        private string _errorNewPass = "New Password is required.";
        public string errorNewPass
        {
            get { return _errorNewPass; }
            set { SetProperty(ref _errorNewPass, value); }
        }
        private string _NewPass;
        public string NewPass
        {
            get { return _NewPass; }
            set {
                SetProperty(ref _NewPass, value);
                if (_NewPass != null && !string.IsNullOrWhiteSpace(_NewPass))
                {
                    // The lookaheads require a digit, a lowercase letter, an uppercase letter and
                    // one of #$@!%&*?, with at least eight characters in total. "Abcdef1!" passes;
                    // "abcdef1!" fails for lack of an uppercase letter.
                    if (Regex.IsMatch(_NewPass, @"(?=.*\d)(?=.*[a-z])(?=.*[A-Z])(?=.*[#$@!%&*?]).{8,}"))
                    {
                        IsNewPassFieldIsValid = false;
                    }
                    else
                    {
                        errorNewPass = "New password must be contain at least 1 uppercase alphabet, 1 lowercase alphabet, 1 number and 1 special Character and minimun 8 length.";
                        IsNewPassFieldIsValid = true;
                    }
                }
                else
                {
                    errorNewPass = "New Password is required.";
                    IsNewPassFieldIsValid = true;
                }
            }
        }

        private bool _IsNewPassFieldIsValid;
        public bool IsNewPassFieldIsValid
        {
            get { return _IsNewPassFieldIsValid; }
            set { SetProperty(ref _IsNewPassFieldIsValid, value); }
        }

        /// <summary>
        /// The setter does no checking; equality with NewPass is tested only when the command runs.
        /// </summary>
        private string _MatchPass;
        public string MatchPass
        {
            get { return _MatchPass; }
            set { SetProperty(ref _MatchPass, value); }
        }

        private bool _IsConfirmPassFieldIsValid;
        public bool IsConfirmPassFieldIsValid
        {
            get { return _IsConfirmPassFieldIsValid; }
            set { SetProperty(ref _IsConfirmPassFieldIsValid, value); }
        }

        /// <summary>
        /// Refreshed in OnChangePasswordCommand before each use.
        /// </summary>
        NetworkAccess accessType = Connectivity.Current.NetworkAccess;

        public ChangePasswordPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            this.NavigationService = navigationService;
            this.restClient = restclient;
            this.dialogService = pageDialogService;
            ChangePassCommand = new DelegateCommand(async () => await this.OnChangePasswordCommand(), () => IsEnabled);

        }


        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: internet, IsValid (which only
        /// updates flags, with no toast), confirmation match, then new differing from old. NewPass
        /// is non-blank by the time Equals runs because IsValid has passed. Both comparisons are
        /// ordinal and case-sensitive.
        /// </summary>
        async Task OnChangePasswordCommand()
        {
            try
            {
                
                IsBusy = true;
                IsEnabled = false;
                accessType = Connectivity.Current.NetworkAccess;
                if (accessType == NetworkAccess.Internet)
                {
                    if (this.IsValid())
                    {
                        if (NewPass.Equals(MatchPass))
                        {
                            if (!NewPass.Equals(OldPass))
                            {
                                ChangePassword body = new ChangePassword();
                                body.CardID = Settings.CardId;
                                body.token = Settings.AuthToken;
                                body.ClientProfileId = Settings.UserID;
                                body.OldPassword = OldPass;
                                body.Password = NewPass;
                                body.vchIPAddress = "1";
                                var response = await restClient.PostAsync<Common>(AppConstants.FG_BaseURl + AppConstants.ChangesPassword, body,false);
                                if (response != null)
                                {
                                    if (response.Status.Equals(AppStrings.MessageSUCCESS))
                                    {
                                        await Toast.Make(response.Message, CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                                        await this.NavigationService.GoBackAsync();
                                    }
                                    else
                                    {
                                        await Toast.Make(response.Message, CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                                    }
                                }
                                else
                                {
                                    await Toast.Make("Please try again.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                                }
                            }
                            else
                            {
                                await Toast.Make("New Password must be different with old password.",  CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                            }
                        }
                        else
                        {
                            await Toast.Make("Confirm Password does not match.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                        }
                        
                    }
                }
                else
                {
                    await Toast.Make(AppStrings.NO_INTERNET_CONNECTION,  CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                }
                
            }
            catch (Exception ex)
            {
                // Any exception ends in "Please try again.", and finally always re-enables the
                // command.
                ex.ToString();
                await Toast.Make("Please try again.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
            }
            finally
            {
              IsBusy = false;
              IsEnabled = true;
             }

        }

        /// <summary>
        /// Checks presence and the strength flag only: OldPass and MatchPass must be non-blank, and
        /// NewPass must be non-blank with IsNewPassFieldIsValid false. All three fields are
        /// evaluated, so every failing field has its flag set true at once.
        /// </summary>
        private bool IsValid()
        {
            bool isValid = true;

            if(string.IsNullOrWhiteSpace(OldPass))
            {
                isValid = false;
                IsOldPassFieldIsValid = true;
            }
            else
            {
                IsOldPassFieldIsValid = false;
            }

            if (!string.IsNullOrWhiteSpace(NewPass) && IsNewPassFieldIsValid == false)
            {
                IsNewPassFieldIsValid = false;
            }
            else
            {
                isValid = false;
                IsNewPassFieldIsValid = true;
            }

            if (string.IsNullOrWhiteSpace(MatchPass))
            {
                IsConfirmPassFieldIsValid = true;
                isValid = false;
            }
            else
            {
                IsConfirmPassFieldIsValid = false;
            }


            return isValid;
        }



    }



}
