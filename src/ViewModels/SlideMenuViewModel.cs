/*
 * Backs the slide-out menu: it opens help popups or the shop page, opens social media links in the
 * system browser and clears the stored ISBN unlock. Each command logs an App Center event, and the
 * view must set CloseMenu before any command runs.
 */
using System;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using CALBEVIO.UI.Pages;
using CALBEVIO.Models;

namespace CALBEVIO.ViewModels
{
    public class SlideMenuViewModel: BaseViewModel
    {
        public Action CloseMenu { get; set; }

        public Command OpenHelpCommand => new Command<HelpViewModel.HelpType>(async(helpType) =>
        {
            Analytics.TrackEvent("OpenHelpCommand", new Dictionary<string, string>
            {
                { nameof(HelpViewModel.HelpType), helpType.ToString() }
            });

            // For the shop help type, the menu closes before the browser opens. Every other type
            // pushes a HelpPage popup first and closes the menu only after the push completes.
            if (helpType == HelpViewModel.HelpType.OurShop)
            {
                CloseMenu();
                await Browser.OpenAsync(Configuration.DKOurShopUrl, BrowserLaunchMode.SystemPreferred);
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new HelpPage(helpType), true);
                CloseMenu();
            }
        });

        public enum MenuSocialMediaType
        {
            Facebook,
            Twitter,
            Instagram,
            YouTube,
            Pinterest
        }

        public Command OpenSocialMediaLinkCommand => new Command<MenuSocialMediaType>(async(socialMediaType) =>
        {
            // The menu closes before the event is logged and before any browser opens.
            CloseMenu();
            Analytics.TrackEvent("OpenSocialMediaLinkCommand", new Dictionary<string, string>
            {
                { nameof(socialMediaType), socialMediaType.ToString() }
            });

            // Each enum value maps to one Configuration URL. A value outside the five cases opens
            // nothing, but the menu has already closed.
            switch (socialMediaType)
            {
                case MenuSocialMediaType.Facebook:
                    await Browser.OpenAsync(Configuration.DKFacebookUrl, BrowserLaunchMode.SystemPreferred);
                    break;

                case MenuSocialMediaType.Twitter:
                    await Browser.OpenAsync(Configuration.DKTwitterUrl, BrowserLaunchMode.SystemPreferred);
                    break;

                case MenuSocialMediaType.Instagram:
                    await Browser.OpenAsync(Configuration.DKInstagramUrl, BrowserLaunchMode.SystemPreferred);
                    break;

                case MenuSocialMediaType.YouTube:
                    await Browser.OpenAsync(Configuration.DKYouTubeUrl, BrowserLaunchMode.SystemPreferred);
                    break;

                case MenuSocialMediaType.Pinterest:
                    await Browser.OpenAsync(Configuration.DKPinterestUrl, BrowserLaunchMode.SystemPreferred);
                    break;
            }
        });

        public Command ResetISBNCommand => new Command(() =>
        {
            Analytics.TrackEvent("ResetISBNCommand", new Dictionary<string, string>
            {
                { "ISBN_Validated", "false" }
            });
            // Clears the flag that ScannerViewModel sets to true on unlock. The current main page
            // isn't changed here, and the stored value reads false until the next valid QR code or
            // ISBN.
            Preferences.Set("ISBN_Validated", false);    
        });
    }
}
