/*
 * Shows a popup bound to a new SystemDowntimescheduledPopupPageViewModel and keeps the back button
 * from dismissing it.
 */
using JalsaVan.ViewModels;
using RGPopup.Maui.Enums;
using RGPopup.Maui.Services;

namespace JalsaVan.Views
{
    public partial class SystemDownTimeScheduledPopupPage : RGPopup.Maui.Pages.PopupPage
    {
        public SystemDownTimeScheduledPopupPage()
        {
            InitializeComponent();
            BindingContext = new SystemDowntimescheduledPopupPageViewModel();

        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the popup stays open.
            return true;
        }
    }
}
