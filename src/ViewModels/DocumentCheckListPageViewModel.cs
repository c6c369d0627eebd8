/*
 * Shows the claim document checklist and collects the user's picks in the shared
 * Utils.DocumentFinalList. Each visit fetches the list for the card, LobCode and DCNNumber with
 * type "Claim", marks items already in DocumentFinalList as checked, and puts the count in the Add
 * button text. Checking or unchecking an item adds or removes it from DocumentFinalList by
 * vchDocumentCode. Add returns to the previous page only when at least one document is chosen.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    public class DocumentCheckListPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Button caption; it becomes the ADD string followed by the count in brackets, e.g. ADD +
        /// "(3)" when three documents are picked.
        /// </summary>
        private string _Submit = AppStrings.ADD;
        private ObservableCollection<Document> _DocumentList = null;
        public DelegateCommand ButtonAddCommand { get; set; }
        public DelegateCommand<Document> ChackedCommand { get; set; }

        public ObservableCollection<Document> DocumentList
        {
            get
            {
                return _DocumentList;
            }
            set
            {
                SetProperty(ref _DocumentList, value, nameof(DocumentList));
            }
        }
        public string Submit
        {
            get { return _Submit; }
            set { SetProperty(ref _Submit, value, nameof(Submit)); }
        }
        public DocumentCheckListPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            ChackedCommand = new DelegateCommand<Document>((item) => OnChackedCommand(item));
            ButtonAddCommand = new DelegateCommand(async () => await OnButtonAddCommand(), () => IsEnabled);
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // GetDocumentCheckList is async void, so this returns before the list arrives; IsBusy
            // covers the load.
            GetDocumentCheckList();
        }
        public async Task OnButtonAddCommand()
        {
            try
            {
                IsEnabled = false;
                // Reads the shared selection, so picks made on earlier visits count as well.
                if (Utils.DocumentFinalList.Count > 0)
                {
                    await NavigationService.GoBackAsync();
                }
                else
                {
                    await Toast.Make(AppStrings.PLEASE_SELECT_ATLEASTONE, ToastDuration.Short).Show();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            finally
            {
                // Restored on every path, including after a successful GoBackAsync.
                IsEnabled = true;
            }
        }
        public void OnChackedCommand(Document item)
        {
            try
            {
                if (item != null)
                {
                    // Both the lookup and the duplicate check key on vchDocumentCode, so checking
                    // the same document twice leaves a single entry.
                    if (item.Is_Checked == true)
                    {
                        var getItem = DocumentList.FirstOrDefault(x => x.vchDocumentCode == item.vchDocumentCode);
                        // getItem comes from DocumentList; if the tapped item's code isn't there,
                        // getItem is null and this line throws into the catch.
                        int iCount = Utils.DocumentFinalList.Count(x => x.vchDocumentCode == getItem.vchDocumentCode);
                        if (iCount == 0)
                            Utils.DocumentFinalList.Add(item);
                    }
                    else
                    {
                        // Looked up by code because the stored entry may be a different object
                        // from item; the first entry with that code is removed.
                        var getItem = Utils.DocumentFinalList.FirstOrDefault(x => x.vchDocumentCode == item.vchDocumentCode);
                        Utils.DocumentFinalList.Remove(getItem);
                    }
                    if(Utils.DocumentFinalList.Count > 0)
                    {
                        Submit = AppStrings.ADD+"(" + Utils.DocumentFinalList.Count.ToString() + ")";
                    }
                    else
                    {
                        Submit = AppStrings.ADD;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        private async void GetDocumentCheckList()
        {
            try
            {
                IsBusy = true;

                DocumentRequest objRequest = new DocumentRequest();
                objRequest.vchCardID = Settings.CardId;
                objRequest.token = Settings.AuthToken;
                objRequest.vchType = "Claim";
                objRequest.vchLOBCode = Settings.LobCode;
                objRequest.vchDCNNumber = Settings.DCNNumber;

                var response = await restClient.PostAsync<DocumentResponse>(AppConstants.FG_BaseURl + AppConstants.GetDocumentCheckList, objRequest);
                // A null response, a missing list or an empty list shows the no-record toast and
                // leaves DocumentList unchanged.
                if (response != null && (response.DocumentList != null) && response.DocumentList.Count > 0)
                {
                    ObservableCollection<Document> lstTran = response.DocumentList;

                    if(Utils.DocumentFinalList != null)
                    {
                        if (Utils.DocumentFinalList.Count > 0)
                        {
                            foreach (var data in Utils.DocumentFinalList)
                            {
                                var getItem = lstTran.FirstOrDefault(x => x.vchDocumentCode == data.vchDocumentCode);
                                // Earlier selections missing from the new list are skipped here
                                // but still counted in the caption below.
                                if (getItem != null) getItem.Is_Checked = true;
                            }
                            // Submit changes only when there are selections; otherwise it keeps
                            // its current value.
                            Submit = AppStrings.ADD + "(" + Utils.DocumentFinalList.Count.ToString() + ")";
                        }
                    }
                    
                    DocumentList = lstTran;

                }
                else
                {
                    await Toast.Make(AppStrings.NO_RECORD_FOUND, ToastDuration.Short).Show();
                }
                // Raised on both paths; on success DocumentList has already been set through
                // SetProperty.
                RaisePropertyChanged(nameof(DocumentList));
            }
            catch (Exception ex)
            {
                ex.ToString();
                await Toast.Make(AppStrings.SOMETHING_WENT_WRONG, ToastDuration.Short).Show();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
