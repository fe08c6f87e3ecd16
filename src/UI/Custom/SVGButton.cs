/*
 * Makes an SVG view behave as a button. The constructor attaches a tap recognizer whose command
 * shrinks the view, waits briefly, restores its scale and then runs the bindable Command with
 * CommandParameter. The scale at the first tap is cached, so every later rebound returns to that
 * value.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CALBEVIO.UI.Custom
{
	[DesignTimeVisible(true)]
	public class SVGButton : SVGView
	{
		#region Constants
		/// <summary>
		/// This amount is taken off the current scale on each tap. For example, a scale of 1.0
		/// shrinks to 0.8 before it springs back.
		/// </summary>
		private const double ScaleReductionValue = 0.2;
		#endregion
		#region Private fields

		double? _originalScale;
		#endregion
		#region Public properties

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		/// <summary>
		/// A new Command is built on each read. Initialize reads it once, so the recognizer keeps
		/// that single instance.
		/// </summary>
		private ICommand TransitionCommand
		{
			get
			{
				return new Command(async () =>
				{
					// Captured at the first tap, before any shrinking, so the rebound restores the
					// button's own scale even when a tap comes during the animation.
					var originalScale = _originalScale ?? (_originalScale = Scale).Value;

					// Setting the anchors near the centre keeps the shrink and rebound roughly
					// centred on the view.
					AnchorX = 0.48;
					AnchorY = 0.48;

					await this.ScaleTo(Scale - ScaleReductionValue, 50, Easing.SpringIn);

					await Task.Delay(100);

					await this.ScaleTo(originalScale, 50, Easing.SpringOut);

					// The bound Command runs only after the animation has finished, and it is
					// skipped when none is set.
					if (Command != null)
					{
						Command.Execute(CommandParameter);
					}
				});
			}
		}
		#endregion

		#region Constructors

		public SVGButton()
		{
			Initialize();
		}
		#endregion

		#region Public methods

		public void Initialize()
		{
			var gestureRecognizer = new TapGestureRecognizer
			{
				Command = TransitionCommand
			};
			GestureRecognizers.Add(gestureRecognizer);
		}
		#endregion

		#region Property changed handlers
		#endregion

		#region Bindable properties
		public static readonly BindableProperty CommandProperty =
		   BindableProperty.Create(nameof(Command), typeof(ICommand),
			   typeof(SVGView), default(ICommand));

		public static readonly BindableProperty CommandParameterProperty =
			BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SVGView), default(object));
		#endregion
	}
}
