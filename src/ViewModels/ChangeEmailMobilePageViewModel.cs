/*
 * Backs a page where the user replaces the account's mobile number, email address or both, after
 * proving each with a one-time code. RadCommand sets radiotype to 0 for mobile, 1 for email or 2
 * for both, and switches which fields show. Each field's button has two states held in MobileText
 * or EmailText. "SEND" posts to the SendOTP endpoint and keeps the returned Message as the
 * expected code; "VERIFY" compares the typed code with it and marks that field done. SaveCommand
 * runs IsValid for the current radiotype and, if it passes, posts to UpdateEmailMobileNo and
 * navigates back.
 */
using System;
using CommunityToolkit.Maui.Alerts;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Maui.Networking;


namespace JalsaVan.ViewModels
{
    public class ChangeEmailMobilePageViewModel : ViewModelBase
    {        
        /// <summary>
        /// Error text for the mobile field. It starts as the 'required' message, and the
        /// MobileNumber setter switches it between that and the 'invalid' text.
        /// </summary>
        private string _Mobileerror = "Mobile no is required.";
         public DelegateCommand SaveCommand { get; set; }
        /// <summary>
        /// The parameter is parsed as an integer radio index of 0, 1 or 2.
        /// </summary>
        public DelegateCommand<object> RadCommand { get; set; }
        public DelegateCommand SendMobileCommand { get; set; }
        /// <summary>
        /// The parameter "1" means mobile and "2" means email, one higher than the UpdateCategory
        /// values 0 and 1 that OnResendOTP sends.
        /// </summary>
        public DelegateCommand<object> ResendTab { get; set; }
        public DelegateCommand SendEmailCommand { get; set; }
        /// <summary>
        /// Update mode read by IsValid and sent as UpdateCategory on save: 0 is mobile only, 1 is
        /// email only, 2 is both. It starts at 0, matching ischecked1 and IsMobile starting true.
        /// </summary>
        private int radiotype = 0;
        /// <summary>
        /// True when the mobile field should show Mobileerror (blank or not matching the pattern),
        /// false when it passes. IsValid reads and rewrites it.
        /// </summary>
        private bool _IsMobileNumberFieldIsValid;
        public bool IsMobileNumberFieldIsValid
        {
            get { return _IsMobileNumberFieldIsValid; }
            set
            {
                SetProperty(ref _IsMobileNumberFieldIsValid, value);
            }
        }

        /// <summary>
        /// Same convention as the mobile flag: true means the email field should show Emailerror.
        /// </summary>
        private bool _IsEmailIDFieldIsValid;
        public bool IsEmailIDFieldIsValid
        {
            get { return _IsEmailIDFieldIsValid; }
            set
            {
                SetProperty(ref _IsEmailIDFieldIsValid, value);
            }
        }
        

        public string Mobileerror
        {
            get { return _Mobileerror; }
            set { SetProperty(ref _Mobileerror, value); }
        }

