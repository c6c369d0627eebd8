/*
 * Gives derived view models bindable state flags, navigation helpers over the Prism navigation
 * service, and network-connectivity tracking. Connectivity is kept in two flags.
 * IsInternetConnected follows the platform Connectivity event live, while IsConnected is copied
 * from it on each OnNavigatedTo and on each change. IsNotConnected derives from IsConnected. Only
 * the parameterless constructor subscribes to the event and takes an initial reading, and Destroy
 * removes that subscription. The parameterless constructor leaves NavigationService, restClient
 * and dialogService unset, so a subclass using it must assign them itself.
 */
using JalsaVan.Constants;
using JalsaVan.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace JalsaVan.ViewModels
{
    public class ViewModelBase : Prism.Mvvm.BindableBase, Prism.Navigation.INavigationAware, Prism.Navigation.IDestructible
    {
        #region var
        /// <summary>
        /// Set only by the four-argument constructor.
        /// </summary>
        protected IEventAggregator ea;
        protected IRestClient restClient;
        protected IPageDialogService dialogService;

        string busyMessage = "";

        /// <summary>
        /// Used by NavigateTo, GoToPreviousPage and both Navigate overloads; it must be assigned
        /// before any of them runs.
        /// </summary>
        protected INavigationService NavigationService { get; set; }

        public DelegateCommand<string> NavigateCommand
        {
            get;
            set;
        }

        bool isEnabled = true;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }

        bool isVisible = true;
        public bool IsVisible
        {
            get { return isVisible; }
            set { SetProperty(ref isVisible, value); }
        }

        bool showError = false;
        public bool ShowError
        {
            get { return showError; }
            set { SetProperty(ref showError, value); }
        }

        string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        bool updating = false;
        public bool Updating
        {
            get { return updating; }
            set { SetProperty(ref updating, value); }
        }

        bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        bool isBusy;
        /// <summary>
        /// Derived view models set this true while a request or navigation is in progress and reset
        /// it when it ends.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        bool isModal = false;
        public bool IsModal
        {
            get { return isModal; }
            set { SetProperty(ref isModal, value); }
        }

        /// <summary>
        /// Busy message to be displayed when background task running
        /// </summary>
        public string BusyMessage
        {
            get { return busyMessage; }
            set { SetProperty(ref busyMessage, value); }
        }

        string message;

        /// <summary>
        /// Message Property, when set displays an alert or message on the page.
        /// </summary>
        public string Message
        {
            get { return message; }
            set { SetProperty(ref message, value); }
        }

        public List<Task> TaskList = new List<Task>();

        #endregion

        #region public methods

        public ViewModelBase()
        {
            // NavigateCommand takes a page name from the binding and awaits NavigateTo with no
            // parameters.
            NavigateCommand = new DelegateCommand<string>(async (page) => await NavigateTo(page));
            // The static Connectivity event holds a reference to this instance until Destroy
            // unsubscribes it.
            Connectivity.ConnectivityChanged += OnConnectivityChanged;

            // Takes an initial reading so IsInternetConnected is correct before the first change
            // event.
            CheckConnectivity();   
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one neither subscribes to connectivity
        /// changes nor reads the current state, so IsInternetConnected stays false until
        /// CheckConnectivity is called.
        /// </summary>
        public ViewModelBase(INavigationService navigationService, IEventAggregator eventAggregator, IRestClient client, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            ea = eventAggregator;

            NavigateCommand = new DelegateCommand<string>(async (page) => await NavigateTo(page));

            restClient = client;

            dialogService = pageDialogService;
        }

        public virtual async Task NavigateTo(string pageName, NavigationParameters param = null)
        {
            await NavigationService.NavigateAsync(pageName, param);
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            #region Internet Connection

            // Copies the live flag into IsConnected each time the page is shown; IsNotConnected
            // has no setter, so its change is raised by hand.
            IsConnected = IsInternetConnected;
            RaisePropertyChanged(nameof(IsNotConnected));

            #endregion
        }

        public virtual void OnNavigatingTo(NavigationParameters parameters)
        {
            RaisePropertyChanged(nameof(IsNotConnected));
        }

        protected virtual void ApplyLocaleStrings()
        {

        }

        /// <summary>
        /// Any exception from GoBackAsync is caught and dropped, so the returned task always
        /// completes successfully.
        /// </summary>
        public async Task GoToPreviousPage(NavigationParameters parameters = null, bool? useModalNavigation = default(bool?), bool animated = true)
        {
            try
            {  
                await NavigationService.GoBackAsync(parameters);
            }
            catch (Exception ex)
            {
            }

           
        }
        public async Task Navigate(Uri uri, NavigationParameters parameters = null, bool? useModalNavigation = default(bool?), bool animated = true)
        {
            try
            {
                await NavigationService.NavigateAsync(uri, parameters);
            }
            catch (Exception ex)
            {
            }
        }

        public async Task Navigate(string name, NavigationParameters parameters = null, bool? useModalNavigation = default(bool?), bool animated = true)
        {
            try
            {
                await NavigationService.NavigateAsync(name, parameters);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Called from OnConnectivityChanged with the new reading; overrides should call the base
        /// to keep IsConnected and IsNotConnected in step.
        /// </summary>
        public virtual void ConnectivityChanged(bool connected)
        {
            IsConnected = connected;
            RaisePropertyChanged(nameof(IsNotConnected));
        }

        /// <summary>
        /// Notify to update the bound values on the UI
        /// </summary>
        /// <param name="propertyName"></param>
        public void NotifyPropertyChange(string propertyName ="")
        {
            // Empty or whitespace-only names are ignored, e.g. "  " trims to length 0 and raises
            // nothing.
            if(propertyName != "" && propertyName.Trim().Length > 0)
            {
                RaisePropertyChanged(propertyName);
            }
        }

        public virtual void Destroy()
        {
            // Must run when the page is destroyed, otherwise the event keeps calling
            // OnConnectivityChanged on this instance.
            Connectivity.ConnectivityChanged -= OnConnectivityChanged;
        }
        #endregion

        #region "CheckNetworkConnection"
        private bool _isInternetConnected;

        public bool IsInternetConnected
        {
            get => _isInternetConnected;
            set
            {
                // Raises change notification only when the value actually changes.
                if (_isInternetConnected != value)
                {
                    _isInternetConnected = value;
                    RaisePropertyChanged(nameof(IsInternetConnected));
                }
            }
        }

        public bool CheckConnectivity()
        {
            var networkAccess = Connectivity.NetworkAccess;
            // Only full Internet access counts; ConstrainedInternet, Local, None and Unknown all
            // set the flag to false.
            if (networkAccess == NetworkAccess.Internet)
            {
                IsInternetConnected = true;
                Console.WriteLine("Internet is available.");
            }
            else
            {
                IsInternetConnected = false;
                Console.WriteLine("No internet connection.");
            }
            return IsInternetConnected;
        }
        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Handle connectivity changes
            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                IsInternetConnected = true;
                Console.WriteLine("Internet is now available.");
            }
            else
            {
                IsInternetConnected = false;
                Console.WriteLine("Internet connection lost.");
            }
            // Forwarded after IsInternetConnected is updated, so IsConnected and any override see
            // the new state.
            ConnectivityChanged(IsInternetConnected);
        }

        #endregion

        /// <summary>
        /// Starts true, so IsNotConnected is false until the first OnNavigatedTo or connectivity
        /// change.
        /// </summary>
        bool isConnected = true;
        public bool IsConnected
        {
            get { return isConnected; }
            set { SetProperty(ref isConnected, value); }
        }

        /// <summary>
        /// Computed from IsConnected with no backing field, so it notifies only where
        /// RaisePropertyChanged(nameof(IsNotConnected)) is called explicitly.
        /// </summary>
        public bool IsNotConnected { get { return !IsConnected; } }
    }
}
