/*
 * Plain data holder pairing a track number string with a border colour.
 */
using Xamarin.Forms;

namespace CALBEVIO.Models
{
	public class Track
	{
		public string TrackNumber { get; set; }

		public Color BorderColour { get; set; }

		public Track()
		{
		}
	}
}
