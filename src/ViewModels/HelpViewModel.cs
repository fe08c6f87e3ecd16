/*
 * Backs a help popup whose section is chosen by the HelpType given at construction. The Show flags
 * expose that choice to bindings. The commands either open a configured link in the browser and
 * log it, or pop the popup.
 */
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CALBEVIO.ViewModels
{
    public class HelpViewModel : BaseViewModel
    {
        public enum HelpType
        {
            HowToUnlock,
            HowToUse,
            OurShop,
            About,
            Credits
        }

        public string AppVersion {
            get
            {
                // Combines version and build, so version 1.2 with build 15 reads "1.2 (15)".
                return $"{VersionTracking.CurrentVersion} ({VersionTracking.CurrentBuild})";
            }
        }

        /// <summary>
        /// The only constructor always replaces this initial value.
        /// </summary>
        private readonly HelpType _helpType = HelpType.HowToUse;

        public HelpViewModel(HelpType helpType)
        {
            _helpType = helpType;
        }

        /// <summary>
        /// Each get creates a new Command, and the analytics event is sent only after the browser
        /// call finishes.
        /// </summary>
        public ICommand OpenLinkCommand => new Command(async () => {
             await Browser.OpenAsync(Configuration.DKUrl, BrowserLaunchMode.SystemPreferred);
             Analytics.TrackEvent("OpenLinkCommand", new Dictionary<string, string> { { "DKUrl" , Configuration.DKUrl } });
        });

        public Command CloseHelpCommand => new Command(async () => {
             await PopupNavigation.Instance.PopAsync();
        });

        public Command OpenE49Command => new Command(async () => {
          await Browser.OpenAsync(Configuration.e49Url, BrowserLaunchMode.SystemPreferred);
          Analytics.TrackEvent("OpenE49Command", new Dictionary<string, string> { { "e49Url", Configuration.e49Url } });
        });



        public bool ShowHowToUnlock => _helpType == HelpType.HowToUnlock;

        public bool ShowHowToUse => _helpType == HelpType.HowToUse;

        public bool ShowAbout => _helpType == HelpType.About;

        public bool ShowCredits => _helpType == HelpType.Credits;
    }
}
