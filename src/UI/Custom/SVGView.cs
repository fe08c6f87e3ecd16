/*
 * Draws an SVG embedded in the assembly onto a SkiaSharp canvas that fills a borderless Frame,
 * optionally with a drop shadow. A change to any bindable property only invalidates the canvas,
 * and each paint then reloads the resource, fits it to the canvas and draws it, so nothing is
 * cached between paints.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SkiaSharp.Extended.Svg;

using Xamarin.Forms;

namespace CALBEVIO.UI.Custom
{
	[DesignTimeVisible(true)]
	public class SVGView : Frame
	{
		#region Private fields

		readonly SKCanvasView _canvasView = new SKCanvasView();
		#endregion
		#region Public properties

		public string ImageResource
		{
			get { return (string)GetValue(ImageResourceProperty); }
			set { SetValue(ImageResourceProperty, value); }
		}

		/// <summary>
		/// "dx,dy,sigmaX,sigmaY" of a drop shadow drawn in DropShadowColour; none when empty.
		/// </summary>
		public string DropShadowSettings
		{
			get { return (string)GetValue(DropShadowSettingsProperty); }
			set { SetValue(DropShadowSettingsProperty, value); }
		}

		public Color DropShadowColour
		{
			get { return (Color)GetValue(DropShadowColourProperty); }
			set { SetValue(DropShadowColourProperty, value); }
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Frame pads its content and draws a shadow by default; zeroing both lets the canvas fill
		/// the whole view.
		/// </summary>
		public SVGView()
		{
			Padding = new Thickness(0);
			HasShadow = false;
			_canvasView.PaintSurface += OnCanvasViewPaintSurface;
			Content = _canvasView;
		}
		#endregion
		#region Property changed handlers

		/// <summary>
		/// This one change callback serves all three properties and only asks for a repaint, so new
		/// values are read during the next paint.
		/// </summary>
		static void RedrawCanvas(BindableObject bindable, object oldvalue, object newvalue)
		{
			var svgView = bindable as SVGView;
			svgView?._canvasView.InvalidateSurface();
		}
		#endregion

		#region Private methods

		void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
		{
			var info = args.Info;
			var canvas = args.Surface.Canvas;
			canvas.Clear();

			var svg = new SKSvg();

			// ImageResource must be a full manifest resource name in this assembly.
			using (var stream = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(ImageResource))
			{
				// GetType() is the runtime type, so for a subclass the resource is sought in that
				// subclass's assembly; an unknown name gives a null stream.
				svg.Load(stream);
			}

			// Scaled to fit and centred, keeping the SVG's own aspect ratio.
			var scale = Math.Min(info.Width / svg.CanvasSize.Width, info.Height / svg.CanvasSize.Height);
			// With a 300x200 canvas and a 100x50 SVG, scale is min(3, 4) = 3, the drawing is
			// 300x150, and the translation is (0, 25).
			canvas.Translate((info.Width - scale * svg.CanvasSize.Width) / 2, (info.Height - scale * svg.CanvasSize.Height) / 2);
			canvas.Scale(scale);

			using (var paint = new SKPaint())
			{
				if (!string.IsNullOrEmpty(DropShadowSettings))
				{
					// The numbers are read with invariant culture, so "2,2,4,4" means dx 2, dy 2
					// and both sigmas 4; a value that is not a number makes float.Parse throw
					// during the paint.
					var shadow = DropShadowSettings.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
					paint.ImageFilter = SKImageFilter.CreateDropShadow(shadow[0], shadow[1], shadow[2], shadow[3], DropShadowColour.ToSKColor());
				}
				canvas.DrawPicture(svg.Picture, paint);
				// A fresh SKSvg is made on every paint, so its picture is disposed here once
				// drawn.
				svg.Picture.Dispose();
			}
		}
		#endregion

		#region Bindable properties
		public static readonly BindableProperty ImageResourceProperty =
		   BindableProperty.Create(nameof(ImageResource), typeof(string),
			   typeof(SVGView), default(string),
			   propertyChanged: RedrawCanvas);

		public static readonly BindableProperty DropShadowSettingsProperty =
		   BindableProperty.Create(nameof(DropShadowSettings), typeof(string),
			   typeof(SVGView), default(string),
			   propertyChanged: RedrawCanvas);

		public static readonly BindableProperty DropShadowColourProperty =
		   BindableProperty.Create(nameof(DropShadowColour), typeof(Color),
			   typeof(SVGView), Color.Black,
			   propertyChanged: RedrawCanvas);
		#endregion
	}
}
