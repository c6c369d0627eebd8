/*
 * Manages the card holder's dependents, loaded on every navigation to the page into the cached
 * response and shown through DList as a list of anonymous objects. The objects add isVisible and
 * isDelete strings derived from each dependent. Add and edit pass a DependentDetail through the
 * static Utils.DependentDetails to AddDependentPage. Delete removes the dependent on the server,
 * then rebuilds DList from the cached list. Final submit needs more than one listed dependent and
 * the user's confirmation before posting and going back.
 */
using System;
using System.Collections;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Microsoft.Maui.ApplicationModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace JalsaVan.ViewModels
{
    public class ManageDependentPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The last fetched result. Edit and delete search its DependentList, so they need
        /// GetDetail to have completed with a non-null response.
        /// </summary>
        DependentResponse response;

        public DelegateCommand ButtonAddCommand { get; set; }
        public DelegateCommand ButtonFinalCommand { get; set; }
        /// <summary>
        /// The parameter is typed object and converted with Convert.ToInt32, so the page can bind
        /// either a number or a numeric string as the dependent id.
        /// </summary>
        public DelegateCommand<object> ButtonDeleteCommand { get; set; }
        public DelegateCommand<object> ButtonEditCommand { get; set; }

        bool _finished;
        public bool finished
        {
            get { return _finished; }
            set
            {
                SetProperty(ref _finished, value);
            }
        }
        bool _IsFinalSubmitted;
        public bool IsFinalSubmitted
        {
            get { return _IsFinalSubmitted; }
            set
            {
                SetProperty(ref _IsFinalSubmitted, value);
            }
        }

        bool _IsNorecord;
        public bool IsNorecord
        {
            get { return _IsNorecord; }
            set
            {
                SetProperty(ref _IsNorecord, value);
            }
        }

        /// <summary>
        /// Non-generic because its items are anonymous objects built by LINQ, which have no type
        /// name that could be written here.
        /// </summary>
        IList _DList;
        public IList DList
        {
            get { return _DList; }
            set
            {
                SetProperty(ref _DList, value);
            }
        }

        bool _isFinal;
        public bool isFinal
        {
            get { return _isFinal; }
            set
            {
                SetProperty(ref _isFinal, value);
            }
        }

        public ManageDependentPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            ButtonAddCommand = new DelegateCommand(async () => await OnButtonAddCommand(), () => IsEnabled);
            ButtonFinalCommand = new DelegateCommand(async () => await OnButtonFinalCommand(), () => IsEnabled);
            ButtonDeleteCommand = new DelegateCommand<object>(item => OnButtonDeleteCommand(item));
            ButtonEditCommand = new DelegateCommand<object>(item => OnButtonEditCommand(item));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            GetDetail();
            // The top-up selection is cleared on every arrival, as well as before adding a
            // dependent.
            Utils.isTopUpSelected = false;
        }


        public async Task OnButtonAddCommand()
        {
            Utils.DependentDetails = new DependentDetail();
            Utils.isTopUpSelected = false;
            IsEnabled = false;
            await NavigationService.NavigateAsync("AddDependentPage");
            IsEnabled = true;
        }

        async void OnButtonEditCommand(object data)
        {
            // Matched by DependentId in the cached response, and null when no id matches.
            Utils.DependentDetails = response.DependentList.FirstOrDefault(x => x.DependentId == Convert.ToInt32(data));
            await NavigationService.NavigateAsync("AddDependentPage");
        }

        async void OnButtonDeleteCommand(object data)
        {
            // The server deletion comes first, and the local lists change only after it reports
            // success.
            if (!await Delete(Convert.ToInt32(data)))
            {
                await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
                return;
            }
            var userToRemove = response.DependentList.FirstOrDefault(x => x.DependentId == Convert.ToInt32(data));
            response.DependentList.Remove(userToRemove);
            if (response.DependentList.Count > 0)
            {
                // DList holds projected copies, so it is rebuilt from the updated DependentList
                // rather than edited in place. isVisible is "true" only when enumIsVerified is 0.
                // isDelete is "false" when the id is 0, the dependent is verified, the
                // relationship is "Self" or it was uploaded. For example, a "Spouse" with id 7,
                // enumIsVerified 0 and intdepependentuploaded 0 gets "true" for both.
                DList = response.DependentList.Select(x => new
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
                    x.mnySuminsured,
                    x.Premium,
                    x.TopUp_GST,
                    x.TopUp_SumInsured,
                    x.TotalTopUp_Premium,
                    x.vchClientCode,
                    x.vchselfremark,
                    isVisible = x.enumIsVerified == 0 ? "true" : "false",
                    isDelete = (x.DependentId == 0 || x.enumIsVerified == 1 || x.Relationship == "Self" || x.intdepependentuploaded == 1) ? "false" : "true"
                }).ToList();
            }
            else
            {
                // Clearing DList to null makes a later final submit report that it is not allowed.
                IsFinalSubmitted = true;
                IsNorecord = true;
                isFinal = false;
                DList = null;
            }
            // Raised explicitly so the view refreshes even when DList was already null.
            RaisePropertyChanged("DList");
            Toast.Make(AppStrings.SUCCESSFULLY_DETEDTED, ToastDuration.Short, 14).Show();
        }

        async Task<bool> Delete(int DependentId)
        {
            try
            {
                DependentData dependentData = new DependentData();
                dependentData.CardId = Settings.CardId;
                dependentData.token = Settings.AuthToken;
                dependentData.DependentId = DependentId;
                // Only the card, token, dependent id and flag "D" are sent for a delete.
                dependentData.Flag = "D";
                var data = await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.En_DeleteDepentent, dependentData);
                // True only for a non-null response with Code 200. Exceptions also give false, so
                // the caller shows one failure alert.
                return data != null && data.Code == 200;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Requires a non-null DList with more than one entry, so a list of one dependent is
        /// refused. If the user cancels the confirmation, nothing is sent and no busy state is
        /// shown.
        /// </summary>
        public async Task OnButtonFinalCommand()
        {
            try
            {
                if (DList != null)
                {
                    if (DList.Count > 1)
                    {
                        if (await dialogService.DisplayAlertAsync("Alert !", AppStrings.ALERT_DEPENDENT, "OK", "CANCEL"))
                        {
                            // Busy and disabled are set only after the user confirms, and the
                            // finally block resets them on every path.
                            IsBusy = true;
                            IsEnabled = false;
                            DependentData dependentData = new DependentData();
                            dependentData.CardId = Settings.CardId;
                            dependentData.token = Settings.AuthToken;
                            dependentData.intcreatedBy = Settings.UserID;
                            dependentData.vchIPAddress = "1";
                            // Flag "V" and Flag1 "DS" are sent exactly as written, with the user
                            // id from Settings as creator.
                            dependentData.Flag = "V";
                            dependentData.Flag1 = "DS";
                            var data = await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.En_DependentFinal, dependentData);
                            // Unlike the billing final submit, success here also requires Code
                            // 200.
                            if (data != null && data.Code == 200)
                            {
                                await dialogService.DisplayAlertAsync("Success", data.Message == null ? "" : data.Message, "Ok");
                                await this.NavigationService.GoBackAsync();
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
                        return;
                    }
                }
                else
                {
                    await dialogService.DisplayAlertAsync("Fail", "Sorry ! Final submit is not allowed.", "Ok");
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

        async void GetDetail()
        {
            try
            {
                IsBusy = true;
                // The request path is the dependent list endpoint, then the card id, a literal 0,
                // then the auth token.
                response = await restClient.GetAsync<DependentResponse>(AppConstants.FG_BaseURl + AppConstants.En_DependentList + "/" + Settings.CardId + "/0/" + Settings.AuthToken);
                if (response != null)
                {
                    IsNorecord = false;
                    // Every dependent is projected with all its fields plus the two display
                    // strings, using the same rules as after a delete.
                    DList = response.DependentList.Select(x => new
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
                        x.mnySuminsured,
                        x.Premium,
                        x.TopUp_GST,
                        x.TopUp_SumInsured,
                        x.TotalTopUp_Premium,
                        x.vchClientCode,
                        x.vchselfremark,
                        isVisible = x.enumIsVerified == 0 ? "true" : "false",
                        isDelete = (x.DependentId == 0 || x.enumIsVerified == 1 || x.Relationship == "Self" || x.intdepependentuploaded == 1) ? "false" : "true"
                    }).ToList();

                    // Only the first dependent's enumIsVerified decides the flags. A value of 1
                    // marks the list finished. An empty list gives the default 0, so it stays
                    // unfinished while IsNorecord remains false.
                    if (response.DependentList.Select(x => x.enumIsVerified).FirstOrDefault() == 1)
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
                    // A null response shows the no-record state and hides final submit, but the
                    // previous DList is kept.
                    IsFinalSubmitted = true;
                    IsNorecord = true;
                    isFinal = false;
                    finished = false;
                }
                RaisePropertyChanged("DList");
            }
            catch (Exception ex)
            {
                // Errors, including a null DependentList in a non-null response, are swallowed,
                // and the flags keep whatever values they had reached.
                ex.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
