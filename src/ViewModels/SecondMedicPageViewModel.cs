/*
 * Takes a ten-digit mobile number and, when the device is online and the number is valid, opens an
 * external web page for it in the system browser. The MobileNumber setter flags the field as in
 * error as the user types. ProceedCommand reruns the same check and converts the number with
 * ConvertStringToHex. It then adds the converted number to a query string along with fixed
 * AppConstants values and Settings.CardId.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;   
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Microsoft.Maui.Networking;

namespace JalsaVan.ViewModels
{
    public class SecondMedicPageViewModel : ViewModelBase
    {
        /// <summary>
        /// True means the number fails the check, not that it passes.
        /// </summary>
        private bool _IsMobileNumberFieldIsValid;
        private string _MobileNumber;
        IEventTracker GoogleAnalyticsTracker;
       
        public DelegateCommand ProceedCommand { get; set; }
        public bool IsMobileNumberFieldIsValid
        {
            get { return _IsMobileNumberFieldIsValid; }
            set
            {
                SetProperty(ref _IsMobileNumberFieldIsValid, value, nameof(IsMobileNumberFieldIsValid));
            }
        }

        NetworkAccess accessType = Connectivity.Current.NetworkAccess;
        public string MobileNumber
        {
            get { return _MobileNumber; }
            set
            {
                SetProperty(ref _MobileNumber, value, nameof(MobileNumber));
                // Accepts exactly ten characters from 0 to 9; null, blank or any other length
                // raises the error flag.
                if (_MobileNumber != null && !string.IsNullOrWhiteSpace(_MobileNumber) && System.Text.RegularExpressions.Regex.IsMatch(_MobileNumber, "^[0-9]{10}$"))
                {
                    IsMobileNumberFieldIsValid = false;
                }
                else
                {
                    IsMobileNumberFieldIsValid = true;
                }
            }
        }

        public SecondMedicPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            // The can-execute delegate reads IsEnabled, which is cleared while the handler runs
            // and restored in finally.
            ProceedCommand = new DelegateCommand(async () =>
            {
                await OnProceedCommand();
            }, () => this.IsEnabled);

            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();
        }

        async Task OnProceedCommand()
        {
            try
            {
                IsBusy = true;
                IsEnabled = false;
                // Read again at each tap, so the check follows the network as it is now.
                accessType = Connectivity.Current.NetworkAccess;
                if (accessType == NetworkAccess.Internet)
                {
                    // Repeats the setter's check, so a number that was never typed, and so never
                    // went through the setter, is still caught.
                    if (!string.IsNullOrWhiteSpace(MobileNumber) && System.Text.RegularExpressions.Regex.IsMatch(MobileNumber, "^[0-9]{10}$"))
                    {
                        IsMobileNumberFieldIsValid = false;
                    }
                    else
                    {
                        IsMobileNumberFieldIsValid = true;
                    }
                    // Invalid input stops here with the error flag raised and no message.
                    if (!IsMobileNumberFieldIsValid)
                    {
                        StringEncryptionDecryption stringEncryptionDecryption = new StringEncryptionDecryption();
                        // The number is sent in the form ConvertStringToHex returns, not as the
                        // user typed it.
                        string mobileNumberHex = stringEncryptionDecryption.ConvertStringToHex(MobileNumber);
                        // The query values are appended as they are, in a fixed order, with the
                        // card ID taken from Settings.
                        await Browser.OpenAsync(" https://www.secondmedic.com/webapp/Venappv1/access?pp=" + AppConstants.Sec_unique_id + "&ak=" + AppConstants.Sec_authentication_key + "&token=" + AppConstants.Sec_token_id + "&cc=" + AppConstants.Sec_user_country_code + "&number=" + mobileNumberHex + "&member_card_id=" + Settings.CardId + "&source=FGHealth", BrowserLaunchMode.External);
                        
                    }
                }
                else
                {
                    await Toast.Make("No internet connection.", ToastDuration.Short, 14).Show();
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded; finally still re-enables the command.
                ex.ToString();

            }
            finally
            {
                IsBusy = false;
                IsEnabled = true;
            }

        }
    }
}
