/*
 * Drives the tracks page and the media player popup after an unlock. Open clicks a numbered track
 * button and takes the single popup, Shown reads a label from it, and Press taps an SVG button and
 * then either waits for the expected change or pumps past the animation. The tests cover the 97
 * buttons and their colour bands, stepping between neighbours clamped to 1 and 97, play, pause,
 * seek and close, and how elapsed time is shown.
 */
using System.Linq;
using CALBEVIO.UI;
using CALBEVIO.UI.Custom;
using CALBEVIO.UI.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace CALBEVIO.Tests
{
    public class PlayerTests : AppTest
    {
        /// <summary>
        /// The play-pause button shows PlayIcon while stopped and PauseIcon while playing; the
        /// tests read its ImageResource to tell the state.
        /// </summary>
        const string PlayIcon = "CALBEVIO.UI.Images.play_button.svg";
        const string PauseIcon = "CALBEVIO.UI.Images.pause_button.svg";

        MediaPlayerPage Open(string track)
        {
            Find<Button>(Phone.Page, b => b.Text == track).SendClicked();
            return (MediaPlayerPage)PopupNavigation.Instance.PopupStack.Single();
        }

        static string Shown(MediaPlayerPage player, string name)
        {
            // The track number is taken as the first Label in the popup; every other value is
            // found by its name.
            return name == "Number" ? All(player).OfType<Label>().First().Text : player.FindByName<Label>(name).Text;
        }

        /// <summary>
        /// Taps a button, whose command runs once its animation ends, and waits for the change
        /// expected; with none expected, for longer than the animation.
        /// </summary>
        void Press(MediaPlayerPage player, string button, System.Func<bool> until = null)
        {
            Tap(player.FindByName<SVGButton>(button));
            if (until == null)
            {
                // Used where a press should change nothing, as skipping back from track 1; the
                // assertion that follows checks the state stayed.
                Phone.Pump(400);
            }
            else
            {
                Assert.True(Phone.WaitUntil(until));
            }
        }

        [Fact]
        public void TracksPageShowsNinetySevenNumberedButtonsInTheirBandColours()
        {
            UnlockByTyping();
            var buttons = All(Phone.Page).OfType<Button>().ToList();
            // Buttons must appear in order, with texts 1 to 97.
            Assert.Equal(Enumerable.Range(1, 97).Select(n => n.ToString()), buttons.Select(b => b.Text));

            var bandEdges = new[]
            {
                (1, ColourPalette.ButtonDarkPink), (3, ColourPalette.ButtonDarkPink), (4, ColourPalette.ButtonGreen),
                (8, ColourPalette.ButtonGreen), (9, ColourPalette.ButtonPink), (29, ColourPalette.ButtonPink),
                (30, ColourPalette.ButtonLightGreen), (42, ColourPalette.ButtonLightGreen), (43, ColourPalette.ButtonLightBlue),
                (64, ColourPalette.ButtonLightBlue), (65, ColourPalette.ButtonYellow), (73, ColourPalette.ButtonYellow),
                (74, ColourPalette.ButtonPurple), (94, ColourPalette.ButtonPurple), (95, ColourPalette.ButtonOrange),
                (97, ColourPalette.ButtonOrange),
            };
            // Only the first and last track of each band are checked, e.g. 3 is dark pink and 4
            // green, which pins each edge.
            foreach (var (track, colour) in bandEdges)
            {
                Assert.Equal(colour, buttons[track - 1].BorderColor);
            }
        }

        [Fact]
        public void PlayerShowsTheTrackAndStepsToItsNeighboursWithinOneTo97()
        {
            UnlockByTyping();
            var player = Open("1");
            Assert.Equal(("1", "00:03"), (Shown(player, "Number"), Shown(player, "Duration")));
            // Track 1 has no predecessor, so skipping back leaves it shown.
            Press(player, "SkipBackButton");
            Assert.Equal("1", Shown(player, "Number"));
            Press(player, "SkipForwardButton", () => Shown(player, "Number") == "2");
            Assert.Equal("00:04", Shown(player, "Duration"));
            Press(player, "CloseButton", () => PopupNavigation.Instance.PopupStack.Count == 0);

            player = Open("97");
            // Likewise 97 has no successor.
            Press(player, "SkipForwardButton");
            Assert.Equal("97", Shown(player, "Number"));
            Press(player, "SkipBackButton", () => Shown(player, "Number") == "96");
            Assert.Equal("00:02", Shown(player, "Duration"));
        }

        [Fact]
        public void PlayerPlaysPausesSeeksPlaysToTheEndAndCloses()
        {
            UnlockByTyping();
            var player = Open("4");
            var playPause = player.FindByName<SVGButton>("PlayPauseButton");
            var slider = player.FindByName<Slider>("Slider");

            Press(player, "PlayPauseButton", () => playPause.ImageResource == PauseIcon);
            Assert.True(Phone.WaitUntil(() => Shown(player, "Elapsed") == "00:01"));
            Press(player, "PlayPauseButton", () => playPause.ImageResource == PlayIcon);
            Phone.Pump(50);
            // The slider value read 50 ms after pausing must not move in the next 300 ms, which
            // shows the timer stopped.
            var pausedAt = slider.Value;
            Phone.Pump(300);
            Assert.Equal(pausedAt, slider.Value);

            Press(player, "PlayPauseButton", () => playPause.ImageResource == PauseIcon);
            ((ISliderController)slider).SendDragStarted();
            // Starting a drag pauses playback, and completing it resumes from the dragged value,
            // which must then grow past 150.
            Assert.Equal(PlayIcon, playPause.ImageResource);
            slider.Value = 150;
            ((ISliderController)slider).SendDragCompleted();
            Assert.Equal(PauseIcon, playPause.ImageResource);
            Assert.True(Phone.WaitUntil(() => slider.Value > 150));
            // From 150 the track plays to its end within 1.5 s and the icon returns to play.
            Assert.True(Phone.WaitUntil(() => playPause.ImageResource == PlayIcon, 1500));

            Press(player, "PlayPauseButton", () => playPause.ImageResource == PauseIcon);
            Press(player, "CloseButton", () => PopupNavigation.Instance.PopupStack.Count == 0);
            Phone.Pump(50);
            // Closing while playing must stop the slider too, checked the same way as the pause.
            var closedAt = slider.Value;
            Phone.Pump(300);
            Assert.Equal(closedAt, slider.Value);
        }

        [Fact]
        public void ElapsedTimeRoundsToTheNearestSecond()
        {
            UnlockByTyping();
            var player = Open("1");
            var slider = player.FindByName<Slider>("Slider");
            slider.Value = 149;
            // The boundary lies between 149 and 150: 149 shows 00:01 and 150 shows 00:02.
            Assert.Equal("00:01", Shown(player, "Elapsed"));
            slider.Value = 150;
            Assert.Equal("00:02", Shown(player, "Elapsed"));
        }
    }
}
