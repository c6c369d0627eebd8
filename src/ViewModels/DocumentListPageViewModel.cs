/*
 * Loads the uploaded documents and the quality-check list for the current claim, shows them on two
 * tabs, and lets the user delete rows or open a document's file in the browser. Each time the page
 * is navigated to, OnNavigatedTo starts GetDocumentList and getCheckList without either one
 * waiting for the other. Both calls take the card id, auth token and claim id from Settings, and
 * both set and clear the shared IsBusy flag. A delete first calls the server, and the row is
 * removed from its collection only when the server answers with code 200. The isDocumnet,
 * isCheckList, isTabs and IsNorecord flags decide which panel the view shows.
 */
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JalsaVan.ViewModels
{
    public class DocumentListPageViewModel : ViewModelBase
    {
        public DelegateCommand ButtonDocumentListCommand { get; set; }
        public DelegateCommand ButtonCheckListCommand { get; set; }
        /// <summary>
        /// Each row command receives the Document it was invoked on.
        /// </summary>
        public DelegateCommand<Document> ButtonDeleteCommand { get; set; }

        public DelegateCommand<Document> ButtonDownloadCommand { get; set; }

        public DelegateCommand<Document> ButtonDeleteCheckListCommand { get; set; }

        /// <summary>
        /// Holds only the most recent link built by ButtonDownloadClicked.
        /// </summary>
        private string DownloadURL;

        private ObservableCollection<Document> _DocumentList;
        /// <summary>
        /// Replaced as a whole when the server returns at least one document. An empty or failed
        /// load keeps the previous value, which is null before the first successful load.
        /// </summary>
        public ObservableCollection<Document> DocumentList
        {
            get { return _DocumentList; }
            set { SetProperty(ref _DocumentList, value); }
        }

        private ObservableCollection<Document> _DocumentCheckList;
        /// <summary>
        /// Stays null until a load returns at least one item. OnCheckList uses null to mean there
        /// is nothing to show, so a list that has been emptied by deletes does not bring up that
        /// toast.
        /// </summary>
        public ObservableCollection<Document> DocumentCheckList
        {
            get { return _DocumentCheckList; }
            set { SetProperty(ref _DocumentCheckList, value); }
        }

        private bool _IsNorecord;
        /// <summary>
        /// True when the document list came back empty or its last row was deleted. It is always
        /// set together with isTabs = false.
        /// </summary>
        public bool IsNorecord
        {
            get { return _IsNorecord; }
            set { SetProperty(ref _IsNorecord, value); }
        }

        private string _DocumentNumber;
        public string DocumentNumber
        {
            get { return _DocumentNumber; }
            set { SetProperty(ref _DocumentNumber, value); }
        }

        private bool _isDocumnet = true;
        /// <summary>
        /// Starts true so the document tab is the one shown first.
        /// </summary>
        public bool isDocumnet
        {
            get { return _isDocumnet; }
            set { SetProperty(ref _isDocumnet, value); }
        }

        private bool _isCheckList;
        public bool isCheckList
        {
            get { return _isCheckList; }
            set { SetProperty(ref _isCheckList, value); }
        }

        private bool _isTabs = true;
        /// <summary>
        /// Starts true and is turned off whenever IsNorecord turns on, so the tabs are hidden when
        /// there are no documents.
        /// </summary>
        public bool isTabs
        {
            get { return _isTabs; }
            set { SetProperty(ref _isTabs, value); }
        }

        private bool _isFinal;
        public bool isFinal
        {
            get { return _isFinal; }
            set { SetProperty(ref _isFinal, value); }
        }


        /// <summary>
        /// Keeps the injected services on the base members that the web calls use. Each command
        /// only forwards to a private handler.
        /// </summary>
        public DocumentListPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            ButtonDeleteCommand = new DelegateCommand<Document>((item) =>
            {
                OnButtonDeleteCommand(item);
            });

            ButtonDownloadCommand = new DelegateCommand<Document>((item) =>
            {
                ButtonDownloadClicked(item);
            });
            ButtonDeleteCheckListCommand = new DelegateCommand<Document>((item) =>
            {
                OnButtonDeleteCheckListCommand(item);
            });
            ButtonDocumentListCommand = new DelegateCommand(() => OnDocumentList());
            ButtonCheckListCommand = new DelegateCommand(() => OnCheckList());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            GetDocumentList();
            // Builds the header label, for example DCNNumber "D1" gives "Document Number : D1".
            DocumentNumber = "Document Number : " + Settings.DCNNumber;
            getCheckList();
        }

        /// <summary>
        /// Switches the visible panel back to documents. The two flags are always set as a pair, so
        /// exactly one panel is visible.
        /// </summary>
        private void OnDocumentList()
        {
            isDocumnet = true;
            isCheckList = false;

        }

        private void OnCheckList()
        {
            isDocumnet = false;
            isCheckList = true;
            if (DocumentCheckList == null)
            {
                // The arguments give a short toast with text size 14, the same as the other toasts
                // here.
                var toast = CommunityToolkit.Maui.Alerts.Toast.Make(AppStrings.NO_RECORD_FOUND, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
                toast.Show();
            }

        }

        #region Commands
        /// <summary>
        /// async void, so the UI command does not wait for it. The row is looked up by
        /// intPolInwardFileId rather than by reference, and if no row matches, Remove removes
        /// nothing.
        /// </summary>
        private async void OnButtonDeleteCommand(Document data)
        {
            if (!await DeleteDocument(data.intPolInwardFileId))
                return;
            var objtolist = DocumentList.FirstOrDefault(x => x.intPolInwardFileId == data.intPolInwardFileId);
            DocumentList.Remove(objtolist);

            // Deleting the last document switches the page to its no-record state and hides the
            // tabs.
            if (DocumentList.Count == 0)
            {
                IsNorecord = true;
                isTabs = false;
            }

            // The row is removed and the success toast shown only after the server confirmed the
            // delete; DeleteDocument reports a failure itself and the row stays.
            RaisePropertyChanged("DocumentList");
            var toast = CommunityToolkit.Maui.Alerts.Toast.Make(AppStrings.SUCCESSFULLY_DETEDTED, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
            toast.Show();
        }

        private async void OnButtonDeleteCheckListCommand(Document data)
        {
            if (!await DeleteCheckList(data.intClaimQCId))
                return;
            // The lookup is by intClaimQCId. The check-list collection can become empty here, but
            // it is never set back to null.
            var objtolist = DocumentCheckList.FirstOrDefault(x => x.intClaimQCId == data.intClaimQCId);
            DocumentCheckList.Remove(objtolist);

            // As for document delete: local removal and toast happen only after the server
            // confirmed the delete.
            RaisePropertyChanged("DocumentCheckList");
            var toast = CommunityToolkit.Maui.Alerts.Toast.Make(AppStrings.SUCCESSFULLY_DETEDTED, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
            toast.Show();
        }

        /// <summary>
        /// The file URL is the upload prefix followed by the stored file name, for example prefix +
        /// "a.pdf". A null or empty name shows the "not available" toast instead.
        /// </summary>
        public void ButtonDownloadClicked(Document item)
        {
            try
            {
                if (!string.IsNullOrEmpty(item.vchFileName))
                {
                    DownloadURL = AppConstants.UPLOADED_FILE_URL + item.vchFileName;
                    Launcher.OpenAsync(DownloadURL);
                }
                else
                {
                    var toast = CommunityToolkit.Maui.Alerts.Toast.Make(AppStrings.POLICY_COPY_NOT_AVAILABLE, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
                    toast.Show();
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded and nothing is shown to the user.
                ex.ToString();
            }
        }
        #endregion


        #region Webservice Call
        /// <summary>
        /// Posts the card id, token and file id. It returns true only when a response arrives with
        /// Code 200. A null response, any other code, or an exception all fall through to the retry
        /// toast and return false.
        /// </summary>
        private async Task<bool> DeleteDocument(int? intPolInwardFileId)
        {
            try
            {

                DocumentRequest data = new DocumentRequest();
                data.CardID = Settings.CardId;
                data.token = Settings.AuthToken;
                data.intPolInwardFileId = intPolInwardFileId;

                var response = await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.DeleteDocument, data, false);
                if (response != null && response.Code == 200)
                    return true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            var toast = CommunityToolkit.Maui.Alerts.Toast.Make(AppStrings.Please_try_again, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
            await toast.Show();
            return false;
        }

        /// <summary>
        /// Works the same way as DeleteDocument, but sends intClaimQCId to the check-list delete
        /// endpoint.
        /// </summary>
        private async Task<bool> DeleteCheckList(int? intClaimQCId)
        {
            try
            {

                DocumentRequest data = new DocumentRequest();
                data.CardID = Settings.CardId;
                data.token = Settings.AuthToken;
                data.intClaimQCId = intClaimQCId;

                var response = await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.DeleteCheckList, data, false);
                if (response != null && response.Code == 200)
                    return true;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            var toast = CommunityToolkit.Maui.Alerts.Toast.Make(AppStrings.Please_try_again, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
            await toast.Show();
            return false;
        }

        /// <summary>
        /// Unlike the check-list request, this one also sends the DCN number. A non-empty result
        /// replaces DocumentList and shows the tabs. An empty or null result switches to the
        /// no-record state.
        /// </summary>
        private async void GetDocumentList()
        {
            try
            {
                IsBusy = true;
                DocumentRequest data = new DocumentRequest();
                data.CardID = Settings.CardId;
                data.token = Settings.AuthToken;
                data.ClaimInfoId = Settings.ClaimInfoId;
                data.vchDCNNumber = Settings.DCNNumber;

                var response = await restClient.PostAsync<UploadedDocumentResponse>(AppConstants.FG_BaseURl + AppConstants.UploadedDocumentList, data, false);
                if (response != null && response.DocumentList != null && response.DocumentList.Count > 0)
                {
                    DocumentList = response.DocumentList;
                    IsNorecord = false;
                    isTabs = true;
                }
                else
                {
                    IsNorecord = true;
                    isTabs = false;
                }
                // Raised on both branches, so bindings refresh even when the list object was not
                // replaced.
                RaisePropertyChanged("DocumentList");
            }
            catch (Exception ex)
            {
                // If the call throws, the list and flags keep their earlier values; only IsBusy is
                // reset, in finally.
                ex.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }
    
        /// <summary>
        /// Assigns DocumentCheckList only for a non-empty result. Otherwise the collection keeps
        /// its previous value, which may still be null.
        /// </summary>
        private async void getCheckList()
        {
            try
            {
                IsBusy = true;
                DocumentRequest data = new DocumentRequest();
                data.CardID = Settings.CardId;
                data.token = Settings.AuthToken;
                data.ClaimInfoId = Settings.ClaimInfoId;

                var response = await restClient.PostAsync<UploadedDocumentCheckListResponse>(AppConstants.FG_BaseURl + AppConstants.UploadedCheckList, data, false);
                if (response != null && response.DocumentCheckList != null && response.DocumentCheckList.Count > 0)
                {
                    DocumentCheckList = response.DocumentCheckList;
                }
                RaisePropertyChanged("DocumentCheckList");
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
        #endregion
    }
}
