/*
 * Handles the two buttons of the app-update popup through one command whose parameter selects the
 * action. Value 1 just closes the popup; value 2 opens the app's store page for the running
 * platform and then closes the popup.
 */
using CommunityToolkit.Maui.Core;
using JalsaVan.Constants;
using Prism.Commands;
using RGPopup.Maui.Services;
using System;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
namespace JalsaVan.ViewModels
{
    public class UpdateAppVersionPopupPageViewModel : ViewModelBase
    {
        public DelegateCommand<object> TappGestureCommand { get; set; }

        #region "Default and Parameterized Constructor"

        /// <summary>
        /// Constructor
        /// </summary>
        public UpdateAppVersionPopupPageViewModel()
        {
            TappGestureCommand = new DelegateCommand<object>((ob) => OnTappGestureCommand(ob));
        }
        #endregion

        #region "Methods"

        /// <summary>
        /// OnTappGesture Command
        /// </summary>
        /// <param name="ob"></param>
        private void OnTappGestureCommand(object ob)
        {
            // The parameter is read through ToString, so it must be integer text such as "1" or
            // "2"; any other number matches no case and does nothing.
            switch (Int32.Parse(ob.ToString()))
            {
                case 1:
                
                    PopupNavigation.Instance.PopAsync(true);

                    break;

                case 2:
                    // On platforms other than Android and iOS no store page opens, but the popup
                    // still closes.
                    if (DeviceInfo.Platform ==DevicePlatform.Android)
                        Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=com.example.healthapp&hl=en_IN"));
                    else if(DeviceInfo.Platform == DevicePlatform.iOS)
                        Launcher.OpenAsync(new Uri("https://apps.apple.com/us/app/example-health/id0000000000"));

                    PopupNavigation.Instance.PopAsync(true);
                    break;
            }
        }
        #endregion
    }
}
