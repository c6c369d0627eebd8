/*
 * Shows either a policy's details or its members' details, depending on the "title" navigation
 * parameter. OnNavigatedTo sets the matching visibility flag and starts one fetch. The fetch loads
 * a model from the server using Settings.CardId and Settings.AuthToken, and goes back with a toast
 * if nothing returns. The two commands act on items of those models: one opens a policy copy link,
 * and the other builds a member profile address and opens it in the external browser.
 */
using System;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Models.MemberDetailModel;
using JalsaVan.Services;
using JalsaVan.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Command = Prism.Commands.DelegateCommand;
using Settings = JalsaVan.Helpers.Settings;

namespace JalsaVan.ViewModels
{
    public class ProfileDetailPageViewModel : ViewModelBase
    {
        String DownloadURL;
        private PolicyDetailModel policyDetailModel;
        private MemberDetailModel memberDetailModel;
        private bool ispolicyDetail;
        private bool ismemberDetail;
        public DelegateCommand<Policy> buttonDownloadCommand { get; set; }
        public DelegateCommand<Member> MemberProfileCommand { get; set; }
        public PolicyDetailModel PolicyDetailModel
        {
            get { return policyDetailModel; }
            set { SetProperty(ref policyDetailModel, value); }
        }

        public MemberDetailModel MemberDetailModel
        {
            get { return memberDetailModel; }
            set { SetProperty(ref memberDetailModel, value); }
        }

        public bool IspolicyDetail
        {
            get { return ispolicyDetail; }
            set { SetProperty(ref ispolicyDetail, value); }
        }

        public bool IsmemberDetail
        {
            get { return ismemberDetail; }
            set { SetProperty(ref ismemberDetail, value); }
        }
        public ProfileDetailPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            this.NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            // Both models start as empty instances, so bindings have an object before any fetch
            // completes.
            policyDetailModel = new PolicyDetailModel();
            memberDetailModel = new MemberDetailModel();
            // Both handlers are synchronous; they start their launch or toast without awaiting it.
            buttonDownloadCommand = new DelegateCommand<Policy>((item) =>
            {
                ButtonDownloadClicked(item);
            });
            MemberProfileCommand = new DelegateCommand<Member>((item) =>
            {
                MemberProfileClicked(item);
            });
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The title also chooses the mode: exactly "Policy Detail" loads the policy, and any
            // other title loads members.
            Title = (String)parameters["title"];

            if (Title.Equals("Policy Detail"))
            {
                // Only one of the two flags is set on each visit; the other keeps whatever value
                // it already had.
                IspolicyDetail = true;
                // The fetch methods are async void, so the notifications below run before the data
                // arrives. Each fetch raises its own notification when it is done.
                GetPolicyDetail();
            }
            else
            {
                IsmemberDetail = true;
                GetMembersDetail();
            }

            RaisePropertyChanged("Title");
            RaisePropertyChanged("IspolicyDetail");
            RaisePropertyChanged("IsmemberDetail");
            
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }

        async void GetPolicyDetail()
        {
            try
            {
                IsBusy = true;
                // The request path appends the card ID directly to the ViewProfile constant, then
                // a slash and the token.
                PolicyDetailModel = await restClient.GetAsync<PolicyDetailModel>(AppConstants.FG_BaseURl + AppConstants.ViewProfile + Settings.CardId + "/" + Settings.AuthToken, false);
                if (PolicyDetailModel==null)
                {
                    // A null result shows a no-record toast and leaves the page, since there is
                    // nothing to display.
                    await Toast.Make(AppStrings.NO_RECORD_FOUND, ToastDuration.Short, 14).Show();
                    await NavigationService.GoBackAsync();
                }
                RaisePropertyChanged("PolicyDetailModel");
            }
            catch (Exception ex)
            {
                // The exception is discarded, so the initial or previous model stays on screen
                // once IsBusy clears.
                ex.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }
        async void GetMembersDetail()
        {
            try
            {
                IsBusy = true;
                // Same pattern as GetPolicyDetail, but with the ViewMember path and the member
                // model.
                MemberDetailModel = await restClient.GetAsync<MemberDetailModel>(AppConstants.FG_BaseURl + AppConstants.ViewMember + Settings.CardId + "/" + Settings.AuthToken, false);
                if (MemberDetailModel == null)
                {
                    await Toast.Make(AppStrings.NO_RECORD_FOUND, ToastDuration.Short, 14).Show();
                    await NavigationService.GoBackAsync();
                }
                RaisePropertyChanged("MemberDetailModel");
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }
        public void ButtonDownloadClicked(Policy item)
        {
            try
            {
                // A null or empty PolicyCopyURL shows a toast instead of opening anything.
                if (!string.IsNullOrEmpty(item.PolicyCopyURL))
                {
                    DownloadURL = item.PolicyCopyURL;                    
                    // Hands the URL to the platform launcher, which opens it in whatever app
                    // handles that kind of address.
                    Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(DownloadURL);
                   
            }
                else
                {
                    
                    Toast.Make(AppStrings.POLICY_COPY_NOT_AVAILABLE, ToastDuration.Short, 14).Show();
                }
                
            }
            catch(Exception ex)
            {
                ex.ToString();
            }
        }
        public void MemberProfileClicked(Member item)
        {
            try
            {
                // CardNo is only checked for presence; the address itself is built from PId, CId,
                // Type and MemberCode.
                if (!string.IsNullOrEmpty(item.CardNo))
                {
                   // Example: PId 5, CId 9, Type "S" and MemberCode "M1" give the profile URL
                   // constant followed by "?PId=5&CId=9&Type=S&Code=M1".
                   string url = AppConstants.FG_WEB_MEMBER_PROFILE_URL + "?PId=" + item.PId + "&CId=" + item.CId + "&Type=" + item.Type+ "&Code=" + item.MemberCode;
                    ViewMemberProfile(url);
                }
                else
                {
                    Toast.Make(AppStrings.MEMBER_DETAILS_NOT_AVAILABLE, ToastDuration.Short, 14).Show();
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        private void ViewMemberProfile(string Url)
        {         
            // External mode opens the system browser rather than an in-app view.
            Browser.OpenAsync(Url, BrowserLaunchMode.External);
        }
    }
}
