/*
 * Stores the navigation, REST and dialog services passed to its constructor in the base view
 * model's members; the class adds no commands, properties or behaviour of its own.
 */
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Microsoft.Maui.Controls;

namespace JalsaVan.ViewModels
{
    public class WellnessPageViewModel : ViewModelBase
    {
        public WellnessPageViewModel(INavigationService navigationService, IRestClient restclient, IPageDialogService pageDialogService)
        {
            NavigationService = navigationService;
            restClient = restclient;
            dialogService = pageDialogService;
        }
    }

}
