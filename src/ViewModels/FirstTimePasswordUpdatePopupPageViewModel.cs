/*
 * Backs a popup where the user replaces their password. The bound fields hold the old, new and
 * confirm passwords, and the NewPass setter checks the new password's strength every time it
 * changes. ChangePassCommand runs OnChangePasswordCommand, which checks connectivity and then
 * calls IsValid to set the three field flags. It then compares the new password with the confirm
 * and old values before posting a ChangePassword request built from Settings. IsValid reads the
 * flag the NewPass setter left behind, so the setter must have run for the current value. On
 * success every open popup is popped; any other outcome leaves the popup open.
 */
using CommunityToolkit.Maui.Alerts;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Models;
using Prism.Commands;
using Prism.Mvvm;
using RGPopup.Maui.Services;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Maui.Networking;
using RGPopup.Maui.Pages;
using Newtonsoft.Json;

namespace JalsaVan.ViewModels
{
    public class FirstTimePasswordUpdatePopupPageViewModel : ViewModelBase
    {
        public DelegateCommand ChangePassCommand { get; set; }
        private string _OldPass;
        /// <summary>
        /// Starts as the required-field message, the same text the NewPass setter writes for blank
        /// input.
        /// </summary>
        private string _errorNewPass = "New Password is required.";
        /// <summary>
        /// Each Is...FieldIsValid flag is true when its field failed its last check and false when
        /// it passed.
        /// </summary>
        private bool _IsOldPassFieldIsValid;
        private string _NewPass;
        private bool _IsNewPassFieldIsValid;
        private string _MatchPass;
        private bool _IsConfirmPassFieldIsValid;

        public string errorNewPass
        {
            get { return _errorNewPass; }
            set { SetProperty(ref _errorNewPass, value);  }
        }
        public string OldPass
        {
            get { return _OldPass; }
            set
            {
                SetProperty(ref _OldPass, value);
            }
        }

        public bool IsOldPassFieldIsValid
        {
            get { return _IsOldPassFieldIsValid; }
            set
            {
                SetProperty(ref _IsOldPassFieldIsValid, value);
            }
        }

        public string NewPass
        {
            get { return _NewPass; }
            set
            {
                SetProperty(ref _NewPass, value);

                //Password valiation

                if (_NewPass != null && !string.IsNullOrWhiteSpace(_NewPass))
                {

                    // Four lookaheads require at least one digit, one lowercase letter, one
                    // uppercase letter and one of #$@!%&*?, and .{8,} requires at least eight
                    // characters. For example, "Abcdef1!" passes, "Abc1!" fails on length, and
                    // "abcdefg1!" fails because it has no uppercase letter.
                    string pattern = @"(?=.*\d)(?=.*[a-z])(?=.*[A-Z])(?=.*[#$@!%&*?]).{8,}";
                    string input = _NewPass;
                    // Check if the input matches the regex pattern
                    if (Regex.IsMatch(input, pattern))
                    {

                        // A pass clears the flag but leaves errorNewPass holding whatever message
                        // it last had.
                        IsNewPassFieldIsValid = false;
                    }
                    else
                    {
                        errorNewPass = "New password must be contain at least 1 uppercase alphabet, 1 lowercase alphabet, 1 number and 1 special Character and minimun 8 lenght.";
                        IsNewPassFieldIsValid = true;

                    }
                }
                else
                {
                    // Null, empty or whitespace input gets the required-field message instead of
                    // the strength message.
                    errorNewPass = "New Password is required.";
                    IsNewPassFieldIsValid = true;
                }
            }
        }

        public bool IsNewPassFieldIsValid
        {
            get { return _IsNewPassFieldIsValid; }
            set
            {
                SetProperty(ref _IsNewPassFieldIsValid, value);
            }
        }

        public string MatchPass
        {
            get { return _MatchPass; }
            set
            {
                SetProperty(ref _MatchPass, value);
            }
        }

        public bool IsConfirmPassFieldIsValid
        {
            get { return _IsConfirmPassFieldIsValid; }
            set
            {
                SetProperty(ref _IsConfirmPassFieldIsValid, value);
            }
        }

