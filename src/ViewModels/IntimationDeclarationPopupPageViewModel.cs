/*
 * Handles taps on a declaration popup and parses the tap parameter as a number: 1 closes every
 * open popup, and 2 sets Utils.IsVisited, opens ClaimVarificationPage, then closes the popups.
 */
using JalsaVan.CommonUtilit;
using Prism.Commands;
using Prism.Navigation;
using RGPopup.Maui.Services;
using System;
using System.Linq;

namespace JalsaVan.ViewModels
{
    public class IntimationDeclarationPopupPageViewModel : ViewModelBase
    {
        public DelegateCommand<object> TappGestureCommand { get; set; }

        public IntimationDeclarationPopupPageViewModel(INavigationService navigationService)
        {
            this.NavigationService = navigationService;
            this.TappGestureCommand = new DelegateCommand<object>((object ob) => this.OnTappGestureCommand(ob));
        }

        private async void OnTappGestureCommand(object ob)
        {
            try
            {
                // A null or non-numeric parameter throws here and is swallowed by the catch;
                // numbers other than 1 or 2 do nothing.
                int num = int.Parse(ob.ToString());
                switch (num)
                {
                    case 1:
                        {
                            if (!PopupNavigation.Instance.PopupStack.Any())
                            {
                                break;
                            }
                            await PopupNavigation.Instance.PopAllAsync(true);
                            break;
                        }
                    case 2:
                        {
                            Utils.IsVisited = true;
                            // The page is pushed first and the popups are removed afterwards, so
                            // the popup stays open if navigation throws.
                            await this.NavigationService.NavigateAsync("ClaimVarificationPage");
                            if (PopupNavigation.Instance.PopupStack.Any())
                            {
                                await PopupNavigation.Instance.PopAllAsync(true);
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }
    }
}
