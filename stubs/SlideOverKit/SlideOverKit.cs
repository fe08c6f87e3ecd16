// Stand-in for the SlideOverKit package, which is not served. It keeps the menu's settings and
// whether it shows; with no renderer here to slide it in, the host lays a shown menu out over the
// page.
using Xamarin.Forms;

namespace SlideOverKit
{
    public enum MenuOrientation
    {
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop
    }

    public class MenuContainerPage : ContentPage
    {
        public SlideMenuView SlideMenu { get; set; }

        public void ShowMenu()
        {
            SlideMenu.IsShown = true;
        }
    }

    public class SlideMenuView : ContentView
    {
        public static readonly BindableProperty IsShownProperty =
            BindableProperty.Create(nameof(IsShown), typeof(bool), typeof(SlideMenuView), false);

        public bool IsShown
        {
            get { return (bool)GetValue(IsShownProperty); }
            internal set { SetValue(IsShownProperty, value); }
        }

        public bool IsFullScreen { get; set; }

        public MenuOrientation MenuOrientations { get; set; }

        public Color BackgroundViewColor { get; set; }

        public void HideWithoutAnimations()
        {
            IsShown = false;
        }
    }
}
