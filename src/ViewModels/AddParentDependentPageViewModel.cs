/*
 * Runs the add-or-update form for a parent dependent. It loads relations, genders, sums insured,
 * age and premium from REST endpoints and posts the finished record. On navigation it reads the
 * shared Utils.ParentDependentDetails: a non-empty Relationship puts the form in update mode and
 * prefills it, otherwise it starts empty in add mode. The loaders are async void, so several
 * requests can be in flight at once and each resumes when its reply arrives. Setters chain them:
 * choosing a relation loads genders, choosing a sum insured loads the premium, and a new birth
 * date fetches the age, which can clear the sum insured and amounts. Each IsXFieldIsValid flag is
 * set true when its field fails and false when it passes.
 */
using CommunityToolkit.Maui.Alerts;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Microsoft.Maui.Controls;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;


namespace JalsaVan.ViewModels
{
    public class AddParentDependentPageViewModel:ViewModelBase
    {

        private string _PageTitle = null;
        public string PageTitle
        {
            get => _PageTitle;
            set => SetProperty(ref _PageTitle, value);
        }


        private string _Submit = AppStrings.ADD;
        public string Submit
        {
            get => _Submit;
            set => SetProperty(ref _Submit, value);
        }

        string Mode = string.Empty;
        private string ClaimExpenseBreakupId = string.Empty;

        /// <summary>
        /// Stays "0" in add mode and is sent unchanged; update mode replaces it with the stored
        /// dependent's id as text.
        /// </summary>
        private string _DependentId = "0";
        public string DependentId
        {
            get => _DependentId;
            set => SetProperty(ref _DependentId, value);
        }

        /// <summary>
        /// Defaults to today. OnButtonAddCommand treats a date whose formatted text equals today's
        /// as no marriage date and sends an empty string.
        /// </summary>
        private DateTime _MarriageDate = DateTime.Now;
        public DateTime MarraigeDate
        {
            get => _MarriageDate;
            set => SetProperty(ref _MarriageDate, value);
        }


        /// <summary>
        /// The initial value is set on the field, so it bypasses the setter and starts no age
        /// request; only later assignments reach GetAge.
        /// </summary>
        private DateTime _DobDate = DateTime.Now;
        public DateTime DobDate
        {
            get => _DobDate;
            set
            {
                SetProperty(ref _DobDate, value);

                // A default(DateTime) is MinValue, so an unset date sends no age request.
                if (_DobDate > DateTime.MinValue)
                {
                    GetAge(_DobDate);
                }
            }
        }



        /// <summary>
        /// Age in whole years as returned by the age endpoint. GetPremium is called with this
        /// value, so a sum insured chosen before the age is in place is priced with the older
        /// value.
        /// </summary>
        private int _Ageentry;
        public int Ageentry
        {
            get => _Ageentry;
            set => SetProperty(ref _Ageentry, value);
        }

        private bool _IsDobDateFieldIsValid;
        public bool IsDobDateFieldIsValid
        {
            get => _IsDobDateFieldIsValid;
            set => SetProperty(ref _IsDobDateFieldIsValid, value);
        }

        private bool _IsMarriageDateFieldIsValid;
        public bool IsMarriageDateFieldIsValid
        {
            get => _IsMarriageDateFieldIsValid;
            set => SetProperty(ref _IsMarriageDateFieldIsValid, value);
        }


        private DateTime _MaxDate = DateTime.Now;
        public DateTime MaxDate
        {
            get => _MaxDate;
            set => SetProperty(ref _MaxDate, value);
        }



        private string _Name;
        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        private bool _IsNameFieldIsValid;
        public bool IsNameFieldIsValid
        {
            get => _IsNameFieldIsValid;
            set => SetProperty(ref _IsNameFieldIsValid, value);
        }



        private ObservableCollection<DependentGender> _GenderList = null;
        public ObservableCollection<DependentGender> GenderList
        {
            get => _GenderList;
            set => SetProperty(ref _GenderList, value);
        }

        private ObservableCollection<Relation> _RelationList = null;
        public ObservableCollection<Relation> RelationList
        {
            get => _RelationList;
            set => SetProperty(ref _RelationList, value);
        }

