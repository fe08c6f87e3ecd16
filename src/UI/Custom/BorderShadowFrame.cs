/*
 * Subclasses Frame without adding any members, so it behaves just like Frame.
 */
using Xamarin.Forms;

namespace CALBEVIO.UI.Custom
{
	public class BorderShadowFrame : Frame
	{
		public BorderShadowFrame()
		{
		}
	}
}
