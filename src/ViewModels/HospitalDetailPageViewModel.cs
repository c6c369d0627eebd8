/*
 * Shows branch details for a hospital chosen on the previous page. OnNavigatedTo takes the
 * HospitalModel passed under "objHospitalModel", and when one is present FillHospitalAddressData
 * fetches detail rows by its NspId. Each row offers a call command, which opens the platform
 * dialer with its number, and a directions command, which opens a maps URL for its address. The
 * home command returns to the navigation root.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    public class HospitalDetailPageViewModel : ViewModelBase
    {
        public DelegateCommand buttonHomeCommand { get; set; }
        public DelegateCommand<HospitalDetails> diallerCommand { get; set; }
        public DelegateCommand<HospitalDetails> Direction { get; set; }

        private IEventTracker GoogleAnalyticsTracker;

        private HospitalModel _objHospitalModel;
        public HospitalModel objHospitalModel
        {
            get
            {
                return _objHospitalModel;
            }
            set
            {
                SetProperty(ref _objHospitalModel, value);
            }
        }

        private List<HospitalDetails> _lstHospitalDetails;
        public List<HospitalDetails> lstHospitalDetails
        {
            get
            {
                return _lstHospitalDetails;
            }
            set
            {
                SetProperty(ref _lstHospitalDetails, value);
            }
        }

        public HospitalDetailPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            // CanExecute reads IsEnabled, which this class never changes.
            buttonHomeCommand = new DelegateCommand(() =>
            {
                OnButtonHomeCommandClicked();
            }, () => IsEnabled
            );

            // Both row commands receive the tapped HospitalDetails as their parameter.
            diallerCommand = new DelegateCommand<HospitalDetails>((async (item) =>
            {
                await OnDiallerCommandClicked(item);

            }));

            Direction = new DelegateCommand<HospitalDetails>((async (item) =>
            {
                await OnDirectionCommandClicked(item);

            }));


            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // A value under this key that is not a HospitalModel makes the cast throw here,
            // outside any try.
            objHospitalModel = (HospitalModel)parameters["objHospitalModel"];
            if (objHospitalModel != null)
            {
                FillHospitalAddressData();
            }

        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }

        public void OnButtonHomeCommandClicked()
        {
            NavigationService.GoBackToRootAsync();

        }

        public async Task OnDirectionCommandClicked(HospitalDetails objHospitalDetails)
        {
            try
            {
                if (objHospitalDetails != null && !String.IsNullOrEmpty(objHospitalDetails.Address))
                {
                    // For example, "12 Main St #4" with a trailing newline is sent as
                    // "12%20Main%20St%20%234". Other characters, such as commas, pass through
                    // unchanged.
                    var Address = objHospitalDetails.Address;
                    // Newlines are removed and spaces, # and & are escaped so the whole address
                    // stays in the daddr value of the URL query.
                    Address = (Address.Replace("\n", "")).Replace(" ", "%20").Replace("#", "%23").Replace("&", "%26");


                    // Only iOS and Android open a maps URL; on any other platform the command does
                    // nothing.
                    if (Microsoft.Maui.Devices.DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        await Launcher.Default.OpenAsync("http://maps.apple.com/?daddr=" + Address);

                    }
                    else if (Microsoft.Maui.Devices.DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        await Launcher.OpenAsync("http://maps.google.com/?daddr=" + Address);
                    }

                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }

        public async Task OnDiallerCommandClicked(HospitalDetails objHospitalDetails)
        {
            try
            {
                if (objHospitalDetails != null && !String.IsNullOrEmpty(objHospitalDetails.ContactNumberBumber))
                {
                    // With a dialer code, both parts are trimmed and joined, so " 080" and
                    // "12345678 " dial "08012345678". Without a code, the number is passed
                    // untrimmed.
                    if (!String.IsNullOrWhiteSpace(objHospitalDetails.PhoneNumberDialerCode))
                    {
                        PhoneDialer.Default.Open(objHospitalDetails.PhoneNumberDialerCode.Trim() + objHospitalDetails.ContactNumberBumber.Trim());
                    }
                    else
                    {
                        PhoneDialer.Default.Open(objHospitalDetails.ContactNumberBumber);
                    }
                }
            }
            catch (FeatureNotSupportedException)
            {

                // Only an unsupported dialer produces a message; every other exception is ignored.
                await dialogService.DisplayAlertAsync("Error", "Phone Dialer is not supported on this device.", "Ok");
            }
            catch (Exception)
            {
            }
        }

        private async void FillHospitalAddressData()
        {
            try
            {
                // A null NspId throws on Length and ends in the catch's toast; an empty one skips
                // the request.
                if (objHospitalModel != null && objHospitalModel.NspId.Length > 0)
                {
                    // The path places a literal "null" segment between NspId and the card id, then
                    // the token.
                    var Response = await restClient.GetAsync<List<HospitalDetails>>(AppConstants.FG_BaseURl + AppConstants.HospitalDetails + objHospitalModel.NspId + "/null" + "/" + Settings.CardId + "/" + Settings.AuthToken);

                    // A null or empty result leaves the previous list in place, and the change
                    // notification is raised either way.
                    if (Response != null && Response.Count > 0)
                    {
                        lstHospitalDetails = Response;
                    }

                    RaisePropertyChanged("lstHospitalDetails");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                await Toast.Make("Please try again.Something went to wrong.", ToastDuration.Short, 14).Show();
            }

        }
    }
}
