/*
 * Supplies the app's fixed colours as static Color values parsed from hex strings, grouped for
 * track buttons, text, the media player and the scanner. Each property has an expression body, so
 * every read parses a new Color from its hex string instead of returning a stored one.
 */
using Xamarin.Forms;

namespace CALBEVIO.UI
{
    public static class ColourPalette
    {
        #region Buttons
        /// <summary>
        /// TracksViewModel.GetButtonBorderColour uses the eight button colours as track border
        /// colours, one colour for each range of track numbers.
        /// </summary>
        public static Color ButtonDarkPink => Color.FromHex("#BE7CB2");
        public static Color ButtonGreen => Color.FromHex("#4BB372");
        public static Color ButtonPink => Color.FromHex("#EB6796");
        public static Color ButtonLightGreen => Color.FromHex("#C1D350");
        public static Color ButtonLightBlue => Color.FromHex("#71C6D7");
        public static Color ButtonYellow => Color.FromHex("#FED444");
        public static Color ButtonPurple => Color.FromHex("#A4A1CC");
        public static Color ButtonOrange => Color.FromHex("#E3A74A");
        #endregion

        #region Text
        public static Color TextGrey => Color.FromHex("#6E6E6E");
        public static Color TextBlue => Color.FromHex("#0580BA");
        public static Color HeaderFooterText => Color.FromHex("#303880");
        public static Color WebLinkText => Color.FromHex("#4A90E2");
        #endregion

        #region MediaPlayer
        public static Color MediaPlayerLightBlue => Color.FromHex("#0AB4D0");
        public static Color MediaPlayerMiddleBorder => Color.FromHex("#F5F5F5");
        public static Color MediaPlayerInnerFill => Color.FromHex("#EDEDED");
        #endregion

        #region Scanner
        public static Color ScannerFrameGrey => Color.FromHex("#979797");
        public static Color ScannerOverlay => Color.FromHex("#f5dc81");
        #endregion
    }
}
