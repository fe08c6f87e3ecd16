/*
 * Covers unlocking on the scanner page: by typing an ISBN, by sending it with the return command,
 * or by handing QR pictures to the stub scanner's ProcessFrame. It also covers camera refusal, the
 * book link, the overlay drawing and the camera resolution selector. WaitForScanner waits until
 * the first child of mainGrid is a ZXingScannerView, as the view may not be there when the page
 * first shows. Success shows as the page becoming TracksPage and ISBN_Validated=True in the
 * preferences file, which survives Restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALBEVIO.UI;
using CALBEVIO.UI.Custom;
using CALBEVIO.UI.Pages;
using CALBEVIO.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;
using Xunit;

namespace CALBEVIO.Tests
{
    public class UnlockTests : AppTest
    {
        ZXingScannerView WaitForScanner()
        {
            var grid = Phone.Page.FindByName<Grid>("mainGrid");
            Assert.True(Phone.WaitUntil(() => grid.Children[0] is ZXingScannerView));
            return (ZXingScannerView)grid.Children[0];
        }

        static SKBitmap QrPicture(string text)
        {
            // Encodes the text into a 240 by 240 bit matrix and paints each module black or white,
            // giving ProcessFrame a clean picture of that size.
            var matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, 240, 240);
            var picture = new SKBitmap(matrix.Width, matrix.Height);
            for (var x = 0; x < matrix.Width; x++)
            {
                for (var y = 0; y < matrix.Height; y++)
                {
                    picture.SetPixel(x, y, matrix[x, y] ? SKColors.Black : SKColors.White);
                }
            }
            return picture;
        }

        [Fact]
        public void TypedIsbnUnlocksAndALaterStartOpensOnTracks()
        {
            var viewModel = (ScannerViewModel)Phone.Page.BindingContext;
            var scanner = WaitForScanner();
            Type(Phone.Page.FindByName<Entry>("ISBNEntry"), ValidIsbn);
            // Right after the last digit, and before the page changes, the view model is busy and
            // the camera has stopped scanning.
            Assert.True(viewModel.IsBusy);
            Assert.False(scanner.IsScanning);
            Assert.True(Phone.WaitUntil(() => Phone.Page is TracksPage));
            Assert.Contains("ISBN_Validated=True", File.ReadAllText(PreferencesFile));

            Restart();
            Assert.IsType<TracksPage>(Phone.Page);
        }

        [Fact]
        public void WrongIsbnAlertsAndStays()
        {
            var entry = Phone.Page.FindByName<Entry>("ISBNEntry");
            Type(entry, "9780000000000");
            Phone.Pump(400);
            // The alert is logged as title, a colon and the message.
            Assert.Equal($"{AppResources.Dialog_Title}: {AppResources.Scanner_ISBNError}", Assert.Single(Phone.Alerts));

            entry.Text = "";
            Type(entry, "97802");
            // Five digits sent with Completed also alert, and no preferences file is written at
            // all.
            entry.SendCompleted();
            Phone.Pump(400);
            Assert.Equal(2, Phone.Alerts.Count);
            Assert.IsType<ScannerPage>(Phone.Page);
            Assert.False(File.Exists(PreferencesFile));
        }

        [Fact]
        public void IsbnWithHyphensUnlocks()
        {
            var entry = Phone.Page.FindByName<Entry>("ISBNEntry");
            // The hyphenated number is passed straight to the return command, and it unlocks all
            // the same.
            entry.ReturnCommand.Execute("978-1-4654-8548-9");
            Assert.True(Phone.WaitUntil(() => Phone.Page is TracksPage));
        }

        [Fact]
        public void ValidQrCodeUnlocksAndAnotherDoesNot()
        {
            Assert.True(WaitForScanner().IsScanning);
            // Leaving the page and coming back leaves one camera view, the new one, scanning.
            Phone.Page.SendDisappearing();
            Phone.Page.SendAppearing();
            Assert.True(Phone.WaitUntil(() => WaitForScanner().IsScanning));
            var scanner = Assert.Single(All(Phone.Page).OfType<ZXingScannerView>());
            // The scanner is set to look for QR codes only.
            Assert.Equal(new[] { BarcodeFormat.QR_CODE }, scanner.Options.PossibleFormats);

            scanner.ProcessFrame(QrPicture("https://www.example.com/other"));
            Phone.Pump(500);
            // A QR code with other text leaves the page as it was.
            Assert.IsType<ScannerPage>(Phone.Page);

            scanner.ProcessFrame(QrPicture(Configuration.ValidQRCode));
            Assert.True(Phone.WaitUntil(() => Phone.Page is TracksPage));
            // After the valid code the camera stops scanning.
            Assert.False(scanner.IsScanning);
        }

        [Fact]
        public void RefusedCameraAlertsAndAddsNoScanner()
        {
            // The variable is set before Restart so that the new start sees the camera refused;
            // the finally block clears it because tests share one process.
            Environment.SetEnvironmentVariable("PERMISSIONS_REFUSED", "Camera");
            try
            {
                Restart();
                Phone.Pump(300);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PERMISSIONS_REFUSED", null);
            }
            Assert.Equal($"{AppResources.Scanner_Permissions_Denied_Dialog_Title}: {AppResources.Scanner_Permissions_Denied_Dialog_Text}", Assert.Single(Phone.Alerts));
            Assert.DoesNotContain(All(Phone.Page), e => e is ZXingScannerView);
        }

        [Fact]
        public void DontHaveTheBookOpensTheBookLink()
        {
            Find<ExtendedButton>(Phone.Page, b => b.Text == AppResources.Scanner_DontHaveBook).SendClicked();
            Phone.Pump(100);
            Assert.Equal(Configuration.GetBookUrl, Browser.Opened.Last());
        }

        [Fact]
        public void OverlayDrawsCornerBracketsOnly()
        {
            Phone.Pump(100);
            var image = Phone.Page.FindByName<SKCanvasView>("canvasView").Snapshot;
            using (var bitmap = SKBitmap.FromImage(image))
            {
                // The square frame is 0.4 of the width across, centred; its top edge is stroked
                // only near the corners.
                int left = (int)(0.3 * bitmap.Width), top = (int)(bitmap.Height / 2 - 0.2 * bitmap.Width);
                // For a width of 1000, left is 300; 12 px in along the top edge lies on a bracket,
                // in the overlay colour.
                Assert.Equal(ColourPalette.ScannerOverlay.ToSKColor(), bitmap.GetPixel(left + 12, top));
                Assert.Equal(0, bitmap.GetPixel(bitmap.Width / 2, top).Alpha);
                // The middle of the top edge and the centre of the frame stay transparent, so the
                // overlay draws only the brackets.
                Assert.Equal(0, bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2).Alpha);
            }
        }

        [Fact]
        public void CameraResolutionIsTheClosestInHeightWithinTheAspectTolerance()
        {
            // The selector is the one the app set in the scanner's options.
            var select = WaitForScanner().Options.CameraResolutionSelector;
            CameraResolution Resolution(int width, int height) => new CameraResolution { Width = width, Height = height };

            // The display is 1080 x 2160, a ratio of 2.0 whose long side is 2160.
            var chosen = select(new List<CameraResolution> { Resolution(1920, 1080), Resolution(1440, 720), Resolution(2100, 1080), Resolution(2400, 1080) });
            // 2100 x 1080 (about 1.94) is chosen over 1440 x 720 (exactly 2.0), so height decides
            // among those that qualify; 1920 x 1080 (about 1.78) and 2400 x 1080 (about 2.22) are
            // passed over despite the same height.
            Assert.Equal((2100, 1080), (chosen.Width, chosen.Height));
            // With ratios of about 1.78 and 1.33, neither qualifies, and the selector returns null
            // rather than a fallback.
            Assert.Null(select(new List<CameraResolution> { Resolution(1920, 1080), Resolution(640, 480) }));
        }
    }
}
