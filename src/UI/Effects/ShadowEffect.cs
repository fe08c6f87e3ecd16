/*
 * A routing effect looked up by the id given to base, carrying a shadow radius, colour and X/Y
 * offsets.
 */
using Xamarin.Forms;

namespace CALBEVIO.UI.Effects
{
	public class ShadowEffect : RoutingEffect
	{
		public ShadowEffect() : base("CALBEVIO.ButtonShadowEffect")
		{
		}

		public float Radius { get; set; }

		public Color Color { get; set; }

		public float DistanceX { get; set; }

		public float DistanceY { get; set; }
	}
}
