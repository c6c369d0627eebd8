/*
 * Backs a hospital search page where the user picks a state, then a city, may type a hospital
 * name, and fetches matching hospitals from the REST service. The constructor starts the state
 * load. Choosing a state index fills the state item, clears the city choice and starts a city load
 * that is not awaited. The search command checks both choices, builds a GET URL from city id,
 * state id, name, plan type and the stored card id and token, and shows the results with a count.
 * Clearing hides the results, and tapping a result opens a detail page for it.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RGPopup.Maui.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    public class HospitalSearchPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set true when the chosen state is missing or has a blank id, so the view can flag the
        /// state picker; both the state index setter and IsFormStateIsValid write it.
        /// </summary>
        private bool _IsStateFieldIsValid;

        /// <summary>
        /// Shows the clear control: set true after a search returns hospitals and false after
        /// clearing; starts false.
        /// </summary>
        private bool _IsSearchClearIsValid;

        /// <summary>
        /// Set true when the chosen city is missing or has a blank id; written by the city index
        /// setter and IsFormStateIsValid.
        /// </summary>
        private bool _IsCityFieldIsValid;

        /// <summary>
        /// Count label such as "Search Result(3)", written only by a search that finds hospitals;
        /// clearing leaves it as it was.
        /// </summary>
        public string _SearchResult;

        /// <summary>
        /// Starts true so the search inputs show when the page opens; a successful search sets it
        /// false and clearing sets it back to true.
        /// </summary>
        private bool _IsSearchByFieldIsValid = true;

        /// <summary>
        /// Free-text hospital name; null, empty or whitespace text is sent as the literal path
        /// segment "null".
        /// </summary>
        private string _HospitalName;

        /// <summary>
        /// States from the load started in the constructor; stays null if that load fails.
        /// </summary>
        private List<StateModel> _lstStateModel;

        /// <summary>
        /// Cities of the current state; set to null when a state is picked and replaced only by a
        /// non-empty reply.
        /// </summary>
        private List<CityModel> _lstCityModel;

        /// <summary>
        /// Results shown in the list; null until a search finds hospitals, and null again after
        /// clearing.
        /// </summary>
        private List<HospitalModel> _lstHospitalModel;

        private StateModel _objStateModelSelectedItem;

        private CityModel _objCityModelSelectedItem;

        /// <summary>
        /// -1 means no state chosen; any other value is used directly as a position in
        /// lstStateModel.
        /// </summary>
        private int _objStateModelSelectedIndex = -1;

        private int _objCityModelSelectedIndex = -1;

        private HospitalModel _objHospitalModelSelectedItem;

        private int _SearchListViewHeight;

        public bool IsStateFieldIsValid
        {
            get
            {
                return this._IsStateFieldIsValid;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsStateFieldIsValid, value, "IsStateFieldIsValid");
            }
        }

        public bool IsSearchByFieldIsValid
        {
            get
            {
                return this._IsSearchByFieldIsValid;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsSearchByFieldIsValid, value, "IsSearchByFieldIsValid");
            }
        }

        public bool IsSearchClearIsValid
        {
            get
            {
                return this._IsSearchClearIsValid;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsSearchClearIsValid, value, "IsSearchClearIsValid");
            }
        }

        public bool IsCityFieldIsValid
        {
            get
            {
                return this._IsCityFieldIsValid;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsCityFieldIsValid, value, "IsCityFieldIsValid");
            }
        }

        public string SearchResult
        {
            get
            {
                return this._SearchResult;
            }
            set
            {
                base.SetProperty<string>(ref this._SearchResult, value, "SearchResult");
            }
        }

        public string HospitalName
        {
            get
            {
                return this._HospitalName;
            }
            set
            {
                base.SetProperty<string>(ref this._HospitalName, value, "HospitalName");
            }
        }

        /// <summary>
        /// Receives the tapped hospital and passes it to TapCommandClickedEvent.
        /// </summary>
        public DelegateCommand<HospitalModel> TapCommands { get; set; }

        public DelegateCommand buttonSearchCommand { get; set; }

        public DelegateCommand buttonSearchClearCommand { get; set; }

        public List<StateModel> lstStateModel
        {
            get
            {
                return this._lstStateModel;
            }
            set
            {
                base.SetProperty<List<StateModel>>(ref this._lstStateModel, value, "lstStateModel");
            }
        }

        public List<CityModel> lstCityModel
        {
            get
            {
                return this._lstCityModel;
            }
            set
            {
                base.SetProperty<List<CityModel>>(ref this._lstCityModel, value, "lstCityModel");
            }
        }

        public List<HospitalModel> lstHospitalModel
        {
            get
            {
                return this._lstHospitalModel;
            }
            set
            {
                base.SetProperty<List<HospitalModel>>(ref this._lstHospitalModel, value, "lstHospitalModel");
            }
        }

        public StateModel objStateModelSelectedItem
        {
            get
            {
                return this._objStateModelSelectedItem;
            }
            set
            {
                base.SetProperty<StateModel>(ref this._objStateModelSelectedItem, value, "objStateModelSelectedItem");
            }
        }

        public CityModel objCityModelSelectedItem
        {
            get
            {
                return this._objCityModelSelectedItem;
            }
            set
            {
                base.SetProperty<CityModel>(ref this._objCityModelSelectedItem, value, "objCityModelSelectedItem");
            }
        }

        public int objStateModelSelectedIndex
        {
            get
            {
                return this._objStateModelSelectedIndex;
            }
            set
            {
                // The index is stored and raised first. The rest runs only for a real position in
                // a loaded list, so -1 or a null or empty list changes nothing else. The index
                // must be below lstStateModel.Count, or the indexer throws out of this setter.
                base.SetProperty<int>(ref this._objStateModelSelectedIndex, value, "objStateModelSelectedIndex");
                if (this._objStateModelSelectedIndex != -1 && this.lstStateModel != null && this.lstStateModel.Count > 0)
                {
                    // Example: index 2 picks lstStateModel[2]; if that state has a StateId, the
                    // city picker is reset and that state's cities are requested.
                    this.objStateModelSelectedItem = this.lstStateModel[this._objStateModelSelectedIndex];
                    if (this.objStateModelSelectedItem != null)
                    {
                        if (this.objStateModelSelectedItem != null && !string.IsNullOrWhiteSpace(this.objStateModelSelectedItem.StateId))
                        {
                            // The city and cities of the state chosen before are cleared at once, so
                            // no search pairs that city with this state, even if this state's cities
                            // fail to load.
                            this.objCityModelSelectedIndex = -1;
                            this.objCityModelSelectedItem = null;
                            this.lstCityModel = null;
                            // FillCityDropDownData is async void and not awaited, so this setter
                            // returns before the cities arrive, and lstCityModel stays null until
                            // then.
                            this.FillCityDropDownData(this.objStateModelSelectedItem.StateId);
                            // False clears the state error flag; IsFormStateIsValid reads the flag
                            // the same way.
                            this.IsStateFieldIsValid = false;
                        }
                        else
                        {
                            // A state with a blank id counts as no choice, and no city load
                            // starts.
                            this.IsStateFieldIsValid = true;
                        }
                    }
                }
            }
        }

        public int objCityModelSelectedIndex
        {
            get
            {
                return this._objCityModelSelectedIndex;
            }
            set
            {
                // Same guard as the state setter: -1 or no cities just stores the index, and an
                // index past the end of the list throws.
                base.SetProperty<int>(ref this._objCityModelSelectedIndex, value, "objCityModelSelectedIndex");
                if (this._objCityModelSelectedIndex != -1 && this.lstCityModel != null && this.lstCityModel.Count > 0)
                {
                    // Example: index 0 with a city whose CityId is set clears the city error flag;
                    // a blank CityId sets it.
                    this.objCityModelSelectedItem = this.lstCityModel[this._objCityModelSelectedIndex];
                    if (this.objCityModelSelectedItem != null && !string.IsNullOrWhiteSpace(this.objCityModelSelectedItem.CityId))
                    {
                        this.IsCityFieldIsValid = false;
                    }
                    else
                    {
                        this.IsCityFieldIsValid = true;
                    }
                }
            }
        }

        public HospitalModel objHospitalModelSelectedItem
        {
            get
            {
                return this._objHospitalModelSelectedItem;
            }
            set
            {
                base.SetProperty<HospitalModel>(ref this._objHospitalModelSelectedItem, value, "objHospitalModelSelectedItem");
            }
        }

        public int SearchListViewHeight
        {
            get
            {
                return this._SearchListViewHeight;
            }
            set
            {
                base.SetProperty<int>(ref this._SearchListViewHeight, value, "SearchListViewHeight");
            }
        }

        public HospitalSearchPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            base.NavigationService = navigationService;
            base.restClient = restclient;
            base.dialogService = pageDialogService;
            // Both buttons can run only while base.IsEnabled is true.
            this.buttonSearchCommand = new DelegateCommand(() => this.OnSubmitButtonCommandTapped(), () => base.IsEnabled);
            this.TapCommands = new DelegateCommand<HospitalModel>(async (HospitalModel item) => await this.TapCommandClickedEvent(item));
            this.buttonSearchClearCommand = new DelegateCommand(() => this.OnSearchClearButtonCommandTapped(), () => base.IsEnabled);
            // The state list loads after the constructor returns, with IsBusy true meanwhile.
            this.GetHospitalStateData();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }

        /// <summary>
        /// Requests the state list from base URL + state path + card id + "/" + token and stores it
        /// for the picker.
        /// </summary>
        private async void GetHospitalStateData()
        {
            try
            {
                this.IsBusy = true;
                this.lstStateModel = await this.restClient.GetAsync<List<StateModel>>(string.Concat(new string[]
                                                                                                    {
                                                                                                    AppConstants.FG_BaseURl,
                                                                                                    AppConstants.State,
                                                                                                    Settings.CardId,
                                                                                                    "/",
                                                                                                    Settings.AuthToken
                                                                                                    }), false);
                // Prism's SetProperty raises only when the value changes; this call raises the
                // notice again so the picker refreshes in any case.
                base.RaisePropertyChanged("lstStateModel");
            }
            catch (Exception ex)
            {
                // A failed load leaves lstStateModel null and the picker empty, and says so.
                ex.ToString();
                await Toast.Make("Please try again.Something went to wrong.", ToastDuration.Short, 14).Show();
            }
            // Reached both after success and after the failure toast, so the busy state ends
            // either way.
            this.IsBusy = false;
        }

        /// <summary>
        /// Loads the cities of one state and is called from the state index setter; a blank id does
        /// nothing except reset IsBusy.
        /// </summary>
        private async void FillCityDropDownData(string stateID)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(stateID))
                {
                    this.IsBusy = true;
                    // URL: base + city path + state id + "/" + card id + "/" + token.
                    List<CityModel> lstCityModel = await this.restClient.GetAsync<List<CityModel>>(string.Concat(new string[]
                                                                                                                 {
                                                                                                    AppConstants.FG_BaseURl,
                                                                                                    AppConstants.ClaimInvestigationCity,
                                                                                                    stateID,
                                                                                                    "/",
                                                                                                    Settings.CardId,
                                                                                                    "/",
                                                                                                    Settings.AuthToken
                                                                                                                 }), false);
                    // An empty or null reply leaves the city picker empty (the state's setter
                    // cleared it).
                    if (lstCityModel != null && lstCityModel.Count > 0)
                    {
                        // The new state's cities clear the city chosen before, so it is picked again.
                        this.objCityModelSelectedIndex = -1;
                        this.objCityModelSelectedItem = null;
                        this.lstCityModel = lstCityModel;
                        base.RaisePropertyChanged("lstCityModel");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are dropped with no message, which leaves the city picker empty.
                ex.ToString();
            }
            this.IsBusy = false;
        }

        /// <summary>
        /// Fetches hospitals for the chosen state and city without touching IsBusy or the count
        /// label; its URL ends with the name segment, "/null/", card id and token.
        /// </summary>
        private async void FillHospitalData()
        {
            try
            {
                if (this._objStateModelSelectedItem != null && !string.IsNullOrWhiteSpace(this.objStateModelSelectedItem.StateId) && this.objCityModelSelectedItem != null && !string.IsNullOrWhiteSpace(this.objCityModelSelectedItem.CityId))
                {
                    // Example: a HospitalName of null or "  " gives the segment "null"; "Sunrise"
                    // is sent as typed, with no escaping.
                    string hospitalNameSegment = ((this.HospitalName == null || string.IsNullOrWhiteSpace(this.HospitalName)) ? "null" : this.HospitalName);
                    List<HospitalModel> lstHospitalModel = await this.restClient.GetAsync<List<HospitalModel>>(string.Concat(new string[]
                                                                                                                           {
                                                                                                    AppConstants.FG_BaseURl,
                                                                                                    AppConstants.ClaimInvestigationHospital,
                                                                                                    this.objCityModelSelectedItem.CityId,
                                                                                                    "/",
                                                                                                    this.objStateModelSelectedItem.StateId,
                                                                                                    "/",
                                                                                                    hospitalNameSegment,
                                                                                                    "/null/",
                                                                                                    Settings.CardId,
                                                                                                    "/",
                                                                                                    Settings.AuthToken
                                                                                                                           }), false);
                    // A null or empty reply keeps whatever list was shown before; errors are
                    // dropped silently.
                    if (lstHospitalModel != null && lstHospitalModel.Count > 0)
                    {
                        this.lstHospitalModel = lstHospitalModel;
                        base.RaisePropertyChanged("lstHospitalModel");
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// Sets both error flags from the current choices and returns true only when both are
        /// clear. Example: a state with an id but no city gives a state flag of false, a city flag
        /// of true, and a result of false.
        /// </summary>
        public bool IsFormStateIsValid()
        {
            if (this.objStateModelSelectedItem != null && !string.IsNullOrWhiteSpace(this.objStateModelSelectedItem.StateId))
            {
                this.IsStateFieldIsValid = false;
            }
            else
            {
                this.IsStateFieldIsValid = true;
            }
            if (this.objCityModelSelectedItem != null && !string.IsNullOrWhiteSpace(this.objCityModelSelectedItem.CityId))
            {
                this.IsCityFieldIsValid = false;
            }
            else
            {
                this.IsCityFieldIsValid = true;
            }
            return !(this.IsStateFieldIsValid || this.IsCityFieldIsValid);
        }

        /// <summary>
        /// Opens HospitalDetailPage with the tapped hospital passed under the key
        /// "objHospitalModel"; a null item only toggles IsBusy.
        /// </summary>
        private async Task TapCommandClickedEvent(HospitalModel objHospitalModel)
        {

            try
            {
                this.IsBusy = true;
                if (objHospitalModel != null)
                {
                    NavigationParameters navigationParameters = new NavigationParameters()
                    {
                        { "objHospitalModel", objHospitalModel }
                    };
                    await this.NavigationService.NavigateAsync("HospitalDetailPage", navigationParameters);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            finally
            {
                // Runs even when navigation throws, so the busy state is cleared.
                this.IsBusy = false;
            }

        }

        /// <summary>
        /// Runs the search. A failed validation only sets the error flags and shows no toast, while
        /// a valid form requests hospitals filtered by plan type.
        /// </summary>
        public async void OnSubmitButtonCommandTapped()
        {
            try
            {
                this.IsBusy = true;
                if (this.IsFormStateIsValid())
                {
                    // The plan type is "Group" only when Settings.Type is exactly "G", compared
                    // case-sensitively; any other value, such as "g", gives "Retail".
                    string planType = "Group";
                    if (this._objStateModelSelectedItem != null && !string.IsNullOrWhiteSpace(this.objStateModelSelectedItem.StateId) && this.objCityModelSelectedItem != null && !string.IsNullOrWhiteSpace(this.objCityModelSelectedItem.CityId))
                    {
                        string hospitalNameSegment;
                        if (this.HospitalName != null && !string.IsNullOrWhiteSpace(this.HospitalName))
                        {
                            hospitalNameSegment = HospitalName;
                        }
                        else
                        {
                            hospitalNameSegment = "null";
                        }
                        // Settings.Type must not be null, or Equals throws and the catch ends the
                        // search with a failure message.
                        if (!Settings.Type.Equals("G"))
                        {
                            planType = "Retail";
                        }
                        // URL: base + hospital path + city id + "/" + state id + "/" + name
                        // segment + "/null/" + plan type + "/" + card id + "/" + token; the city
                        // comes before the state.
                        List<HospitalModel> lstHospitalModel = await this.restClient.GetAsync<List<HospitalModel>>(string.Concat(new string[]
                                                                                                                                   {
                                                                                                    AppConstants.FG_BaseURl,
                                                                                                    AppConstants.ClaimInvestigationHospital,
                                                                                                    this.objCityModelSelectedItem.CityId,
                                                                                                    "/",
                                                                                                    this.objStateModelSelectedItem.StateId,
                                                                                                    "/",
                                                                                                    hospitalNameSegment,
                                                                                                    "/null/",
                                                                                                    planType,
                                                                                                    "/",
                                                                                                    Settings.CardId,
                                                                                                    "/",
                                                                                                    Settings.AuthToken
                                                                                                                                   }), false);
                        // When there are no results, the previous list and count label stay on
                        // screen and only a toast is shown.
                        if (lstHospitalModel == null || lstHospitalModel.Count <= 0)
                        {
                            await Toast.Make("Sorry ! No record found in your search criteria.", ToastDuration.Short, 14).Show();
                        }
                        else
                        {
                            // Example: 3 hospitals give "Search Result(3)"; the search inputs then
                            // hide and the clear control shows.
                            this.SearchResult = "Search Result(" + lstHospitalModel.Count.ToString() + ")";
                            this.lstHospitalModel = lstHospitalModel;
                            base.RaisePropertyChanged("lstHospitalModel");
                            this.IsSearchByFieldIsValid = false;
                            base.RaisePropertyChanged("IsSearchByFieldIsValid");
                            this.IsSearchClearIsValid = true;
                            base.RaisePropertyChanged("IsSearchClearIsValid");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                // Request or parse failures end here with a toast; finally then clears IsBusy.
                await Toast.Make("Please try again.Something went to wrong.", ToastDuration.Short, 14).Show();
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Returns the page to search mode: the results go, the inputs show again and the clear
        /// control hides. State, city, name and the count label are kept, so the same search can be
        /// run again.
        /// </summary>
        public void OnSearchClearButtonCommandTapped()
        {
            this.lstHospitalModel = null;
            base.RaisePropertyChanged("lstHospitalModel");
            this.IsSearchByFieldIsValid = true;
            base.RaisePropertyChanged("IsSearchByFieldIsValid");
            this.IsSearchClearIsValid = false;
            base.RaisePropertyChanged("IsSearchClearIsValid");
        }
    }
}
