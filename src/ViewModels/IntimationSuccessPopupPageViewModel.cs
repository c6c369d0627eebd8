/*
 * Handles taps on the popup shown after a claim intimation, parsing the tap parameter as a number.
 * Choice 1 closes the popups and reports the claim in Utils.ClaimNo to the status-update endpoint
 * before going home. Choice 2 flags the claim for document upload and opens the claim status page.
 * Both choices work through flags in the shared Utils class.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Models;
using Prism.Commands;
using Prism.Navigation;
using RGPopup.Maui.Services;
using System;
using System.Linq;

namespace JalsaVan.ViewModels
{
    public class IntimationSuccessPopupPageViewModel : ViewModelBase
    {
        private bool _is_checked;

        public DelegateCommand<object> TappGestureCommand { get; set; }

        public bool is_checked
        {
            get
            {
                return this._is_checked;
            }
            set
            {
                base.SetProperty<bool>(ref this._is_checked, value, "is_checked");
            }
        }

        public IntimationSuccessPopupPageViewModel(INavigationService navigationService)
        {
            this.NavigationService = navigationService;
            // Uses the shared RestClient instance, since this constructor is given no client.
            restClient = Services.RestClient.Instance;
            this.TappGestureCommand = new DelegateCommand<object>((object ob) => this.OnTappGestureCommand(ob));
        }

        private async void OnTappGestureCommand(object ob)
        {
            try
            {
                // A null or non-numeric parameter throws and is swallowed; other numbers do
                // nothing.
                int num = int.Parse(ob.ToString());
                switch (num)
                {
                    case 1:
                        {
                            if (PopupNavigation.Instance.PopupStack.Any())
                            {
                                await PopupNavigation.Instance.PopAllAsync(true);
                            }
                            // UpdateStatus is async void and not awaited, so the switch ends
                            // before the post finishes.
                            this.UpdateStatus(Utils.ClaimNo);
                            break;
                        }
                    case 2:
                        {
                            // Resets the visit flag, sets the verification flag and clears the
                            // tracked claim number before the toast and navigation.
                            Utils.IsVisited = false;
                            Utils.isVerified = true;
                            Utils.TrackClaimNo = string.Empty;

                            await Toast.Make(AppStrings.PLEASE_UPLOAD_DOCUMENT_FIRST, ToastDuration.Short, 14.0).Show();
                            await this.NavigationService.NavigateAsync("TrackClaimCardStatusDetail");

                            if (PopupNavigation.Instance.PopupStack.Any())
                            {
                                await PopupNavigation.Instance.PopAllAsync(true);
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }

        private async void UpdateStatus(string ClaimNo)
        {
            try
            {
                // isVerified is cleared before the post, so it stays false even if the post fails.
                Utils.isVerified = false;
                ClaimUpdate claimUpdate = new ClaimUpdate()
                {
                    ClientCode = Settings.CardId,
                    token = Settings.AuthToken,
                    ClaimNumber = ClaimNo,
                    UserId = Settings.UserID
                };
                // The reply is not inspected; any call that returns without throwing counts as
                // done.
                await this.restClient.PostAsync<Common>(AppConstants.FG_BaseURl + AppConstants.ClaimStausUpdate, claimUpdate, false);
                Utils.ClaimNo = string.Empty;
                // The absolute path resets the navigation stack to the home page.
                await this.NavigationService.NavigateAsync("/NavigationPage/HomePage");
            }
            catch (Exception ex)
            {
                ex.ToString();
                // On failure, Utils.ClaimNo is kept, no navigation happens, and a toast asks the
                // user to retry.
                await Toast.Make("Please try again.", ToastDuration.Short, 14.0).Show();
            }
        }
    }
}
