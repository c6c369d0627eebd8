/*
 * Drives the upload screen. It gathers a claim-document checklist, a set of picked documents and
 * photos, a remarks text and a document type, then posts them all as one upload request. The
 * checklist lives in the static Utils.DocumentFinalList, and the files live in
 * FileUploadPageViewModel's static lists and FileCount. This class re-reads those shared values
 * each time the page is shown and replaces them when the user clears them. The select commands
 * only navigate to the pages that fill the shared lists. OnButtonUploadFileCommand checks IsValid,
 * base64-encodes each file read by getBitFile, posts the request and, on code 200, starts DR_REPLY
 * without awaiting it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Microsoft.Maui.Controls;
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Alerts;
using JalsaVan.Constants;
using System.Collections.Generic;
using JalsaVan.Helpers;
using JalsaVan.Models;
using JalsaVan.Views;
using JalsaVan.CommonUtilit;
using JalsaVan.Interfaces;
using RGPopup.Maui.Pages;
using RGPopup.Maui.Services;

namespace JalsaVan.ViewModels
{
    public class FileUploadListPageViewModel : ViewModelBase
    {
        private string _lblClaimDocument;
        private bool _isClaimVisible;
        private string _lblFile;
        private bool _isFileVisible;
        private string _edtRemarksModel;
        private List<GetOmniList> _DocumentList;
        private GetOmniList _DocumentSelectedItem;
        public INavigation Navigation { get; }
        public DelegateCommand ButtonUploadFileCommand { get; set; }
        public DelegateCommand ButtonSelectClaimDocumentCommand { get; set; }
        public DelegateCommand ClaimClearCommand { get; set; }
        public DelegateCommand FileClearCommand { get; set; }
        public DelegateCommand ButtonSelectFileCommand { get; set; }
        public DelegateCommand<object> UploadedDocumentCommand { get; set; }
        public string lblClaimDocument
        {
            get { return this._lblClaimDocument; }
            set { SetProperty(ref _lblClaimDocument, value); }
        }

        public bool isClaimVisible
        {
            get { return this._isClaimVisible; }
            set { SetProperty(ref _isClaimVisible, value); }
        }
        public string lblFile
        {
            get { return this._lblFile; }
            set { SetProperty(ref _lblFile, value); }
        }

        public bool isFileVisible
        {
            get { return this._isFileVisible; }
            set { SetProperty(ref _isFileVisible, value); }
        }
        public string edtRemarksModel
        {
            get { return this._edtRemarksModel; }
            set { SetProperty(ref _edtRemarksModel, value); }
        }
        public List<GetOmniList> DocumentList
        {
            get { return this._DocumentList; }
            set { SetProperty(ref _DocumentList, value); }
        }
        public GetOmniList DocumentSelectedItem
        {
            get { return this._DocumentSelectedItem; }
            set
            {
                SetProperty(ref _DocumentSelectedItem, value);
            }
        }
        /// <summary>
        /// Setting any index other than -1 also sets DocumentSelectedItem from DocumentList, so the
        /// picker's index decides which document type the upload sends. The item is only assigned
        /// when the list has entries, and an index past the list's end makes the List indexer
        /// throw.
        /// </summary>
        public int DocumentSelectedIndex
        {
            get { return _DocumentSelectedIndex; }
            set
            {

                SetProperty(ref _DocumentSelectedIndex, value);

                if (this._DocumentSelectedIndex != -1)
                {
                    if (DocumentList is { Count: > 0 })
                    {
                        DocumentSelectedItem = DocumentList[_DocumentSelectedIndex];
                        if (DocumentSelectedItem != null)
                        {
                            _ = DocumentSelectedItem.vchOmniName.Length;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// -1 means no document type has been chosen, and IsValid refuses the upload while the
        /// index stays at -1.
        /// </summary>
        private int _DocumentSelectedIndex = -1;

        /// <summary>
        /// Builds the commands. The navigation and upload commands are gated on IsEnabled, so they
        /// turn off while an upload is running. The clear commands have no gate.
        /// </summary>
        public FileUploadListPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {

            this.NavigationService = navigationService;
            this.restClient = restclient;
            this.dialogService = pageDialogService;
            ButtonUploadFileCommand = new DelegateCommand(async () => await this.OnButtonUploadFileCommand(), () => IsEnabled);
            ButtonSelectClaimDocumentCommand = new DelegateCommand(async () => await this.OnButtonSelectClaimDocumentCommand(), () => IsEnabled);
            ButtonSelectFileCommand = new DelegateCommand(async () => await this.OnButtonSelectFileCommand(), () => IsEnabled);
            UploadedDocumentCommand = new DelegateCommand<object>(async ob => await this.OnUploadedDocumentCommand(ob), (obj) => IsEnabled);
            ClaimClearCommand = new DelegateCommand(this.OnClaimClearCommand);
            FileClearCommand = new DelegateCommand(this.OnFileClearCommand);


            // Zeroing the shared count makes the next FileUploadPageViewModel constructor empty
            // the shared file lists.
            FileUploadPageViewModel.FileCount = 0;

            // The popup push is not awaited, so the constructor returns before the popup appears.
            PopupNavigation.Instance.PushAsync(new NoteSuggestionPage(), true);

        }




        /// <summary>
        /// Runs on first arrival and on each return from the checklist or file pages, so both
        /// badges are refreshed from the shared counts every time. A badge is visible only when its
        /// count is above zero. For example, three checked documents set isClaimVisible to true and
        /// lblClaimDocument to "3".
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {

            base.OnNavigatedTo(parameters);

            // GetDocumentType is async void, so the badge updates below run before the
            // document-type list arrives.
            GetDocumentType();

            if (JalsaVan.CommonUtilit.Utils.DocumentFinalList.Count > 0)
            {
                isClaimVisible = true;
                lblClaimDocument = JalsaVan.CommonUtilit.Utils.DocumentFinalList.Count.ToString() ?? "";
            }
            else
            {
                isClaimVisible = false;
                lblClaimDocument = JalsaVan.CommonUtilit.Utils.DocumentFinalList.Count.ToString() ?? "";
            }

            if (FileUploadPageViewModel.FileCount > 0)
            {
                isFileVisible = true;
                lblFile = FileUploadPageViewModel.FileCount.ToString() ?? "";
            }
            else
            {
                isFileVisible = false;
                lblFile = FileUploadPageViewModel.FileCount.ToString() ?? "";
            }
        }

        /// <summary>
        /// Reads the whole file at filepath into a byte array by copying the reader's underlying
        /// BaseStream. Because it uses the stream directly, no text decoding happens. A missing or
        /// unreadable path throws to the caller.
        /// </summary>
        public byte[] getBitFile(string filepath)
        {
            byte[] bytes;

            using (StreamReader source = new StreamReader(filepath))
            {
                using (var memoryStream = new MemoryStream())
                {
                    source.BaseStream.CopyTo(memoryStream);
                    bytes = memoryStream.ToArray();
                }
            }
            return bytes;
        }

        public async Task OnButtonSelectClaimDocumentCommand()
        {
            await this.NavigationService.NavigateAsync("DocumentCheckListPage");
        }

        public async Task OnButtonSelectFileCommand()
        {
            await this.NavigationService.NavigateAsync("FileUploadPage");
        }

        /// <summary>
        /// The view passes a command parameter: 1 opens the uploaded-documents list, 2 shows the
        /// file-note popup, and any other number does nothing. A parameter that is not a number
        /// within Int16 range makes Convert throw.
        /// </summary>
        public async Task OnUploadedDocumentCommand(object obj)
        {
            int intIdentifier = Convert.ToInt16(obj.ToString());
            if (intIdentifier == 1)
            {
                await this.NavigationService.NavigateAsync("DocumentListPage");
            }
            else if (intIdentifier == 2)
            {
                await PopupNavigation.Instance.PushAsync(new FileNotePopupPage(), true);
            }

        }

        /// <summary>
        /// Does nothing when IsValid fails. Otherwise IsBusy is set and IsEnabled is cleared for
        /// the duration of the post. The finally block restores both on every path, including the
        /// early false from IsValid and any exception.
        /// </summary>
        public async Task OnButtonUploadFileCommand()
        {
            try
            {
                if (IsValid())
                {
                    IsBusy = true;
                    IsEnabled = false;
                    // The request is built from the saved Settings values, the page's remarks, the
                    // shared checklist and the vchOmniName of the chosen document type.
                    UploadRequest request = new UploadRequest();
                    request.CardID = Helpers.Settings.CardId;
                    request.token = Helpers.Settings.AuthToken;
                    request.ClaimInfoId = Helpers.Settings.ClaimInfoId;
                    request.AttachmentRemarks = edtRemarksModel;
                    request.DCNNumber = Helpers.Settings.DCNNumber;
                    request.UserId = Helpers.Settings.UserID;
                    request.IPAddress = "1";
                    request.Platform = Microsoft.Maui.Devices.DeviceInfo.Platform.ToString();
                    request.CheckList = JalsaVan.CommonUtilit.Utils.DocumentFinalList;
                    request.DocumentName = DocumentSelectedItem.vchOmniName;

                    var Attechmentlist = new ObservableCollection<Attechment>();
                    // Attachments are added only when FileCount is above zero. Photos come first,
                    // named by mediaData and read from the cached ImagePath. Documents follow,
                    // named by FileName. Null entries in either list are skipped.
                    if (FileUploadPageViewModel.FileCount > 0)
                    {
                        foreach (FileUploadModel item in FileUploadPageViewModel.mediaFileList)
                        {
                            if (item != null)
                            {
                                Attechment attechment = new Attechment();
                                attechment.Attachment_FileName = item.mediaData;
                                attechment.Attachment = Convert.ToBase64String(getBitFile(item.ImagePath));
                                Attechmentlist.Add(attechment);

                            }
                        }

                        foreach (FileUploadModel item in FileUploadPageViewModel.fileDataList)
                        {
                            if (item != null)
                            {
                                Attechment attechment = new Attechment();
                                attechment.Attachment_FileName = item.FileName;
                                // Documents are read from the picker's FullPath. A path the app
                                // cannot read throws here, and the whole upload stops with the
                                // failure alert in the catch block below.
                                attechment.Attachment = Convert.ToBase64String(getBitFile(item.FilePath));
                                Attechmentlist.Add(attechment);

                            }
                        }

                    }


                    // When FileCount is zero the request still carries an empty attachment
                    // collection. IsValid normally prevents reaching this point with zero files.
                    request.AttachmentDetails = Attechmentlist;

                    // The toast is awaited before the post, so it is already showing while the
                    // request runs.
                    var toast = Toast.Make(AppStrings.PLEASE_WAIT, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
                    await toast.Show();

                    // The outcome decides the dialog: a null response, or any code other than 200,
                    // shows the same retry alert as an exception does.
                    var response = await restClient.PostAsync<CommonResponse>(AppConstants.FG_BaseURl + AppConstants.UploadFile, request, false);

                    if (response != null)
                    {
                        if (response.Code == 200)
                        {
                            // DR_REPLY is async void, so its follow-up post runs alongside the
                            // success dialog and its result is never checked here.
                            DR_REPLY();

                            var action = await dialogService.DisplayActionSheetAsync("Success", AppStrings.OK, AppStrings.Close, new string[] { response.Message });
                            // The action sheet returns the text of the tapped button. The cases
                            // compare against the literals "OK" and "Close", so navigation back
                            // happens only when AppStrings.OK holds exactly "OK".
                            switch (action)
                            {
                                case "OK":
                                    {
                                        await NavigationService.GoBackAsync();
                                        break;
                                    }
                                case "Close":
                                    {
                                        break;
                                    }
                            }
                        }
                        else if (response.Code != 200)
                        {
                            await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
                        }
                    }
                    else
                    {
                        await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
                    }

                }
            }

            catch (Exception ex)
            {
                ex.ToString();
                await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");
            }
            finally
            {
                IsBusy = false;
                IsEnabled = true;
            }
        }

        private void OnClaimClearCommand()
        {
            this.clearClaimDocument();
        }

        private void OnFileClearCommand()
        {
            this.clearFile();
        }

        /// <summary>
        /// lblFile is set from FileCount before the count is zeroed, so the hidden label keeps the
        /// old number. Replacing both shared lists and resetting index to 1 restarts numbering on
        /// the file page.
        /// </summary>
        private void clearFile()
        {
            isFileVisible = false;
            lblFile = FileUploadPageViewModel.FileCount.ToString() ?? "";
            FileUploadPageViewModel.mediaFileList = new ObservableCollection<FileUploadModel>();
            FileUploadPageViewModel.fileDataList = new ObservableCollection<FileUploadModel>();
            FileUploadPageViewModel.index = 1;
            FileUploadPageViewModel.FileCount = 0;
        }

        /// <summary>
        /// As with files, the label takes the count before the list is replaced. After this, the
        /// checklist page starts from an empty DocumentFinalList.
        /// </summary>
        private void clearClaimDocument()
        {
            isClaimVisible = false;
            lblClaimDocument = JalsaVan.CommonUtilit.Utils.DocumentFinalList.Count.ToString() ?? "";
            JalsaVan.CommonUtilit.Utils.DocumentFinalList = new ObservableCollection<Document>();
        }

        /// <summary>
        /// Checks the checklist badge, then the file badge, then the document type, and shows a
        /// toast only for the first one missing. The badges reflect the counts from the last
        /// OnNavigatedTo or clear, not the live lists.
        /// </summary>
        private bool IsValid()
        {
            bool isValid = true;

            if (isClaimVisible == false)
            {
                var toast = Toast.Make(AppStrings.PLEASE_SELECT_CLAIM_DOCUMENT, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
                toast.Show();
                isValid = false;
            }
            else if (isFileVisible == false)
            {
                var toast = Toast.Make(AppStrings.PLEASE_SELECT_FILE, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
                toast.Show();
                isValid = false;
            }
            else if (DocumentSelectedIndex == -1)
            {
                var toast = Toast.Make(AppStrings.PLEASE_SELECT_DOCUMENT_TYPE, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
                toast.Show();
                isValid = false;
            }



            return isValid;
        }

        /// <summary>
        /// Sends CardId and AuthToken as URL path segments. A null response or any exception leaves
        /// DocumentList unchanged, so the picker can stay empty.
        /// </summary>
        private async void GetDocumentType()
        {
            try
            {
                var response = await restClient.GetAsync<DocumentType>(AppConstants.FG_BaseURl + AppConstants.En_DocumentType + "/" + Helpers.Settings.CardId + "/" + Helpers.Settings.AuthToken, false);

                if (response != null)
                {
                    DocumentList = response.GetOmniList;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Sends a follow-up post after a successful upload, carrying the same card, token, user
        /// and claim ids. The response is not used and any exception is swallowed.
        /// </summary>
        private async void DR_REPLY()
        {
            try
            {

                DRREPLY request = new DRREPLY();
                request.ClientCode = Helpers.Settings.CardId;
                request.token = Helpers.Settings.AuthToken;
                request.CreatedBy = Helpers.Settings.UserID;
                request.vchIPAddress = "1";
                request.ClaimInfoId = Helpers.Settings.ClaimInfoId;

                var response = await restClient.PostAsync<Models.Common>(AppConstants.FG_BaseURl + AppConstants.En_DRReply, request, false);




            }
            catch (Exception ex)
            {
                ex.ToString();

            }
        }


    }
}