        /// <summary>
        /// Holds the chosen gender as text only; the save request reads GenderModelSelectedItem
        /// instead.
        /// </summary>
        private string _GenderSelectedItem = null;

        public string GenderSelectedItem
        {
            get => _GenderSelectedItem;
            set => SetProperty(ref _GenderSelectedItem, value);
        }
        /// <summary>
        /// Holds the chosen relation as text only; the save request reads
        /// RelationModelSelectedItem.
        /// </summary>
        private string _RelationSelectedItem = null;
        public string RelationSelectedItem
        {
            get => _RelationSelectedItem;
            set => SetProperty(ref _RelationSelectedItem, value);
        }

        private string _Remarks = null;
        public string Remarks
        {
            get => _Remarks;
            set => SetProperty(ref _Remarks, value);
        }

        private bool _IsRelationFieldIsValid;
        public bool IsRelationFieldIsValid
        {
            get => _IsRelationFieldIsValid;
            set => SetProperty(ref _IsRelationFieldIsValid, value);
        }

        private bool _IsGenderFieldIsValid;
        public bool IsGenderFieldIsValid
        {
            get => _IsGenderFieldIsValid;
            set => SetProperty(ref _IsGenderFieldIsValid, value);
        }

        /// <summary>
        /// -1 means no relation is chosen, and isValid rejects it.
        /// </summary>
        int _RelationSelectedIndex = -1;

        private Relation _RelationModelSelectedItem;
        public Relation RelationModelSelectedItem
        {
            get => _RelationModelSelectedItem;
            set => SetProperty(ref _RelationModelSelectedItem, value);
        }


        private DependentGender _GenderModelSelectedItem;
        public DependentGender GenderModelSelectedItem
        {
            get => _GenderModelSelectedItem;
            set => SetProperty(ref _GenderModelSelectedItem, value);
        }

        public int RelationSelectedIndex
        {
            get => _RelationSelectedIndex;
            set
            {
                SetProperty(ref _RelationSelectedIndex, value);
                {
                    // Any index other than -1 is used directly as a RelationList position, so it
                    // has to lie within the list.
                    if (_RelationSelectedIndex != -1 && RelationList != null && RelationList.Count > 0)
                    {
                        RelationModelSelectedItem = RelationList[_RelationSelectedIndex];

                        // A relation code of "0" marks a placeholder entry: the field is flagged
                        // as failing and no genders are loaded. Any other code reloads GenderList
                        // for that relation.
                        if (RelationModelSelectedItem != null && RelationModelSelectedItem.vchRelationCode != "0")
                        {
                            GetGender(RelationModelSelectedItem.vchRelationCode);

                            IsRelationFieldIsValid = false;
                        }
                        else
                        {
                            IsRelationFieldIsValid = true;
                        }
                    }
                }
            }
        }



        int _GenderSelectedIndex = -1;
        public int GenderSelectedIndex
        {
            get => _GenderSelectedIndex;
            set
            {
                SetProperty(ref _GenderSelectedIndex, value);
                {
                    if (_GenderSelectedIndex != -1 && GenderList != null && GenderList.Count > 0)
                    {
                        GenderModelSelectedItem = GenderList[_GenderSelectedIndex];

                        // A gender counts as chosen when its GenderId has at least one character.
                        // GenderId is read through .Length, so entries are expected to carry a
                        // non-null id.
                        if (GenderModelSelectedItem != null && GenderModelSelectedItem.GenderId.Length > 0)
                        {
                            IsGenderFieldIsValid = false;
                        }
                        else
                        {
                            IsGenderFieldIsValid = true;
                        }
                    }
                }
            }
        }
        //Premium
        private double _TopAmount;
        public double TopAmount
        {
            get => _TopAmount;
            set => SetProperty(ref _TopAmount, value);
        }

        //Tax
        private double _GSTAmount;
        public double GSTAmount
        {
            get => _GSTAmount;
            set => SetProperty(ref _GSTAmount, value);
        }

        private double _TotalAmount;
        public double TotalAmount
        {
            get => _TotalAmount;
            set => SetProperty(ref _TotalAmount, value);
        }

