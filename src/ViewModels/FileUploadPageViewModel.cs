/*
 * Runs the file-picking page. The user adds documents through the file picker and photos from the
 * gallery or camera, can view or delete them, and then returns to the upload screen. The picked
 * items live in static lists, together with a static running index and FileCount, so they outlive
 * this view model and FileUploadListPageViewModel can read them when it builds attachments.
 * MFileListModel and FFileDataList are set to those same static lists for binding. The lbl_ and
 * lv_ flags show a section only when its list has items. FileCount is recomputed from both lists
 * on delete and when Upload is pressed, not when items are added.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Alerts;
using JalsaVan.Constants;
using JalsaVan.Models;
using JalsaVan.Interfaces;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Media;
using Microsoft.Maui.Devices;
using Microsoft.Maui;

namespace JalsaVan.ViewModels
{
    public class FileUploadPageViewModel : ViewModelBase
    {

        /// <summary>
        /// Holds the most recent picked or captured photo. It is shared across instances and
        /// overwritten by every gallery or camera action.
        /// </summary>
        public static FileResult mediaFile;
        public static FileResult fileData;

        /// <summary>
        /// Shared lists that survive navigation. The list page reads them and replaces them with
        /// new instances, so code must go through these fields rather than keep an earlier
        /// reference.
        /// </summary>
        public static ObservableCollection<FileUploadModel> mediaFileList = new();
        public static ObservableCollection<FileUploadModel> fileDataList = new();

        /// <summary>
        /// Next number assigned to a new item. Photos and documents draw from this one sequence, so
        /// a first document gets 1 and a photo added next gets 2. Deletes never reuse numbers; only
        /// clearFile on the list page resets it to 1.
        /// </summary>
        public static int index = 1;
        /// <summary>
        /// The list page uses this as its file badge and in IsValid. It is set from the sizes of
        /// both lists on delete and on Upload; adding an item does not change it.
        /// </summary>
        public static int FileCount;


        private string _txtUpload;
        private bool _lbl_file;
        private bool _lv_file;
        private bool _lbl_image;
        private bool _lv_image;
        private ObservableCollection<FileUploadModel> _mediaFileList;
        private ObservableCollection<FileUploadModel> _fileDataList;
        public DelegateCommand ButtonUploadCommand { get; set; }
        public DelegateCommand ButtonFileCommand { get; set; }
        public DelegateCommand ButtonPhotoCommand { get; set; }
        public DelegateCommand ButtonTakeCommand { get; set; }
        public DelegateCommand<FileUploadModel> ButtonFileDeleteCommand { get; set; }
        public DelegateCommand<FileUploadModel> ButtonImageDeleteCommand { get; set; }
        public DelegateCommand<FileUploadModel> ButtonFileViewCommand { get; set; }
        public string txtUpload
        {
            get { return this._txtUpload; }
            set { SetProperty(ref _txtUpload, value); }
        }
        public bool lbl_file
        {
            get { return this._lbl_file; }
            set { SetProperty(ref _lbl_file, value); }
        }
        public bool lv_file
        {
            get { return this._lv_file; }
            set { SetProperty(ref _lv_file, value); }
        }
        public bool lbl_image
        {
            get { return this._lbl_image; }
            set { SetProperty(ref _lbl_image, value); }
        }
        public bool lv_image
        {
            get { return this._lv_image; }
            set { SetProperty(ref _lv_image, value); }
        }
        public ObservableCollection<FileUploadModel> MFileListModel
        {
            get { return this._mediaFileList; }
            set { SetProperty(ref _mediaFileList, value); }
        }

        public ObservableCollection<FileUploadModel> FFileDataList
        {
            get { return this._fileDataList; }
            set { SetProperty(ref _fileDataList, value); }
        }
        /// <summary>
        /// When FileCount is 0, the shared lists are emptied on construction. Items picked but
        /// never confirmed with Upload are therefore dropped on the next visit, while a nonzero
        /// count keeps them for editing. Only the three pick and upload commands are gated on
        /// IsEnabled.
        /// </summary>
        public FileUploadPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {

            this.NavigationService = navigationService;
            this.restClient = restclient;
            this.dialogService = pageDialogService;
            ButtonUploadCommand = new DelegateCommand( async () => await this.OnButtonUploadCommand(), () => IsEnabled);
            ButtonFileCommand = new DelegateCommand(() => { this.OnButtonFileCommand(); }, () => IsEnabled);
            ButtonPhotoCommand = new DelegateCommand(() => { this.OnButtonPhotoCommand(); }, () => IsEnabled);
            ButtonTakeCommand = new DelegateCommand(() => { this.OnButtonTakeCommand(); }, () => IsEnabled);
            ButtonFileDeleteCommand = new DelegateCommand<FileUploadModel>((FileUploadModel item) => { this.OnButtonDeleteCommand(item); });
            ButtonImageDeleteCommand = new DelegateCommand<FileUploadModel>((FileUploadModel item) => { this.OnButtonImageDeleteCommand(item); });
            ButtonFileViewCommand = new DelegateCommand<FileUploadModel>((FileUploadModel item) => { this.OnButtonFileViewCommand(item); });
            if (FileCount==0)
            {
                mediaFileList.Clear();
                fileDataList.Clear();
            }
        }

        /// <summary>
        /// Re-binds the shared lists and shows each section only when it has items. The button text
        /// uses the stored FileCount, for example "Upload(3)".
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (mediaFileList.Count > 0)
            {
                lv_image = true;
                lbl_image = true;
                MFileListModel = mediaFileList;
                RaisePropertyChanged(nameof(MFileListModel));
            }
            if (fileDataList.Count > 0)
            {
                lv_file = true;
                lbl_file = true;
                FFileDataList = fileDataList;
                RaisePropertyChanged(nameof(FFileDataList));
            }
            txtUpload = "Upload(" + FileCount.ToString() + ")";
        }

        /// <summary>
        /// Finds the entry by its Index, not by reference. If nothing matches, Remove receives null
        /// and the list stays unchanged. lv_file is left as it was while items remain. The count
        /// and the Upload label are recomputed from both lists.
        /// </summary>
        private async void OnButtonDeleteCommand(FileUploadModel data)
        {
            var item = fileDataList.FirstOrDefault(x => x.Index == Convert.ToInt16(data.Index));
            fileDataList.Remove(item);
            if (fileDataList.Count > 0)
            {
                lbl_file = true;
                FFileDataList = fileDataList;
            }
            else
            {
                lv_file = false;
                lbl_file = false;
                FFileDataList = fileDataList;
            }
            FileCount = fileDataList.Count + mediaFileList.Count;
            txtUpload = "Upload(" + FileCount.ToString() + ")";
            RaisePropertyChanged(nameof(FFileDataList));
            var toast = Toast.Make("Successfully Deleted", CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
            await toast.Show();
        }

        /// <summary>
        /// Opens the document with the platform's default handler, using its stored FilePath. A
        /// missing match or any launch failure is caught and ignored.
        /// </summary>
        private async void OnButtonFileViewCommand(FileUploadModel data)
        {
            try
            {
                var item = fileDataList.FirstOrDefault(x => x.Index == Convert.ToInt16(data.Index));
                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Microsoft.Maui.ApplicationModel.OpenFileRequest()
                {
                    File = new ReadOnlyFile(item.FilePath)
                });
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }
        /// <summary>
        /// Photo counterpart of the file delete. txtUpload is not refreshed here, so the button
        /// keeps its old count until the next OnNavigatedTo.
        /// </summary>
        private void OnButtonImageDeleteCommand(FileUploadModel data)
        {
            var item = mediaFileList.FirstOrDefault(x => x.Index == Convert.ToInt16(data.Index));
            mediaFileList.Remove(item);
            if (mediaFileList.Count > 0)
            {
                lbl_image = true;
                MFileListModel = mediaFileList;
            }
            else
            {
                lv_image = false;
                lbl_image = false;
                MFileListModel = mediaFileList;
            }
            FileCount = fileDataList.Count + mediaFileList.Count;
            RaisePropertyChanged(nameof(MFileListModel));
            var toast = Toast.Make("Successfully Deleted", CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
            toast.Show();
        }

        /// <summary>
        /// Commits the count that the list page will show and validate against, then navigates back
        /// to that page.
        /// </summary>
        public async Task OnButtonUploadCommand()
        {

            FileCount = fileDataList.Count + mediaFileList.Count;
            await this.NavigationService.GoBackAsync();

        }
        /// <summary>
        /// Restricts the picker to these MIME types on Android and iOS. PickFile adds the chosen
        /// file to the shared list.
        /// </summary>
        private async void OnButtonFileCommand()
        {
            try
            {

                string[] allowedTypes = new string[]
                 {
                        "application/pdf",
                        "application/vnd.ms-excel",
                        "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                        "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
                        "text/csv",
                        "application/msword",
                 };
                await PickFile(allowedTypes);
            }

            catch (Exception ex)
            {
                Console.WriteLine("Exception choosing file: " + ex.ToString());
            }
        }
        /// <summary>
        /// The gallery pick is also gated on IsCaptureSupported, so a device that reports no camera
        /// capture cannot pick photos either. If the user cancels, mediaFile is left null and
        /// nothing is added.
        /// </summary>
        private async void OnButtonPhotoCommand()
        {
            if (!MediaPicker.Default.IsCaptureSupported)
            {
                var toast = Toast.Make(":( No PickPhoto available.", CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
                await toast.Show();
                return;
            }

            if (MediaPicker.Default.IsCaptureSupported)
            {
                mediaFile = await MediaPicker.Default.PickPhotoAsync();
                if (mediaFile is not null)
                {
                    // The copy is written to the cache under the picked file's own name. A second
                    // photo with the same name overwrites the first copy, and then both entries
                    // point at one file.
                    string localFilePath = Path.Combine(FileSystem.CacheDirectory, mediaFile.FileName);
                    using Stream sourceStream = File.OpenRead(mediaFile.FullPath);
                    using FileStream localFileStream = File.Create(localFilePath);
                    await sourceStream.CopyToAsync(localFileStream);
                }
            }

            if (mediaFile == null)
                return;

            // ImagePath points at the cache copy, which getBitFile on the list page reads at
            // upload time. The label uses the index before it is incremented, so index 2 gives
            // "Image: 2".
            FileUploadModel obj = new FileUploadModel()
            {
                mediaData = mediaFile.FileName,
                Index = index,
                ImagePath = Path.Combine(FileSystem.CacheDirectory, mediaFile.FileName),
                lblImageName = "Image: " + index.ToString()
            };
            mediaFileList.Add(obj);
            index = index + 1;
            MFileListModel = mediaFileList;
            RaisePropertyChanged(nameof(MFileListModel));
            lbl_image = true;
            lv_image = true;

        }
        /// <summary>
        /// Same flow as the gallery pick, except the photo comes from the camera; the captured file
        /// is copied into the cache under its own name.
        /// </summary>
        private async void OnButtonTakeCommand()
        {

            if (!MediaPicker.Default.IsCaptureSupported)
            {
                var toast = Toast.Make(":( No camera available.", CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
                await toast.Show();
                return;
            }

            if (MediaPicker.Default.IsCaptureSupported)
            {
                mediaFile = await MediaPicker.Default.CapturePhotoAsync();

                if (mediaFile is not null)
                {
                    string localFilePath = Path.Combine(FileSystem.CacheDirectory, mediaFile.FileName);
                    using Stream sourceStream = File.OpenRead(mediaFile.FullPath);
                    using FileStream localFileStream = File.Create(localFilePath);

                    await sourceStream.CopyToAsync(localFileStream);
                }
            }

            if (mediaFile == null)
                return;

            FileUploadModel obj = new FileUploadModel()
            {
                mediaData = mediaFile.FileName,
                Index = index,
                ImagePath = Path.Combine(FileSystem.CacheDirectory, mediaFile.FileName),
                lblImageName = "Image: " + index.ToString()
            };

            mediaFileList.Add(obj);
            index = index + 1;
            MFileListModel = mediaFileList;
            RaisePropertyChanged(nameof(MFileListModel));
            lbl_image = true;
            lv_image = true;
        }

        /// <summary>
        /// Shows the picker filtered for Android and iOS. A cancelled pick returns null and changes
        /// nothing. Documents are not copied, so FilePath keeps the picker's FullPath, and the list
        /// page reads that path at upload time.
        /// </summary>
        private async Task<FileResult> PickFile(string[] allowedTypes = null)
        {
            try
            {

                fileData = await FilePicker.PickAsync(new PickOptions
                {
                    FileTypes = new FilePickerFileType(
                                                         new Dictionary<DevicePlatform, IEnumerable<string>>
                                                         {
                                                                                       { DevicePlatform.Android, allowedTypes },
                                                                                       { DevicePlatform.iOS, allowedTypes }
                                                         }),
                    PickerTitle = "Select a file to import"
                });

                if (fileData == null)
                {
                    return fileData;
                }


                // lblFileName uses the index before it is incremented; for example, index 4 gives
                // "4 - File Name: ".
                FileUploadModel obj = new FileUploadModel()
                {
                    files = fileData,
                    Index = index,
                    FileName = fileData.FileName,
                    lblFileName = index.ToString() + " - File Name: ",
                    FilePath = fileData.FullPath
                };

                    fileDataList.Add(obj);
                    index = index + 1;

                FFileDataList = fileDataList;
                RaisePropertyChanged(nameof(FFileDataList));
                lbl_file = true;
                lv_file = true;


                return fileData; // Return the picked file.
            }
            catch (Exception ex)
            {
                // After an exception, the static fileData may still hold an earlier pick, and that
                // is what gets returned.
                Console.WriteLine("Exception choosing file: " + ex.ToString());
                return fileData;
            }
        }
    }
}
