// Stand-in for the SkiaSharp.Extended.Svg package, which is not served: loads an SVG into a
// picture by handing on to Svg.Skia.
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        readonly global::Svg.Skia.SKSvg _svg = new global::Svg.Skia.SKSvg();

        public SKPicture Picture { get; private set; }

        public SKSize CanvasSize { get; private set; }

        public SKPicture Load(Stream stream)
        {
            Picture = _svg.Load(stream);
            CanvasSize = Picture.CullRect.Size;
            return Picture;
        }
    }
}