        private bool _IsSIFieldIsValid;
        public bool IsSIFieldIsValid
        {
            get => _IsSIFieldIsValid;
            set => SetProperty(ref _IsSIFieldIsValid, value);
        }


        private ObservableCollection<SumInsuredParent> _SIList = null;
        public ObservableCollection<SumInsuredParent> SIList
        {
            get => _SIList;
            set => SetProperty(ref _SIList, value);
        }


        private SumInsuredParent _SIModelSelectedItem;
        public SumInsuredParent SIModelSelectedItem
        {
            get => _SIModelSelectedItem;
            set => SetProperty(ref _SIModelSelectedItem, value);
        }

        public int SISelectedIndex
        {
            get => _SISelectedIndex;
            set
            {
                SetProperty(ref _SISelectedIndex, value);
                {
                    // As with the other index setters, -1 or an empty list leaves
                    // SIModelSelectedItem and the validity flag unchanged.
                    if (_SISelectedIndex != -1 && SIList != null && SIList.Count > 0)
                    {
                        SIModelSelectedItem = SIList[_SISelectedIndex];

                        // The premium depends on both the sum insured and the current Ageentry. A
                        // zero or negative sum flags the field instead of asking for a premium.
                        if (SIModelSelectedItem != null && SIModelSelectedItem.mnySuminsured > 0)
                        {
                            GetPremium(SIModelSelectedItem.mnySuminsured, this.Ageentry);
                            IsSIFieldIsValid = false;
                        }
                        else
                        {
                            IsSIFieldIsValid = true;
                        }
                    }
                }
            }


        }

        /// <summary>
        /// OnNavigatedTo sets isAddMarriage and isUpdateMarriage as opposites: update when the
        /// stored record has a marriage date, add otherwise.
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
        int _SISelectedIndex = -1;

        private int IsEdit { get; set; }

        public DelegateCommand ButtonAddCommand { get; set; }

        public DelegateCommand onTabRate { get; set; }


        private IEventTracker GoogleAnalyticsTracker;

        /// <summary>
        /// ButtonAddCommand can run only while the base IsEnabled flag is true; the rate command
        /// has no such check.
        /// </summary>
        public AddParentDependentPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;

            ButtonAddCommand = new DelegateCommand(async () => await OnButtonAddCommand(), () => IsEnabled);
            onTabRate = new DelegateCommand(async () => await onTabRateCommand());

            GoogleAnalyticsTracker = Microsoft.Maui.Controls.DependencyService.Get<IEventTracker>();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);


            // GetSI is started first and not awaited, so the sum-insured list loads alongside the
            // relation request below.
            GetSI();

