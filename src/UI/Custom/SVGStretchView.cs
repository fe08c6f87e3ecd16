/*
 * Draws an embedded SVG resource stretched to fill the frame while its edges stay unscaled. The
 * SVG is rendered to a bitmap at its own canvas size, and that bitmap is drawn as a nine-patch
 * onto the view's canvas. Changing ImageResource invalidates the canvas, and each repaint loads
 * the resource again.
 */
using System.ComponentModel;
using System.Reflection;
using System.IO;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SkiaSharp.Extended.Svg;

using Xamarin.Forms;

namespace CALBEVIO.UI.Custom
{
	[DesignTimeVisible(true)]
	public class SVGStretchView : Frame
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
		#endregion

		#region Constructors

		public SVGStretchView()
		{
			// Zero padding and no shadow let the canvas fill the frame right to its edges.
			Padding = new Thickness(0);
			HasShadow = false;
			_canvasView.PaintSurface += OnCanvasViewPaintSurface;
			Content = _canvasView;
		}
		#endregion
		#region Property changed handlers

		/// <summary>
		/// This static callback runs when ImageResource changes and asks the canvas to repaint.
		/// </summary>
		static void RedrawCanvas(BindableObject bindable, object oldvalue, object newvalue)
		{
			var svgView = bindable as SVGStretchView;
			svgView?._canvasView.InvalidateSurface();
		}
		#endregion

		#region Private methods

		void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
		{
			var info = args.Info;
			var surface = args.Surface;
			var canvas = surface.Canvas;
			canvas.Clear();

			var svg = new SKSvg();

			// ImageResource must exactly match a manifest resource name in the assembly that
			// defines this type.
			using (var stream = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(ImageResource))
			{
				svg.Load(stream);
				using (var bitmap = new SKBitmap((int)svg.CanvasSize.Width, (int)svg.CanvasSize.Height, false))
				using (var renderCanvas = new SKCanvas(bitmap))
				{
					renderCanvas.Clear();
					renderCanvas.DrawPicture(svg.Picture);
					svg.Picture.Dispose();

					// A fixed 200-pixel border is kept on each side, and only the inner rectangle
					// stretches. For a 1000x800 SVG the stretchable centre runs from (200,200) to
					// (800,600).
					var center = new SKRectI(200, 200, (int)svg.CanvasSize.Width - 200, (int)svg.CanvasSize.Height - 200);

					canvas.DrawBitmapNinePatch(bitmap, center, info.Rect);
				}
			}
		}
		#endregion

		#region Bindable properties
		public static readonly BindableProperty ImageResourceProperty =
		   BindableProperty.Create(nameof(ImageResource), typeof(string),
			   typeof(SVGView), default(string),
			   propertyChanged: RedrawCanvas);
		#endregion
	}
}
