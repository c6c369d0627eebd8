/*
 * Backs the contact page: one command opens the device email composer addressed to a single
 * support address with the subject "Enquiry", and four commands each open the phone dialer with a
 * fixed number. When the platform lacks the feature, a dialog alert tells the user.
 */
using JalsaVan.Interfaces;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    public class ContactUsPageViewModel : ViewModelBase
    {
        public DelegateCommand LinkEmailCommnd { get; set; }
        public DelegateCommand LinkPhone1Commnd { get; set; }
        public DelegateCommand LinkPhone2Commnd { get; set; }
        public DelegateCommand LinkPhone3Commnd { get; set; }
        public DelegateCommand LinkPhone4Commnd { get; set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="pageDialogService"></param>
        public ContactUsPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            // The phone handlers are synchronous; the async lambdas just call them, so every
            // exception is handled inside each handler.
            LinkEmailCommnd = new DelegateCommand(async () => await OnEmailCommandClicked());
            LinkPhone1Commnd = new DelegateCommand(async () => onPhone1Clicked());
            LinkPhone2Commnd = new DelegateCommand(async () => onPhone2Clicked());
            LinkPhone3Commnd = new DelegateCommand(async () => onPhone3Clicked());
            LinkPhone4Commnd = new DelegateCommand(async () => onPhone4Clicked());
        }

        public async Task OnEmailCommandClicked()
        {
            try
            {
                var EmailTo = new List<string>();
                EmailTo.Add("care@insurer.example");

                EmailMessage message = new EmailMessage
                {
                    Subject = "Enquiry",
                    Body = "",
                    To = EmailTo
                };
                // ComposeAsync hands the message to the platform mail app; a device without one
                // raises FeatureNotSupportedException, which the catch below handles.
                await Microsoft.Maui.ApplicationModel.Communication.Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // The exception object is not used; its type alone selects the unsupported-feature
                // alert.
                _ = fbsEx;
                await dialogService.DisplayAlertAsync("Error", "Email Option is not supported on this device.", "Ok");
            }
            catch (Exception ex)
            {
                // Any other failure is dropped without telling the user.
                ex.Message.ToString();
            }
        }
        public void onPhone1Clicked()
        {
            try
            {
                // Any exception from PhoneDialer.Open leads to the same alert; the other three
                // handlers follow this pattern with their own numbers.
                PhoneDialer.Open("1800 000 0101");
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                // The alert task is not awaited, so the method returns while the dialog is still
                // showing.
                dialogService.DisplayAlertAsync("Error", "Phone Dialer is not supported on this device.", "Ok");
            }
        }
        public void onPhone2Clicked()
        {
            try
            {
                PhoneDialer.Open("1800 000 0102");
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                dialogService.DisplayAlertAsync("Error", "Phone Dialer is not supported on this device.", "Ok");
            }
        }
        public void onPhone3Clicked()
        {
            try
            {
                PhoneDialer.Open("1800 000 0103");
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                dialogService.DisplayAlertAsync("Error", "Phone Dialer is not supported on this device.", "Ok");
            }
        }
        public void onPhone4Clicked()
        {
            try
            {
                PhoneDialer.Open("1800 000 0104");
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                dialogService.DisplayAlertAsync("Error", "Phone Dialer is not supported on this device.", "Ok");
            }
        }
    }
}
