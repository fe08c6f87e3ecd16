/*
 * Unlocks the track list either by scanning a QR code or by typing an ISBN, and logs each attempt
 * to App Center Analytics. A match on either path runs OpenTracksPage, which records the unlock in
 * Preferences and replaces the application's main page with the tracks page. The view supplies the
 * Action properties, and they must be set before the commands run, since invoking an unassigned
 * Action throws.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Essentials;
using ZXing;
using CALBEVIO.Models;
using System;

namespace CALBEVIO.ViewModels
{
    public class ScannerViewModel: BaseViewModel
    {
        #region Properties
        /// <summary>
        /// The scanner view sets this before QRScanResultCommand executes, and the command reads
        /// its Text.
        /// </summary>
        public Result Result { get; set; }
        public Action StopScanning { get; set; }
        public Action ShowISBNError { get; set; }
        public Action OpenMenu { get; set; }
        public Action EntryUnfocus { get; set; }
        #endregion

        #region Commands
        public Command OpenMenuCommand => new Command(() => OpenMenu());
        public Command QRScanResultCommand => new Command(() =>
        {
            // The check and the page change run on the main thread. A code that doesn't match is
            // ignored and no error is shown.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (ValidQRCode(Result.Text))
                {
                    Analytics.TrackEvent("QRScanResultCommand", new Dictionary<string, string>
                    {
                        { "Result.Text", Result.Text }
                    });

                    await OpenTracksPage();
                }
            });
        });

        async Task OpenTracksPage()
        {
            IsBusy = true;
            StopScanning();
            // Scanning stops and IsBusy is raised before a 300 ms pause. Only after the pause is
            // ISBN_Validated stored and the main page replaced.
            await Task.Delay(300);
            Preferences.Set("ISBN_Validated", true);
            Application.Current.MainPage = (Application.Current as App).TracksMainPage;
        }

        public Command ISBNCommmand => new Command<string>(async isbn =>
        {
            Analytics.TrackEvent("Enter ISBNCommmand", new Dictionary<string, string>
            {
                { nameof(isbn), isbn }
            });

            if (ValidISBN(isbn))
            {
                EntryUnfocus();
                Analytics.TrackEvent("ValidISBN", new Dictionary<string, string>
                {
                    { nameof(isbn), isbn }
                });

                await OpenTracksPage();
            }
            else
            {
                Analytics.TrackEvent("InvalidISBN", new Dictionary<string, string>
                {
                    { nameof(isbn), isbn }
                });

                ShowISBNError();
            }
        });

        bool ValidQRCode(string qrCode)
        {
            return qrCode == Configuration.ValidQRCode;
        }
        bool ValidISBN(string isbn)
        {
            // Hyphens are removed before comparing with the two accepted numbers, so hyphenated
            // and plain forms both match. Spaces are not removed, and a null entry compares
            // unequal and fails.
            return isbn?.Replace("-", "") == "9780241385609" ||
                isbn?.Replace("-", "") == "9781465485489";
        }

        public Command GetBookCommand => new Command(async () =>
        {
            Analytics.TrackEvent("DontHaveBookCommand", new Dictionary<string, string>
            {
                { "Configuration.GetBookUrl", Configuration.GetBookUrl }
            });
            await Browser.OpenAsync(Configuration.GetBookUrl, BrowserLaunchMode.SystemPreferred);
        
        });

        bool _IsBusy;
        public bool IsBusy
        {
            get
            {
                return _IsBusy;
            }
            set
            {
                _IsBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        #endregion
    }


}
