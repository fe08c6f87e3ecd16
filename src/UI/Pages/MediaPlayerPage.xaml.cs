/*
 * Popup page that binds itself to a new media player view model and makes its top grid row taller
 * in proportion to how tall the screen is relative to its width.
 */
using Rg.Plugins.Popup.Pages;
using SlideOverKit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALBEVIO.UI.Pages
{
    public partial class MediaPlayerPage : PopupPage
    {
        private double _idealScaleFactor = 0.167;
        
        public MediaPlayerPage()
        {
            InitializeComponent();
            ViewModel = new ViewModels.MediaPlayerViewModel();
            BindingContext = ViewModel;

            if (Device.RuntimePlatform == Device.iOS)
            {
                var aspectFactor = (DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Width);
                // Only on iOS, a ratio below 1.776 raises the divisor, giving a smaller header
                // weight.
                if (aspectFactor < 1.776)
                {
                    _idealScaleFactor = 0.22;
                }
            }
            
            // For example, ratio 2.0 divided by 0.167 gives about 11.98, a star weight relative to
            // the other rows.
            var playerBoxHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Width / _idealScaleFactor;
            TopHeaderRow.Height = new GridLength(playerBoxHeight,GridUnitType.Star);
        }

        public ViewModels.MediaPlayerViewModel ViewModel { get; }
    }
}
