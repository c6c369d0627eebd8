/*
 * Loads a card's parent dependents from the server, shows them as display rows, and lets the user
 * add, edit, delete or final-submit them. GetDetail refetches the list on each navigation to the
 * page and stores it in the response field. Edit and delete find rows there by DependentId, and a
 * confirmed delete removes the row there before DList is rebuilt from it. Add and edit pass the
 * chosen row to AddParentDependentPage through Utils.ParentDependentDetails. Here enumIsVerified
 * is a bool, so the verified checks test it directly, and rows carry premium fields but no file to
 * open.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Alerts;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Views;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace JalsaVan.ViewModels
{
    public class ManageParentDependentPageViewModel : ViewModelBase
    {
        public DelegateCommand ButtonAddCommand { get; set; }

        public DelegateCommand ButtonFinalCommand { get; set; }

        public DelegateCommand<object> ButtonDeleteCommand { get; set; }

        public DelegateCommand<object> ButtonEditCommand { get; set; }

        /// <summary>
        /// Holds the last list fetched by GetDetail and is null until that call returns. Edit and
        /// delete read rows from it, and a confirmed delete removes its row here.
        /// </summary>
        private DependentParentResponse response;
        private bool _finished;
        /// <summary>
        /// True only when the first row's enumIsVerified is true. It is reset to false on a null
        /// response, but the delete path leaves it unchanged.
        /// </summary>
        public bool finished
        {
            get { return _finished; }
            set { SetProperty(ref _finished, value); }
        }

        private bool _IsFinalSubmitted;
        /// <summary>
        /// GetDetail sets this to the opposite of finished, and it is also set true when no records
        /// remain.
        /// </summary>
        public bool IsFinalSubmitted
        {
            get { return _IsFinalSubmitted; }
            set { SetProperty(ref _IsFinalSubmitted, value); }
        }

        private bool _IsNorecord;
        /// <summary>
        /// True on a null response or after a delete empties the list. False after any non-null
        /// response, even one with zero rows.
        /// </summary>
        public bool IsNorecord
        {
            get { return _IsNorecord; }
            set { SetProperty(ref _IsNorecord, value); }
        }

        private IList _DList;
        /// <summary>
        /// Holds anonymous row objects, or null when there are no records. Final submit refuses
        /// only the null case.
        /// </summary>
        public IList DList
        {
            get { return _DList; }
            set { SetProperty(ref _DList, value); }
        }

        private bool _isFinal;
        public bool isFinal
        {
            get { return _isFinal; }
            set { SetProperty(ref _isFinal, value); }
        }

        public ManageParentDependentPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            // Only add and final read IsEnabled as a can-execute check. Edit and delete take the
            // row's DependentId as an object and convert it with Convert.ToInt32.
            ButtonAddCommand = new DelegateCommand(async () => await OnButtonAddCommand(), () => IsEnabled);
            ButtonFinalCommand = new DelegateCommand(async () => await OnButtonFinalCommand(), () => IsEnabled);
            ButtonDeleteCommand = new DelegateCommand<object>((item) => OnButtonDeleteCommand(item));
            ButtonEditCommand = new DelegateCommand<object>((item) => OnButtonEditCommand(item));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // GetDetail is async void, so rows arrive after this method returns, and every visit
            // fetches them again.
            GetDetail();
        }

        public async Task OnButtonAddCommand()
        {
            // A fresh empty object replaces any row that edit left there, so the add page does not
            // start from it.
            Utils.ParentDependentDetails = new ParentDependent();
            IsEnabled = false;
            await NavigationService.NavigateAsync($"{nameof(AddParentDependentPage)}");
            IsEnabled = true;
        }

        private async void OnButtonEditCommand(object data)
        {
            // When no row matches, the detail page gets null.
            Utils.ParentDependentDetails = response.ParentDependentList.FirstOrDefault(x => x.DependentId == Convert.ToInt32(data));
            await NavigationService.NavigateAsync($"{nameof(AddParentDependentPage)}");

        }

        /// <summary>
        /// The row is removed from the local list and the toast shown only after the server has
        /// confirmed the delete.
        /// </summary>
        private async void OnButtonDeleteCommand(object data)
        {
            // The row is looked up before the server call, so the reference to remove is ready
            // once the delete is confirmed.
            var deleterecord = response.ParentDependentList.FirstOrDefault(x => x.DependentId == Convert.ToInt32(data));
            if (!await Delete(Convert.ToInt32(data)))
            {
                return;
            }
            response.ParentDependentList.Remove(deleterecord);

            // Example: with rows 3 and 4, deleting 3 rebuilds the rows with one entry. Deleting 4
            // next switches to the no-records state.
            if (response.ParentDependentList.Count > 0)
            {
                // IsEdit here depends only on enumIsVerified. An unverified "Self" row therefore
                // gets IsEdit "true" but IsDelete "false", and these flags must match the ones
                // GetDetail builds.
                DList = response.ParentDependentList.Select(x => new
                {
                    x.DependentId,
                    x.Relationship,
                    x.DateofBirth,
                    x.DateOfMarraige,
                    x.DependentName,
                    x.dtPolStrtdate,
                    x.Age,
                    x.enumIsVerified,
                    x.enumiswithoutself1,
                    x.Gender,
                    x.intdepependentuploaded,
                    x.intPolicyEndorsementId,
                    x.vchselfremark,
                    x.mnySuminsured,
                    x.Premium,
                    x.GST,
                    x.TotalPremium,
                    IsEdit = !x.enumIsVerified ? "true" : "false",
                    IsDelete = x.DependentId == 0 || x.enumIsVerified || x.Relationship == "Self" || x.intdepependentuploaded == 1 ? "false" : "true",
                }).ToList();
            }
            else
            {
                // Unlike the null-response branch in GetDetail, finished is not reset here.
                IsFinalSubmitted = true;
                IsNorecord = true;
                isFinal = false;
                DList = null;
            }

            // Raised explicitly as well as by the setter, so a notice goes out even if the new
            // value equals the old one.
            RaisePropertyChanged("DList");
            var toast = Toast.Make(AppStrings.SUCCESSFULLY_DETEDTED, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
            _ = toast.Show();
        }

        /// <summary>
        /// Answers whether the server deleted the row; on any failure the user is told to try again.
        /// </summary>
        private async Task<bool> Delete(int DependentId)
        {
            try
            {
                var DependentData = new DependentData();
                DependentData.CardId = Settings.CardId;
                DependentData.token = Settings.AuthToken;
                DependentData.DependentId = DependentId;
                DependentData.Flag = "D";

                // Only a non-null result with Code 200 returns true. Every other outcome,
                // including an exception, falls through to the failure alert below.
                var result = await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.En_DeleteDepentent, DependentData, isShowLoader: false);
                if (result != null && result.Code == 200)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Calling ToString only discards the exception, and control continues to the
                // failure alert.
                ex.ToString();
            }
            await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
            return false;
        }

        public async Task OnButtonFinalCommand()
        {
            try
            {
                // Any non-null DList passes this check, including an empty list from a load that
                // returned zero rows. Only null, the no-records state, is refused.
                if (DList != null)
                {
                    // OK makes this return true. CANCEL ends the method without a request.
                    var result = await dialogService.DisplayAlertAsync("Alert !", AppStrings.ALERT_DEPENDENT, "OK", "CANCEL");
                    if (result)
                    {
                        IsBusy = true;
                        IsEnabled = false;

                        var DependentData = new DependentData();
                        DependentData.CardId = Settings.CardId;
                        DependentData.token = Settings.AuthToken;
                        DependentData.intcreatedBy = Settings.UserID;
                        DependentData.vchIPAddress = "1";
                        DependentData.Flag = "V";
                        // Flag1 is sent only by this page's final request; the natural page's
                        // final request sets no Flag1.
                        DependentData.Flag1 = "PS";

                        var url = AppConstants.FG_BaseURl + AppConstants.En_DependentFinal;
                        // This local variable hides the response field. Only code 200 counts as
                        // success.
                        var response = await restClient.PostAsync<CommonResponse>(url, DependentData, isShowLoader: false);
                        if (response != null && response.Code == 200)
                        {
                            await dialogService.DisplayAlertAsync("Success", response.Message ?? "", "Ok");
                            // The page is left only after a success, so a failed submit keeps the
                            // rows on screen.
                            await NavigationService.GoBackAsync();
                        }
                        else
                        {
                            await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
                        }
                    }
                }
                else
                {
                    await dialogService.DisplayAlertAsync("Fail", "Sorry ! Final submit is not allowed.", "Ok");
                }
            }
            catch (Exception)
            {
                await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
            }
            finally
            {
                // Runs on every path, including cancel, so IsEnabled ends true even where it was
                // never set false.
                IsBusy = false;
                IsEnabled = true;
            }
        }

        private async void GetDetail()
        {
            try
            {
                IsBusy = true;
                // The card id comes before the 0 here, the reverse of the natural page's path.
                var url = AppConstants.FG_BaseURl + AppConstants.En_ParentDependentList + "/" + Settings.CardId + "/0/" + Settings.AuthToken;

                response = await restClient.GetAsync<DependentParentResponse>(url, isShowLoader: false);

                if (response != null)
                {
                    IsNorecord = false;
                    // Example: a row with DependentId 12, enumIsVerified false, Relationship
                    // "Father" and intdepependentuploaded 0 gets IsEdit and IsDelete "true". Once
                    // enumIsVerified is true, both become "false".
                    DList = response.ParentDependentList.Select(x => new
                    {
                        x.DependentId,
                        x.Relationship,
                        x.DateofBirth,
                        x.DateOfMarraige,
                        x.DependentName,
                        x.dtPolStrtdate,
                        x.Age,
                        x.enumIsVerified,
                        x.enumiswithoutself1,
                        x.Gender,
                        x.intdepependentuploaded,
                        x.intPolicyEndorsementId,
                        x.vchselfremark,
                        x.mnySuminsured,
                        x.Premium,
                        x.GST,
                        x.TotalPremium,
                        IsEdit = !x.enumIsVerified ? "true" : "false",
                        IsDelete = x.DependentId == 0 || x.enumIsVerified || x.Relationship == "Self" || x.intdepependentuploaded == 1 ? "false" : "true",
                    }).ToList();

                    // Only the first row decides. An empty list gives false, so IsFinalSubmitted
                    // becomes true and finished false.
                    var isVerified = response.ParentDependentList.Select(x => x.enumIsVerified).FirstOrDefault();
                    if (isVerified)
                    {
                        IsFinalSubmitted = false;
                        finished = true;
                    }
                    else
                    {
                        IsFinalSubmitted = true;
                        finished = false;
                    }

                    isFinal = true;
                }
                else
                {
                    // A null response shows no records and clears DList, as the delete path does,
                    // so no row is left that edit or delete would look up.
                    IsFinalSubmitted = true;
                    IsNorecord = true;
                    isFinal = false;
                    finished = false;
                    DList = null;
                }

                RaisePropertyChanged("DList");
            }
            catch (Exception ex)
            {
                // A failed request, or a null ParentDependentList that makes Select throw, ends up
                // here. Both leave the flags and DList as they were before the call.
                ex.ToString();
            }
            finally
            {
                // Runs whether the load worked or not, so the busy state never stays on.
                IsBusy = false;
            }
        }
    }
}
