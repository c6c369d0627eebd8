/*
 * Collects a mobile number, an email address and an estimated amount for a claim intimation, and
 * submits them. Each property setter validates its own field as it changes. When the field is in
 * error, the setter sets the matching Is...FieldIsValid flag to true and fills in the matching
 * error text. The amount setter also spells the value out in words through ConvertNumbertoWords.
 * SaveCommand runs OnSaveCommand, which checks connectivity, calls IsValid to recheck all three
 * fields and posts them with Settings values. On success it keeps the returned claim number in
 * Utils.ClaimNo and shows a popup.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Views;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RGPopup.Maui.Services;
using Microsoft.Maui.Networking;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;
using JalsaVan.CommonUtilit;

namespace JalsaVan.ViewModels
{
    public class PrePostClaimPageViewModel : ViewModelBase
    {
        IEventTracker GoogleAnalyticsTracker;
        /// <summary>
        /// Despite its name, this flag is true when the mobile field is in error; the email and
        /// amount flags work the same inverted way.
        /// </summary>
        private bool _IsMobileNumberFieldIsValid;
        private bool _IsEmailIDFieldIsValid;
        private string _MobileNumber;
        private string _EmailAddress;
        private string _lblTextamount;
        private bool _IsEstimatedAmountFieldIsValid;
        private string _lblAError;
        private string _EstimatedAmount;
        public DelegateCommand SaveCommand { get; set; }
        public bool IsMobileNumberFieldIsValid
        {
            get { return _IsMobileNumberFieldIsValid; }
            set
            {
                SetProperty(ref _IsMobileNumberFieldIsValid, value, nameof(IsMobileNumberFieldIsValid));
            }
        }

        public bool IsEmailIDFieldIsValid
        {
            get { return _IsEmailIDFieldIsValid; }
            set
            {
                SetProperty(ref _IsEmailIDFieldIsValid, value, nameof(IsEmailIDFieldIsValid));
            }
        }

        /// <summary>
        /// Starts with the "required" text, so a message is ready before the user has typed
        /// anything.
        /// </summary>
        string _Mobileerror = "Mobile no is required.";
        public string Mobileerror
        {
            get { return _Mobileerror; }
            set { SetProperty(ref _Mobileerror, value); }
        }


        public string MobileNumber
        {
            get { return _MobileNumber; }
            set
            {
                SetProperty(ref _MobileNumber, value, nameof(MobileNumber));
                // Null, empty or whitespace input takes the else branch and shows the required
                // message.
                if (_MobileNumber != null && !string.IsNullOrWhiteSpace(_MobileNumber))
                {
                    // Exactly ten digits and nothing else: "9876543210" passes, while "98765
                    // 43210" or an eleven-digit number fails.
                    if (Regex.IsMatch(_MobileNumber, "^\\d{10}$"))
                    {
                        IsMobileNumberFieldIsValid = false;
                    }
                    else
                    {
                        // The text is set before the flag is raised, so anything reacting to the
                        // flag sees the matching message.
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
        string _Emailerror = "Email Id is required.";
        public string Emailerror
        {
            get { return _Emailerror; }
            set { SetProperty(ref _Emailerror, value); }
        }
        /// <summary>
        /// Read again by OnSaveCommand when the user taps save, so a change of network since the
        /// view model was created counts.
        /// </summary>
        Microsoft.Maui.Networking.NetworkAccess accessType = Microsoft.Maui.Networking.Connectivity.Current.NetworkAccess;
        public string EmailAddress
        {
            get { return _EmailAddress; }
            set
            {
                SetProperty(ref _EmailAddress, value, nameof(EmailAddress));
                if (_EmailAddress != null && !string.IsNullOrWhiteSpace(_EmailAddress))
                {
                    if (Regex.Match(_EmailAddress, "^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,3})+)$").Success)
                    {
                        IsEmailIDFieldIsValid = false;
                    }
                    else
                    {
                        Emailerror = "Invalid Email Id.";
                        IsEmailIDFieldIsValid = true;
                    }
                }
                else
                {
                    Emailerror = "Email Id is required.";
                    IsEmailIDFieldIsValid = true;
                }

            }
        }
        public string lblTextamount
        {
            get { return _lblTextamount; }
            set
            {
                SetProperty(ref _lblTextamount, value);
            }
        }
        public bool IsEstimatedAmountFieldIsValid
        {
            get { return _IsEstimatedAmountFieldIsValid; }
            set
            {
                SetProperty(ref _IsEstimatedAmountFieldIsValid, value, nameof(IsEstimatedAmountFieldIsValid));
            }
        }

        public string lblAError
        {
            get { return _lblAError; }
            set
            {
                SetProperty(ref _lblAError, value);
            }
        }
        public string EstimatedAmount
        {
            get { return _EstimatedAmount; }
            set
            {
                SetProperty(ref _EstimatedAmount, value, nameof(EstimatedAmount));
                if (_EstimatedAmount!=null && !string.IsNullOrWhiteSpace(_EstimatedAmount))
                {
                    // Only plain digits are accepted, so "1500" passes while "1500.50", "-5" or
                    // "1,500" fall to the else branch.
                    if (Regex.IsMatch(_EstimatedAmount, "^[0-9]+$"))
                    {
                        IsEstimatedAmountFieldIsValid = false;
                        string amt = _EstimatedAmount.Replace(".", "");
                        if (_EstimatedAmount.Length > 0)
                        {
                            // Example: "1234" gives "INR: ONE THOUSAND TWO HUNDRED AND THIRTY
                            // FOUR".
                            lblTextamount = "INR: " + ConvertNumbertoWords(Convert.ToInt64(amt));
                        }
                    }
                    else 
                    {
                        IsEstimatedAmountFieldIsValid = true;
                        // Every non-digit entry reports this same message, whatever the offending
                        // character, and lblTextamount keeps its last text.
                        lblAError = "Dot is not Allowed.";
                    }
                }
                else
                {
                    lblAError = "Amount is required";
                    // Clearing the amount also clears the spelled-out text.
                    lblTextamount = string.Empty;
                    IsEstimatedAmountFieldIsValid = true;
                }
            }
        }

        /// <summary>
        /// Spells a whole number in upper-case words by peeling off groups of 100000, 1000 and 100
        /// from the top. It recurses to spell each group's count, then adds the last two digits
        /// from the lookup tables.
        /// </summary>
        public string ConvertNumbertoWords(long number)
        {
            // Zero is only returned when it is the whole input, because each recursive call is
            // made only for a quotient above zero.
            if (number == 0)
            {
                return "ZERO";
            }
            if (number < 0)
            {
                // Negative input, which the digits-only setter never passes, is spelled as its
                // absolute value with a "minus " prefix.
                return "minus " + ConvertNumbertoWords(Math.Abs(number));
            }
            string words = "";

            // Example for 150000: the quotient 1 gives "ONE LAKES ", and the remainder 50000 then
            // adds "FIFTY THOUSAND ", so the result ends with a trailing space.
            if ((number / 100000) > 0)
            {
                words += ConvertNumbertoWords(number / 100000) + " LAKES ";
                number %= 100000;
            }
            if ((number / 1000000) > 0)
            {
                words += ConvertNumbertoWords(number / 100000) + " LAKES ";
                number %= 1000000;
            }
            if ((number / 1000) > 0)
            {
                words += ConvertNumbertoWords(number / 1000) + " THOUSAND ";
                number %= 1000;
            }
            if ((number / 100) > 0)
            {
                words += ConvertNumbertoWords(number / 100) + " HUNDRED ";
                number %= 100;
            }
            if (number > 0)
            {
                // "AND " is added only when a higher group was already written, so 34 alone gives
                // "THIRTY FOUR" and 134 gives "ONE HUNDRED AND THIRTY FOUR".
                if (words != "")
                    words += "AND ";
                string[] unitsMap = new[] { "ZERO", "ONE", "TWO", "THREE", "FOUR", "FIVE", "SIX", "SEVEN", "EIGHT", "NINE", "TEN", "ELEVEN", "TWELVE", "THIRTEEN", "FOURTEEN", "FIFTEEN", "SIXTEEN", "SEVENTEEN", "EIGHTEEN", "NINETEEN" };
                string[] tensMap = new[] { "ZERO", "TEN", "TWENTY", "THIRTY", "FORTY", "FIFTY", "SIXTY", "SEVENTY", "EIGHTY", "NINETY" };

                // Numbers below 20 are looked up directly. From 20 up, the tens word comes first
                // and any nonzero units digit follows after a space, so 47 gives "FORTY SEVEN".
                if (number < 20)
                    words += unitsMap[number];
                else
                {                   
                    words += tensMap[number / 10];
                    if ((number % 10) > 0)
                        words += " " + unitsMap[number % 10];
                }
            }
            return words;
        }

        public PrePostClaimPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            // The can-execute delegate reads IsEnabled, which OnSaveCommand clears while a save is
            // running.
            SaveCommand = new DelegateCommand(async () =>
            {
                await OnSaveCommand();
            }, () => this.IsEnabled);

            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }

        async Task OnSaveCommand()
        {
            try
            {
                // IsEnabled is cleared here and restored in finally, so it returns to true on
                // every path, including failed validation and exceptions.
                IsBusy = true;
                IsEnabled = false;
                accessType = Connectivity.Current.NetworkAccess;
                if (accessType == NetworkAccess.Internet)
                {
                    // An invalid form ends here with no message, because IsValid has already
                    // raised the error flags for the fields at fault.
                    if (IsValid())
                    {
                        PrePost prePost = new PrePost();
                        prePost.vchClientCode = Settings.CardId;
                        prePost.vchTokenNo = Settings.AuthToken;
                        prePost.vchEmailDetails = EmailAddress;
                        prePost.vchContactNumber = MobileNumber;
                        // The amount is sent as the digit string the user typed, not as the
                        // spelled-out text.
                        prePost.mnyEstimatedAmt = EstimatedAmount;
                        prePost.intCreatedBy = Settings.UserID;
                        prePost.vchIPAddress = "1";
                        prePost.vchDCNNumber = Settings.DCNNumber;
                        prePost.intClaimInfoId = Settings.ClaimInfoId;
                        Common response = await restClient.PostAsync<Common>(AppConstants.FG_BaseURl + AppConstants.PrePostSave, prePost,false);
                        if (response != null)
                        {
                            // Only a Status equal to AppStrings.MessageSUCCESS counts as success;
                            // any other status shows the server's Message as the toast.
                            if (response.Status.Equals(AppStrings.MessageSUCCESS))
                            {
                                await Toast.Make("Data Saved successfully.", ToastDuration.Short, 14).Show();

                                // The returned Message is treated as the claim number and stored
                                // in Utils.ClaimNo, even when it is empty.
                                Utils.ClaimNo = response.Message;

                                // The popup appears only when a claim number came back; a success
                                // without one ends with just the toast.
                                if (!string.IsNullOrEmpty(response.Message))
                                {
                                    var popup = new IntimationSuccessPopupPage("Congratulations !\nYour intimation has been registered successfully.\nKindly note your claim no: " + Utils.ClaimNo);
                                    await PopupNavigation.Instance.PushAsync(popup);
                                }
                            }
                            else
                            {
                                await Toast.Make(response.Message, ToastDuration.Short, 14).Show();
                            }
                        }
                        else
                        {
                            await Toast.Make("Please try again.", ToastDuration.Short, 14).Show();
                        }

                    }
                }
                else
                {
                    await Toast.Make(AppStrings.NO_INTERNET_CONNECTION, ToastDuration.Short, 14).Show();
                }
            }
            catch (Exception ex)

            {
                ex.ToString();
                // Any exception, including a failed request, ends in this generic toast.
                await Toast.Make("Please try again.", ToastDuration.Short, 14).Show();
            }
            finally
            {
                IsBusy = false;
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Rechecks all three fields without stopping early, so every faulty field gets its error
        /// flag at once. It relies on the flags the setters left behind and adds an empty check.
        /// That check matters because a field never typed in keeps a null value and its default
        /// flag of false. Returns true only when all three fields pass.
        /// </summary>
        private bool IsValid()
        {
            bool isValid = true;

            if (!this.IsMobileNumberFieldIsValid && !string.IsNullOrWhiteSpace(this.MobileNumber))
                this.IsMobileNumberFieldIsValid = false;
            else
            {
                isValid = false;
                this.IsMobileNumberFieldIsValid = true;
            }
            if (!string.IsNullOrWhiteSpace(this.EmailAddress) && !this.IsEmailIDFieldIsValid)
            {
                this.IsEmailIDFieldIsValid = false;
            }
            else
            {
                isValid = false;
                this.IsEmailIDFieldIsValid = true;
            }
            if (!string.IsNullOrWhiteSpace(this.EstimatedAmount) && !this.IsEstimatedAmountFieldIsValid)
            {
                this.IsEstimatedAmountFieldIsValid = false;
            }
            else
            {
                isValid = false;
                this.IsEstimatedAmountFieldIsValid = true;
            }

            return isValid;
        }


    }
}
