/*
 * Drives the add/edit form for a natural dependent. On navigation it picks add or update mode from
 * the shared NaturalDependentDetails record, fills the fields and loads the relation list from the
 * server. Choosing a relation through RelationSelectedIndex fetches the genders allowed for it,
 * and setting the date of birth fetches the age, which decides the marriage-date flag. An optional
 * attachment, from a photo or a picked PDF, JPEG or PNG file, is held as a file name and Base64
 * text. The add command validates the form, builds a SaveDependent from these fields, posts it and
 * goes back on success.
 */
using CommunityToolkit.Maui.Alerts;
using JalsaVan.CommonUtilit;
using static JalsaVan.CommonUtilit.Utils;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    /// <summary>
    /// Most server calls here are async void and run in the background. They all share IsBusy, so
    /// whichever of several overlapping calls finishes first clears it while the others may still
    /// be running.
    /// </summary>
    public class NaturalDependentPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so the last photo result stays set across every instance of this view model
        /// until the next Take Photo choice replaces it.
        /// </summary>
        public static FileResult mediaFile;
        public DelegateCommand ButtonAddCommand { get; set; }
        public DelegateCommand TabUploadFile { get; set; }
        public DelegateCommand TabRemove { get; set; }
        private string _SelectedFileName;
        public string SelectedFileName
        {
            get { return _SelectedFileName; }
            set { SetProperty(ref _SelectedFileName, value); }
        }
        /// <summary>
        /// Static and shared like mediaFile; PickFile stores each file-picker result here,
        /// including null when the pick is cancelled.
        /// </summary>
        public static FileResult fileData { get; set; }
        /// <summary>
        /// True once an attachment has been chosen, false after OnTabRemove clears it.
        /// </summary>
        private bool _isRemove;
        public bool isRemove
        {
            get { return _isRemove; }
            set { SetProperty(ref _isRemove, value); }
        }
        /// <summary>
        /// File name and Base64 content of the chosen attachment. Both stay null until a file is
        /// chosen and become empty strings after removal, and either value is sent as it is with
        /// the save.
        /// </summary>
        private string FileName;
        private string FileAttachment;
        private string _PageTitle;
        public string PageTitle
        {
            get { return _PageTitle; }
            set { SetProperty(ref _PageTitle, value); }
        }
        private int _Ageentry;

        /// <summary>
        /// Doubles as the mode marker: OnButtonAddCommand sends BtnName "Save" when this equals
        /// AppStrings.ADD and "Update" otherwise.
        /// </summary>
        private string _Submit = AppStrings.ADD;
        public string Submit
        {
            get { return _Submit; }
            set { SetProperty(ref _Submit, value); }
        }
        /// <summary>
        /// "0" in add mode; OnNavigatedTo replaces it with the stored dependent's id in update
        /// mode, and it is posted as DependentId either way.
        /// </summary>
        private string _DependentId = "0";
        public string DependentId
        {
            get { return _DependentId; }
            set { SetProperty(ref _DependentId, value); }
        }

        string Mode = string.Empty;
        string ClaimExpenseBreakupId = string.Empty;

        /// <summary>
        /// Starts at the current moment. OnButtonAddCommand treats a marriage date that falls on
        /// today's calendar day as not given and sends an empty string.
        /// </summary>
        private DateTime _MarriageDate = DateTime.Now;
        public DateTime MarraigeDate
        {
            get { return _MarriageDate; }
            set { SetProperty(ref _MarriageDate, value); }
        }

        /// <summary>
        /// The initializer bypasses the setter, so no age request runs until DobDate is first
        /// assigned.
        /// </summary>
        private DateTime _DobDate = DateTime.Now;
        public DateTime DobDate
        {
            get { return _DobDate; }
            set
            {
                SetProperty(ref _DobDate, value);
                // Every assignment starts a new age request, even one that repeats the current
                // value, because GetAge is called whatever SetProperty returns. DateTime.MinValue,
                // the unset default of a DateTime, is the only value skipped.
                if (_DobDate > DateTime.MinValue)
                {
                    GetAge(_DobDate);
                }
            }
        }

        /// <summary>
        /// The Is…FieldIsValid flags are true when the field failed validation, so they act as
        /// error indicators. isValid and the index setters set them true on failure and false on
        /// success.
        /// </summary>
        private bool _IsDobDateFieldIsValid;
        public bool IsDobDateFieldIsValid
        {
            get { return _IsDobDateFieldIsValid; }
            set
            {
                SetProperty(ref _IsDobDateFieldIsValid, value);
            }
        }
        private bool _IsMarriageDateFieldIsValid;
        public bool IsMarriageDateFieldIsValid
        {
            get { return _IsMarriageDateFieldIsValid; }
            set
            {
                SetProperty(ref _IsMarriageDateFieldIsValid, value);
            }
        }
        /// <summary>
        /// Fixed to the moment of construction and not changed anywhere else in this class.
        /// </summary>
        private DateTime _MaxDate = DateTime.Now;
        public DateTime MaxDate
        {
            get { return _MaxDate; }
            set { SetProperty(ref _MaxDate, value); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }
        private bool _IsNameFieldIsValid;
        public bool IsNameFieldIsValid
        {
            get { return _IsNameFieldIsValid; }
            set
            {
                SetProperty(ref _IsNameFieldIsValid, value);
            }
        }

        /// <summary>
        /// Replaced by GetGender with the list for the chosen relation; GenderSelectedIndex indexes
        /// into it.
        /// </summary>
        private ObservableCollection<DependentGender> _GenderList;
        public ObservableCollection<DependentGender> GenderList
        {
            get { return _GenderList; }
            set { SetProperty(ref _GenderList, value); }
        }
        /// <summary>
        /// Filled by GetRelation; RelationSelectedIndex indexes into it, and an entry whose
        /// vchRelationCode is "0" counts as no choice.
        /// </summary>
        private ObservableCollection<Relation> _RelationList;
        public ObservableCollection<Relation> RelationList
        {
            get { return _RelationList; }
            set { SetProperty(ref _RelationList, value); }
        }

        private string _GenderSelectedItem;
        public string GenderSelectedItem
        {
            get { return _GenderSelectedItem; }
            set { SetProperty(ref _GenderSelectedItem, value); }
        }

        /// <summary>
        /// Set only by GetRelation in update mode; saving reads the relation from
        /// RelationModelSelectedItem instead.
        /// </summary>
        private string _RelationSelectedItem;
        public string RelationSelectedItem
        {
            get { return _RelationSelectedItem; }
            set { SetProperty(ref _RelationSelectedItem, value); }
        }

        public int Ageentry
        {
            get { return _Ageentry; }
            set { SetProperty(ref _Ageentry, value); }
        }
        private string _Remarks;
        public string Remarks
        {
            get { return _Remarks; }
            set { SetProperty(ref _Remarks, value); }
        }
        private bool _IsRelationFieldIsValid;
        public bool IsRelationFieldIsValid
        {
            get { return _IsRelationFieldIsValid; }
            set
            {
                SetProperty(ref _IsRelationFieldIsValid, value);
            }
        }
        private bool _IsGenderFieldIsValid;
        public bool IsGenderFieldIsValid
        {
            get { return _IsGenderFieldIsValid; }
            set
            {
                SetProperty(ref _IsGenderFieldIsValid, value);
            }
        }
        /// <summary>
        /// Set from RelationList by the RelationSelectedIndex setter; the save reads vchRelation
        /// and vchRelationCode from it.
        /// </summary>
        private Relation _RelationModelSelectedItem;
        public Relation RelationModelSelectedItem
        {
            get { return _RelationModelSelectedItem; }
            set { SetProperty(ref _RelationModelSelectedItem, value); }
        }
        private DependentGender _GenderModelSelectedItem;
        public DependentGender GenderModelSelectedItem
        {
            get { return _GenderModelSelectedItem; }
            set { SetProperty(ref _GenderModelSelectedItem, value); }
        }
        private int _RelationSelectedIndex;
        public int RelationSelectedIndex
        {
            get { return _RelationSelectedIndex; }
            set
            {
                SetProperty(ref _RelationSelectedIndex, value);

                // -1 means nothing is selected. That value, or a null or empty RelationList,
                // leaves the model item and the error flag as they were.
                if (_RelationSelectedIndex != -1)
                {
                    if (RelationList != null)
                    {
                        if (RelationList.Count > 0)
                        {
                            RelationModelSelectedItem = RelationList[_RelationSelectedIndex];
                            if (RelationModelSelectedItem != null)
                            {
                                // A code other than "0" is a real relation, so its genders are
                                // fetched and the error clears. For example, picking an entry with
                                // code "3" calls GetGender("3"), which replaces GenderList.
                                if (RelationModelSelectedItem.vchRelationCode != "0")
                                {
                                    GetGender(RelationModelSelectedItem.vchRelationCode);
                                    IsRelationFieldIsValid = false;
                                }
                                else
                                {
                                    IsRelationFieldIsValid = true;
                                }
                            }
                            else
                            {
                                IsRelationFieldIsValid = true;
                            }
                        }
                    }
                }

            }
        }
        private int _GenderSelectedIndex;
        public int GenderSelectedIndex
        {
            get { return _GenderSelectedIndex; }
            set
            {
                SetProperty(ref _GenderSelectedIndex, value);

                // Same pattern as RelationSelectedIndex, but a gender counts as chosen when its
                // GenderId is non-empty, and no further request is made.
                if (_GenderSelectedIndex != -1)
                {
                    if (GenderList != null)
                    {
                        if (GenderList.Count > 0)
                        {
                            GenderModelSelectedItem = GenderList[_GenderSelectedIndex];
                            if (GenderModelSelectedItem != null)
                            {
                                if (GenderModelSelectedItem.GenderId.Length > 0)
                                {
                                    IsGenderFieldIsValid = false;
                                }
                                else
                                {
                                    IsGenderFieldIsValid = true;
                                }
                            }
                            else
                            {
                                IsGenderFieldIsValid = true;
                            }
                        }
                    }
                }

            }
        }


        /// <summary>
        /// OnNavigatedTo sets this flag and isUpdateMarriage as opposites: update is true only when
        /// the stored dependent already has a marriage date.
        /// </summary>
        private bool _isAddMarriage;
        public bool isAddMarriage
        {
            get { return _isAddMarriage; }
            set { SetProperty(ref _isAddMarriage, value); }
        }
        private bool _isUpdateMarriage;
        public bool isUpdateMarriage
        {
            get { return _isUpdateMarriage; }
            set { SetProperty(ref _isUpdateMarriage, value); }
        }
        private int IsEdit { get; set; }
        
        public NaturalDependentPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            // The add button can execute only while IsEnabled is true at the moment CanExecute is
            // queried.
            ButtonAddCommand = new DelegateCommand(async () => await OnButtonAddCommand(), () => IsEnabled);

            // Both tap commands return at once; the upload one starts an async void chain that
            // keeps running after the command returns.
            TabUploadFile = new DelegateCommand(() => OnTabUploadFile());
            TabRemove = new DelegateCommand(() => OnTabRemove());
            
        }

        /// <summary>
        /// Set by GetAge: true for an age of 16 or more, false below.
        /// </summary>
        private bool _IsmMarriageDate;
        public bool IsmMarriageDate
        {
            get { return _IsmMarriageDate; }
            set { SetProperty(ref _IsmMarriageDate, value); }
        }

        /// <summary>
        /// Mode depends on whether NaturalDependentDetails.Relationship is non-empty. A non-empty
        /// value means update, and the stored values are copied in; an empty value means add, with
        /// a blank form.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // One try covers the whole load, so a failure part way through, such as a date that
            // does not parse, skips every assignment after it and is swallowed.
            try
            {
                if (!string.IsNullOrEmpty(NaturalDependentDetails.Relationship))
                {
                    PageTitle = "Update Natural Dependent";
                    Submit = AppStrings.UPDATE;
                    DependentId = NaturalDependentDetails.DependentId.ToString() ?? "";
                    // Passes the dependent's id and 1 as the edit flag, where add mode passes 0
                    // and 0. The request runs in the background, so the fields below are set
                    // before the relation list arrives.
                    GetRelation(NaturalDependentDetails.DependentId, 1);

                    Name = NaturalDependentDetails.DependentName;

                    if (!string.IsNullOrEmpty(NaturalDependentDetails.DateOfMarraige))
                    {
                        isUpdateMarriage = true;
                        isAddMarriage = false;
                        // ParseExact accepts only a two-digit day and month and a four-digit year,
                        // separated by slashes. "05/03/1990" gives 5 March 1990, while "5-3-1990"
                        // throws and ends the load here.
                        MarraigeDate = DateTime.ParseExact(NaturalDependentDetails.DateOfMarraige, "dd/MM/yyyy", new CultureInfo("en-US"), DateTimeStyles.None);
                    }
                    else
                    {
                        isUpdateMarriage = false;
                        isAddMarriage = true;
                    }

                    if (!string.IsNullOrEmpty(NaturalDependentDetails.DateofBirth))
                    {
                        // Assigning DobDate also starts GetAge through the setter.
                        DobDate = DateTime.ParseExact(NaturalDependentDetails.DateofBirth, "dd/MM/yyyy", new CultureInfo("en-US"), DateTimeStyles.None);
                    }
                    // The age request started above also writes Ageentry when it completes, so the
                    // age shown is whichever of the stored age and the server age is written last.
                    Ageentry = NaturalDependentDetails.Age;
                    Remarks = NaturalDependentDetails.vchselfremark;
                    
                }
                else
                {
                    PageTitle = "Add Natural Dependent";
                    Submit = AppStrings.ADD;
                    isAddMarriage = true;
                    isUpdateMarriage = false;
                    GetRelation(0, 0);

                }
            }
            catch (Exception x)
            {
                x.ToString();
            }
        }


        /// <summary>
        /// Fetches the relations for the current card, puts them in RelationList and, in update
        /// mode, selects the stored one. The URL path holds the card id, dependent id, edit flag
        /// and token in that order, and a null response leaves the existing list in place.
        /// </summary>
        private async void GetRelation(int DependentId, int IsEdit)
        {
            try
            {
                IsBusy = true;

                NaturalRelationResponse response = await restClient.GetAsync<NaturalRelationResponse>(AppConstants.FG_BaseURl + AppConstants.En_NaturalRelation + "/" + Settings.CardId + "/" + DependentId + "/" + IsEdit + "/" + Settings.AuthToken);

                if (response != null)
                {
                    RelationList = response.NaturalRelationList;

                    if (!string.IsNullOrEmpty(NaturalDependentDetails.Relationship))
                    {
                        // In update mode the stored relationship must match a vchRelation exactly;
                        // otherwise relation is null and the dereference below ends the load in
                        // the catch.
                        Relation relation = RelationList.FirstOrDefault(x => x.vchRelation == NaturalDependentDetails.Relationship);
                        RelationSelectedItem = relation.vchRelation;
                        // Setting the index runs its setter, which already starts GetGender for
                        // this relation's code, so the next line starts a second request for the
                        // same code.
                        RelationSelectedIndex = response.NaturalRelationList.IndexOf(relation);
                        GetGender(relation.vchRelationCode);

                    }
                }
                // Raised even when the response was null; when RelationList was assigned above,
                // SetProperty has already raised it once.
                RaisePropertyChanged(nameof(RelationList));
            }
            catch (Exception x)
            {
                x.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Replaces GenderList with the genders allowed for the given relation code and, when
        /// NaturalDependentDetails.Gender is set, selects the matching entry. Each relation change
        /// calls this again, so the list ends up as the result of whichever request completes last.
        /// </summary>
        private async void GetGender(string RelationCode)
        {
            try
            {
                IsBusy = true;

                NaturalDependentGenderResponse response = await restClient.GetAsync<NaturalDependentGenderResponse>(AppConstants.FG_BaseURl + AppConstants.En_NaturalGender + "/" + RelationCode + "/" + Settings.CardId + "/" + Settings.AuthToken);

                if (response != null)
                {
                    GenderList = response.NaturalGenderList;

                    if (!string.IsNullOrEmpty(NaturalDependentDetails.Gender))
                    {
                        // Needs an exact Gender text match; if there is none, gender is null and
                        // the selection is skipped through the catch.
                        DependentGender gender = GenderList.FirstOrDefault(x => x.Gender == NaturalDependentDetails.Gender);
                        GenderSelectedItem = gender.Gender;
                        GenderSelectedIndex = response.NaturalGenderList.IndexOf(gender);
                    }
                }
                RaisePropertyChanged(nameof(GenderList));
            }
            catch (Exception x)
            {
                x.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Asks the server for the age at the given birth date, sent as day-month-year with dashes;
        /// for example, 5 March 1990 is sent as "05-03-1990". A response whose Data is null throws
        /// and ends in the catch, leaving the age unchanged.
        /// </summary>
        private async void GetAge(DateTime Dob)
        {
            try
            {
                IsBusy = true;

                AgeResponse response = await restClient.GetAsync<AgeResponse>(AppConstants.FG_BaseURl + AppConstants.En_Age + "/" + Dob.ToString("dd-MM-yyyy") + "/" + Settings.CardId + "/" + Settings.AuthToken);
                
                if (response != null)
                {
                    Ageentry = response.Data.Age;
                    // The boundary is inclusive: an age of 16 sets the flag and 15 clears it.
                    if(Ageentry >= 16)
                    {
                        IsmMarriageDate = true;
                    }
                    else
                    {
                        IsmMarriageDate = false;
                    }
                    
                }
            }
            catch (Exception x)
            {
                x.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Validates the form, builds the save request, posts it and reports the outcome. A success
        /// status shows the server message and navigates back, and any other status shows that
        /// message in an alert. A null result or any exception shows a retry toast.
        /// </summary>
        private async Task OnButtonAddCommand()
        {
            try
            {
                IsBusy = true;
                // isValid also updates every error flag, so a failed check both blocks the post
                // and marks the fields in the form.
                if (isValid())
                {
                    // Submit
                    SaveDependent saveDependent = new SaveDependent();

                    saveDependent.CardID = Settings.CardId;
                    saveDependent.token = Settings.AuthToken;

                    saveDependent.Relationship = RelationModelSelectedItem.vchRelation;
                    // Validation checks the selected relation but only the gender index, so the
                    // gender model is assumed to be set; if it is null, the save ends in the catch.
                    saveDependent.Gender = GenderModelSelectedItem.Gender;
                    
                    saveDependent.Age = Ageentry;
                    // Invariant culture keeps the slashes literal whatever the device culture; for
                    // example, 5 March 1990 is sent as "05/03/1990".
                    saveDependent.DateofBirth = DobDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                    saveDependent.intcreatedBy = Settings.UserID;
                    saveDependent.UserId = Settings.UserID;
                    saveDependent.vchIPAddress = "";

                    // Both sides use the same current-culture format only to compare calendar
                    // days. A marriage date still on today's day, which is the default, is sent as
                    // empty, so today itself cannot be saved as a marriage date.
                    if (!MarraigeDate.ToString("dd/MM/yyyy").Equals(System.DateTime.Now.ToString("dd/MM/yyyy")))
                    {
                        saveDependent.DateOfMarraige = MarraigeDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        saveDependent.DateOfMarraige = "";
                    }

                    saveDependent.DependentName = Name;
                    saveDependent.vchselfremark = Remarks;
                    saveDependent.vchRelationCode = RelationModelSelectedItem.vchRelationCode;
                    saveDependent.DependentId = DependentId;
                    if (Submit.Equals(AppStrings.ADD))
                    {
                        saveDependent.BtnName = "Save";
                    }
                    else
                    {
                        saveDependent.BtnName = "Update";
                    }
                    saveDependent.Attachment_FileName = FileName;
                    saveDependent.Attachment = FileAttachment;

                    string abc = JsonConvert.SerializeObject(saveDependent);

                    // The SaveDependent object itself is handed to PostAsync, which decides how it
                    // is serialized.
                    Common result = await restClient.PostAsync<Common> (AppConstants.FG_BaseURl + AppConstants.En_AddEditNaturalDependentDetails, saveDependent);

                    if (result != null)
                    {
                        // The status must equal AppStrings.MessageSUCCESS exactly, with case
                        // counted. A null Status throws and ends in the catch's retry toast.
                        if(result.Status.Equals(AppStrings.MessageSUCCESS))
                        {
                            await Toast.Make(result.Message).Show();
                            await NavigationService.GoBackAsync();
                        }
                        else
                        {
                            await dialogService.DisplayAlertAsync(AppStrings.Fail, result.Message ?? "", AppStrings.Ok);
                        }
                    }
                    else
                    {
                        await Toast.Make(AppStrings.Please_try_again).Show();
                    }

                }
                else
                {
                    await Toast.Make(AppStrings.Please_fill_the_required_data).Show();
                }

            }
            catch (Exception)
            {
                await Toast.Make(AppStrings.Please_try_again).Show();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks relation, name and gender, running every check even after one fails so that each
        /// field's flag is refreshed; the dates and the attachment are not checked.
        /// </summary>
        private bool isValid()
        {
            bool valid = true;

            // A relation passes only with an index set, a model item present and a code other than
            // the "0" placeholder.
            if (RelationSelectedIndex == -1 || RelationModelSelectedItem == null || RelationModelSelectedItem.vchRelationCode == "0")
            {
                valid = false;
                IsRelationFieldIsValid = true;
            }
            else
            {
                IsRelationFieldIsValid = false;
            }

            // A name made only of spaces passes, since only null and empty are rejected.
            if (string.IsNullOrEmpty(Name))
            {
                valid = false;
                IsNameFieldIsValid = true;
            }
            else
            {
                IsNameFieldIsValid = false;
            }

            // Only the index is tested here; GenderId is checked by the GenderSelectedIndex
            // setter, not by this method.
            if (GenderSelectedIndex == -1)
            {
                valid = false;
                IsGenderFieldIsValid = true;
            }
            else
            {
                IsGenderFieldIsValid = false;
            }

            return valid;
        }

        /// <summary>
        /// Shows the system file picker limited to the given types on Android and iOS, then loads
        /// the chosen file into FileName and FileAttachment and shows its name. It returns the
        /// picked file, or null on cancel. If the picker throws, it returns whatever fileData
        /// already held, which can be an earlier pick since fileData is static.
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
                    return fileData; // user canceled file picking

                if (fileData != null)
                {
                    FileName = fileData.FileName;
                    // The whole file is loaded and Base64-encoded in memory, which grows it by a
                    // third; for example, a 3 MB file becomes a 4 MB string.
                    FileAttachment = Convert.ToBase64String(getBitFile(fileData.FullPath));
                    SelectedFileName = "Selected File : " + FileName;
                    isRemove = true;
                }

                return fileData;
            }
            catch (Exception ex)
            {
                return fileData;
            }


        }

        /// <summary>
        /// Reads a whole file into a byte array by copying the reader's BaseStream, so the bytes
        /// are taken as stored with no text decoding. A missing or unreadable path throws to the
        /// caller.
        /// </summary>
        public byte[] getBitFile(string filepath)
        {
            #region "DECLARE"
            byte[] WorkFile; ;
            #endregion
            using (StreamReader MyStream = new StreamReader(filepath))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    MyStream.BaseStream.CopyTo(ms);
                    WorkFile = ms.ToArray();
                }
            }
            return WorkFile;
        }


        /// <summary>
        /// Starts the upload flow without waiting; GetUserPermissionAsync is async void and turns
        /// its own failures into a retry toast.
        /// </summary>
        private void OnTabUploadFile()
        {
            GetUserPermissionAsync();
        }
        
        private async void GetUserPermissionAsync()
        {
            try
            {
                await OpenFileOptions();
            }
            catch(Exception)
            {
                await Toast.Make(AppStrings.Please_try_again).Show();
            }
        }

        /// <summary>
        /// Offers two sources in an action sheet and acts only when the result exactly matches one
        /// of their button texts; Cancel or dismissing the sheet does nothing.
        /// </summary>
        private async Task OpenFileOptions()
        {
            string action = await dialogService.DisplayActionSheetAsync("Certificate upload options", "Cancel", null, "Take Photo", "Select File");

            if (action == "Take Photo")
            {
                // Without capture support the branch ends with a toast, and the earlier attachment
                // stays in place.
                if (!MediaPicker.Default.IsCaptureSupported)
                {
                    await Toast.Make(":( No PickPhoto available.").Show();
                    return;
                }

                if (MediaPicker.Default.IsCaptureSupported)
                {
                    mediaFile = await MediaPicker.Default.PickPhotoAsync();

                    if (mediaFile != null)
                    {
                        // The photo is copied into the app cache under its own file name, and
                        // File.Create overwrites any cached file of that name. The attachment is
                        // read from this copy below.
                        string localFilePath = Path.Combine(FileSystem.CacheDirectory, mediaFile.FileName);

                        using Stream sourceStream = File.OpenRead(mediaFile.FullPath);
                        using FileStream localFileStream = File.Create(localFilePath);

                        await sourceStream.CopyToAsync(localFileStream);
                    }
                }
                    


                // A null result, meaning nothing was chosen, leaves the earlier attachment
                // untouched.
                if (mediaFile == null)
                {
                    return;
                }

                if (mediaFile != null)
                {
                    FileName = mediaFile.FileName;
                    FileAttachment = Convert.ToBase64String(getBitFile(Path.Combine(FileSystem.CacheDirectory, mediaFile.FileName)));
                    SelectedFileName = "Selected File : " + FileName;
                    isRemove = true;
                }
            }
            else if (action == "Select File")
            {
                try
                {
                    // These MIME types are passed to PickFile, which applies them on Android and
                    // iOS only.
                    string[] allowedTypes = new string[]
                    {
                        "application/pdf",    // PDF
                        "image/jpeg",    // JPG, JPEG
                        "image/png",    // PNG 
                    };

                    await PickFile(allowedTypes);
                }
                catch (Exception ex)
                {
                    // Failures that escape PickFile are written to the console here and never
                    // reach the retry toast in GetUserPermissionAsync.
                    Console.WriteLine("Exception choosing file: " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Clears the attachment and hides the remove option. The static fileData and mediaFile
        /// still hold the last picks, but nothing in the save path reads them.
        /// </summary>
        private void OnTabRemove()
        {
            FileName = string.Empty;
            FileAttachment = string.Empty;
            SelectedFileName = string.Empty;
            isRemove = false;
        }

    }
}
