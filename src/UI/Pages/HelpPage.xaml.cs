/*
 * A popup page built from its XAML and bound to a HelpViewModel for the given help type.
 */
using Rg.Plugins.Popup.Pages;
using CALBEVIO.ViewModels;

namespace CALBEVIO.UI.Pages
{
    public partial class HelpPage : PopupPage
    {
        public HelpPage(HelpViewModel.HelpType helpType)
        {
            InitializeComponent();
            BindingContext = new HelpViewModel(helpType);
        }
    }
}
