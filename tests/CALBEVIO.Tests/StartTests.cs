/*
 * Checks what a new device shows at start and that every page and popup draws its Skia canvases.
 * The first test reads the console output captured by AppTest for the analytics start and for the
 * sleep and resume events. The second walks through the scanner page, the tracks page, the slide
 * menu, four help popups and the player, and asserts that each visible SKCanvasView has a snapshot
 * after a 100 ms pump.
 */
using System.Linq;
using CALBEVIO.UI.Custom;
using CALBEVIO.UI.Pages;
using CALBEVIO.ViewModels;
using Rg.Plugins.Popup.Services;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace CALBEVIO.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void NewDeviceOpensOnScannerPageAndTracksItsLifeCycle()
        {
            Assert.IsType<ScannerPage>(Phone.Page);
            var texts = Texts(Phone.Page).ToList();
            Assert.Contains(AppResources.Scanner_Header, texts);
            Assert.Contains(AppResources.Scanner_ISBN_Prompt, texts);
            Assert.Contains("AppCenter.Start(", Output.ToString());

            // Stopping the phone sends the app to sleep, and SendResume brings it back, so both
            // lifecycle events get logged.
            Phone.Stop();
            Phone.App.SendResume();
            Assert.Contains("Analytics.TrackEvent: App OnSleep", Output.ToString());
            Assert.Contains("Analytics.TrackEvent: App OnResume", Output.ToString());
        }

        [Fact]
        public void EveryPageAndPopupPaintsItsCanvases()
        {
            void AssertPainted(Element shown)
            {
                Phone.Pump(100);
                var canvases = All(shown).OfType<SKCanvasView>().Where(c => IsShown(c)).ToList();
                Assert.NotEmpty(canvases);
                Assert.All(canvases, c => Assert.NotNull(c.Snapshot));
            }

            AssertPainted(Phone.Page);
            UnlockByTyping();
            var tracks = (TracksPage)Phone.Page;
            AssertPainted(tracks);

            // The command runs directly rather than through a tap, so the menu shows at once with
            // no animation to wait for.
            tracks.FindByName<SVGButton>("MenuButton").Command.Execute(null);
            Assert.True(tracks.SlideMenu.IsShown);
            AssertPainted(tracks.SlideMenu);

            var openHelp = ((SlideMenuViewModel)tracks.SlideMenu.BindingContext).OpenHelpCommand;
            foreach (var helpType in new[] { HelpViewModel.HelpType.HowToUnlock, HelpViewModel.HelpType.HowToUse, HelpViewModel.HelpType.About, HelpViewModel.HelpType.Credits })
            {
                openHelp.Execute(helpType);
                AssertPainted(PopupNavigation.Instance.PopupStack.Single());
                // Each popup is popped before the next opens, so Single sees only the new one.
                PopupNavigation.Instance.PopAsync();
            }

            Find<Button>(tracks, b => b.Text == "1").SendClicked();
            AssertPainted(PopupNavigation.Instance.PopupStack.Single());
        }

        static bool IsShown(Element element)
        {
            // An element counts as shown when it and each ancestor are visible; non-visual
            // elements count as visible, and the recursion ends at a null parent.
            return element == null || ((element as VisualElement)?.IsVisible ?? true) && IsShown(element.Parent);
        }
    }
}
