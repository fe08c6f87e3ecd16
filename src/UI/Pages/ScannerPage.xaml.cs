/*
 * Runs a camera QR-code scanner page with a slide-out menu and a text entry for typed codes. The
 * constructor sets a ScannerViewModel as binding context, which fires OnBindingContextChanged to
 * hand the view model callbacks for opening the menu, stopping the camera, showing an error alert
 * and unfocusing the entry. Each OnAppearing asks for camera permission and builds a new
 * ZXingScannerView bound to the view model, and OnDisappearing stops it. A SkiaSharp canvas draws
 * the square viewfinder frame over the camera image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEVIO.ViewModels;
using Xamarin.Forms;
using SlideOverKit;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ZXing.Mobile;
using ZXing;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Xamarin.Essentials;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using ZXing.Net.Mobile.Forms;

namespace CALBEVIO.UI.Pages
{
	public partial class ScannerPage : MenuContainerPage
	{
		private ZXingScannerView ZXingScanner;

		public ScannerPage()
		{
			InitializeComponent();

			// Setting the context here runs OnBindingContextChanged, so the view model's callbacks
			// are wired before the page first appears.
			BindingContext = new ScannerViewModel();
			SlideMenu = new SlideMenuPage();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			(BindingContext as ScannerViewModel).OpenMenu = () =>
			{
				ShowMenu();
			};

			(BindingContext as ScannerViewModel).StopScanning = () =>
			{
				if (ZXingScanner != null)
				{
					ZXingScanner.IsScanning = false;
				}
			};

			(BindingContext as ScannerViewModel).ShowISBNError = () =>
			{
				DisplayAlert(AppResources.Dialog_Title, AppResources.Scanner_ISBNError, AppResources.Dialog_OK);
			};

			(BindingContext as ScannerViewModel).EntryUnfocus = () =>
			{
				ISBNEntry.Unfocus();
			};
		}

		protected async override void OnAppearing()
		{
			base.OnAppearing();

			// Uses the iOS safe-area insets for top and sides but zeroes the bottom, so the page
			// runs down to the screen's lower edge.
			if (On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea())
			{
				var padding = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
				padding.Bottom = 0;
				Padding = padding;
			}


			try
			{
				var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
				if (status != PermissionStatus.Granted)
				{
					if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
					{
						await DisplayAlert(AppResources.Scanner_Permissions_Dialog_Title, AppResources.Scanner_Permissions_Dialog_Text, AppResources.Dialog_OK);
					}

					// If the request result has no camera entry, status keeps the value from the
					// earlier check.
					var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
					if (results.ContainsKey(Permission.Camera))
					{
						status = results[Permission.Camera];
					}
				}


				if (status == PermissionStatus.Granted)
				{	
					// Both bindings resolve against the page's ScannerViewModel, and the Result
					// binding is two-way so the view model can also reset it.
					var zxingScanner = new ZXingScannerView();
					zxingScanner.SetBinding(ZXingScannerView.ResultProperty, new Binding("Result", BindingMode.TwoWay));
					zxingScanner.SetBinding(ZXingScannerView.ScanResultCommandProperty, new Binding("QRScanResultCommand"));

					// A page that appears again replaces its earlier camera view.
					if (ZXingScanner != null)
					{
						mainGrid.Children.Remove(ZXingScanner);
					}
					ZXingScanner = zxingScanner;
					// Index 0 places the camera first among the grid's children, so the entry and
					// the overlay canvas render on top of it.
					mainGrid.Children.Insert(0, zxingScanner);
					List<BarcodeFormat> supportedBarcodeFormats = new List<BarcodeFormat>
				{
					BarcodeFormat.QR_CODE
				};
					ZXingScanner.Options = new MobileBarcodeScanningOptions()
					{
						CameraResolutionSelector = HandleCameraResolutionSelectorDelegate,
						PossibleFormats = supportedBarcodeFormats,
						DelayBetweenAnalyzingFrames = 5,
						DelayBetweenContinuousScans = 5
					};

					ZXingScanner.IsScanning = true;
				}
				else if (status != PermissionStatus.Unknown)
				{
					await DisplayAlert(AppResources.Scanner_Permissions_Denied_Dialog_Title, AppResources.Scanner_Permissions_Denied_Dialog_Text, AppResources.Dialog_OK);
				}
			}
			catch (Exception ex)
			{
				var properties = new Dictionary<string, string> { { "Checking Camera Permission", "Failed" } };
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
			}
		}

		protected override void OnDisappearing()
		{

			if (ZXingScanner != null)
			{
				ZXingScanner.IsScanning = false;
			}
			base.OnDisappearing();
		}

		void Entry_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Fires only when the text reaches exactly 13 characters, the length of the sample
			// literal, so shorter or longer input never runs the command.
			if (e.NewTextValue.Length == "9781465485489".Length)
			{
				(BindingContext as ScannerViewModel).ISBNCommmand.Execute(e.NewTextValue);
			}
		}

		/// <summary>
		/// Picks the camera size whose aspect ratio is within 0.1 of the screen's, preferring the
		/// one whose height is nearest the screen's long side, and returns null when none match.
		/// </summary>
		private CameraResolution HandleCameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions)
		{
			CameraResolution selectedRes = null;

			var aspectTolerance = 0.1;

			var screenHeight = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ?
				DeviceDisplay.MainDisplayInfo.Height : DeviceDisplay.MainDisplayInfo.Width;

			var screenWidth = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ?
				    DeviceDisplay.MainDisplayInfo.Width : DeviceDisplay.MainDisplayInfo.Height;

			// Screen sides are taken in portrait terms, so 1080×1920 yields 1920/1080 ≈ 1.78 in
			// either orientation; camera sizes are compared as width/height, e.g. 1920×1080 ≈
			// 1.78.
			var targetRatio = screenHeight / screenWidth;

			var targetHeight = screenHeight;
			var minDiff = double.MaxValue;

			var matchingRatios = availableResolutions.Where(r => Math.Abs((double)r.Width / r.Height - targetRatio) < aspectTolerance);

			foreach (var r in matchingRatios)
			{
				// E.g. with a 1920 target, 1920×1080 (diff 840) beats 1280×720 (diff 1200); on a
				// tie the earlier entry is kept.
				if (Math.Abs(r.Height - targetHeight) < minDiff)
				{
					minDiff = Math.Abs(r.Height - targetHeight);
					selectedRes = r;
				}
			}

			return selectedRes;
		}

		private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
		{
			SKImageInfo info = args.Info;
			SKSurface surface = args.Surface;
			SKCanvas canvas = surface.Canvas;

			canvas.Clear();

			SKPaint borderPaint = new SKPaint
			{
				Style = SKPaintStyle.Stroke,
				Color = ColourPalette.ScannerOverlay.ToSKColor(),
				StrokeWidth = 10,
				StrokeCap = SKStrokeCap.Butt,
			};

			var aspectRatio = (double)info.Height / info.Width;

			float centerX = 0.5f * info.Width;
			float centerY = 0.5f * info.Height;
			float widthScale = 0.4f;
			float widthBorder = centerX - widthScale * centerX;
			float widthBorderEnd = centerX + widthScale * centerX;

			// Dividing by the aspect ratio makes the frame a square: on a 1000×2000 canvas both
			// sides run 300 to 700 horizontally and 800 to 1200 vertically, i.e. 400 wide and 400
			// tall.
			double heightBorder = centerY - (widthScale * centerY) / aspectRatio;
			double heightBorderEnd = centerY + (widthScale * centerY) / aspectRatio;

			var path = new SKPath();
			// Builds a diamond through the frame's edge midpoints, pushed 50 pixels outward.
			path.MoveTo(widthBorder - 50, 0.5f * info.Height);
			path.LineTo(0.5f * info.Width, (float)heightBorder - 50);
			path.LineTo(widthBorderEnd + 50, 0.5f * info.Height);
			path.LineTo(0.5f * info.Width, (float)heightBorderEnd + 50);
			path.LineTo(widthBorder - 50, 0.5f * info.Height);

			var rect = new SKRect(widthBorder, (float)heightBorder, widthBorderEnd, (float)heightBorderEnd);

			// Excluding the diamond hides the middle of each side of the rounded square, leaving
			// only its four corner brackets visible.
			canvas.ClipPath(path, SKClipOperation.Difference);
			canvas.DrawRoundRect(rect, 10, 10, borderPaint);
		}
	}
}
