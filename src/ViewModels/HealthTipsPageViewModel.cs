/*
 * Holds only the injected navigation, rest and dialog services for this page; it loads no data and
 * exposes no commands.
 */
using JalsaVan.Interfaces;
using JalsaVan.Views;
using Prism.Navigation;
using Prism.Services;

namespace JalsaVan.ViewModels
{
    public class HealthTipsPageViewModel : ViewModelBase
    {
        public HealthTipsPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
        }
    }
}
