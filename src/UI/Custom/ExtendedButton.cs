/*
 * Adds a bindable horizontal text alignment setting to a Button. The property only stores the
 * value, and nothing shown here applies it to the button's text.
 */
using Xamarin.Forms;

namespace CALBEVIO.UI.Custom
{
	public class ExtendedButton : Button
	{
		#region Public properties
		public TextAlignment HorizontalTextAlignment
		{
			get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
			set { SetValue(HorizontalTextAlignmentProperty, value); }
		}
		#endregion

		#region Constructors

		public ExtendedButton()
		{
		}
		#endregion

		#region Property changed handlers
		#endregion

		#region Bindable properties
		/// <summary>
		/// This is registered with a default of Start, so a button that never sets the property
		/// reports Start. The wrapper property reads and writes through this key.
		/// </summary>
		public static readonly BindableProperty HorizontalTextAlignmentProperty =
		   BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment),
			   typeof(ExtendedButton), TextAlignment.Start);
		#endregion
	}
}
