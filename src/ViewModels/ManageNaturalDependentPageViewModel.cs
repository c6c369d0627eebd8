/*
 * Loads a card's natural dependents from the server, shows them as display rows, and lets the user
 * add, edit, open the file of, delete or final-submit them. GetDetail runs on each navigation to
 * the page and stores the result in the response field. Edit, view and delete look rows up in that
 * field by DependentId, and a confirmed delete removes the row there before DList is rebuilt from
 * it. Add and edit pass the chosen row to the detail page through Utils.NaturalDependentDetails
 * before navigating. The flags finished, IsFinalSubmitted, IsNorecord and isFinal are set together
 * in GetDetail and in the delete path, and only a server code of 200 counts as success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Alerts;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Views;
using Microsoft.Maui.ApplicationModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace JalsaVan.ViewModels
{
    public class ManageNaturalDependentPageViewModel : ViewModelBase
    {
        public DelegateCommand ButtonAddCommand { get; set; }

        public DelegateCommand ButtonFinalCommand { get; set; }

        public DelegateCommand<object> ButtonDeleteCommand { get; set; }

        public DelegateCommand<object> ButtonEditCommand { get; set; }

        public DelegateCommand<object> ButtonViewFileCommand { get; set; }

        /// <summary>
        /// Holds the last list fetched by GetDetail and is null until that call returns. Edit, view
        /// and delete read rows from it, and a confirmed delete removes the row here so the rebuilt
        /// DList matches the server.
        /// </summary>
        private NaturalDependentResponse response;
        private bool _finished;
        /// <summary>
        /// GetDetail sets this true only when the first row has enumIsVerified equal to 1. It sets
        /// it false otherwise and on a null response, and the delete path leaves it unchanged.
        /// </summary>
        public bool finished
        {
            get { return _finished; }
            set { SetProperty(ref _finished, value); }
        }

        private bool _IsFinalSubmitted;
        /// <summary>
        /// GetDetail sets this to the opposite of finished, and it is also set true when no records
        /// remain. It is therefore true both before verification and on an empty page.
        /// </summary>
        public bool IsFinalSubmitted
        {
            get { return _IsFinalSubmitted; }
            set { SetProperty(ref _IsFinalSubmitted, value); }
        }

        private bool _IsNorecord;
        /// <summary>
        /// True when GetDetail gets a null response or a delete leaves the list empty. False after
        /// any non-null response, even one with zero rows.
        /// </summary>
        public bool IsNorecord
        {
            get { return _IsNorecord; }
            set { SetProperty(ref _IsNorecord, value); }
        }

        private IList _DList;
        /// <summary>
        /// Holds anonymous row objects, or null when there are no records. The final-submit check
        /// reads its Count. Anonymous objects have no named type, so their properties can only be
        /// reached by name.
        /// </summary>
        public IList DList
        {
            get { return _DList; }
            set { SetProperty(ref _DList, value); }
        }

        private bool _isFinal;
        /// <summary>
        /// True after a non-null response and false when there are no records.
        /// </summary>
        public bool isFinal
        {
            get { return _isFinal; }
            set { SetProperty(ref _isFinal, value); }
        }

        public ManageNaturalDependentPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            // Only add and final have a can-execute check, and it reads IsEnabled. Delete, edit
            // and view run whenever they are invoked and receive the row's DependentId as an
            // object, which they convert with Convert.ToInt32.
            ButtonAddCommand = new DelegateCommand(async () => await OnButtonAddCommand(), () => IsEnabled);
            ButtonFinalCommand = new DelegateCommand(async () => await OnButtonFinalCommand(), () => IsEnabled);
            ButtonDeleteCommand = new DelegateCommand<object>((item) => OnButtonDeleteCommand(item));
            ButtonEditCommand = new DelegateCommand<object>((item) => OnButtonEditCommand(item));
            ButtonViewFileCommand = new DelegateCommand<object>((item) => OnButtonViewFileCommand(item));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // GetDetail is async void, so this returns before the list arrives. Each visit,
            // including a return from the detail page, fetches the list again.
            base.OnNavigatedTo(parameters);
            GetDetail();
        }

        public async Task OnButtonAddCommand()
        {
            // A fresh empty object replaces any row that edit or view left there, so the detail
            // page does not start from that row.
            Utils.NaturalDependentDetails = new NaturalDependent();
            // IsEnabled stays false for the whole navigation and becomes true again only once
            // NavigateAsync completes.
            IsEnabled = false;
            await NavigationService.NavigateAsync($"{nameof(NaturalDependentPage)}");
            IsEnabled = true;
        }

        private async void OnButtonEditCommand(object data)
        {
            // When no row matches, the detail page receives null.
            Utils.NaturalDependentDetails = response.NaturalDependentList.FirstOrDefault(x => x.DependentId == Convert.ToInt32(data));
            await NavigationService.NavigateAsync($"{nameof(NaturalDependentPage)}");
        }

        private async void OnButtonViewFileCommand(object data)
        {
            Utils.NaturalDependentDetails = response.NaturalDependentList.FirstOrDefault(x => x.DependentId == Convert.ToInt32(data));

            // The name is handed to Launcher.OpenAsync as a URI string. A null or empty name shows
            // the FILE_SAVED_FAIL toast instead.
            if (!string.IsNullOrEmpty(Utils.NaturalDependentDetails.vchFileName))
            {
                await Launcher.OpenAsync(Utils.NaturalDependentDetails.vchFileName);
            }
            else
            {
                var toast = Toast.Make(AppStrings.FILE_SAVED_FAIL, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
                await toast.Show();
            }
        }

        /// <summary>
        /// The row is removed from the local list, the screen rebuilt and the success toast shown
        /// only after the server has confirmed the delete.
        /// </summary>
        private async void OnButtonDeleteCommand(object data)
        {
            // The row is looked up before the server call, so the reference to remove is already
            // held once the delete is confirmed.
            var deleterecord = response.NaturalDependentList.FirstOrDefault(x => x.DependentId == Convert.ToInt32(data));
            if (!await Delete(Convert.ToInt32(data)))
            {
                return;
            }
            response.NaturalDependentList.Remove(deleterecord);

            // Example: with rows 5 and 7, deleting 5 leaves Count 1 and the rows are rebuilt.
            // Deleting 7 next leaves 0, and the page switches to the no-records state.
            if (response.NaturalDependentList.Count > 0)
            {
                // These row flags are strings, not bools. They must stay the same as the ones
                // built in GetDetail, or a row's buttons will change after a delete. A new list
                // instance is assigned so the bound view redraws.
                DList = response.NaturalDependentList.Select(x => new
                {
                    x.DependentId,
                    x.Relationship,
                    x.DateofBirth,
                    x.DateOfMarraige,
                    x.DependentName,
                    x.dtPolStrtdate,
                    x.Age,
                    x.enumisrdpolvarint,
                    x.enumIsVerified,
                    x.enumiswithoutself1,
                    x.enumTopUPPremium,
                    x.Gender,
                    x.intdepependentuploaded,
                    x.intPolicyEndorsementId,
                    x.IsTopupPremium,
                    x.TopUp_SumInsured,
                    x.TopUpPremium,
                    x.vchClientCode,
                    x.vchselfremark,
                    x.vchFileName,
                    ViewEnable = x.vchFileName != "" ? "true" : "false",
                    IsEdit = x.enumIsVerified == 0 && x.Relationship != "Self" ? "true" : "false",
                    IsDelete = x.DependentId == 0 || x.enumIsVerified == 1 || x.Relationship == "Self" || x.intdepependentuploaded == 1 ? "false" : "true",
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

            // Raised explicitly as well as by the setter, so a notice goes out even if the
            // assigned value equals the old one.
            RaisePropertyChanged("DList");
            var toast = Toast.Make(AppStrings.SUCCESSFULLY_DETEDTED, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
            // The toast is not awaited, so the method ends while it is still showing.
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

                // Only a non-null result with Code 200 returns true. Any other result, and any
                // exception, reaches the single failure alert below.
                var result = await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.En_DeleteNaturalDependent, DependentData, isShowLoader: false);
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
                if (DList != null)
                {
                    // At least two rows are needed. With Count 1 or 0 the user gets the
                    // not-allowed alert and nothing is sent.
                    if (DList.Count > 1)
                    {
                        // The OK button makes this return true. CANCEL ends the method without a
                        // request.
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

                            var url = AppConstants.FG_BaseURl + AppConstants.En_NaturalDependentFinal;
                            // This local variable hides the response field. Only code 200 counts
                            // as success.
                            var response = await restClient.PostAsync<CommonResponse>(url, DependentData, isShowLoader: false);
                            if (response != null && response.Code == 200)
                            {
                                await dialogService.DisplayAlertAsync("Success", response.Message ?? "", "Ok");
                                // The page is left only after a success, so a failed submit keeps
                                // the list on screen for a retry.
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
                // The finally block runs on every path, including cancel and the not-allowed
                // alerts, so IsEnabled ends true even where it was never set false.
                IsBusy = false;
                IsEnabled = true;
            }
        }

        private async void GetDetail()
        {
            try
            {
                IsBusy = true;
                // The path segments follow the list endpoint in this order: 0, card id, auth
                // token. The parent page puts the card id before the 0.
                var url = AppConstants.FG_BaseURl + AppConstants.En_NaturalDependentList + "/0/" + Settings.CardId + "/" + Settings.AuthToken;

                response = await restClient.GetAsync<NaturalDependentResponse>(url, isShowLoader: false);

                if (response != null)
                {
                    IsNorecord = false;
                    // Each model field is copied, and three string flags are added. Example: a row
                    // with enumIsVerified 0, Relationship "Spouse" and intdepependentuploaded 0
                    // gets IsEdit and IsDelete "true", while a "Self" row gets both "false". A
                    // null vchFileName is unequal to "", so it still gives ViewEnable "true".
                    DList = response.NaturalDependentList.Select(x => new
                    {
                        x.DependentId,
                        x.Relationship,
                        x.DateofBirth,
                        x.DateOfMarraige,
                        x.DependentName,
                        x.dtPolStrtdate,
                        x.Age,
                        x.enumisrdpolvarint,
                        x.enumIsVerified,
                        x.enumiswithoutself1,
                        x.enumTopUPPremium,
                        x.Gender,
                        x.intdepependentuploaded,
                        x.intPolicyEndorsementId,
                        x.IsTopupPremium,
                        x.TopUp_SumInsured,
                        x.TopUpPremium,
                        x.vchClientCode,
                        x.vchselfremark,
                        x.vchFileName,
                        ViewEnable = x.vchFileName != "" ? "true" : "false",
                        IsEdit = x.enumIsVerified == 0 && x.Relationship != "Self" ? "true" : "false",
                        IsDelete = x.DependentId == 0 || x.enumIsVerified == 1 || x.Relationship == "Self" || x.intdepependentuploaded == 1 ? "false" : "true"
                    }).ToList();

                    // Only the first row decides. Rows verified as [1, 0] give 1, and an empty
                    // list gives the default 0.
                    var isVerified = response.NaturalDependentList.Select(x => x.enumIsVerified).FirstOrDefault();
                    if (isVerified == 1)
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
                    // A null response shows the no-records state and clears DList, as the delete
                    // path does, so no row is left that edit, view or delete would look up.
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
                // A failed request, or a null NaturalDependentList that makes Select throw, ends
                // up here. Both leave the flags and DList as they were before the call.
                ex.ToString();
            }
            finally
            {
                // Runs after both success and failure, so the busy state never stays on.
                IsBusy = false;
            }
        }
    }
}
