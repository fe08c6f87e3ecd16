/*
 * Shows a full-screen menu that slides in from right to left over a half-transparent black
 * backdrop, backed by a SlideMenuViewModel. Six quick taps on the follow-us label run the view
 * model's ISBN reset command and show a confirmation alert. The view model gets a callback that
 * hides the menu without animation.
 */
using System;

using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SlideOverKit;

using CALBEVIO.UI.Custom;

using CALBEVIO.ViewModels;

namespace CALBEVIO.UI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideMenuPage : SlideMenuView
    {
        /// <summary>
        /// Millisecond time of the first tap in the current series; later taps are measured from
        /// it, not from each other.
        /// </summary>
        private long lastPress;
        private int NumberOfTaps;
        private const int NumberOfTapsRequired = 6;
        private const long ToleranceInMs = 1000;
        public SlideMenuPage()
        {
            InitializeComponent();

            BindingContext = new SlideMenuViewModel();

            IsFullScreen = true;
            WidthRequest = 250;

            MenuOrientations = MenuOrientation.RightToLeft;

            BackgroundColor = Color.Transparent;
            BackgroundViewColor = Color.FromHex("#80000000");

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                // For example, taps at 0, 150 … 750 ms reach six; a tap at 1200 ms starts a new
                // series.
                long thisPressTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
                if (thisPressTime - lastPress > ToleranceInMs)
                {
                    lastPress = thisPressTime;
                    NumberOfTaps = 1;
                }
                else
                {
                    NumberOfTaps++;
                    // Equality fires once per series, so a seventh quick tap does not repeat the
                    // reset.
                    if (NumberOfTaps == NumberOfTapsRequired)
                    {
                        (BindingContext as SlideMenuViewModel).ResetISBNCommand.Execute(this);
                        await Application.Current.MainPage.DisplayAlert("CALBEVIO", "Reset ISBN check", "Ok");
                    }
                }
            };
            
            FollowUsLabel.GestureRecognizers.Add(tapGestureRecognizer);
        }


        /// <summary>
        /// The constructor's view model assignment triggers this, giving CloseMenu its hide action.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            (BindingContext as SlideMenuViewModel).CloseMenu = () =>
            {
                this.HideWithoutAnimations();
            };
        }
    }
}
