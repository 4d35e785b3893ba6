/*
 * A templated WPF control with no behaviour of its own; its look comes from the default style
 * keyed to its type.
 */
namespace Cannoli.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	public class CannoliBusyIndicator : Control
	{
		static CannoliBusyIndicator()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CannoliBusyIndicator), new FrameworkPropertyMetadata(typeof(CannoliBusyIndicator)));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
		}
	}
}
