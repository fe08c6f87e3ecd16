/*
 * Picks the first page at startup from a stored flag: the tracks page if it is set, otherwise the
 * scanner page. App Center analytics and crash reporting start in OnStart, and sleep and resume
 * are logged as events.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using CALBEVIO.UI.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALBEVIO
{
	public partial class App : Application
	{
        /// <summary>
        /// Created along with the app, even when the scanner page is shown first.
        /// </summary>
        public TracksPage TracksMainPage = new TracksPage();

		public App ()
		{
			InitializeComponent ();

            // Get returns the default false when the key was never stored, so a fresh install
            // opens the scanner page.
            if (Preferences.Get("ISBN_Validated", false))
            {
                MainPage = TracksMainPage;
            }
            else
            {
                MainPage = new ScannerPage();
            }

        }

		protected override void OnStart ()
        {
            AppCenter.Start("android=<ANDROID_APP_SECRET>;" +
                   "ios=<IOS_APP_SECRET>",
                   typeof(Analytics), typeof(Crashes));
        }

		protected override void OnSleep ()
		{
            Analytics.TrackEvent("App OnSleep");
		}

		protected override void OnResume ()
		{
            Analytics.TrackEvent("App OnResume");
        }
	}
}
