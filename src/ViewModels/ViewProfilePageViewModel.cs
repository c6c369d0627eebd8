/*
 * Backs a profile page that shows the proposer, product and a policy label, and lets the user open
 * detail, password, email/mobile and dependent-management pages. The constructor reads the display
 * values from Settings and wires each command to its handler. Each time the page is navigated to,
 * GetEnrollment fetches enrollment flags from the server and stores them in the boolean
 * properties. Filldata then copies those flags into a single-entry lstViewProfileModel for
 * binding. The four dependent-related commands check their flag when tapped: they navigate when it
 * is true and otherwise show a "Permission is not allowed" alert, so they stay blocked until a
 * response has set the flag.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Linq;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Views;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Microsoft.Maui.Controls;

namespace JalsaVan.ViewModels
{
    public class ViewProfilePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the permission flags. Each starts false, and GetEnrollment is the
        /// only code here that changes them, and then only to true.
        /// </summary>
        public bool _isDependent;
        public bool _isParentDependent;
        public bool _isNaturalDependent;
        private bool _isEnrollment;
        private string _ProposerName;
        private string _PolicyName;
        private string _ProductName;
        private bool _isTopUpDependent;

        private IEventTracker GoogleAnalyticsTracker;
      
        
        /// <summary>
        /// Replaced wholesale by Filldata rather than edited in place, so bindings see a new
        /// collection each time.
        /// </summary>
        private ObservableCollection<ViewProfile> _lstViewProfileModel;
        public DelegateCommand PolicyDetailCommand { get; set; }
        public DelegateCommand MemberDetailCommand { get; set; }
        public DelegateCommand DependentCommand { get; set; }
        public DelegateCommand ParentDependentCommand { get; set; }
        public DelegateCommand NaturalDependentCommand { get; set; }
        public DelegateCommand ChangePasswordCommand { get; set; }
        public DelegateCommand UpdateEmailMobileCommand { get; set; }
        public DelegateCommand TopUpCommand { get; set; }
        public bool isDependent
        {
            get { return _isDependent; }
            set { SetProperty(ref _isDependent, value); }
        }
        public bool isParentDependent
        {
            get { return _isParentDependent; }
            set { SetProperty(ref _isParentDependent, value); }
        }
        public bool isNaturalDependent
        {
            get { return _isNaturalDependent; }
            set { SetProperty(ref _isNaturalDependent, value); }
        }
        public bool isEnrollment
        {
            get { return _isEnrollment; }
            set { SetProperty(ref _isEnrollment, value); }
        }
        public string ProposerName
        {
            get { return _ProposerName; }
            set { SetProperty(ref _ProposerName, value); }
        }
        public string PolicyName
        {
            get { return _PolicyName; }
            set { SetProperty(ref _PolicyName, value); }
        }
        public string ProductName
        {
            get { return _ProductName; }
            set { SetProperty(ref _ProductName, value); }
        }
        public bool isTopUpDependent
        {
            get { return _isTopUpDependent;}
            set { SetProperty(ref _isTopUpDependent, value);}
        }
        public ObservableCollection<ViewProfile> lstViewProfileModel
        {
            get { return _lstViewProfileModel; }
            set { SetProperty(ref _lstViewProfileModel, value); }
        }
      /// <summary>
      /// Nothing else in this class assigns ProposerName, ProductName or PolicyName, so they keep
      /// the Settings values read when this instance was built.
      /// </summary>
      public ViewProfilePageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            PolicyDetailCommand = new DelegateCommand(() =>
            {
                OnPolicyDetailCommand();
            });
            MemberDetailCommand = new DelegateCommand(() =>
            {
                OnMemberDetailCommand();
            });
            DependentCommand = new DelegateCommand(() =>
            {
                OnDependentCommand();
            });
            ParentDependentCommand = new DelegateCommand(() =>
            {
                OnDependentParentCommand();
            });
            NaturalDependentCommand = new DelegateCommand(() =>
            {
                OnNaturalDependentCommand();
            });
            ChangePasswordCommand = new DelegateCommand(() =>
            {
                OnChangePasswordCommand();
            });
            UpdateEmailMobileCommand = new DelegateCommand(() =>
            {
                OnUpdateEmailMobileCommand();
            });
            TopUpCommand = new DelegateCommand(() =>
            {
                OnTopUpCommand();
            });

            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();
            ProposerName = Settings.ProposerName;
            ProductName = Settings.ProductName;
            // The comparison is exact and case-sensitive: only "G" gives a Group label, and every
            // other value falls to Retail; for example, PolicyNo "123" with Type "G" becomes "123
            // (Group)".
            if(Settings.Type.Equals("G"))
            {
                PolicyName = Settings.PolicyNo + " (Group)";
            }
            else
            {
                PolicyName = Settings.PolicyNo + " (Retail)";
            }
           
        }

        /// <summary>
        /// Runs on each arrival at the page, so the enrollment request is sent again every time and
        /// the flags are refreshed before the list is rebuilt.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            GetEnrollment();
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }

        private void Filldata()
        {
            // Clearing first makes the check below always create a fresh collection, so the list
            // holds exactly one entry after every call rather than growing.
            lstViewProfileModel = null;
            if(lstViewProfileModel == null)
            {
                lstViewProfileModel = new ObservableCollection<ViewProfile>();
            }
            // ProposerName is read from Settings directly, while PolicyNo takes the suffixed label
            // built in the constructor; the flags are snapshots, so later flag changes do not
            // update this entry until Filldata runs again.
            lstViewProfileModel.Add(new ViewProfile()
            {
                ProposerName = Settings.ProposerName,
                PolicyNo = PolicyName,
                isEnrollment = isEnrollment,
                isDependent = isDependent,
                isParentDependent = isParentDependent,
                isNaturalDependent = isNaturalDependent,
                isTopUpDependent = isTopUpDependent
            });
        }

        private async void OnUpdateEmailMobileCommand()
        {
            await NavigationService.NavigateAsync("ChangeEmailMobilePage");
        }

        private async void OnChangePasswordCommand()
        {
            await NavigationService.NavigateAsync("ChangePasswordPage");
        }

        /// <summary>
        /// The flag is read at tap time; before GetEnrollment finishes it is still false, so an
        /// early tap shows the alert even if the server would allow access.
        /// </summary>
        private async void OnDependentCommand()
        {
            if (isDependent)
            {
                await NavigationService.NavigateAsync("ManageDependentPage");
            }
            else
            {
                await dialogService.DisplayAlertAsync("Alert !", "Permission is not allowed", "Ok");
            }
        }
        private async void OnDependentParentCommand()
        {
            if (isParentDependent)
            {
                await NavigationService.NavigateAsync("ManageParentDependentPage");
            }
            else
            {
                await dialogService.DisplayAlertAsync("Alert !", "Permission is not allowed", "Ok");
            }
           
        }
        private async void OnNaturalDependentCommand()
        {
            if (isNaturalDependent)
            {
                await NavigationService.NavigateAsync("ManageNaturalDependentPage");
            }
            else
            {
                await dialogService.DisplayAlertAsync("Alert !", "Permission is not allowed", "Ok");
            }

        }
        private async void OnTopUpCommand()
        {
            if (isTopUpDependent)
            {
                await NavigationService.NavigateAsync("TopUpPage");
            }
            else
            {
                await dialogService.DisplayAlertAsync("Alert !", "Permission is not allowed", "Ok");
            }

        }
        /// <summary>
        /// Member and policy detail both open ProfileDetailPage; only the "title" parameter tells
        /// the target page which view to show.
        /// </summary>
        private async void OnMemberDetailCommand()
        {
            NavigationParameters param = new NavigationParameters();
            param.Add("title", "Members Detail");
            await NavigationService.NavigateAsync("ProfileDetailPage", param);
        }
        private async void OnPolicyDetailCommand()
        {
            NavigationParameters param = new NavigationParameters();
            param.Add("title", "Policy Detail"); 
            await NavigationService.NavigateAsync("ProfileDetailPage", param);
        }



        /// <summary>
        /// async void so it can be started from OnNavigatedTo; a failed request shows a failure
        /// alert, and Filldata is then skipped, leaving the previous list in place.
        /// </summary>
        private async void GetEnrollment()
        {
            try
            {
                // Set before the await so the page shows its busy state for the whole request; the
                // finally block clears it on success and failure alike.
                IsBusy = true;
                // The path is the base URL plus the enrollment-flag route, followed by "/" and the
                // card id, then "/" and the auth token, both taken from Settings.
                EnrollmentResponse _EnrollmentResponse = await restClient.GetAsync<EnrollmentResponse>(AppConstants.FG_BaseURl + AppConstants.En_GetEnrollmentFlag + "/" + Settings.CardId + "/" + Settings.AuthToken, false);
                // A null response leaves isEnrollment and all four flags unchanged, yet Filldata
                // below still runs and rebuilds the list from the existing values.
                if (_EnrollmentResponse != null)
                {
                    // Flags are only ever raised here, never lowered, so a flag set to true by an
                    // earlier response on this instance stays true even if a later response no
                    // longer says "Show".
                    isEnrollment = true;
                    // Only the first entry of EnrollementFlagList is consulted. An empty list or a
                    // null flag counts as not shown. The comparison is case-sensitive: only exactly
                    // "Show" grants access.
                    if (_EnrollmentResponse.EnrollementFlagList.Select(x => x.DependentFlag).FirstOrDefault() == "Show")
                    {
                        isDependent = true;
                    }
                    if (_EnrollmentResponse.EnrollementFlagList.Select(x => x.ParentFlag).FirstOrDefault() == "Show")
                    {
                        isParentDependent = true;
                    }
                    if (_EnrollmentResponse.EnrollementFlagList.Select(x => x.NaturalFlag).FirstOrDefault() == "Show")
                    {
                        isNaturalDependent = true;
                    }
                    if (_EnrollmentResponse.EnrollementFlagList.Select(x => x.TopUpFlag).FirstOrDefault() == "Show")
                    {
                        isTopUpDependent = true;
                    }


                }
                // Outside the null check, so the list is rebuilt whenever the request completes
                // without an exception, whether or not a response object came back.
                Filldata();
            }
            catch(Exception ex)
            {
                ex.ToString();
                await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
            }
            finally
            {
                // Runs after the failure alert has been dismissed, so on failure the busy state
                // lasts until the user taps Ok.
                IsBusy = false; 
            } 
            
        }
    }
}
