/*
 * Shows the detail records for one branch and lets the user email that branch or open map
 * directions to it. The record list arrives only through navigation parameters:
 * BranchSearchedPageViewModel fetches it and passes it under the key
 * "lstBranchSearchRecordDetailModel", which OnNavigatedTo casts back to a list. The constructor
 * builds all three commands. The email and directions commands take the tapped record as their
 * parameter. The home command returns to the navigation root, and its CanExecute reads IsEnabled.
 */
using JalsaVan.Constants;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    public class BranchDetailsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field that stays null until OnNavigatedTo assigns it from the navigation
        /// parameters.
        /// </summary>
        List<BranchSearchRecordDetailModel> _lstBranchSearchRecordDetailModel;
        IEventTracker GoogleAnalyticsTracker;
        public DelegateCommand buttonHomeCommand { get; set; }
        /// <summary>
        /// The parameter is the record the user tapped; a null record or an empty Address makes the
        /// command do nothing.
        /// </summary>
        public DelegateCommand<BranchSearchRecordDetailModel> Direction { get; set; }
        public DelegateCommand<BranchSearchRecordDetailModel> emailCommand { get; set; }

        /// <summary>
        /// Bound list; assigning through SetProperty raises change notification so the page shows
        /// the new records.
        /// </summary>
        public List<BranchSearchRecordDetailModel> lstBranchSearchRecordDetailModel
        {
            get { return _lstBranchSearchRecordDetailModel; }
            set { SetProperty(ref _lstBranchSearchRecordDetailModel, value); }
        }

        public BranchDetailsPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            buttonHomeCommand = new DelegateCommand(() =>
            {
                OnButtonHomeCommandClicked();
            }, () => IsEnabled);
            this.emailCommand = new DelegateCommand<BranchSearchRecordDetailModel>(async item => { await this.OnEmailCommandClicked(item); });
            Direction = new DelegateCommand<BranchSearchRecordDetailModel>(async (item) => { await OnDirectionCommandClicked(item); });
            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The key must match the one FillBranchDetailDataAsync adds, and the stored value must
            // be a List of BranchSearchRecordDetailModel or the cast throws.
            lstBranchSearchRecordDetailModel = (List<BranchSearchRecordDetailModel>)parameters["lstBranchSearchRecordDetailModel"];
        }

        public void OnButtonHomeCommandClicked()
        {
            NavigationService.GoBackToRootAsync();
        }

        public async Task OnEmailCommandClicked(BranchSearchRecordDetailModel objBranchSearchRecordDetailModel)
        {
            try
            {
                // A null record or an empty BindingEmailAddress leaves the method with no composer
                // opened and no message shown.
                if (objBranchSearchRecordDetailModel != null && !string.IsNullOrEmpty(objBranchSearchRecordDetailModel.BindingEmailAddress))
                {
                    // Subject and body are left empty so the user fills them in the mail composer;
                    // only the branch address goes in To.
                    var emailmessage = new Microsoft.Maui.ApplicationModel.Communication.EmailMessage()
                    {
                        Subject = "",
                        Body = "",
                        To = new List<string>() { objBranchSearchRecordDetailModel.BindingEmailAddress }
                    };
                    // ComposeAsync throws FeatureNotSupportedException when the device cannot send
                    // email, which the first catch turns into an alert; any other exception ends
                    // the method with no message.
                    await Microsoft.Maui.ApplicationModel.Communication.Email.ComposeAsync(emailmessage);
                    return;
                }

            }
            catch (Microsoft.Maui.ApplicationModel.FeatureNotSupportedException fbsEx)
            {
                // Email is not supported on this device
                await dialogService.DisplayAlertAsync("Error", "Email Option is not supported on this device.", "Ok");
            }
            catch (Exception ex)
            {
                // Some other exception occurred
            }
        }

        public async Task OnDirectionCommandClicked(BranchSearchRecordDetailModel objBranchSearchRecordDetailModel)
        {
            try
            {
                if (objBranchSearchRecordDetailModel != null && !string.IsNullOrEmpty(objBranchSearchRecordDetailModel.Address))
                {
                    // Newlines are removed and spaces become %20 so the address fits in the daddr
                    // query, e.g. "1 High St" becomes "1%20High%20St"; no other characters are
                    // changed.
                    var address = objBranchSearchRecordDetailModel.Address.Replace("\n", "").Replace(" ", "%20");
                    // Only iOS and Android open a map, with daddr giving the destination; on any
                    // other platform the command does nothing.
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                        await Launcher.OpenAsync("http://maps.apple.com/?daddr=" + address);
                    else if (DeviceInfo.Platform == DevicePlatform.Android)
                        await Launcher.OpenAsync("http://maps.google.com/?daddr=" + address);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the launcher are caught here and the user sees nothing.
                ex.Message.ToString();
            }
        }
    }
}