        /// <summary>
        /// Read again each time the command runs, so a connection lost or regained after the popup
        /// opened is seen.
        /// </summary>
        NetworkAccess accessType = Connectivity.Current.NetworkAccess;

        public FirstTimePasswordUpdatePopupPageViewModel()
        {
            restClient = Services.RestClient.Instance;
            // CanExecute reads IsEnabled, which OnChangePasswordCommand sets to false during a run
            // and back to true in finally. The rest client comes from the shared singleton here
            // instead of being injected.
            ChangePassCommand = new DelegateCommand(async () => await OnChangePasswordCommand(), () => IsEnabled);

            IsBusy = false;
        }

        private async Task OnChangePasswordCommand()
        {
            try
            {
                IsBusy = true;
                IsEnabled = false;

                // Connectivity is read again on each run. Only full Internet access goes on; any
                // other level shows the no-connection toast.
                accessType = Connectivity.Current.NetworkAccess;
                if (accessType == NetworkAccess.Internet)
                {
                    // A failed IsValid shows no toast and only sets the field flags.
                    if (IsValid())
                    {
                        // Equals is ordinal and case-sensitive. NewPass cannot be blank here
                        // because IsValid passed.
                        if (NewPass.Equals(MatchPass))
                        {
                            if (!NewPass.Equals(OldPass))
                            {
                                ChangePassword md = new ChangePassword();
                                md.CardID = Settings.CardId;
                                md.token = Settings.AuthToken;
                                md.ClientProfileId = Settings.UserID;
                                md.OldPassword = OldPass;
                                md.Password = NewPass;
                                md.vchIPAddress = "1";

                                Common response = await restClient.PostAsync<Common>(AppConstants.FG_BaseURl + AppConstants.ChangesPassword, md);
                                if (response != null)
                                {

                                    // Only a Status equal to the success string closes the popups.
                                    // Any other status shows the server's Message and keeps this
                                    // popup open.
                                    if (response.Status.Equals(AppStrings.MessageSUCCESS))
                                    {

                                        await Toast.Make(response.Message, CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                                        if (PopupNavigation.Instance.PopupStack.Any())
                                        {
                                            // close all popup pages
                                            await PopupNavigation.Instance.PopAllAsync();
                                        }
                                    }
                                    else
                                    {
                                        await Toast.Make(response.Message, CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                                    }
                                }
                                else
                                {
                                    // A null response gets the same generic retry toast as an
                                    // exception.
                                    await Toast.Make("Please try again.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                                }
                            }
                            else
                            {
                                await Toast.Make("New Password must be different with old password.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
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
                    await Toast.Make(AppStrings.NO_INTERNET_CONNECTION, CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                }

            }
            catch (Exception ex)
            {
                // Any exception, including a null Status on the response, ends in a retry toast,
                // and finally then re-enables the command.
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
        /// Returns false if any field is blank or the new password failed the setter's strength
        /// check. It sets all three flags on every call, so each field's state is refreshed on each
        /// submit. Whether confirm matches new, and whether new differs from old, is checked by the
        /// caller.
        /// </summary>
        private bool IsValid()
        {
            bool status = true;
            if (string.IsNullOrWhiteSpace(OldPass))
            {
                status = false; IsOldPassFieldIsValid = true;
            }
            else
            { IsOldPassFieldIsValid = false; }

            // A non-blank NewPass passes only if the flag the setter wrote is still false. Any
            // failure forces the flag to true and keeps errorNewPass as the setter left it.
            if (!string.IsNullOrWhiteSpace(NewPass) && !IsNewPassFieldIsValid)
            {
                IsNewPassFieldIsValid = false;
            }
            else
            {
                status = false;
                IsNewPassFieldIsValid = true;
            }

            // Confirm is only checked for presence here; OnChangePasswordCommand tests it for
            // equality with NewPass.
            if (string.IsNullOrWhiteSpace(MatchPass))
            {
                IsConfirmPassFieldIsValid = true; status = false;
            }
            else
            {
                IsConfirmPassFieldIsValid = false;
            }
            return status;
        }
    }
}
