/*
 * Runs a reimbursement claim intimation form. The member picks a patient from the card's members,
 * a claim category, and a hospital, either found by state and city or typed in as another
 * hospital, then enters dates, contact details, an estimated amount and bank details before
 * submitting. Picking a patient clears the form, fills contact and bank fields from the member
 * record and starts REST calls for claim categories and then balance sum insured. Choosing a state
 * loads cities, a city loads hospitals and a hospital loads its address. Each setter checks its
 * own value and sets a matching flag through SetProperty. IsFormStateIsValid re-checks the whole
 * form before OnSubmitButtonCommandTappedAsync posts the claim, and bank values also come back
 * through shared Utils state after the bank search pages.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RGPopup.Maui.Services;

namespace JalsaVan.ViewModels
{
    /// <summary>
    /// View model for the claim intimation page. NavigationService, restClient, dialogService,
    /// IsBusy and IsEnabled are not declared in this class, so they come from ViewModelBase.
    /// </summary>
    public class ClaimIntimationPageViewModel : ViewModelBase
    {
        public INavigation Navigation { get; }

        #region FormValidation

        /// <summary>
        /// Every Is...FieldIsValid flag below works the same way. It is set true when its field is
        /// empty or fails its check, and false when the field passes, so true marks a field in
        /// error. The field setters and IsFormStateIsValid both write these flags. They all start
        /// false, so no error shows before the user types.
        /// </summary>
        private bool _IsPatientNameIsValid = false;

        public bool IsPatientNameFieldIsValid
        {
            get => _IsPatientNameIsValid;
            set => SetProperty(ref _IsPatientNameIsValid, value);
        }
        private bool _IsClaimCategoryFieldIsValid = false;

        public bool IsClaimCategoryFieldIsValid
        {
            get => _IsClaimCategoryFieldIsValid;
            set => SetProperty(ref _IsClaimCategoryFieldIsValid, value);
        }
        private bool _IsHospitalFieldIsValid = false;

        public bool IsHospitalFieldIsValid
        {
            get => _IsHospitalFieldIsValid;
            set => SetProperty(ref _IsHospitalFieldIsValid, value);
        }
        private bool _IsAilmentFieldIsValid = false;

        public bool IsAilmentFieldIsValid
        {
            get => _IsAilmentFieldIsValid;
            set => SetProperty(ref _IsAilmentFieldIsValid, value);
        }
        private bool _IsMobileNumberFieldIsValid = false;

        public bool IsMobileNumberFieldIsValid
        {
            get => _IsMobileNumberFieldIsValid;
            set => SetProperty(ref _IsMobileNumberFieldIsValid, value);
        }
        private bool _IsEstimatedAmountFieldIsValid = false;

        public bool IsEstimatedAmountFieldIsValid
        {
            get => _IsEstimatedAmountFieldIsValid;
            set => SetProperty(ref _IsEstimatedAmountFieldIsValid, value);
        }
        private bool _IsEmailIDFieldIsValid = false;

        public bool IsEmailIDFieldIsValid
        {
            get => _IsEmailIDFieldIsValid;
            set => SetProperty(ref _IsEmailIDFieldIsValid, value);
        }
        private bool _IsDateOfDischargeIsValid = false;

        public bool IsDateOfDischargeFieldIsValid
        {
            get => _IsDateOfDischargeIsValid;
            set => SetProperty(ref _IsDateOfDischargeIsValid, value);
        }
        private bool _IsDateOfAdmissionFieldIsValid = false;

        public bool IsDateOfAdmissionFieldIsValid
        {
            get => _IsDateOfAdmissionFieldIsValid;
            set => SetProperty(ref _IsDateOfAdmissionFieldIsValid, value);
        }
        private bool _IsStateFieldIsValid = false;

        public bool IsStateFieldIsValid
        {
            get => _IsStateFieldIsValid;
            set => SetProperty(ref _IsStateFieldIsValid, value);
        }
        private bool _IsCityFieldIsValid = false;

        public bool IsCityFieldIsValid
        {
            get => _IsCityFieldIsValid;
            set => SetProperty(ref _IsCityFieldIsValid, value);
        }
        private bool _IsHospitalAddressFieldIsValid = false;

        public bool IsHospitalAddressFieldIsValid
        {
            get => _IsHospitalAddressFieldIsValid;
            set => SetProperty(ref _IsHospitalAddressFieldIsValid, value);
        }
        private bool _IsOHospitalNameFieldIsValid = false;

        public bool IsOHospitalNameFieldIsValid
        {
            get => _IsOHospitalNameFieldIsValid;
            set => SetProperty(ref _IsOHospitalNameFieldIsValid, value);
        }
        private bool _IsOHMobileNumberFieldIsValid = false;

        public bool IsOHMobileNumberFieldIsValid
        {
            get => _IsOHMobileNumberFieldIsValid;
            set => SetProperty(ref _IsOHMobileNumberFieldIsValid, value);
        }
        private bool _IsOHospitalAddressFieldIsValid = false;

        public bool IsOHospitalAddressFieldIsValid
        {
            get => _IsOHospitalAddressFieldIsValid;
            set => SetProperty(ref _IsOHospitalAddressFieldIsValid, value);
        }
        private bool _IsBankNameFieldIsValid = false;

        public bool IsBankNameFieldIsValid
        {
            get => _IsBankNameFieldIsValid;
            set => SetProperty(ref _IsBankNameFieldIsValid, value);
        }
        private bool _IsBranchNameFieldIsValid = false;

        public bool IsBranchNameFieldIsValid
        {
            get => _IsBranchNameFieldIsValid;
            set => SetProperty(ref _IsBranchNameFieldIsValid, value);
        }
        private bool _IsIFSCFieldIsValid = false;

        public bool IsIFSCFieldIsValid
        {
            get => _IsIFSCFieldIsValid;
            set => SetProperty(ref _IsIFSCFieldIsValid, value);
        }
        private bool _IsMICRFieldIsValid = false;

        public bool IsMICRFieldIsValid
        {
            get => _IsMICRFieldIsValid;
            set => SetProperty(ref _IsMICRFieldIsValid, value);
        }
        private bool _IsAccountNumberFieldIsValid = false;

        public bool IsAccountNumberFieldIsValid
        {
            get => _IsAccountNumberFieldIsValid;
            set => SetProperty(ref _IsAccountNumberFieldIsValid, value);
        }
        private bool _IsReAccountNumberFieldIsValid = false;

        public bool IsReAccountNumberFieldIsValid
        {
            get => _IsReAccountNumberFieldIsValid;
            set => SetProperty(ref _IsReAccountNumberFieldIsValid, value);
        }
        #endregion

        #region Members

        /// <summary>
        /// Captured once, when the view model is built. Nothing in this class changes TodayDate or
        /// MaxDate afterwards.
        /// </summary>
        DateTime _TodayDate = DateTime.Now;
        public DateTime TodayDate
        {
            get => _TodayDate;
            set => SetProperty(ref _TodayDate, value);
        }
        DateTime _MaxDate = DateTime.Now;
        public DateTime MaxDate
        {
            get => _MaxDate;
            set => SetProperty(ref _MaxDate, value);
        }
        /// <summary>
        /// Holds the estimated amount in words with an "INR: " prefix. The EstimatedAmount setter
        /// sets it and empties it when the amount is blank.
        /// </summary>
        private string _lblTextamount;
        public string lblTextamount
        {
            get => _lblTextamount;
            set => SetProperty(ref _lblTextamount, value);
        }

        /// <summary>
        /// Starts as "Not Applicable". clearField and both branches of OnRadSearchClicked empty it.
        /// In other-hospital mode IsFormStateIsValid requires it to be non-blank, and submission
        /// sends it as the hospital name.
        /// </summary>
        private string _OHospitalName = "Not Applicable";

        public string OHospitalName
        {
            get => _OHospitalName;
            set
            {
                SetProperty(ref _OHospitalName, value);
                if (null != _OHospitalName && !string.IsNullOrWhiteSpace(_OHospitalName))
                {

                    IsOHospitalNameFieldIsValid = false;
                }
                else
                {
                    IsOHospitalNameFieldIsValid = false;
                }
            }
        }

        /// <summary>
        /// Error text for OHMobileNumber, chosen by that setter: a required message when the number
        /// is blank, an invalid message when the digit pattern fails.
        /// </summary>
        private string _MobileHoerror;
        public string MobileHoerror
        {
            get => _MobileHoerror;
            set => SetProperty(ref _MobileHoerror, value);
        }

        private string _OHMobileNumber;
        /// <summary>
        /// Checked in its setter and reset by clearField. Other-hospital submission sends the fixed
        /// contact number "0" rather than this value.
        /// </summary>
        public string OHMobileNumber
        {
            get => _OHMobileNumber;
            set
            {
                SetProperty(ref _OHMobileNumber, value);
                if (null != _OHMobileNumber && !string.IsNullOrWhiteSpace(_OHMobileNumber))
                {
                    // A value of ten digits passes; five digits fails and sets the invalid
                    // message.
                    bool IsValid = Regex.IsMatch(_OHMobileNumber, "^\\d{10}");
                    if (IsValid)
                    {
                        IsOHMobileNumberFieldIsValid = false;
                    }
                    else
                    {
                        IsOHMobileNumberFieldIsValid = true;
                        MobileHoerror = "Invalid Hospital Contact Number";
                    }
                }
                else
                {
                    IsOHMobileNumberFieldIsValid = true;
                    MobileHoerror = "Hospital Contact Number is required.";
                }
            }
        }

        #region OHospitalAddress

        private string _OHospitalAddressModel;

        /// <summary>
        /// Written here only by clearField. Other-hospital submission sends "N/A" as the address in
        /// its place.
        /// </summary>
        public string OHospitalAddressModel
        {
            get => _OHospitalAddressModel;
            set
            {
                SetProperty(ref _OHospitalAddressModel, value);
                if (null != _OHospitalAddressModel && !string.IsNullOrWhiteSpace(_OHospitalAddressModel))
                {

                    IsOHospitalAddressFieldIsValid = false;
                }
                else
                {
                    IsOHospitalAddressFieldIsValid = true;
                }
            }
        }
        #endregion

        private string _ClaimCategory;
        public string ClaimCategory
        {
            get => _ClaimCategory;
            set => SetProperty(ref _ClaimCategory,value);
        }

        private string _PolicyPeriod;
        /// <summary>
        /// Set when a patient is picked, from the member's entry and exit dates. isVisible turns
        /// true at the same time.
        /// </summary>
        public string PolicyPeriod
        {
            get => _PolicyPeriod;
            set => SetProperty(ref _PolicyPeriod, value);
        }
        private bool _isVisible;
        /// <summary>
        /// Becomes true on the first patient pick. Nothing in this class sets it back to false.
        /// </summary>
        public bool isVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        private bool _stcSearch = true;
        /// <summary>
        /// stcSearch and stcOther choose how the hospital is given: the state, city and hospital
        /// lists, or a typed other hospital. OnRadSearchClicked and clearField keep them opposite.
        /// IsFormStateIsValid and submission both branch on them.
        /// </summary>
        public bool stcSearch
        {
            get => _stcSearch;
            set => SetProperty(ref _stcSearch, value);
        }


        private bool _stcOther = false;
        public bool stcOther
        {
            get => _stcOther;
            set => SetProperty(ref _stcOther, value);
        }

        private bool _isChecked = true;
        public bool isChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        private bool _isOChecked;
        public bool isOChecked
        {
            get => _isOChecked;
            set => SetProperty(ref _isOChecked, value);
        }

        /// <summary>
        /// Built in the constructor with IsEnabled as its can-execute check. Submission clears
        /// IsEnabled while it runs and restores it in its finally block.
        /// </summary>
        public DelegateCommand buttonSubmitCommand { get; set; }

        public DelegateCommand LinkEmailCommnd { get; set; }

        public DelegateCommand DisclaimerCommand { get; set; }

        /// <summary>
        /// RadSearchCommand and RadOtherCommand both call OnRadSearchClicked, with 1 for search
        /// mode and 2 for other-hospital mode.
        /// </summary>
        public DelegateCommand RadSearchCommand { get; set; }
        public DelegateCommand RadOtherCommand { get; set; }

        #region Data

        private string patientName;
        public string PatientName
        {
            get => patientName;
            set => SetProperty(ref patientName, value);
        }

        /// <summary>
        /// These identifiers are copied from the selected member (CardNo, MemberCode, PolicyNo,
        /// Type, PId, policy dates) or from the chosen claim category (CoverCode,
        /// CalimCategoryName). They go into the claim request. Each keeps its last value until
        /// another patient or category replaces it.
        /// </summary>
        private string CardNo;
        private string CoverCode;
        private string CalimCategoryName;
        private string MemberCode;
        private string PolicyNo;
        private string Type;
        private string PolicyStartDate;
        private string PolicyEndDate;
        private int PId;

        /// <summary>
        /// -1 means no patient is chosen. Any other value is used directly as an index into
        /// PatientNameList, so the list must already hold that position when the picker sets it.
        /// </summary>
        private int patientNameSelectedIndex = -1;
        public int PatientNameSelectedIndex
        {
            get => patientNameSelectedIndex;
            set
            {
                SetProperty(ref patientNameSelectedIndex, value);

                if (patientNameSelectedIndex != -1)
                {
                    // clearField runs first so values from a previous patient are gone before this
                    // member's data is filled. Its empty assignments go through the field setters,
                    // so mobile and email show their required messages until the member record
                    // fills them.
                    clearField();
                    IsPatientNameFieldIsValid = false;
                    PatientName = PatientNameList[patientNameSelectedIndex].Name;
                    CardNo = PatientNameList[patientNameSelectedIndex].CardNo;
                    MemberCode = PatientNameList[patientNameSelectedIndex].MemberCode;
                    // Mobile and email are copied only when the member record has them. Otherwise
                    // they stay empty from clearField and keep the required error.
                    if (!string.IsNullOrEmpty(PatientNameList[patientNameSelectedIndex].MobileNo))
                    {
                        MobileNumber = PatientNameList[patientNameSelectedIndex].MobileNo;
                    }
                    if (!string.IsNullOrEmpty(PatientNameList[patientNameSelectedIndex].EmailID))
                    {
                        EmailAddress = PatientNameList[patientNameSelectedIndex].EmailID;
                    }

                    // The member's PId is converted to an int here. It is passed both to the
                    // category request and to the balance request.
                    PId = Convert.ToInt32(PatientNameList[patientNameSelectedIndex].PId);
                    PolicyNo = PatientNameList[patientNameSelectedIndex].PolicyNo;
                    Type = PatientNameList[patientNameSelectedIndex].Type;
                    isVisible = true;
                    // Joins the two member dates as "Member Entry & Exit Date : <entry> TO
                    // <exit>", using the text exactly as the member record holds it.
                    PolicyPeriod = "Member Entry & Exit Date : " + PatientNameList[patientNameSelectedIndex].MemberEnrtyDate + " TO " + PatientNameList[patientNameSelectedIndex].MemberExitDate;
                    // The member's policy dates. IsFormStateIsValid parses them as dd/MM/yyyy, and
                    // the admission and discharge dates must fall inside that range.
                    PolicyStartDate = PatientNameList[patientNameSelectedIndex].PolicyStartDate;
                    PolicyEndDate = PatientNameList[patientNameSelectedIndex].PolicyEndDate;
                    // Only a beneficiary type of exactly "Corporate" hides the bank section. Any
                    // other value, including null, shows it and fills it from the member record.
                    if (PatientNameList[patientNameSelectedIndex].vchBeneficiaryType == "Corporate")
                    {
                        isBankDetails = false;
                    }
                    else
                    {
                        isBankDetails = true;
                        BankName = PatientNameList[patientNameSelectedIndex].vchBankName;
                        BranchName = PatientNameList[patientNameSelectedIndex].vchBankBranch;
                        IFSCCode = PatientNameList[patientNameSelectedIndex].vchIFSCCode;
                        MICRCode = PatientNameList[patientNameSelectedIndex].vchMICRCode;
                        // The chained assignment runs the AccountNumber setter and then the
                        // ReAccountNumber setter with the same value. The two fields therefore
                        // match and pass the comparison in IsFormStateIsValid.
                        ReAccountNumber = AccountNumber = PatientNameList[patientNameSelectedIndex].vchAccountNumber;
                        // "Current" ticks isCChecked and any other account type ticks isSChecked.
                        // Submission reads only isCChecked to choose between "Current" and
                        // "Saving".
                        if (PatientNameList[patientNameSelectedIndex].vchAccountType == "Current")
                        {
                            isCChecked = true;
                        }
                        else
                        {
                            isSChecked = true;
                        }

                    }
                    // GetClaimCategory is async void, so this setter returns before the categories
                    // arrive. The member code is passed in as the CardNo of the request.
                    GetClaimCategory(MemberCode, PId);

                }
                else
                {
                    // Setting -1 flags the patient field. Member data already copied into the
                    // other fields is left as it was.
                    IsPatientNameFieldIsValid = true;
                }
            }
        }

        /// <summary>
        /// clearField sets this to -1, which flags the category field. GetClaimCategory then clears
        /// that flag and uses the first category, while this index stays at -1.
        /// </summary>
        private int _ClaimCategorySelectedIndex = -1;
        public int ClaimCategorySelectedIndex
        {
            get => _ClaimCategorySelectedIndex;
            set
            {
                SetProperty(ref _ClaimCategorySelectedIndex, value);

                if (_ClaimCategorySelectedIndex != -1)
                {
                    IsClaimCategoryFieldIsValid = false;

                    // The index must fall inside ClaimCategoryList. A new choice replaces the
                    // cover code and name, then refreshes the balance for that cover.
                    CoverCode = ClaimCategoryList[_ClaimCategorySelectedIndex].vchCoverCode;
                    CalimCategoryName = ClaimCategoryList[_ClaimCategorySelectedIndex].vchCoverDesc;
                    GetBalanceSumInsuredCategory(MemberCode, PId, CoverCode);
                }
                else
                {
                    IsClaimCategoryFieldIsValid = true;
                }
            }
        }



        private string _Mobileerror;
        public string Mobileerror
        {
            get => _Mobileerror;
            set=> SetProperty(ref _Mobileerror,value);
        }

        private string _MobileNumber;
        public string MobileNumber
        {
            get => _MobileNumber;
            set
            {
                SetProperty(ref _MobileNumber, value);
                // Null or blank input sets the required message. Any other text is judged by the
                // ten-digit pattern, which chooses between no error and the invalid message.
                if (null != _MobileNumber && !string.IsNullOrWhiteSpace(_MobileNumber))
                {
                    bool IsValid = Regex.IsMatch(_MobileNumber, "^\\d{10}");
                    if (IsValid)
                    {
                        IsMobileNumberFieldIsValid = false;
                    }
                    else
                    {
                        Mobileerror = "Invalid Mobile Number.";
                        IsMobileNumberFieldIsValid = true;
                    }
                }
                else
                {
                    Mobileerror = "Mobile no is required.";
                    IsMobileNumberFieldIsValid = true;
                }
            }
        }

        private string _Emailerror;
        public string Emailerror
        {
            get => _Emailerror;
            set=>SetProperty(ref _Emailerror,value);
        }

        private string _EmailAddress;

        public string EmailAddress
        {
            get => _EmailAddress;
            set
            {
                SetProperty(ref _EmailAddress, value);
                if (null != _EmailAddress && !string.IsNullOrWhiteSpace(_EmailAddress))
                {
                    // The email must have word characters, dots or hyphens before the @, then one
                    // domain label. After that it needs one or more endings, each a dot plus two
                    // or three word characters. A final ending of four letters fails, because the
                    // last repetition cannot consume it.
                    bool IsValid = Regex.Match(_EmailAddress, "^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,3})+)$").Success;
                    if (IsValid)
                    {
                        IsEmailIDFieldIsValid = false;
                    }
                    else
                    {
                        Emailerror = "Invalid Email Id.";
                        IsEmailIDFieldIsValid = true;
                    }

                }
                else
                {
                    Emailerror = "Email Id is required.";
                    IsEmailIDFieldIsValid = true;
                }
            }
        }

        private string _lblAError;
        public string lblAError
        {
            get => _lblAError;
            set => SetProperty(ref _lblAError,value);
        }
        private string _EstimatedAmount;
        public string EstimatedAmount
        {
            get => _EstimatedAmount;
            set
            {
                SetProperty(ref _EstimatedAmount, value);
                if (null != _EstimatedAmount && !string.IsNullOrWhiteSpace(_EstimatedAmount))
                {
                    // Only digits pass. "1500" is accepted and shown in words, while "1500.50"
                    // shows "Dot is not Allowed."; the same message appears for any other
                    // non-digit character.
                    bool isvalid = Regex.IsMatch(_EstimatedAmount, "^[0-9]+$");
                    if (isvalid)
                    {
                        IsEstimatedAmountFieldIsValid = false;
                        string s = _EstimatedAmount.Replace(".", "");
                        if (_EstimatedAmount.Length > 0)
                        {
                            // Worked example: "250000" becomes 250000, which is 2 lakh, giving
                            // "TWO LAKH ". The remainder 50000 gives "FIFTY THOUSAND ", and the
                            // label reads "INR: TWO LAKH FIFTY THOUSAND ".
                            lblTextamount = "INR: " + ConvertNumbertoWords(Convert.ToInt64(s));
                        }
                    }
                    else
                    {
                        IsEstimatedAmountFieldIsValid = true;
                        lblAError = "Dot is not Allowed.";
                    }
                }
                else
                {
                    lblAError = "Amount is required";
                    lblTextamount = string.Empty;
                    IsEstimatedAmountFieldIsValid = true;
                }
            }
        }
        //function to convert number to words...
        public string ConvertNumbertoWords(long number)
        {
            // Builds Indian-style words by removing lakhs, thousands and hundreds in turn and
            // recursing on each count. Only the top-level call can see zero, because inner calls
            // run only for counts above zero. Worked example for 1234567: 12 lakh gives "TWELVE
            // LAKH ", 34 thousand gives "THIRTY FOUR THOUSAND ", 5 hundred gives "FIVE HUNDRED ",
            // and 67 gives "AND SIXTY SEVEN". The result is "TWELVE LAKH THIRTY FOUR THOUSAND FIVE
            // HUNDRED AND SIXTY SEVEN".
            if (number == 0)
            {
                return "ZERO";
            }
            if (number < 0)
            {
                return "minus " + ConvertNumbertoWords(Math.Abs(number));
            }
            string? words = "";
            // The lakh count is not capped. 10000000 recurses on 100 and yields "ONE HUNDRED "
            // followed by " LAKH ", because there is no larger unit word.
            if ((number / 100000) > 0)
            {
                words += ConvertNumbertoWords(number / 100000) + " LAKH ";
                number %= 100000;
            }
            if ((number / 1000) > 0)
            {
                words += ConvertNumbertoWords(number / 1000) + " THOUSAND ";
                number %= 1000;
            }
            if ((number / 100) > 0)
            {
                words += ConvertNumbertoWords(number / 100) + " HUNDRED ";
                number %= 100;
            }
            if (number > 0)
            {
                // "AND " is added only when a larger unit came before, so 105 gives "ONE HUNDRED
                // AND FIVE" while 5 gives just "FIVE".
                if (words != "")
                {
                    words += "AND ";
                }
                string[] unitsMap = { "ZERO", "ONE", "TWO", "THREE", "FOUR", "FIVE", "SIX", "SEVEN", "EIGHT", "NINE", "TEN", "ELEVEN", "TWELVE", "THIRTEEN", "FOURTEEN", "FIFTEEN", "SIXTEEN", "SEVENTEEN", "EIGHTEEN", "NINETEEN" };
                string[] tensMap = { "ZERO", "TEN", "TWENTY", "THIRTY", "FORTY", "FIFTY", "SIXTY", "SEVENTY", "EIGHTY", "NINETY" };

                // number is below 100 here. Values under twenty index unitsMap directly. Larger
                // values take the tens word plus a unit for a nonzero last digit, so 40 gives
                // "FORTY" and 47 gives "FORTY SEVEN".
                if (number < 20)
                    words += unitsMap[number];
                else
                {
                    words += tensMap[number / 10];
                    if ((number % 10) > 0)
                        words += " " + unitsMap[number % 10];
                }

            }
            return words;
        }

        private string _Ailment;
        public string Ailment
        {
            get => _Ailment;
            set
            {
                SetProperty(ref _Ailment, value);
                // Any non-blank text passes. There is no format check, only the required check.
                if (null != _Ailment && !string.IsNullOrWhiteSpace(_Ailment))
                {
                    IsAilmentFieldIsValid = false;
                }
                else
                {
                    IsAilmentFieldIsValid = true;
                }
            }
        }

        private double? _BalanceSumInsured = 0;
        /// <summary>
        /// Starts at 0. GetBalanceSumInsuredCategory sets it from mnyBalSI and clearField sets it
        /// back to 0.
        /// </summary>
        public double? BalanceSumInsured
        {
            get => _BalanceSumInsured;
            set => SetProperty(ref _BalanceSumInsured, value);
        }
        private List<ClaimCategoryDetails> _ClaimCategoryList;
        /// <summary>
        /// Replaced as a whole by GetClaimCategory, and only by a non-empty response. An empty
        /// response leaves the previous member's categories in place.
        /// </summary>
        public List<ClaimCategoryDetails> ClaimCategoryList
        {
            get => _ClaimCategoryList;
            set => SetProperty(ref _ClaimCategoryList, value);
        }

        private List<Member> patientNameList;
        /// <summary>
        /// The constructor starts it empty. GetPatientDetail replaces it only when the response
        /// holds at least one member.
        /// </summary>
        public List<Member> PatientNameList
        {
            get => patientNameList;
            set => SetProperty(ref patientNameList, value);
        }

        #region State
        private List<StateModel> _lstStateModel;

        /// <summary>
        /// Assigned straight from the state request, so it is whatever that call returned.
        /// </summary>
        public List<StateModel> lstStateModel
        {
            get => _lstStateModel;
            set => SetProperty(ref _lstStateModel, value);
        }

        #endregion

        #region City
        private List<CityModel> _lstCityModel;

        /// <summary>
        /// Replaced by FillCityDropDownData only when a non-empty city list comes back.
        /// </summary>
        public List<CityModel> lstCityModel
        {
            get => _lstCityModel;
            set => SetProperty(ref _lstCityModel, value);
        }

        #endregion

        #region Hospital
        private List<HospitalModel> _lstHospitalModel;

        /// <summary>
        /// Replaced by FillHospitalData with a non-empty list. Choosing a state empties it.
        /// </summary>
        public List<HospitalModel> lstHospitalModel
        {
            get => _lstHospitalModel;
            set => SetProperty(ref _lstHospitalModel, value);
        }

        private StateModel _objStateModelSelectedItem;

        public StateModel objStateModelSelectedItem
        {
            get => _objStateModelSelectedItem;
            set => SetProperty(ref _objStateModelSelectedItem, value);
        }
        private CityModel _objCityModelSelectedItem;

        public CityModel objCityModelSelectedItem
        {
            get => _objCityModelSelectedItem;
            set => SetProperty(ref _objCityModelSelectedItem, value);
        }
        private int _objStateModelSelectedIndex = -1;

        public int objStateModelSelectedIndex
        {
            get => _objStateModelSelectedIndex;
            set
            {
                SetProperty(ref _objStateModelSelectedIndex, value);
                // Acts only when an index is set and states are loaded. -1 or an empty list just
                // stores the index.
                if (_objStateModelSelectedIndex != -1 && this.lstStateModel != null && this.lstStateModel.Count > 0)
                {
                    this.objStateModelSelectedItem = this.lstStateModel[_objStateModelSelectedIndex];

                    if (null != objStateModelSelectedItem)
                    {
                        if (null != objStateModelSelectedItem && !string.IsNullOrWhiteSpace(objStateModelSelectedItem.StateId))
                        {
                            // With a usable StateId, cities load in the background. The hospital
                            // list and hospital address are emptied so a choice from the previous
                            // state does not stay on screen.
                            FillCityDropDownData(objStateModelSelectedItem.StateId);
                            IsStateFieldIsValid = false;
                            this.lstHospitalModel = new List<HospitalModel>();
                            RaisePropertyChanged(nameof(this.lstHospitalModel));

                            HospitalAddressModel = string.Empty;
                            RaisePropertyChanged(nameof(this.HospitalAddressModel));
                        }
                        else
                        {
                            // A state with a blank StateId is flagged, and no cities are
                            // requested.
                            IsStateFieldIsValid = true;
                        }
                    }
                }
            }
        }

        private int _objCityModelSelectedIndex = -1;

        public int objCityModelSelectedIndex
        {
            get => _objCityModelSelectedIndex;
            set
            {
                SetProperty(ref _objCityModelSelectedIndex, value);
                // Same pattern as the state index: the index must fall inside lstCityModel. A city
                // with a CityId loads hospitals for the selected state and city.
                if (_objCityModelSelectedIndex != -1 && this.lstCityModel != null && this.lstCityModel.Count > 0)
                {
                    this.objCityModelSelectedItem = this.lstCityModel[_objCityModelSelectedIndex];

                    if (null != objCityModelSelectedItem && !string.IsNullOrWhiteSpace(objCityModelSelectedItem.CityId))
                    {
                        FillHospitalData();
                        IsCityFieldIsValid = false;
                    }
                    else
                    {
                        IsCityFieldIsValid = true;
                    }
                }
            }
        }
        private HospitalModel _objHospitalModelSelectedItem;

        public HospitalModel objHospitalModelSelectedItem
        {
            get => _objHospitalModelSelectedItem;
            set => SetProperty(ref _objHospitalModelSelectedItem, value);
        }
        private int _objHospitalSelectedIndex = -1;

        public int objHospitalSelectedIndex
        {
            get => _objHospitalSelectedIndex;
            set
            {
                SetProperty(ref _objHospitalSelectedIndex, value);

                if (_objHospitalSelectedIndex != -1 && this.lstHospitalModel != null && this.lstHospitalModel.Count > 0)
                {
                    this.objHospitalModelSelectedItem = this.lstHospitalModel[_objHospitalSelectedIndex];

                    // A hospital needs a non-empty NspId. Its address is then fetched in the
                    // background.
                    if (null != objHospitalModelSelectedItem && objHospitalModelSelectedItem.NspId.Length > 0)
                    {
                        IsHospitalFieldIsValid = false;
                        FillHospitalAddressData();
                    }
                    else
                    {
                        IsHospitalFieldIsValid = true;
                    }
                }
            }
        }

        #endregion

        #region HospitalAddress
        private string _HospitalAddressModel;

        /// <summary>
        /// Filled from the first address returned for the chosen hospital. Emptied when a state is
        /// chosen and by clearField. In search mode IsFormStateIsValid requires it.
        /// </summary>
        public string HospitalAddressModel
        {
            get => _HospitalAddressModel;
            set
            {
                SetProperty(ref _HospitalAddressModel, value);
                if (null != _HospitalAddressModel && !string.IsNullOrWhiteSpace(_HospitalAddressModel))
                {
                    IsHospitalAddressFieldIsValid = false;

                }
                else
                {
                    IsHospitalAddressFieldIsValid = true;
                }
            }
        }
        #endregion

        #endregion

        private DateTime dateOfAdmission = DateTime.Now;
        /// <summary>
        /// Starts at the current time. Only DateTime.MinValue counts as missing, so any date the
        /// picker sets clears the error.
        /// </summary>
        public DateTime DateOfAdmission
        {
            get => dateOfAdmission;
            set
            {
                SetProperty(ref dateOfAdmission, value);
                if (dateOfAdmission > DateTime.MinValue)
                {
                    IsDateOfAdmissionFieldIsValid = false;
                }
                else
                {
                    IsDateOfAdmissionFieldIsValid = true;
                }
            }
        }

        private DateTime dateOfDischarge = DateTime.Now;
        public DateTime DateOfDischarge
        {
            get => dateOfDischarge;
            set
            {
                SetProperty(ref dateOfDischarge, value);
                if (dateOfDischarge > DateTime.MinValue)
                {
                    IsDateOfDischargeFieldIsValid = false;
                }
                else
                {
                    IsDateOfDischargeFieldIsValid = true;
                }
            }
        }

        #endregion

        //=======================bankdetails section start start===========================================// 
        #region BankDetails

        public DelegateCommand<object> TappSearchBankIFSC { get; set; }


        private bool _isBankDetails;
        /// <summary>
        /// Set false for "Corporate" members when a patient is picked. IsFormStateIsValid checks
        /// bank fields only when this is true.
        /// </summary>
        public bool isBankDetails
        {
            get => _isBankDetails;
            set => SetProperty(ref _isBankDetails, value);
        }
        private bool _isSChecked = true;
        /// <summary>
        /// isSChecked starts ticked, matching the "Saving" type that submission uses whenever
        /// isCChecked is false.
        /// </summary>
        public bool isSChecked
        {
            get => _isSChecked;
            set => SetProperty(ref _isSChecked, value);
        }
        private bool _isCChecked;
        public bool isCChecked
        {
            get => _isCChecked;
            set => SetProperty(ref _isCChecked, value);
        }


        //=============== bank name======================//
        private string _lblBankName = "Bank Name is required.";
        /// <summary>
        /// Each bank label starts with its required message. The matching setter switches it
        /// between the required and invalid texts.
        /// </summary>
        public string lblBankName
        {
            get => _lblBankName;
            set => SetProperty(ref _lblBankName, value);
        }

        private string _BankName;
        public string BankName
        {
            get => _BankName;
            set
            {
                SetProperty(ref _BankName, value);
                if (null != _BankName && !string.IsNullOrWhiteSpace(_BankName))
                {
                    // Accepts letters, digits, spaces, dots and hyphens only. "ABC Bank" passes
                    // and "A&B" fails.
                    bool vIsValid = Regex.IsMatch(_BankName, "^[-. a-zA-Z0-9]+$");
                    if (vIsValid)
                    {
                        IsBankNameFieldIsValid = false;
                    }
                    else
                    {
                        IsBankNameFieldIsValid = true;

                        lblBankName = "Invalid Bank Name.";
                    }
                }
                else
                {
                    lblBankName = "Bank Name is required.";
                    IsBankNameFieldIsValid = true;

                }
            }
        }

        //=============== branch name======================//
        private string _lblBankBranch = "Bank Branch Name is required.";
        public string lblBankBranch
        {
            get => _lblBankBranch;
            set => SetProperty(ref _lblBankBranch, value);
        }

        private string _BranchName;
        public string BranchName
        {
            get => _BranchName;
            set
            {
                SetProperty(ref _BranchName, value);
                if (null != _BranchName && !string.IsNullOrWhiteSpace(_BranchName))
                {
                    bool vIsValid = Regex.IsMatch(_BranchName, "[-. a-zA-Z0-9]+$");
                    if (vIsValid)
                    {
                        IsBranchNameFieldIsValid = false;
                    }
                    else
                    {
                        IsBranchNameFieldIsValid = true;

                        lblBankBranch = "Invalid Bank Branch Name.";
                    }
                }
                else
                {
                    lblBankBranch = "Bank Branch Name is required.";
                    IsBranchNameFieldIsValid = true;

                }
            }
        }


        //=============== ifsc code======================//
        private string _lblIFSC = "IFSC Code is required.";
        public string lblIFSC
        {
            get => _lblIFSC;
            set => SetProperty(ref _lblIFSC, value);
        }

        private string _IFSCCode;
        public string IFSCCode
        {
            get => _IFSCCode;
            set
            {
                SetProperty(ref _IFSCCode, value);
                if (null != _IFSCCode && !string.IsNullOrWhiteSpace(_IFSCCode))
                {
                    bool vIsValid = Regex.IsMatch(_IFSCCode, "[a-zA-Z0-9]+$");
                    if (vIsValid)
                    {
                        IsIFSCFieldIsValid = false;
                    }
                    else
                    {
                        IsIFSCFieldIsValid = true;
                        lblIFSC = "Invalid IFSC Code.";
                    }
                }
                else
                {
                    lblIFSC = "IFSC Code is required.";
                    IsIFSCFieldIsValid = true;
                }
            }
        }
        //=============== micr code======================//
        private string _lblMICR = "MICR Code is required.";
        public string lblMICR
        {
            get => _lblMICR;
            set => SetProperty(ref _lblMICR, value);
        }

        private string _MICRCode;
        public string MICRCode
        {
            get => _MICRCode;
            set
            {
                SetProperty(ref _MICRCode, value);
                if (null != _MICRCode && !string.IsNullOrWhiteSpace(_MICRCode))
                {
                    bool vIsValid = Regex.IsMatch(_MICRCode, "^[0-9]");
                    if (vIsValid)
                    {
                        IsMICRFieldIsValid = false;
                    }
                    else
                    {
                        IsMICRFieldIsValid = true;
                        lblMICR = "Invalid MICR Code.";
                    }
                }
                else
                {
                    lblMICR = "MICR Code is required.";
                    IsMICRFieldIsValid = true;
                }
            }
        }
        //=============== account number======================//
        private string _lblAccountNumber = "Account Number is required.";
        public string lblAccountNumber
        {
            get => _lblAccountNumber;
            set => SetProperty(ref _lblAccountNumber, value);
        }

        private string _AccountNumber;
        public string AccountNumber
        {
            get => _AccountNumber;
            set
            {
                SetProperty(ref _AccountNumber, value);
                // Blank input sets the required message. Otherwise the digit pattern decides
                // whether the invalid message shows, and the same scheme is used for the
                // re-entered account number.
                if (null != _AccountNumber && !string.IsNullOrWhiteSpace(_AccountNumber))
                {
                    bool vIsValid = Regex.IsMatch(_AccountNumber, "^[0-9]");
                    if (vIsValid)
                    {
                        IsAccountNumberFieldIsValid = false;
                    }
                    else
                    {
                        IsAccountNumberFieldIsValid = true;
                        lblAccountNumber = "Invalid Account Number.";
                    }
                }
                else
                {
                    lblAccountNumber = "Account Number is required.";
                    IsAccountNumberFieldIsValid = true;
                }
            }
        }
        //=============== re account number======================//
        private string _lblReAccountNumber = "Re-Account Number is required.";
        public string lblReAccountNumber
        {
            get => _lblReAccountNumber;
            set => SetProperty(ref _lblReAccountNumber, value);
        }

        private string _ReAccountNumber;
        public string ReAccountNumber
        {
            get => _ReAccountNumber;
            set
            {
                SetProperty(ref _ReAccountNumber, value);
                if (null != _ReAccountNumber && !string.IsNullOrWhiteSpace(_ReAccountNumber))
                {
                    bool vIsValid = Regex.IsMatch(_ReAccountNumber, "^[0-9]");
                    if (vIsValid)
                    {
                        IsReAccountNumberFieldIsValid = false;
                    }
                    else
                    {
                        IsReAccountNumberFieldIsValid = true;
                        lblReAccountNumber = "Invalid Account Number.";
                    }
                }
                else
                {
                    lblReAccountNumber = "Re-Account Number is required.";
                    IsReAccountNumberFieldIsValid = true;
                }
            }
        }

        private bool _ischecked1 = true;
        /// <summary>
        /// Radio states read by OnRadSearchClicked. ischecked1 starts true so the search mode
        /// matches stcSearch on first display.
        /// </summary>
        public bool ischecked1
        {
            get => _ischecked1;
            set => SetProperty(ref _ischecked1, value);

        }


        private bool _ischecked2;
        public bool ischecked2
        {
            get => _ischecked2;
            set => SetProperty(ref _ischecked2, value);


        }


        #endregion
        //============================bankdetails section  end===========================================// 
        IEventTracker GoogleAnalyticsTracker;
        /// <summary>
        /// Stores the injected services and wires the commands. The bank search command passes its
        /// parameter to OnTappGestureCommand. The tracker is fetched through DependencyService as a
        /// global instance.
        /// </summary>
        public ClaimIntimationPageViewModel(INavigationService navigationService,
           IRestClient restclient, IPageDialogService pageDialogService)
        {

            this.NavigationService = navigationService;
            this.restClient = restclient;
            this.dialogService = pageDialogService;
            patientNameList = new List<Member>();
            this.buttonSubmitCommand = new DelegateCommand(async () => await OnSubmitButtonCommandTappedAsync(), () => IsEnabled);
            this.LinkEmailCommnd = new DelegateCommand(async () => await OnEmailCommandClicked());
            this.DisclaimerCommand = new DelegateCommand(() => OnDisclaimerClicked());
            RadSearchCommand = new DelegateCommand(() => OnRadSearchClicked(1));
            RadOtherCommand = new DelegateCommand(() => OnRadSearchClicked(2));
            TappSearchBankIFSC = new DelegateCommand<object>(ob => OnTappGestureCommand(ob));
            GoogleAnalyticsTracker = DependencyService.Get<IEventTracker>(DependencyFetchTarget.GlobalInstance);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A zero bank id in Utils.BankDetails leads to the first-visit path, which loads
            // members and states. A non-zero id copies the shared bank name and, if a branch entry
            // with a positive id is held, its branch, IFSC and MICR, without reloading anything.
            if (Utils.BankDetails.intMstBankId == 0)
            {
                GetPatientDetail();
            }
            else
            {
                BankName = Utils.BankDetails.vchMstBankName;
                // Branch, IFSC and MICR are emptied first, so values from an earlier branch are
                // not kept with a newly picked bank when no branch was chosen.
                BranchName = ""; IFSCCode = ""; MICRCode = "";
                if (Utils.BankBranchDetails.intBankIFSCId > 0)
                {
                    BranchName = Utils.BankBranchDetails.vchBranch;
                    IFSCCode = Utils.BankBranchDetails.vchIFSC;
                    MICRCode = Utils.BankBranchDetails.vchMICRNo;
                }
            }
            // Utils.ClaimType is emptied on every arrival, whichever branch ran.
            Utils.ClaimType = "";
        }
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

        }

        #region DataFetchingMethods
        /// <summary>
        /// async void, so OnNavigatedTo does not wait for it. The card id and auth token go into
        /// the URL path. States are requested after members even when no member came back, and any
        /// exception is caught and discarded.
        /// </summary>
        private async void GetPatientDetail()
        {
            try
            {

                var response = await this.restClient.GetAsync<MemberDetailModel>(AppConstants.FG_BaseURl + AppConstants.ViewMember + Settings.CardId + '/' + Settings.AuthToken);
                if (null != response)
                {
                    if (response != null && response.Member != null && response.Member.Count > 0)
                    {
                        PatientNameList = response.Member;

                    }
                }
                lstStateModel = await this.restClient.GetAsync<List<StateModel>>(AppConstants.FG_BaseURl + AppConstants.State + Settings.CardId + '/' + Settings.AuthToken);

                RaisePropertyChanged(nameof(PatientNameList));

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            finally
            {
            }
        }
        /// <summary>
        /// Posts the card id, token, member code and PId. On a non-empty reply the first category
        /// becomes the default cover and its balance is requested; otherwise a no-record toast is
        /// shown. IsBusy is cleared in finally as well, so an exception cannot leave it set.
        /// </summary>
        private async void GetClaimCategory(string CardNo, int PolicyInfoId)
        {
            try
            {
                IsBusy = true;
                var vobjClaimCategory = new ClaimCategory();
                vobjClaimCategory.CardId = Settings.CardId;
                vobjClaimCategory.Token = Settings.AuthToken;
                vobjClaimCategory.CardNo = CardNo;
                vobjClaimCategory.PolicyInfoId = PolicyInfoId;
                var response = await this.restClient.PostAsync<List<ClaimCategoryDetails>>(AppConstants.FG_BaseURl + AppConstants.CalimCategory, vobjClaimCategory);
                if (null != response && response.Count > 0)
                {
                    ClaimCategoryList = response;
                    IsClaimCategoryFieldIsValid = false;
                    // The default cover is set without moving ClaimCategorySelectedIndex.
                    // Submission uses it unless the user picks another category.
                    CoverCode = ClaimCategoryList[0].vchCoverCode;
                    CalimCategoryName = ClaimCategoryList[0].vchCoverDesc;
                    GetBalanceSumInsuredCategory(MemberCode, PId, CoverCode);
                }
                else
                {
                    await Toast.Make(AppStrings.NO_RECORD_FOUND, ToastDuration.Short).Show();
                }
                IsBusy = false;
                RaisePropertyChanged(nameof(ClaimCategoryList));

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
        /// <summary>
        /// Same request as GetClaimCategory plus the cover code. A null reply shows the no-record
        /// toast and leaves BalanceSumInsured at its previous value, which is 0 after clearField.
        /// </summary>
        private async void GetBalanceSumInsuredCategory(string CardNo, int PolicyInfoId, string CoverCode)
        {
            try
            {
                IsBusy = true;
                var vobjClaimCategory = new ClaimCategory();
                vobjClaimCategory.CardId = Settings.CardId;
                vobjClaimCategory.Token = Settings.AuthToken;
                vobjClaimCategory.CardNo = CardNo;
                vobjClaimCategory.PolicyInfoId = PolicyInfoId;
                vobjClaimCategory.CoverCode = CoverCode;
                var response = await this.restClient.PostAsync<BalanceSumIns>(AppConstants.FG_BaseURl + AppConstants.BalanceSumInsured, vobjClaimCategory);
                if (null != response)
                {
                    BalanceSumInsured = response.mnyBalSI;
                }
                else
                {
                    await Toast.Make(AppStrings.NO_RECORD_FOUND, ToastDuration.Short).Show();
                }
                IsBusy = false;
                RaisePropertyChanged(nameof(BalanceSumInsured));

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

        private async void FillCityDropDownData(string stateID)
        {
            try
            {
                // A blank state id does nothing. An empty or null city list leaves the previous
                // cities in place, and exceptions clear IsBusy and are discarded.
                if (!string.IsNullOrWhiteSpace(stateID))
                {
                    IsBusy = true;
                    var response = await this.restClient.GetAsync<List<CityModel>>(AppConstants.FG_BaseURl + AppConstants.ClaimInvestigationCity + stateID + '/' + Settings.CardId + '/' + Settings.AuthToken);
                    if (null != response)
                    {
                        if (response != null && response.Count > 0)
                        {
                            lstCityModel = response;

                            RaisePropertyChanged(nameof(lstCityModel));
                        }
                    }
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.ToString();
            }

        }
        private async void FillHospitalData()
        {
            try
            {
                // LOB is "Group" only when Settings.Type equals "G". Any other type, such as "R",
                // sends "Retail".
                string LOB = "Group";
                if (!Settings.Type.Equals("G"))
                {
                    LOB = "Retail";
                }
                IsBusy = true;
                if (null != objStateModelSelectedItem && !string.IsNullOrWhiteSpace(objStateModelSelectedItem.StateId) &&
                    null != objCityModelSelectedItem && !string.IsNullOrWhiteSpace(objCityModelSelectedItem.CityId))
                {
                    // The path holds city id, state id, a fixed "null" segment, "Reimbursement",
                    // the LOB, card id and token, in that order.
                    var response = await this.restClient.GetAsync<List<HospitalModel>>(AppConstants.FG_BaseURl +
                        AppConstants.ClaimInvestigationHospital + objCityModelSelectedItem.CityId + '/' + objStateModelSelectedItem.StateId
                        + "/null/Reimbursement/" + LOB + '/' + Settings.CardId + '/' + Settings.AuthToken);
                    if (null != response)
                    {
                        if (response != null && response.Count > 0)
                        {
                            lstHospitalModel = response;

                            RaisePropertyChanged(nameof(lstHospitalModel));
                        }
                    }
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.ToString();
            }
            finally
            {
            }
        }

        private async void FillHospitalAddressData()
        {
            try
            {
                IsBusy = true;

                // Only the first returned address is used. An empty list leaves
                // HospitalAddressModel unchanged.
                if (null != objHospitalModelSelectedItem && objHospitalModelSelectedItem.NspId.Length > 0)
                {
                    var response = await this.restClient.GetAsync<List<HospitalAddressModel>>(AppConstants.FG_BaseURl + AppConstants.ClaimInvestigationHospitalAddress + objHospitalModelSelectedItem.NspId + '/' + Settings.CardId + '/' + Settings.AuthToken);
                    if (null != response)
                    {
                        if (response != null && response.Count > 0)
                        {
                            HospitalAddressModel = response[0].vchAddress;
                        }


                    }
                    RaisePropertyChanged("objHospitalAddressModel");
                }
                IsBusy = false;

            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.ToString();
            }
        }
        #endregion

        #region CommandMethods
        /// <summary>
        /// Runs every check without stopping at the first failure, so all flags are refreshed
        /// together, and returns false if any check failed. Search mode checks state, city,
        /// hospital and address; other-hospital mode checks only the hospital name.
        /// </summary>
        public bool IsFormStateIsValid()
        {
            bool isFormValid = true;

            if (!string.IsNullOrWhiteSpace(PatientName))
            {

                IsPatientNameFieldIsValid = false;
            }
            else
            {
                isFormValid = false;
                IsPatientNameFieldIsValid = true;
            }
            if (stcSearch == true)
            {
                if (null != objStateModelSelectedItem && !string.IsNullOrWhiteSpace(objStateModelSelectedItem.StateId))
                {

                    IsStateFieldIsValid = false;
                }
                else
                {
                    isFormValid = false;
                    IsStateFieldIsValid = true;
                }
                if (null != objCityModelSelectedItem && !string.IsNullOrWhiteSpace(objCityModelSelectedItem.CityId))
                {
                    IsCityFieldIsValid = false;
                }
                else
                {
                    isFormValid = false;
                    IsCityFieldIsValid = true;
                }
                if (objHospitalModelSelectedItem != null && objHospitalModelSelectedItem.NspId.Length > 0)
                {

                    IsHospitalFieldIsValid = false;

                }
                else
                {
                    isFormValid = false;
                    IsHospitalFieldIsValid = true;

                }
                if (null != HospitalAddressModel && !string.IsNullOrWhiteSpace(HospitalAddressModel))
                {

                    IsHospitalAddressFieldIsValid = false;
                }
                else
                {
                    isFormValid = false;
                    IsHospitalAddressFieldIsValid = true;
                }
            }
            else if (stcOther == true)
            {
                if (!string.IsNullOrWhiteSpace(OHospitalName))
                {
                    IsOHospitalNameFieldIsValid = false;
                }
                else
                {
                    isFormValid = false;
                    IsOHospitalNameFieldIsValid = true;
                }


            }

            // Mobile, email and amount reuse the flag their setter left. A non-blank value that
            // failed its setter check still fails here.
            if (!IsMobileNumberFieldIsValid && !string.IsNullOrWhiteSpace(MobileNumber))
            {

                IsMobileNumberFieldIsValid = false;
            }
            else
            {
                isFormValid = false;
                IsMobileNumberFieldIsValid = true;

            }
            if (!string.IsNullOrWhiteSpace(EmailAddress) && !IsEmailIDFieldIsValid)
            {
                IsEmailIDFieldIsValid = false;
            }
            else
            {
                isFormValid = false;
                IsEmailIDFieldIsValid = true;

            }
            if (null != Ailment && !string.IsNullOrWhiteSpace(Ailment))
            {

                IsAilmentFieldIsValid = false;
            }
            else
            {
                isFormValid = false;
                IsAilmentFieldIsValid = true;

            }

            // Both date checks reject only DateTime.MinValue. The policy-period check further down
            // is the one that limits the dates.
            if (DateOfAdmission > DateTime.MinValue)
            {
                IsDateOfAdmissionFieldIsValid = false;
            }
            else
            {
                isFormValid = false;
                IsDateOfAdmissionFieldIsValid = true;

            }
            if (DateOfDischarge > DateTime.MinValue)
            {
                IsDateOfDischargeFieldIsValid = false;
            }
            else
            {
                isFormValid = false;
                IsDateOfDischargeFieldIsValid = true;
            }
            if (!string.IsNullOrWhiteSpace(EstimatedAmount) && !IsEstimatedAmountFieldIsValid)
            {

                IsEstimatedAmountFieldIsValid = false;
            }
            else
            {
                isFormValid = false;
                IsEstimatedAmountFieldIsValid = true;

            }
            if (!string.IsNullOrEmpty(PolicyStartDate) && !string.IsNullOrEmpty(PolicyEndDate))
            {
                // Both sides are inclusive bounds taken from the member's policy dates. ParseExact
                // throws FormatException if either is not dd/MM/yyyy. The alert is not awaited, so
                // this method returns before it closes.
                if (DateOfAdmission < getDatetime(PolicyStartDate) || DateOfDischarge > getDatetime(PolicyEndDate))
                {
                    isFormValid = false;
                    dialogService.DisplayAlertAsync("Alert!", "Date of Admission and Date of Discharge must be in Policy period.", "Ok");
                }
            }

            // Bank fields are checked here only for being non-empty, and only when the bank
            // section is shown.
            if (isBankDetails)
            {
                if (!string.IsNullOrEmpty(BankName))
                {
                    IsBankNameFieldIsValid = false;
                }
                else
                {
                    isFormValid = false;
                    IsBankNameFieldIsValid = true;
                }
                if (!string.IsNullOrEmpty(BranchName))
                {
                    IsBranchNameFieldIsValid = false;
                }
                else
                {
                    isFormValid = false;
                    IsBranchNameFieldIsValid = true;
                }
                if (!string.IsNullOrEmpty(IFSCCode))
                {
                    IsIFSCFieldIsValid = false;
                }
                else
                {
                    IsIFSCFieldIsValid = true;
                    isFormValid = false;
                }
                if (!string.IsNullOrEmpty(MICRCode))
                {
                    IsMICRFieldIsValid = false;
                }
                else
                {
                    IsMICRFieldIsValid = true;
                    isFormValid = false;
                }
                if (!string.IsNullOrEmpty(AccountNumber))
                {
                    IsAccountNumberFieldIsValid = false;
                }
                else
                {
                    IsAccountNumberFieldIsValid = true;
                    isFormValid = false;
                }
                if (!string.IsNullOrEmpty(ReAccountNumber))
                {
                    IsReAccountNumberFieldIsValid = false;
                }
                else
                {
                    IsReAccountNumberFieldIsValid = true;
                    isFormValid = false;
                }
                // The two numbers are compared only when both are present. Equals is an exact
                // ordinal match, so "1234" and "01234" differ, fail the form and show a toast that
                // is not awaited.
                if (!IsAccountNumberFieldIsValid && !IsReAccountNumberFieldIsValid)
                {
                    if (!AccountNumber.Equals(ReAccountNumber))
                    {
                        isFormValid = false;
                        Toast.Make(AppStrings.ACCOUNTMATCH, ToastDuration.Short).Show();
                    }
                }
            }

            return isFormValid;
        }
        /// <summary>
        /// Needs a two-digit day and month and a four-digit year separated by slashes. A day
        /// written without its leading zero fails to parse.
        /// </summary>
        public DateTime getDatetime(string sdate)
        {
            return DateTime.ParseExact(sdate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
        }
        public async Task OnSubmitButtonCommandTappedAsync()
        {
            try
            {
                // IsBusy and IsEnabled are set before validation and restored in finally on every
                // path, including a form that fails validation.
                IsBusy = true;
                IsEnabled = false;

                if (IsFormStateIsValid())
                {
                    // The patient name is kept in Settings before the request is built.
                    Settings.MemberName = PatientName;
                    var objClaimIntimation = new ClaimIntimationModel();
                    objClaimIntimation.vchCardID = Settings.CardId;
                    objClaimIntimation.token = Settings.AuthToken;
                    objClaimIntimation.CardNo = CardNo;
                    objClaimIntimation.PolicyNumber = PolicyNo;
                    objClaimIntimation.PolicyTypeCode = Type;
                    objClaimIntimation.MemberCode = MemberCode;
                    objClaimIntimation.CoverCode = CoverCode;
                    // Substring throws when CoverCode is null or shorter than two characters. The
                    // catch below then shows the failure message, and the claim is not sent.
                    objClaimIntimation.LOBCode = CoverCode.Substring(0, 2);
                    objClaimIntimation.vchPatientName = PatientName;
                    objClaimIntimation.vchClaimType = "Reimbursement";
                    objClaimIntimation.ClaimCategory = CalimCategoryName;
                    // DeviceId is the device name as MAUI reports it, and Platform is the
                    // platform's text form.
                    objClaimIntimation.DeviceId = DeviceInfo.Current.Name;

                    // Search mode takes code and name from the chosen hospital and the fetched
                    // address.
                    if (stcSearch == true)
                    {
                        objClaimIntimation.HospiAddress = HospitalAddressModel;
                        if (null != objHospitalModelSelectedItem && objHospitalModelSelectedItem.NspId.Length > 0)
                        {

                            objClaimIntimation.HospitalCode = objHospitalModelSelectedItem.NspId;
                            objClaimIntimation.vchHospitalName = objHospitalModelSelectedItem.Name;
                        }

                    }
                    if (stcOther == true)
                    {
                        // Other-hospital mode sends a fixed hospital code, the typed name, "N/A"
                        // as address and "0" as contact number, with enumIsOther set to 1.
                        objClaimIntimation.enumIsOther = 1;
                        objClaimIntimation.HospitalCode = "H590862";
                        objClaimIntimation.vchHospitalName = OHospitalName;
                        objClaimIntimation.HospiAddress = "N/A";
                        objClaimIntimation.OtherHospitalContactNo = "0";
                    }
                    objClaimIntimation.vchContactNo = MobileNumber;
                    objClaimIntimation.dtDOA = DateOfAdmission;
                    objClaimIntimation.dtDOD = DateOfDischarge;
                    objClaimIntimation.ailment = Ailment;

                    objClaimIntimation.vchEmail = EmailAddress;
                    // EstimatedAmount has passed the digits-only check by now, so "1500" becomes
                    // 1500.0.
                    objClaimIntimation.mnyEstimatedAmt = Convert.ToDouble(EstimatedAmount);
                    objClaimIntimation.Platform = DeviceInfo.Platform.ToString();

                    // Bank fields are copied whatever isBankDetails is, so a Corporate member
                    // sends whatever values they hold.
                    objClaimIntimation.vchBankName = BankName;
                    objClaimIntimation.vchBankBranch = BranchName;
                    objClaimIntimation.vchIFSCCode = IFSCCode;
                    objClaimIntimation.vchMICRCode = MICRCode;
                    objClaimIntimation.vchAccountNumber = AccountNumber;
                    if (isCChecked == true)
                    {
                        objClaimIntimation.vchAccountType = "Current";
                    }
                    else
                    {
                        objClaimIntimation.vchAccountType = "Saving";
                    }

                    var response = await this.restClient.PostAsync<ClaimIntimationResponseModel>(AppConstants.FG_BaseURl + AppConstants.ClaimInvestigationFormSubmit, objClaimIntimation);
                    if (null != response)
                    {
                        // An ErrorMessage of exactly "" counts as success, and a non-empty one is
                        // shown to the user. A null ErrorMessage matches neither branch, so
                        // nothing is shown.
                        if (response.ErrorMessage == "")
                        {
                            string? vClaimNo = response.ClaimNo;
                            // Utils.ClaimNo is stored before the empty check, so it holds whatever
                            // the server returned.
                            Utils.ClaimNo = vClaimNo;
                            if (!string.IsNullOrEmpty(vClaimNo))
                            {
                                string Msg = string.Empty;
                                // An amount at or below Utils.limitAmount opens the success popup
                                // page. A larger amount shows a dialog with the same claim number.
                                if (Convert.ToDouble(EstimatedAmount) <= Utils.limitAmount)
                                {
                                    Msg = "Your intimation has been registered successfully." + "\n" + "Kindly note your claim no: " + vClaimNo;

                                    IntimationSuccessPopupPage newPage = new IntimationSuccessPopupPage(Msg);
                                    await PopupNavigation.Instance.PushAsync(newPage);
                                }
                                else
                                {
                                    Msg = "Congratulations !" + "\n" + " Your intimation has been registered successfully." + "\n" + "Kindly note Your claim no: " + vClaimNo;

                                    await dialogService.DisplayAlertAsync("Success ", Msg, "OK");
                                }
                            }
                            else
                            {
                                await dialogService.DisplayAlertAsync("Fail", "Please try again.", "Ok");

                            }
                        }
                        else if (!string.IsNullOrEmpty(response.ErrorMessage))
                        {
                            await dialogService.DisplayAlertAsync("Alert !", response.ErrorMessage, "Ok");

                        }
                    }
                    else
                    {
                        // A null reply from the REST client is reported as a generic failure
                        // toast.
                        await Toast.Make(AppStrings.SOMETHING_WENT_WRONG, ToastDuration.Short).Show();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                await Toast.Make(AppStrings.SOMETHING_WENT_WRONG, ToastDuration.Short).Show();
            }
            finally
            {
                IsBusy = false;
                IsEnabled = true;
            }
        }

        /// <summary>
        /// 1 switches to search mode only if ischecked1 is set. Any other value switches to
        /// other-hospital mode only if ischecked2 is set. Exceptions are caught and discarded.
        /// </summary>
        public void OnRadSearchClicked(int value)
        {
            try
            {
                if (value == 1)
                {
                    if (ischecked1)
                    {
                        stcSearch = true;
                        stcOther = false;
                        // Search mode and other mode both clear the other-hospital name, so the
                        // member types it.
                        this.OHospitalName = string.Empty;

                    }

                }
                else
                {
                    if (ischecked2)
                    {
                        stcOther = true;
                        stcSearch = false;
                        this.OHospitalName = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }
        public async Task OnEmailCommandClicked()
        {
            try
            {

                // Opens the platform mail composer addressed to the support email with subject
                // "Enquiry". Devices without email support get an alert, and other failures are
                // discarded.
                List<string> arr = new List<string> { AppStrings.FG_SUPPORT_EMAIL };
                await Email.ComposeAsync(new EmailMessage
                {
                    Subject = "Enquiry",
                    Body = "",
                    To = arr,
                });

            }
            catch (FeatureNotSupportedException ex)
            {
                ex.ToString();
                await dialogService.DisplayAlertAsync("Error", "Email Option is not supported on this device.", "Ok");
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }
        public async void OnDisclaimerClicked()
        {
            try
            {
                // async void, so the caller does not wait for the disclaimer popup. Push failures
                // are caught and discarded.
                var popup = new ShowMessagePopupPage();
                await PopupNavigation.Instance.PushAsync(popup);
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }

        private void OnTappGestureCommand(object ob)
        {
            // The command parameter's text is parsed as an int, and parsing throws on non-numeric
            // text. 1 opens the bank name search; 2 opens the IFSC search only after a bank is
            // held in Utils.BankDetails. Other numbers do nothing, and NavigateAsync is not
            // awaited.
            switch (int.Parse(ob.ToString()))
            {
                case 1:
                    this.NavigationService.NavigateAsync("BankNameSearchPage");
                    break;
                case 2:                  
                    if (Utils.BankDetails != null)
                    {
                        this.NavigationService.NavigateAsync("IFSCSearchPage");
                    }
                    else
                    {
                        Toast.Make(AppStrings.BANKNAME, ToastDuration.Short).Show();
                    }
                    break;

            }
        }

        void clearField()
        {
            // Every assignment goes through a setter, so blanking mobile, email, amount, ailment
            // and hospital address also sets their required errors. Bank fields and the patient
            // index are left untouched.
            this.MobileNumber = string.Empty;
            this.EmailAddress = string.Empty;
            this.EstimatedAmount = string.Empty;
            this.Ailment = string.Empty;
            this.BalanceSumInsured = 0;
            this.DateOfDischarge = DateTime.Now;
            this.DateOfAdmission = DateTime.Now;

            this.OHospitalName = string.Empty;
            this.OHMobileNumber = string.Empty;
            this.OHospitalAddressModel = string.Empty;
            this.HospitalAddressModel = string.Empty;

            // -1 flags the category field until GetClaimCategory clears it.
            this.ClaimCategorySelectedIndex = -1;

            // Setting -1 only stores each index. The state, city and hospital lists and their
            // selected items are left as they were.
            this.objStateModelSelectedIndex = -1;
            this.objCityModelSelectedIndex = -1;
            this.objHospitalSelectedIndex = -1;
            // Restores search mode as the default hospital entry.
            this.stcSearch = true;
            this.stcOther = false;
            this.isChecked = true;
            this.isOChecked = false;
        }
        #endregion
    }
}
