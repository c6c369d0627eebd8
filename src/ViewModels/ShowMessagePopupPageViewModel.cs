/*
 * Backs a message popup page with an empty view model. It adds no members or behaviour of its own,
 * so anything the popup binds to comes from ViewModelBase.
 */
using JalsaVan.CommonUtilit;
using JalsaVan.Constants;
using JalsaVan.Helpers;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using JalsaVan.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RGPopup.Maui.Services;
using Command = Prism.Commands.DelegateCommand;

namespace JalsaVan.ViewModels
{
    public class ShowMessagePopupPageViewModel : ViewModelBase
    {
    

        public ShowMessagePopupPageViewModel()
        {

        }

    }
}
