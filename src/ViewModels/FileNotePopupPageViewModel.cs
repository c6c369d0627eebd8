/*
 * Popup view model that only stores the injected navigation, REST and dialog services on the base
 * class and has no state or commands of its own.
 */
using JalsaVan.Interfaces;
using Prism.Navigation;
using Prism.Services;

namespace JalsaVan.ViewModels
{
    public class FileNotePopupPageViewModel : ViewModelBase
    {
        public FileNotePopupPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
        }
    }
}
