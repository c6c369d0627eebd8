/*
 * Drives the screen for adding or updating one dependent on a card. OnNavigatedTo reads the shared
 * Utils.DependentDetails record. A non-empty Relationship means update: the form is filled from
 * the record and the relation list is fetched with the edit flag. Otherwise an empty form fetches
 * the list without it. Choosing a relation fetches the genders allowed for it, and changing the
 * birth date asks the server for the age, which sets IsmMarriageDate. Submit validates relation,
 * name and gender, posts a SaveDependent request and reports the outcome by toast.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using JalsaVan.CommonUtilit;
using CommunityToolkit.Maui.Alerts;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Models;
using JalsaVan.Interfaces;
using JalsaVan.Views;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace JalsaVan.ViewModels
{
    public class AddDependentPageViewModel : ViewModelBase
    {
        string _Submit = AppStrings.ADD;
        string _PageTitle;
        public string PageTitle { get => _PageTitle; set => SetProperty(ref _PageTitle, value); }
        public string Submit { get => _Submit; set => SetProperty(ref _Submit, value); }
        public DelegateCommand ButtonAddCommand { get; set; }
        string Mode = string.Empty;
        string ClaimExpenseBreakupId = string.Empty;

        #region Properities


        #region [Variables Declaration]

        /// <summary>
        /// Set by GetTopup from the server's top-up data: true only when the first TopUpFlag equals
        /// 1.
        /// </summary>
        bool _isTopup;
        public bool isTopup { get => _isTopup; set => SetProperty(ref _isTopup, value); }
        /// <summary>
        /// "0" for a new dependent; update mode replaces it with the stored id, and it is sent as
        /// DependentId in the request.
        /// </summary>
        string _DependentId = "0";
        public string DependentId { get => _DependentId; set => SetProperty(ref _DependentId, value); }

        /// <summary>
        /// Starts at the current date and time. OnButtonAddCommand treats a value whose day is
        /// still today as no marriage date and sends an empty string.
        /// </summary>
        private DateTime _MarriageDate = DateTime.Now;
        public DateTime MarraigeDate
        {
            get => _MarriageDate; set
            {
                SetProperty(ref _MarriageDate, value);
            }
        }

        /// <summary>
        /// Initialised through the field, so no age lookup runs at construction; every later
        /// assignment through the property triggers GetAge.
        /// </summary>
        private DateTime _DobDate = DateTime.Now;
        public DateTime DobDate
        {
            get => _DobDate; set
            {
                SetProperty(ref _DobDate, value);
                // GetAge is async void and not awaited, so the setter returns before the age
                // arrives; Ageentry and IsmMarriageDate change when it does.
                GetAge(_DobDate);
            }
        }

        /// <summary>
        /// Age sent in the request; written both from the stored record and by GetAge.
        /// </summary>
        int _Ageentry;
        public int Ageentry { get => _Ageentry; set => SetProperty(ref _Ageentry, value); }

        private bool _IsDobDateFieldIsValid;
        public bool IsDobDateFieldIsValid
        {
            get => _IsDobDateFieldIsValid; set
            {
                SetProperty(ref _IsDobDateFieldIsValid, value);
            }
        }

        private bool _IsMarriageDateFieldIsValid;
        public bool IsMarriageDateFieldIsValid
        {
            get => _IsMarriageDateFieldIsValid; set
            {
                SetProperty(ref _IsMarriageDateFieldIsValid, value);
            }
        }

        /// <summary>
        /// Captured once at construction and not changed by the code here.
        /// </summary>
        private DateTime _MaxDate = DateTime.Now;
        public DateTime MaxDate
        {
            get => _MaxDate; set
            {
                SetProperty(ref _MaxDate, value);

            }
        }

        /// <summary>
        /// isValid only tests this for null or empty, so a name made of spaces passes.
        /// </summary>
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {

                SetProperty(ref _Name, value);
            }
        }

        private bool _IsNameFieldIsValid;
        public bool IsNameFieldIsValid
        {
            get => _IsNameFieldIsValid; set
            {
                SetProperty(ref _IsNameFieldIsValid, value);
            }
        }

        private ObservableCollection<DependentGender> _GenderList;
        public ObservableCollection<DependentGender> GenderList
        {
            get => _GenderList;
            set
            {
                SetProperty(ref _GenderList, value);
            }
        }

        private ObservableCollection<Relation> _RelationList;
        public ObservableCollection<Relation> RelationList
        {
            get => _RelationList;
            set
            {
                SetProperty(ref _RelationList, value);
            }
        }

        /// <summary>
        /// Display text of the preselected gender; only GetGender sets it, when editing.
        /// </summary>
        string _GenderSelectedItem;
        public string GenderSelectedItem
        {
            get { return _GenderSelectedItem; }
            set
            {
                SetProperty(ref _GenderSelectedItem, value);
            }
        }

        /// <summary>
        /// Display text of the preselected relation; only GetRelation sets it, when editing.
        /// </summary>
        string _RelationSelectedItem;
        public string RelationSelectedItem
        {
            get { return _RelationSelectedItem; }
            set
            {

                SetProperty(ref _RelationSelectedItem, value);
            }
        }

        bool _isYesChecked;
        public bool isYesChecked { get => _isYesChecked; set => SetProperty(ref _isYesChecked, value); }
        bool _isNoChecked;
        public bool isNoChecked { get => _isNoChecked; set => SetProperty(ref _isNoChecked, value); }

        bool _isSelected;
        public bool isSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

        private string _Remarks;
        public string Remarks
        {
            get { return _Remarks; }
            set
            {
                SetProperty(ref _Remarks, value);
            }
        }

        private bool _IsRelationFieldIsValid;
        public bool IsRelationFieldIsValid
        {
            get => _IsRelationFieldIsValid; set
            {
                SetProperty(ref _IsRelationFieldIsValid, value);
            }
        }

        private bool _IsGenderFieldIsValid;
        public bool IsGenderFieldIsValid
        {
            get => _IsGenderFieldIsValid; set
            {
                SetProperty(ref _IsGenderFieldIsValid, value);
            }
        }

        /// <summary>
        /// -1 until a relation is picked; isValid treats -1 as missing.
        /// </summary>
        int _RelationSelectedIndex = -1;
        public int RelationSelectedIndex
        {
            get { return _RelationSelectedIndex; }
            set
            {
                SetProperty(ref _RelationSelectedIndex, value);
                // Ignored while the list is missing or empty. Otherwise the index picks
                // RelationList[index], e.g. 1 gives the second entry. Relation code "0" is treated
                // as the placeholder and flags an error; any other code clears the error and
                // fetches the genders allowed for that relation.
                if (_RelationSelectedIndex != -1 && RelationList != null && RelationList.Count > 0)
                {
                    RelationModelSelectedItem = RelationList[_RelationSelectedIndex];
                    if (RelationModelSelectedItem != null && RelationModelSelectedItem.vchRelationCode != "0")
                    {
                        // GetGender is async void and not awaited; GenderList is replaced when its
                        // reply arrives.
                        GetGender(RelationModelSelectedItem.vchRelationCode);
                        this.IsRelationFieldIsValid = false;
                    }
                    else
                        this.IsRelationFieldIsValid = true;
                }
            }
        }

        int _GenderSelectedIndex = -1;
        public int GenderSelectedIndex
        {
            get { return _GenderSelectedIndex; }
            set
            {
                SetProperty(ref _GenderSelectedIndex, value);
                // Same pattern as relation: an entry with a non-empty GenderId clears the error,
                // and an empty one flags it.
                if (_GenderSelectedIndex != -1 && GenderList != null && GenderList.Count > 0)
                {
                    GenderModelSelectedItem = GenderList[_GenderSelectedIndex];
                    if (GenderModelSelectedItem != null && GenderModelSelectedItem.GenderId.Length > 0)
                    {
                        this.IsGenderFieldIsValid = false;
                    }
                    else
                        this.IsGenderFieldIsValid = true;
                }
            }
        }
        /// <summary>
        /// Read on submit for its vchRelation text and vchRelationCode.
        /// </summary>
        Relation _RelationModelSelectedItem;
        public Relation RelationModelSelectedItem
        {
            get { return _RelationModelSelectedItem; }
            set
            {
                SetProperty(ref _RelationModelSelectedItem, value);
            }
        }
        DependentGender _GenderModelSelectedItem;
        public DependentGender GenderModelSelectedItem
        {
            get { return _GenderModelSelectedItem; }
            set
            {
                SetProperty(ref _GenderModelSelectedItem, value);
            }
        }

        /// <summary>
        /// Bound to the editability of fields; DisableFields sets it false for the "Self" dependent.
        /// </summary>
        bool _isEditable = true;
        public bool isEditable { get => _isEditable; set => SetProperty(ref _isEditable, value); }

        bool _isProceed;
        public bool isProceed { get => _isProceed; set => SetProperty(ref _isProceed, value); }

        /// <summary>
        /// OnNavigatedTo always sets isAddMarriage and isUpdateMarriage as an opposite pair; update
        /// is true only when the stored record has a marriage date.
        /// </summary>
        bool _isAddMarriage;
        public bool isAddMarriage { get => _isAddMarriage; set => SetProperty(ref _isAddMarriage, value); }
        bool _isUpdateMarriage;
        public bool isUpdateMarriage { get => _isUpdateMarriage; set => SetProperty(ref _isUpdateMarriage, value); }

        /// <summary>
        /// True when GetAge reports an age of 16 or more.
        /// </summary>
        bool _IsmMarriageDate;
        public bool IsmMarriageDate { get => _IsmMarriageDate; set { SetProperty(ref _IsmMarriageDate, value); } }


        private int IsEdit { get; set; }


        #endregion

        #endregion
        IEventTracker GoogleAnalyticsTracker;
        #region Constructor

        public AddDependentPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
            // CanExecute reads IsEnabled from the base class.
            ButtonAddCommand = new DelegateCommand(async () => await OnButtonAddCommand(), () => IsEnabled);
            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>();
        }

        #endregion
        /// <summary>
        /// Loading for this screen happens here; OnNavigatingTo below only calls the base.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            
            try
            {
                // A non-empty Relationship in the shared record selects update mode.
                if (!string.IsNullOrEmpty(Utils.DependentDetails.Relationship))
                {
                    
                    PageTitle = "Update Dependent";
                    Submit = AppStrings.UPDATE;
                    // The record's DependentId is an int; it goes to GetRelation as the id segment
                    // with edit flag 1.
                    DependentId = Utils.DependentDetails.DependentId.ToString() ?? "";
                    // GetRelation is async void and not awaited. The rest of the form is filled
                    // while the relation list loads, and the stored relation and gender are
                    // preselected when the replies arrive.
                    GetRelation(Utils.DependentDetails.DependentId, 1);
                    Name = Utils.DependentDetails.DependentName;
                    if (!string.IsNullOrEmpty(Utils.DependentDetails.DateOfMarraige))
                    {
                        isUpdateMarriage = true;
                        isAddMarriage = false;
                        // Stored dates are day-first, "dd/MM/yyyy". Text in another shape throws,
                        // and the catch below leaves the form filled only up to that point.
                        MarraigeDate = DateTime.ParseExact(Utils.DependentDetails.DateOfMarraige, "dd/MM/yyyy",
                                              new System.Globalization.CultureInfo("en-US"),
                                              System.Globalization.DateTimeStyles.None);
                    }
                    else
                    {
                        isUpdateMarriage = false;
                        isAddMarriage = true;
                    }
                    if (!string.IsNullOrEmpty(Utils.DependentDetails.DateofBirth))
                    {
                        // Assigning DobDate through the property starts an age lookup, so the
                        // stored age set below may be replaced when that reply arrives.
                        DobDate = DateTime.ParseExact(Utils.DependentDetails.DateofBirth, "dd/MM/yyyy",
                                               new System.Globalization.CultureInfo("en-US"),
                                               System.Globalization.DateTimeStyles.None);
                    }
                    Ageentry = Utils.DependentDetails.Age;
                    Remarks = Utils.DependentDetails.vchselfremark;
                    // An exact, case-sensitive match on "Self" locks the fields through
                    // isEditable.
                    if (Utils.DependentDetails.Relationship.Equals("Self"))
                    {
                        DisableFields();
                    }

                }
                else
                {
                    PageTitle = "Add Dependent";
                    Submit = AppStrings.ADD;
                    isAddMarriage = true;
                    isUpdateMarriage = false;
                    // New dependent: id 0 and edit flag 0.
                    GetRelation(0, 0);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }
        private void DisableFields()
        {
            isEditable = false;
        }

        #region Data Binsing

        async void GetRelation(int DependentId, int IsEdit)
        {
            try
            {
                IsBusy = true;
                // GetTopup runs unawaited alongside the relation request, and its finally block
                // also clears IsBusy.
                GetTopup();
                // The relation URL carries card id, dependent id, edit flag and token as path
                // segments.
                var Response = await restClient.GetAsync<RelationResponse>(AppConstants.FG_BaseURl + AppConstants.En_GetRelation + "/" + Settings.CardId + "/" + DependentId + "/" + IsEdit.ToString() + "/" + Settings.AuthToken, applyEncryption: false);
                if (Response != null)
                {
                    RelationList = Response.RelationList;
                    // In update mode the stored relation is matched by its display text.
                    if (!string.IsNullOrEmpty(Utils.DependentDetails.Relationship))
                    {
                        var data = RelationList.FirstOrDefault(x => x.vchRelation == Utils.DependentDetails.Relationship);
                        RelationSelectedItem = data.vchRelation;
                        // Setting the index runs its setter, which fills RelationModelSelectedItem
                        // and, for a code other than "0", already requests genders; the next line
                        // requests the gender list for the same code again.
                        RelationSelectedIndex = Response.RelationList.IndexOf(data);
                        GetGender(data.vchRelationCode);
                    }

                }
                RaisePropertyChanged("RelationList");
            }

            catch (Exception e)
            {
                e.ToString();
            }
            finally
            {
                IsBusy = false;
            }

        }

        async void GetGender(string RelationCode)
        {
            try
            {
                IsBusy = true;
                // The gender list depends on the relation code, the first path segment after the
                // endpoint.
                var Response = await restClient.GetAsync<DependentGenderResponse>(AppConstants.FG_BaseURl + AppConstants.En_Gender + "/" + RelationCode + "/" + Settings.CardId + "/" + Settings.AuthToken, applyEncryption: false);
                if (Response != null)
                {
                    GenderList = Response.DependentGenderList;
                    // In update mode the stored gender is matched by its Gender text and selected
                    // by index, which runs the GenderSelectedIndex setter.
                    if (!string.IsNullOrEmpty(Utils.DependentDetails.Gender))
                    {
                        var data = GenderList.FirstOrDefault(x => x.Gender == Utils.DependentDetails.Gender);
                        GenderSelectedItem = data.Gender;
                        GenderSelectedIndex = Response.DependentGenderList.IndexOf(data);
                    }

                }
                RaisePropertyChanged("GenderList");
            }

            catch (Exception e)
            {
                e.ToString();
            }
            finally
            {
                IsBusy = false;
            }

        }
        async void GetAge(DateTime Dob)
        {
            try
            {
                IsBusy = true;
                // The birth date goes into the URL as "dd-MM-yyyy"; dashes keep it in a single
                // path segment.
                var Response = await restClient.GetAsync<AgeResponse>(AppConstants.FG_BaseURl + AppConstants.En_Age + "/" + Dob.ToString("dd-MM-yyyy") + "/" + Settings.CardId + "/" + Settings.AuthToken, applyEncryption: false);
                if (Response != null)
                {
                    Ageentry = Response.Data.Age;
                    // The threshold is inclusive: an age of 16 sets IsmMarriageDate, and 15 clears
                    // it.
                    if (Ageentry >= 16)
                    {
                        IsmMarriageDate = true;
                    }
                    else
                    {
                        IsmMarriageDate = false;
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }
        async void GetTopup()
        {
            try
            {
                var Response = await restClient.GetAsync<TopUpResponse>(AppConstants.FG_BaseURl + AppConstants.En_topup + "/" + Settings.CardId + "/" + Settings.AuthToken, applyEncryption: false);
                // Only the first entry's TopUpFlag is read; an empty list leaves isTopup
                // unchanged.
                if (Response != null && Response.ValiDateIsTopUp.Count > 0)
                {
                    var data = Response.ValiDateIsTopUp.Select(x => x.TopUpFlag).FirstOrDefault();
                    if (data == 1)
                    {
                        isTopup = true;
                    }
                    else
                    {
                        isTopup = false;
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region Check Validation
        async Task OnButtonAddCommand()
        {
            try
            {
                // IsBusy goes true before validation, so a failed check also passes through
                // finally, which clears it.
                IsBusy = true;

                if (isValid())
                {
                    SaveDependent request = new SaveDependent();
                    request.CardID = Settings.CardId;
                    request.token = Settings.AuthToken;
                    request.Relationship = RelationModelSelectedItem.vchRelation;
                    request.Gender = GenderModelSelectedItem.Gender;
                    request.Age = Ageentry;
                    request.DateofBirth = DobDate.ToString("dd/MM/yyyy");
                    request.intcreatedBy = Settings.UserID;
                    request.vchIPAddress = "";
                    // Compared by formatted day, not by time. A marriage date left at its default
                    // or set to today is sent as an empty string; any other day is sent as
                    // "dd/MM/yyyy".
                    if (!MarraigeDate.ToString("dd/MM/yyyy").Equals(DateTime.Now.ToString("dd/MM/yyyy")))
                    {
                        request.DateOfMarraige = MarraigeDate.ToString("dd/MM/yyyy");
                    }
                    else
                    {
                        request.DateOfMarraige = "";
                    }

                    request.DependentName = Name;
                    request.vchselfremark = Remarks;
                    request.vchRelationCode = RelationModelSelectedItem.vchRelationCode;
                    request.DependentId = DependentId;
                    // BtnName follows the caption text: "Save" when Submit is AppStrings.ADD,
                    // "Update" otherwise.
                    if (Submit.Equals(AppStrings.ADD))
                    {
                        request.BtnName = "Save";
                    }
                    else
                    {
                        request.BtnName = "Update";
                    }
                    // The reply status is compared with AppStrings.MessageSUCCESS. Success toasts
                    // the server message and goes back; any other status only toasts the message,
                    // and a null reply shows a retry toast.
                    var result = await restClient.PostAsync<Common>(AppConstants.FG_BaseURl + AppConstants.En_AddEditDependentDetails, request, applyEncryption: false);
                    if (result != null)
                    {
                        if (result.Status.Equals(AppStrings.MessageSUCCESS))
                        {
                            await Toast.Make(result.Message, CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
                            await NavigationService.GoBackAsync();
                        }
                        else
                        {
                            await Toast.Make(result.Message, CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
                        }
                    }


                    else
                        await Toast.Make("Please try again.", CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();

                }
                else
                    await Toast.Make("Please fill the required data.", CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();


            }
            catch (Exception ex)
            {
                // Exceptions, including network failures, are swallowed without a toast.
                ex.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks relation, name and gender without stopping early, so every error flag is
        /// refreshed on one press; dates, age and remarks are not checked.
        /// </summary>
        bool isValid()
        {
            bool isacce = true;
            // The index stays -1 until something is picked, because _RelationSelectedIndex starts
            // at -1; the same holds for gender. A placeholder (relation code "0", gender with an
            // empty id) is already flagged by the index setters.
            if (this.RelationSelectedIndex == -1 || this.IsRelationFieldIsValid)
            {
                isacce = false;
                this.IsRelationFieldIsValid = true;
            }
            else
            {
                this.IsRelationFieldIsValid = false;
            }

            if (String.IsNullOrEmpty(this.Name))
            {
                isacce = false;
                this.IsNameFieldIsValid = true;
            }
            else
            {
                this.IsNameFieldIsValid = false;
            }



            if (this.GenderSelectedIndex == -1 || this.IsGenderFieldIsValid)
            {
                isacce = false;
                this.IsGenderFieldIsValid = true;
            }
            else
            {
                this.IsGenderFieldIsValid = false;
            }

            return isacce;
        }
        #endregion

    }
}