        private string _MobileNumber;
        public string MobileNumber
        {
            get { return _MobileNumber; }
            set
            {
                SetProperty(ref _MobileNumber, value);
                // The null test is already covered by IsNullOrWhiteSpace, so whitespace-only input
                // such as "  " takes the 'required' branch.
                if (_MobileNumber != null && !string.IsNullOrWhiteSpace(_MobileNumber))
                {
                    // The pattern is anchored only at the start, so the value needs ten leading
                    // digits: "9876543210" clears the flag, while "98765" sets the 'invalid'
                    // message.
                    if (Regex.IsMatch(_MobileNumber, @"^\d{10}"))
                    {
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

        private string _Emailerror = "Email Id is required.";
        public string Emailerror
        {
            get { return _Emailerror; }
            set { SetProperty(ref _Emailerror, value); }
        }

        private string _EmailAddress;
        public string EmailAddress
        {
            get { return _EmailAddress; }
            set
            {
                SetProperty(ref _EmailAddress, value);
                if (_EmailAddress != null && !string.IsNullOrWhiteSpace(_EmailAddress))
                {
                    if (Regex.Match(_EmailAddress, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$").Success)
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

        private string _MobileOTP;
        public string MobileOTP
        {
            get { return _MobileOTP; }
            set {
                SetProperty(ref _MobileOTP, value);
            }
        }

        private string _EmailOTP;
        public string EmailOTP
        {
            get { return _EmailOTP; }
            set {
                SetProperty(ref _EmailOTP, value);
            }
        }

        /// <summary>
        /// Codes returned by the server on a successful SendOTP call. The VERIFY step compares
        /// MobileOTP and EmailOTP against these, and a failed send clears them to empty.
        /// </summary>
        string sMobileOTP, sEmailOTP;


        /// <summary>
        /// Doubles as the mobile button's state. OnSendMobileCommand branches on the exact strings
        /// "SEND" and "VERIFY", so changing this text changes behaviour.
        /// </summary>
        private string _MobileText = "SEND";
        public string MobileText
        {
            get { return _MobileText; }
            set { SetProperty(ref _MobileText, value); }
        }

        private string _EmailText = "SEND";
        public string EmailText
        {
            get { return _EmailText; }
            set { SetProperty(ref _EmailText, value); }
        }

        /// <summary>
        /// Set false once the mobile code matches, and true again on a mismatch.
        /// </summary>
        private bool _enableMobile = true;
        public bool enableMobile
        {
            get { return _enableMobile; }
            set { SetProperty(ref _enableMobile, value); }
        }

        private bool _enableEmail = true;
        public bool enableEmail
        {
            get { return _enableEmail; }
            set { SetProperty(ref _enableEmail, value); }
        }

        
        /// <summary>
        /// Captured once at construction; OnSaveCommand re-reads Connectivity before using it.
        /// </summary>
        NetworkAccess accessType = Connectivity.Current.NetworkAccess;

        private bool _IsEmail;
        public bool IsEmail
        {
            get { return _IsEmail; }
            set { SetProperty(ref _IsEmail, value); }
        }


        /// <summary>
        /// Starts true with IsEmail false, matching the default radiotype of 0.
        /// </summary>
        private bool _IsMobile = true;
        public bool IsMobile
        {
            get { return _IsMobile; }
            set { SetProperty(ref _IsMobile, value); }
        }           
          

        /// <summary>
        /// Stays true until a mobile code matches. IsValid treats true as 'not yet verified' and
        /// blocks saving.
        /// </summary>
        private bool _MobileVerified = true;
        public bool MobileVerified
        {
            get { return _MobileVerified; }
            set { SetProperty(ref _MobileVerified, value); }
        }

        private bool _EmailVerified = true;
        public bool EmailVerified
        {
            get { return _EmailVerified; }
            set { SetProperty(ref _EmailVerified, value); }
        }

        /// <summary>
        /// Set true when the mobile code is confirmed; nothing in this class resets it.
        /// </summary>
        private bool _IsMobileDone = false;
        public bool IsMobileDone
        {
            get { return _IsMobileDone; }
            set { SetProperty(ref _IsMobileDone, value); }
        }

        private bool _IsEmailDone = false;
        public bool IsEmailDone
        {
            get { return _IsEmailDone; }
            set { SetProperty(ref _IsEmailDone, value); }
        }

        /// <summary>
        /// ischecked1 to ischecked3 match RadCommand parameters 0, 1 and 2. Only ischecked1 starts
        /// true, matching radiotype 0.
        /// </summary>
        private bool _ischecked1 = true;
        public bool ischecked1
        {
            get { return _ischecked1; }
            set
            { 
                SetProperty(ref _ischecked1, value); 
            }
        }

        private bool _ischecked2 = false;
        public bool ischecked2
        {
            get { return _ischecked2; }
            set
            { 
                SetProperty(ref _ischecked2, value); 
            }
        }

        private bool _ischecked3 = false;
        public bool ischecked3
        {
            get { return _ischecked3; }
            set
            {
                SetProperty(ref _ischecked3, value); 
            }
        }

        public ChangeEmailMobilePageViewModel(INavigationService navigationService,IRestClient restclient, IPageDialogService pageDialogService)
           
        {
                        this.NavigationService = navigationService;
            this.restClient = restclient;
            this.dialogService = pageDialogService;
            // The three button commands share IsEnabled as their can-execute check. Each handler
            // clears IsEnabled while its request runs and restores it in finally.
            SaveCommand = new DelegateCommand(async () => await this.OnSaveCommand(), () => IsEnabled);
            SendMobileCommand = new DelegateCommand(() => this.OnSendMobileCommand(), () => IsEnabled);
            SendEmailCommand = new DelegateCommand(() => this.OnSendEmailCommand(), () => IsEnabled);
            RadCommand = new DelegateCommand<object>((item) => this.OnRatdioTypeCommand(item));
            ResendTab = new DelegateCommand<object>((item) => this.OnResendOTPCommand(item));
            
        }

        /// <summary>
        /// Sends or verifies, depending on MobileText. Because the method is async void, the catch
        /// block swallows all exceptions, and finally always restores IsBusy and IsEnabled.
        /// </summary>
        private async void OnSendMobileCommand()
        {
            try
            {
                IsBusy = true;
                IsEnabled = false;

                // Only emptiness is checked here. IsMobileNumberFieldIsValid is not consulted, so
                // a number that failed the pattern can still be sent.
                if (!string.IsNullOrEmpty(MobileNumber))
                {
                    if (MobileText.Equals("SEND"))
                    {
                        UpdateEmailMobileNo body = new UpdateEmailMobileNo();
                        body.ClientCode = Settings.CardId;
                        body.token = Settings.AuthToken;
                        body.EmailID = "";
                        body.MobileNo = MobileNumber;
                        // Category 0 marks the request as being for the mobile number, and EmailID
                        // goes out empty.
                        body.UpdateCategory = Convert.ToString(0);
                        
                        var response = await restClient.PostAsync<Common>(AppConstants.FG_BaseURl + AppConstants.SendOTP, body,false);
                        // A null response leaves the button on SEND and shows no toast.
                        if (response != null)
                        {
                            if (response.Status.Equals(AppStrings.MessageSUCCESS))
                            {
                                await Toast.Make("OTP has been sent successfully.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();

                                // The response Message carries the expected code. Storing it and
                                // switching to VERIFY makes the next press compare instead of
                                // send.
                                sMobileOTP = response.Message;
                                MobileText = "VERIFY";
                            }
                            else
                            {
                                sMobileOTP = "";
                                MobileText = "SEND";
                                await Toast.Make(response.Message, CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                            }
                        }                        
                    }
                    else if (MobileText.Equals("VERIFY"))
                    {
                        // string.Equals is ordinal and case-sensitive. If no code was typed,
                        // MobileOTP is null, this call throws, and the catch ends the handler
                        // without a toast.
                        if (MobileOTP.Equals(sMobileOTP))
                        {
                            await Toast.Make("OTP verified successfully.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                            // These flags let IsValid pass the mobile check. MobileText stays
                            // "VERIFY", so a later press only re-compares.
                            enableMobile = false;
                            MobileVerified = false;
                            IsMobileDone = true;
                           
                        }
                        else
                        {
                            enableMobile = true;
                            await Toast.Make("OTP not match.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();

                        }
                    }
                }
                else
                {
                    await Toast.Make("Please Enter Mobile No", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            finally
            {
                IsBusy = false;
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Mirrors OnSendMobileCommand for the email field, using category 1, sEmailOTP, EmailText
        /// and the email flags.
        /// </summary>
        private async void OnSendEmailCommand()
        {
            try
            {
                IsBusy = true;
                IsEnabled = false;

                if (!string.IsNullOrEmpty(EmailAddress))
                {
                    if (EmailText.Equals("SEND"))
                    {
                        UpdateEmailMobileNo body = new UpdateEmailMobileNo();
                        body.ClientCode = Settings.CardId;
                        body.token = Settings.AuthToken;
                        body.EmailID = EmailAddress;
                        body.MobileNo = "";
                        body.UpdateCategory = Convert.ToString(1);

                        var response = await restClient.PostAsync<Common>(AppConstants.FG_BaseURl + AppConstants.SendOTP, body, false);
                        if (response != null)
                        {
                            if (response.Status.Equals(AppStrings.MessageSUCCESS))
                            {
                                await Toast.Make("OTP has been sent successfully.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();

                                sEmailOTP = response.Message;
                                EmailText = "VERIFY";
                            }
                            else
                            {
                                sEmailOTP = "";
                                EmailText = "SEND";
                                await Toast.Make(response.Message, CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                            }
                        }
                    }
                    else if (EmailText.Equals("VERIFY"))
                    {
                        // As with the mobile code, a null EmailOTP throws here and the catch ends
                        // the handler silently.
                        if (EmailOTP.Equals(sEmailOTP))
                        {
                            await Toast.Make("OTP verified successfully.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                            enableEmail = false;
                            EmailVerified = false;
                            IsEmailDone = true;

                        }
                        else
                        {
                            enableEmail = true;
                            await Toast.Make("OTP not match.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                        }
                    }
                }
                else
                {
                    await Toast.Make("Please Enter Email Id.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            finally
            {
                IsBusy = false;
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Requests a fresh code without changing the button text. With trype 0 only MobileNo is
        /// filled, with 1 only EmailID, and trype itself goes out as UpdateCategory. Success
        /// replaces only the matching stored code.
        /// </summary>
        private async void OnResendOTP(int trype)
        {
            try
            {
                IsBusy = true;
                IsEnabled = false;

                UpdateEmailMobileNo body = new UpdateEmailMobileNo();
                body.ClientCode = Settings.CardId;
                body.token = Settings.AuthToken;
                if (trype == 0)
                {
                    body.MobileNo = MobileNumber;
                }
                else
                {
                    body.MobileNo = "";
                }
                if (trype == 1)
                {
                    body.EmailID = EmailAddress;
                }
                else
                {
                    body.EmailID = "";
                }
                body.UpdateCategory = Convert.ToString(trype);

                var response = await restClient.PostAsync<Common>(AppConstants.FG_BaseURl + AppConstants.SendOTP, body, false);
                if (response != null)
                {
                    if (response.Status.Equals(AppStrings.MessageSUCCESS))
                    {
                        await Toast.Make("OTP has been sent successfully.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();

                        if (trype == 0)
                        {
                            sMobileOTP = response.Message;
                        }
                        else if (trype == 1)
                        {
                            sEmailOTP = response.Message;
                        }
                        
                    }
                    else
                    {
                        // A failure clears both stored codes, so a pending code for the other
                        // field is also dropped.
                        sMobileOTP = "";
                        sEmailOTP = "";
                        await Toast.Make(response.Message, CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            finally
            {
                IsBusy = false;
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Applies a selection only if the matching ischecked flag is already true when the command
        /// runs. A non-numeric parameter makes int.Parse throw and the catch leaves everything
        /// unchanged; numbers other than 0 to 2 are ignored.
        /// </summary>
        private void OnRatdioTypeCommand(object item)
        {
            try
            {
                switch (int.Parse(item.ToString()))
                {
                    case 0:
                        if (ischecked1)
                        {
                            radiotype = 0;
                            IsMobile = true;
                            IsEmail = false;
                        }
                        break;
                    case 1:
                        if (ischecked2)
                        {
                            radiotype = 1;
                            IsMobile = false;
                            IsEmail = true;
                        }
                        break;
                    case 2:
                        if (ischecked3)
                        {
                            // Mode 2 shows both fields.
                            IsMobile = true;
                            IsEmail = true;
                            radiotype = 2;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Maps tab 1 to the mobile resend (category 0) and tab 2 to the email resend (category 1).
        /// OnResendOTP is async void, so this returns before its request finishes, and the toasts
        /// here are not awaited.
        /// </summary>
        private void OnResendOTPCommand(object item)
        {
            try
            {
                switch (int.Parse(item.ToString()))
                {
                    case 1:
                        if (!string.IsNullOrEmpty(MobileNumber))
                        {
                            this.OnResendOTP(0);
                        }
                        else
                        {
                            Toast.Make("Please Enter Mobile No",  CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                        }
                        break;
                    case 2:
                        if (!string.IsNullOrEmpty(EmailAddress))
                        {
                            this.OnResendOTP(1);
                        }
                        else
                        {
                            Toast.Make("Please Enter Email Id.",  CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Checks internet, then IsValid for the chosen mode, then posts. Success shows the server
        /// message and navigates back. A failed status shows the message and stays on the page,
        /// while a null response or an exception shows "Please try again."
        /// </summary>
        async Task OnSaveCommand()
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
                        UpdateEmailMobileNo body = new UpdateEmailMobileNo();
                        // This body sets vchCardID, whereas the OTP requests set ClientCode, both
                        // from Settings.CardId. EmailID and MobileNo are both sent whatever the
                        // mode; UpdateCategory carries radiotype to say which apply.
                        body.vchCardID = Settings.CardId;
                        body.token = Settings.AuthToken;
                        body.EmailID = EmailAddress;
                        body.MobileNo = MobileNumber;
                        body.UpdateCategory = Convert.ToString(radiotype);
                     
                        var response = await restClient.PostAsync<Common>(AppConstants.FG_BaseURl + AppConstants.UpdateEmailMobileNo, body,false);
                        if (response != null)
                        {
                            if (response.Status.Equals(AppStrings.MessageSUCCESS))
                            {
                                await Toast.Make(response.Message,  CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                                await this.NavigationService.GoBackAsync();
                            }
                            else
                            {
                                await Toast.Make(response.Message,  CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                            }
                        }
                        else
                        {
                            await Toast.Make("Please try again.",  CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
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
                ex.ToString();
                await Toast.Make("Please try again.",  CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
            }
            finally
            {
              IsBusy = false;
              IsEnabled = true;
             }

        }

        /// <summary>
        /// Returns false if any check for the current radiotype fails, and refreshes the field
        /// flags so the page shows why. A field passes only when its setter left the flag false and
        /// the value is not blank. For example, radiotype 0 with "9876543210" and MobileVerified
        /// false returns true. Toasts are fired without awaiting.
        /// </summary>
        private bool IsValid()
        {
            bool isValid = true;

            if (radiotype == 0)
            {
                if (IsMobileNumberFieldIsValid == false && !string.IsNullOrWhiteSpace(MobileNumber))
                {
                    IsMobileNumberFieldIsValid = false;
                }
                else
                {
                    isValid = false;
                    IsMobileNumberFieldIsValid = true;
                }

                if (MobileVerified)
                {
                    Toast.Make("Please Verify the Mobile No.",  CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                    isValid = false;
                }
            }
            else if(radiotype == 1)
            {

                if (!string.IsNullOrWhiteSpace(EmailAddress) && IsEmailIDFieldIsValid == false)
                {
                    IsEmailIDFieldIsValid = false;
                }
                else
                {
                    isValid = false;
                    IsEmailIDFieldIsValid = true;
                }

                if (EmailVerified)
                {
                    isValid = false;
                    Toast.Make("Please Verify the Email Id.",  CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                }

            }
            else if (radiotype == 2)
            {
                if (IsMobileNumberFieldIsValid == false && !string.IsNullOrWhiteSpace(MobileNumber))
                {
                    IsMobileNumberFieldIsValid = false;
                }
                else
                {
                    isValid = false;
                    IsMobileNumberFieldIsValid = true;
                }

                if (!string.IsNullOrWhiteSpace(EmailAddress) && IsEmailIDFieldIsValid == false)
                {
                    IsEmailIDFieldIsValid = false;
                }
                else
                {
                    isValid = false;
                    IsEmailIDFieldIsValid = true;
                }

                // Only one verification toast appears: the email toast shows only once the mobile
                // number is already verified.
                if (MobileVerified)
                {
                    isValid = false;
                    Toast.Make("Please Verify the Mobile No.",  CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                }
                else if(EmailVerified)
                {
                    isValid = false;
                    Toast.Make("Please Verify the Email Id.",  CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                }
            }

            return isValid;
        }

    }
}
