/*
 * Hosts a slide-over menu and hands the bound view model an action that opens it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SlideOverKit;
using CALBEVIO.ViewModels;
using CALBEVIO.Models;
using CALBEVIO.UI.Custom;

namespace CALBEVIO.UI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TracksPage : SlideOverKit.MenuContainerPage
    {
        public TracksPage()
        {
            InitializeComponent();
            // Sets the menu panel that ShowMenu slides into view.
            this.SlideMenu = new SlideMenuPage();
        }
        /// <summary>
        /// Expects the binding context to be a TracksViewModel, so the view model can trigger
        /// ShowMenu itself.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            (BindingContext as TracksViewModel).OpenMenu = () => ShowMenu();
        }
    }
}
