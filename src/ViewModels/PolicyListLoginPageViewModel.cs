/*
 * Lists the signed-in user's policies and lets them pick one to continue into the app. On
 * navigation, GetPolicyList fetches the policies for the card, group, employee and token held in
 * Settings and binds them to ListData. Tapping an item posts its client code for a new account
 * token. If a token comes back, the tap rewrites the shared Settings with that policy's details
 * and then resets navigation to the home page. Other screens build their requests from those
 * Settings values, so the writes come before the navigation call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using JalsaVan.Constants;
using JalsaVan.Models.MemberDetailModel;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Settings = JalsaVan.Helpers.Settings;

namespace JalsaVan.ViewModels
{
    public class PolicyListLoginPageViewModel : ViewModelBase
    {
        IEventTracker GoogleAnalyticsTracker;
        private List<PolicyList> _lst;
        /// <summary>
        /// Starts true and is set false once the first fetch ends, whether it succeeded, found
        /// nothing or failed.
        /// </summary>
        private bool _isNodata = true;

        public DelegateCommand<PolicyList> TapCommand { get; set; }
        public bool isNodata
        {
            get { return _isNodata; }
            set
            {
                SetProperty(ref _isNodata, value);
            }
        }
        public PolicyListLoginPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
           this.NavigationService = navigationService;
           restClient = restclient;
           dialogService = pageDialogService;
           // The async lambda wraps the Task-returning handler, but the command does not wait for
           // it, so the handler does its own error handling.
           TapCommand = new DelegateCommand<PolicyList>(async (item) =>
            {
                await TapCommandClickedEvent(item);
           }); 

            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The fetch starts on every arrival at the page, so returning here reloads the list.
            // GetPolicyList is async void, so OnNavigatedTo returns before it finishes.
            GetPolicyList();
		}

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }

        public List<PolicyList> ListData
        {
            get { return _lst; }
            set { SetProperty(ref _lst, value); }
        }
        async void GetPolicyList()
        {
            try
            {
                {
                    // The URL is the base plus the list path, followed by four slash-separated
                    // Settings values in a fixed order: card, group, employee number, token.
                    PolicyListResponse result = await restClient.GetAsync<PolicyListResponse>(AppConstants.FG_BaseURl + AppConstants.PolicyList + "/" + Settings.CardId + "/" + Settings.CorporateGroupID + "/" + Settings.EmployeeNo + "/" + Settings.AuthToken, false);

                    // An empty or missing response leaves ListData as it was, so a previously
                    // loaded list stays on screen.
                    if (result != null && result.PolicyList.Count > 0)
                    {
                        ListData = result.PolicyList;
                    }

                    RaisePropertyChanged("ListData");
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded; the only visible effect is that isNodata still turns
                // false in finally.
                ex.ToString();
            }
            finally
            {
                isNodata = false;
            }
        }
        private async Task TapCommandClickedEvent(PolicyList obj)
        {
            try
            {
                // IsBusy stays true across both the token request and the navigation, and finally
                // clears it even when either one throws.
                IsBusy = true;
                AccountToken acctoken = new AccountToken();
                acctoken.UID = obj.ClientCode;
                AccountNewToken result = await restClient.PostAsync<AccountNewToken>(AppConstants.FG_BaseURl + AppConstants.SetAccountToken, acctoken, false);
                if (result != null)
                {
                    // Without a token number nothing is saved and no navigation happens, so the
                    // user stays on the list with no message.
                    if (obj != null && result.vchTokenNumber != null)
                    {

                        // ClientId falls back to an empty string; the other fields are copied as
                        // they are, nulls included.
                        Settings.UserID = obj.ClientId ?? "";
                        Settings.ProposerName = obj.ClientName;
                        Settings.PolicyNo = obj.PolicyNo;
                        Settings.ProductName = obj.ProductName;
                        // CardId and AuthToken are overwritten here, so later requests built from
                        // Settings address the chosen policy with its new token.
                        Settings.CardId = obj.ClientCode;
                        Settings.PolicyInfoId = obj.PolicyInfoId;
                        Settings.LoginPreference = "Login";
                        Settings.AuthToken = result.vchTokenNumber;
                        // The leading slash makes this an absolute Prism navigation, which
                        // replaces the stack, so the user can't go back to this list.
                        await NavigationService.NavigateAsync("/NavigationPage/HomePage");
                    }
                    var dict = new Dictionary<string, string>
                        {
                            { "User ID", Settings.UserID },
                            { "Perposer Name",  Settings.ProposerName},
                            { "Client Code" ,obj.ClientCode}
                        };

                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                await Toast.Make("Please try again.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
