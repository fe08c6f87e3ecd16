/*
 * Drives the slide-out menu through the AppTest harness on a fresh device. OpenMenu taps the menu
 * button on the current MenuContainerPage and waits until the menu shows. Item finds an entry by
 * its command parameter, among the SVG icons or among the ExtendedButtons, and Choose activates it
 * and waits for the menu to close. The tests check that entries open help popups or links recorded
 * in Browser.Opened, and that quick taps on the Follow Us label clear the unlock kept in the
 * preferences file.
 */
using System.IO;
using System.Linq;
using CALBEVIO.UI.Custom;
using CALBEVIO.UI.Pages;
using CALBEVIO.ViewModels;
using Rg.Plugins.Popup.Services;
using SlideOverKit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace CALBEVIO.Tests
{
    public class MenuTests : AppTest
    {
        SlideMenuPage OpenMenu()
        {
            var page = (MenuContainerPage)Phone.Page;
            Tap(page.FindByName<SVGButton>("MenuButton"));
            Assert.True(Phone.WaitUntil(() => page.SlideMenu.IsShown));
            return (SlideMenuPage)page.SlideMenu;
        }

        /// <summary>
        /// Single throws on zero or several matches, so each parameter must appear exactly once
        /// among the icons (as an SVGButton's CommandParameter or a tap recognizer's) and once
        /// among the text buttons.
        /// </summary>
        static View Item(SlideMenuPage menu, object parameter, bool icon)
        {
            return icon
                ? (View)All(menu).OfType<SVGView>().Single(v => Equals((v as SVGButton)?.CommandParameter, parameter)
                    || v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(r => Equals(r.CommandParameter, parameter)))
                : All(menu).OfType<ExtendedButton>().Single(b => Equals(b.CommandParameter, parameter));
        }

        void Choose(SlideMenuPage menu, object parameter, bool icon)
        {
            var item = Item(menu, parameter, icon);
            // Text buttons are clicked; icons have their tap recognizers fired instead, since an
            // SVGView is not a Button.
            if (item is Button button)
            {
                button.SendClicked();
            }
            else
            {
                Tap(item);
            }
            // Every choice must close the menu, or the wait fails the test.
            Assert.True(Phone.WaitUntil(() => !menu.IsShown));
        }

        /// <summary>
        /// The taps are sent back to back with no pumping between them, so they all fall in the
        /// same instant; the 100 ms pump afterwards lets the app react to the run.
        /// </summary>
        void TapFollowUs(SlideMenuPage menu, int times)
        {
            for (var tap = 0; tap < times; tap++)
            {
                Tap(menu.FindByName<Label>("FollowUsLabel"));
            }
            Phone.Pump(100);
        }

        [Fact]
        public void MenuOpensFromBothPagesAndAnItemClosesIt()
        {
            // A second tap while the button is still shrunk leaves it at its own scale afterwards.
            var button = Phone.Page.FindByName<SVGButton>("MenuButton");
            Tap(button);
            Phone.Pump(100);
            Tap(button);
            Phone.Pump(500);
            Assert.Equal(0.7, button.Scale, 3);
            // The taps above opened the menu, so choosing Pinterest both tests an icon and closes
            // it again.
            Choose((SlideMenuPage)((MenuContainerPage)Phone.Page).SlideMenu, SlideMenuViewModel.MenuSocialMediaType.Pinterest, icon: true);

            // The menu is opened once from the scanner page and, after unlocking, once from the
            // tracks page.
            Choose(OpenMenu(), SlideMenuViewModel.MenuSocialMediaType.Facebook, icon: true);
            UnlockByTyping();
            Choose(OpenMenu(), SlideMenuViewModel.MenuSocialMediaType.Twitter, icon: true);
        }

        [Fact]
        public void HelpPopupsShowOnlyTheirSectionWithWorkingLinksAndClose()
        {
            var titles = new[]
            {
                (HelpViewModel.HelpType.HowToUnlock, AppResources.Help_HowToUnlock_Title),
                (HelpViewModel.HelpType.HowToUse, AppResources.Help_HowToUse_Title),
                (HelpViewModel.HelpType.About, AppResources.Help_About_Title),
                (HelpViewModel.HelpType.Credits, AppResources.Help_Credits_Title),
            };
            foreach (var (helpType, title) in titles)
            {
                foreach (var icon in new[] { true, false })
                {
                    // Each help type is reached twice, once by its icon and once by its text
                    // button.
                    Choose(OpenMenu(), helpType, icon);
                    var help = (HelpPage)PopupNavigation.Instance.PopupStack.Single();
                    var texts = Texts(help).ToList();
                    // Of the four titles, only this popup's own may appear in its texts.
                    Assert.Equal(new[] { title }, titles.Select(t => t.Item2).Where(texts.Contains));
                    // The version text shows on the About popup and on no other.
                    Assert.Equal(helpType == HelpViewModel.HelpType.About, texts.Contains("1.0.0 (0)"));

                    var header = All(help).OfType<Label>().First();
                    // The second span of the first label is the tappable link in every help
                    // header.
                    header.FormattedText.Spans[1].GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(header);
                    Phone.Pump(100);
                    Assert.Equal(Configuration.DKUrl, Browser.Opened.Last());
                    if (helpType == HelpViewModel.HelpType.Credits)
                    {
                        // Only the Credits popup has a tappable StackLayout, and it opens a second
                        // address.
                        Tap(All(help).OfType<StackLayout>().Single(s => s.GestureRecognizers.Any()));
                        Phone.Pump(100);
                        Assert.Equal(Configuration.e49Url, Browser.Opened.Last());
                    }

                    // The one tappable BoxView closes the popup, leaving the stack empty for the
                    // next round.
                    Tap(All(help).OfType<BoxView>().Single(b => b.GestureRecognizers.Any()));
                    Phone.Pump(100);
                    Assert.Empty(PopupNavigation.Instance.PopupStack);
                }
            }
        }

        [Fact]
        public void OurShopClosesTheMenuAndOpensTheShopInsteadOfAPopup()
        {
            foreach (var icon in new[] { true, false })
            {
                var opened = Browser.Opened.Count;
                Choose(OpenMenu(), HelpViewModel.HelpType.OurShop, icon);
                // Exactly one address is opened per choice, and no popup is pushed.
                Assert.Equal(opened + 1, Browser.Opened.Count);
                Assert.Equal(Configuration.DKOurShopUrl, Browser.Opened.Last());
                Assert.Empty(PopupNavigation.Instance.PopupStack);
            }
        }

        [Fact]
        public void SocialLinksOpenTheirPages()
        {
            var pages = new[]
            {
                (SlideMenuViewModel.MenuSocialMediaType.Facebook, Configuration.DKFacebookUrl),
                (SlideMenuViewModel.MenuSocialMediaType.Twitter, Configuration.DKTwitterUrl),
                (SlideMenuViewModel.MenuSocialMediaType.Instagram, Configuration.DKInstagramUrl),
                (SlideMenuViewModel.MenuSocialMediaType.YouTube, Configuration.DKYouTubeUrl),
                (SlideMenuViewModel.MenuSocialMediaType.Pinterest, Configuration.DKPinterestUrl),
            };
            foreach (var (socialMedia, url) in pages)
            {
                Choose(OpenMenu(), socialMedia, icon: true);
                Assert.Equal(url, Browser.Opened.Last());
            }
        }

        [Fact]
        public void SixQuickTapsOnFollowUsResetTheUnlock()
        {
            UnlockByTyping();
            TapFollowUs(OpenMenu(), 6);
            // Six taps in one instant give exactly one alert.
            Assert.Equal("CALBEVIO: Reset ISBN check", Assert.Single(Phone.Alerts));

            Restart();
            // A new start opens on the scanner again, so the reset reached the preferences file.
            Assert.IsType<ScannerPage>(Phone.Page);
        }

        [Fact]
        public void FiveTapsOrSixOverMoreThanASecondDoNotReset()
        {
            UnlockByTyping();
            var menu = OpenMenu();
            // Taps come in runs of 5, 3 and 3 with 1.1 s between runs: eleven taps in all, but
            // never six within one second.
            TapFollowUs(menu, 5);
            Phone.Pump(1100);
            TapFollowUs(menu, 3);
            Phone.Pump(1100);
            TapFollowUs(menu, 3);
            Assert.Empty(Phone.Alerts);
            // The unlock flag stays in the preferences file, so nothing was reset.
            Assert.Contains("ISBN_Validated=True", File.ReadAllText(PreferencesFile));
        }
    }
}