            try
            {
                // A non-empty Relationship in the shared details is the only test for update mode.
                if (!string.IsNullOrEmpty(Utils.ParentDependentDetails.Relationship))
                {
                    PageTitle = "Update Dependent Parent";
                    Submit = AppStrings.UPDATE;
                    Name = Utils.ParentDependentDetails.DependentName;


                    // Update mode passes the dependent id and 1 to the relation endpoint, where
                    // add mode passes 0 and 0.
                    GetRelation(Utils.ParentDependentDetails.DependentId, 1);


                    if (!string.IsNullOrEmpty(Utils.ParentDependentDetails.DateOfMarraige))
                    {
                        isUpdateMarriage = true;
                        isAddMarriage= false;
                        // ParseExact accepts only the dd/MM/yyyy layout. Any other text throws,
                        // and the catch below then skips every assignment after this one.
                        MarraigeDate = DateTime.ParseExact(Utils.ParentDependentDetails.DateOfMarraige, "dd/MM/yyyy", new System.Globalization.CultureInfo("en-US"),System.Globalization.DateTimeStyles.None);
                    }
                    else
                    {
                        isUpdateMarriage = false;
                        isAddMarriage = true;
                    }
                    if (!string.IsNullOrEmpty(Utils.ParentDependentDetails.DateofBirth))
                    {
                        // Assigning DobDate starts GetAge through the setter. When its reply
                        // comes, it is compared with whatever Ageentry holds at that moment.
                        DobDate = DateTime.ParseExact(Utils.ParentDependentDetails.DateofBirth, "dd/MM/yyyy", new System.Globalization.CultureInfo("en-US"), System.Globalization.DateTimeStyles.None);
                    }
               
                    // The age and the three amounts are copied from the stored record, so an
                    // unchanged record shows its saved premium without a new request.
                    Ageentry = Utils.ParentDependentDetails.Age;
                    TopAmount = Utils.ParentDependentDetails.Premium;
                    GSTAmount = Utils.ParentDependentDetails.GST;
                    TotalAmount = Utils.ParentDependentDetails.TotalPremium;
                    Remarks = Utils.ParentDependentDetails.vchselfremark;

                    // Appending "" turns the numeric id into the string form that the save request
                    // sends.
                    DependentId = Utils.ParentDependentDetails.DependentId + "";
                }
                else
                {
                    PageTitle = "Add Dependent Parent";
                    Submit = AppStrings.ADD;
                    isAddMarriage = true;
                    isUpdateMarriage =false;
                    GetRelation(0, 0);
                }


               
            }
            catch(Exception oe)
            {
                String error = oe.ToString();
            }

        }


        private async Task onTabRateCommand()
        {
            // Opens the premium rate page on top of this one; the form's state is left as it is.
            await NavigationService.NavigateAsync("GSTPremiunRatePage");
        }

        /// <summary>
        /// Loads the relation list for the card. In update mode it then selects the stored relation
        /// by matching its text.
        /// </summary>
        private async void GetRelation(int DependentId,int IsEdit)
        {
            try
            {
                IsBusy = true;
                ParentRelationResponse res = await restClient.GetAsync<ParentRelationResponse>(AppConstants.FG_BaseURl + AppConstants.En_GetParentRelation + "/" + Settings.CardId + "/" + DependentId + "/" + IsEdit + "/" + Settings.AuthToken, false);
                if (res != null)
                {
                    RelationList = res.ParentRelationList;

                    if (!string.IsNullOrEmpty(Utils.ParentDependentDetails.Relationship))
                    {
                        // FirstOrDefault returns null when no entry matches the stored text. The
                        // next line then throws into the catch, leaving the list loaded with
                        // nothing selected.
                        Relation relation = RelationList.FirstOrDefault(x => x.vchRelation == Utils.ParentDependentDetails.Relationship);
                        RelationSelectedItem = relation.vchRelation;
                        // Setting the index runs its setter, which calls GetGender for any code
                        // other than "0"; the direct call below starts a second gender request for
                        // the same code.
                        RelationSelectedIndex = res.ParentRelationList.IndexOf(relation);
                        GetGender(relation.vchRelationCode);
                    }

                }
                RaisePropertyChanged("RelationList");
            }
            catch (Exception ex)
            {
                string error = ex.ToString();
            }
            finally { IsBusy = false; }
        }


        /// <summary>
        /// Reloads genders for the given relation code. When the shared details carry a gender, it
        /// reselects that gender by matching its text, and the index setter then updates the
        /// validity flag.
        /// </summary>
        private async void GetGender(string RelationCode)
        {
            try
            {
                IsBusy = true;
                DependentParentGenderResponse res = await restClient.GetAsync<DependentParentGenderResponse>(AppConstants.FG_BaseURl + AppConstants.En_ParentGender+"/"+ RelationCode + "/" + Settings.CardId + "/" + Settings.AuthToken, false);
                if (res != null)
                {
                    GenderList = res.ParentGenderList;

                    if (!string.IsNullOrEmpty(Utils.ParentDependentDetails.Gender))
                    {
                        // A stored gender missing from the new list gives null here, and the next
                        // line throws into the catch.
                        DependentGender gender = GenderList.FirstOrDefault(x => x.Gender == Utils.ParentDependentDetails.Gender);
                        GenderSelectedItem = gender.Gender;
                        GenderSelectedIndex = res.ParentGenderList.IndexOf(gender);
                    }
                }
                RaisePropertyChanged("GenderList");
            }
            catch (Exception ex)
            {
                string error = ex.ToString();
            }
            finally { IsBusy = false; }
        }


        /// <summary>
        /// Sends the birth date in the URL as dd-MM-yyyy. A changed age invalidates the premium, so
        /// the sum insured and amounts are cleared: for example, a held age of 60 and a reply of 61
        /// clears them, while a reply of 60 keeps them.
        /// </summary>
        private async void GetAge(DateTime Dob)
        {
            try
            {
                IsBusy = true;
                AgeResponse res = await restClient.GetAsync<AgeResponse>(AppConstants.FG_BaseURl + AppConstants.En_Age + "/" + Dob.ToString("dd-MM-yyyy") + "/" + Settings.CardId + "/" + Settings.AuthToken, false);
                if (res != null)
                {
                    if (res.Data.Age != this.Ageentry)
                    {
                        // Setting -1 leaves SIModelSelectedItem as it was. isValid checks the
                        // index, so saving is blocked until a sum insured is chosen again.
                        SISelectedIndex = -1;
                        this.TopAmount = 0;
                        this.GSTAmount = 0;
                        this.TotalAmount = 0;
                    }
                    this.Ageentry = res.Data.Age;
                }

            }
            catch (Exception ex)
            {
                string error = ex.ToString();
            }
            finally { IsBusy = false; }
        }


        /// <summary>
        /// Unlike the other loaders, this one does not set IsBusy. When the shared details already
        /// hold a sum insured, it selects the matching entry; the index setter requests the
        /// premium, and the direct call below requests it again.
        /// </summary>
        private async void GetSI()
        {

            try
            {

                ParentSIResponse res = await restClient.GetAsync<ParentSIResponse>(AppConstants.FG_BaseURl + AppConstants.En_ParentSI + "/" + Settings.CardId + "/" + Settings.AuthToken, false);
                if (res != null)
                {
                    SIList = res.ParentSumInsuredList;

                    if (Utils.ParentDependentDetails.mnySuminsured > 0)
                    {
                        // FirstOrDefault returns null when no listed sum insured matches the
                        // stored amount. SI.mnySuminsured then throws into the catch, after
                        // SISelectedIndex has been set to -1.
                        SumInsuredParent SI = SIList.FirstOrDefault(x => x.mnySuminsured == Utils.ParentDependentDetails.mnySuminsured);
                        SISelectedIndex = res.ParentSumInsuredList.IndexOf(SI);
                        GetPremium(SI.mnySuminsured, this.Ageentry);
                    }
                }
                RaisePropertyChanged("SIList");
            }
            catch (Exception ex)
            {
                string error = ex.ToString();
            }
        }


        /// <summary>
        /// Sends the sum insured and age in the URL. Premium, GST and total come from the first
        /// entry of the returned list; an empty list yields 0 for each through FirstOrDefault.
        /// </summary>
        private async void GetPremium(double amount, int age)
        {
            try
            {
                IsBusy = true;
                ParentPremiumsSIResponse res = await restClient.GetAsync<ParentPremiumsSIResponse>(AppConstants.FG_BaseURl + AppConstants.En_Premium + "/" + amount.ToString() + "/" + age.ToString() + "/" + Settings.CardId + "/" + Settings.AuthToken, false);
                if (res != null)
                {
                    TopAmount = res.ParentPremiumsBySI.Select(x => x.Parent_Premium).FirstOrDefault();
                    GSTAmount = res.ParentPremiumsBySI.Select(x => x.Parent_GST).FirstOrDefault();
                    TotalAmount = res.ParentPremiumsBySI.Select(x => x.Parent_Total).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                string error = ex.ToString();
            }
            finally { IsBusy = false; }
        }





        /// <summary>
        /// Validates the form, builds a SaveDependent from it and posts it to the add/edit
        /// endpoint. A success status shows the server message and goes back. Any other status
        /// shows the message and keeps the page open.
        /// </summary>
        async Task OnButtonAddCommand()
        {
            try
            {
                IsBusy = true;

                if (isValid())
                {
                    SaveDependent request = new SaveDependent();

                    request.CardID = Settings.CardId;
                    request.token = Settings.AuthToken;
                    // The three selected models are dereferenced without checks, because isValid
                    // has already rejected a null relation, gender or sum insured.
                    request.Relationship = RelationModelSelectedItem.vchRelation;
                    request.Gender = GenderModelSelectedItem.Gender;
                    request.Age = Ageentry;
                    // InvariantCulture keeps the slash separators whatever the device culture is.
                    request.DateofBirth = DobDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    request.intcreatedBy = Settings.UserID;
                    request.vchIPAddress = "";
                    // Both sides are formatted the same way, so a marriage date left at its
                    // default of today, or actually set to today, is sent as empty. Any other day
                    // is sent as dd/MM/yyyy text.
                    if (MarraigeDate.ToString("dd/MM/yyyy") !=  DateTime.Now.ToString("dd/MM/yyyy"))
                    {
                        request.DateOfMarraige = MarraigeDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        request.DateOfMarraige = "";
                    }
                    request.DependentName = Name;
                    request.vchselfremark = Remarks;
                    request.vchRelationCode = RelationModelSelectedItem.vchRelationCode;
                    request.DependentId = DependentId;

                    request.mnySuminsured = SIModelSelectedItem.mnySuminsured;
                    request.Parent_Premium = TopAmount;
                    request.Parent_GST = GSTAmount;
                    request.Parent_Total = TotalAmount;
                    // The top-up field carries the same selected sum insured as mnySuminsured.
                    request.mnyTopUpSI = SIModelSelectedItem.mnySuminsured;

                    // The button caption chosen in OnNavigatedTo decides the action: a caption
                    // equal to AppStrings.ADD sends Save, anything else sends Update.
                    if (Submit.Equals(AppStrings.ADD))
                    {
                        request.BtnName = "Save";
                    }
                    else
                    {
                        request.BtnName = "Update";
                    }

                    Common res = await restClient.PostAsync<Common>(AppConstants.FG_BaseURl + AppConstants.En_AddEditParentDependentDetails, request, false);
                    if (res != null)
                    {
                        if (res.Status.Equals(AppStrings.MessageSUCCESS))
                        {
                            await Toast.Make(res.Message).Show();
                            await NavigationService.GoBackAsync();
                        }
                        else
                        {
                            await Toast.Make(res.Message).Show();

                        }
                    }
                    else
                    {
                        // A null reply gets the same retry message as a thrown exception.
                        await Toast.Make("Please try again.").Show();
                    }
                }
                else
                {
                    await Toast.Make("Please fill the required data.").Show();
                }
            }
            catch (Exception)
            {
                await Toast.Make("Please try again.").Show();
            }
            finally { IsBusy = false; }
        }


        /// <summary>
        /// Every check runs rather than stopping at the first failure, so all failing fields are
        /// flagged in one pass. Only relation, name, gender and sum insured are checked.
        /// </summary>
        bool isValid()
        {
            bool isValid = true;


            // A relation whose code is "0" counts as not chosen, the same rule the index setter
            // applies.
            if (RelationSelectedIndex == -1 || RelationModelSelectedItem == null || RelationModelSelectedItem.vchRelationCode == "0")
            {
                isValid = false;
                IsRelationFieldIsValid = true;
            }
            else
            {
                IsRelationFieldIsValid = false;
            }
            if (string.IsNullOrEmpty(Name))
            {
                isValid = false;
                IsNameFieldIsValid = true;
            }
            else
            {
                IsNameFieldIsValid = false;
            }
            if (GenderSelectedIndex == -1 || GenderModelSelectedItem == null || string.IsNullOrEmpty(GenderModelSelectedItem.GenderId))
            {
                isValid = false;
                IsGenderFieldIsValid = true;
            }
            else
            {
                IsGenderFieldIsValid = false;
            }
            // Checking the index as well as the model catches the case where GetAge has reset the
            // index to -1 but left the old model in place.
            if (SISelectedIndex == -1 || SIModelSelectedItem == null || SIModelSelectedItem.mnySuminsured <= 0)
            {
                isValid = false;
                IsSIFieldIsValid = true;
            }
            else
            {
                IsSIFieldIsValid = false;
            }
            return isValid;

        }

    }
}
