namespace Cannoli.Controls
{
	using System.Windows;
	using System.Windows.Data;
	using Microsoft.Expression.Interactivity.Core;

	/// <summary>
	/// This data trigger fires whenever the current value of its Binding changes. It also fires whether
	/// or not conditions are met when an element is first loaded.
	/// </summary>
	public class DataTriggerOnLoad : Microsoft.Expression.Interactivity.Core.DataTrigger
	{
		#region Protected Methods

		protected override void OnAttached()
		{
			base.OnAttached();

			var item = this.AssociatedObject as FrameworkElement;
			if (item != null)
			{
				item.Loaded += ItemOnLoaded;
			}
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			var item = this.AssociatedObject as FrameworkElement;
			if (item != null)
			{
				item.Loaded -= ItemOnLoaded;
			}
		}

		#endregion // Protected Methods

		#region Private Methods

		/// <summary>
		/// Runs on every Loaded, and WPF can raise Loaded again when the element re-enters the
		/// tree.
		/// </summary>
		private void ItemOnLoaded(object i_Sender, RoutedEventArgs i_RoutedEventArgs)
		{
			var expression = BindingOperations.GetBindingExpression(this, PropertyChangedTrigger.BindingProperty);

			// A fresh object never equals the previous value, so this forces a change.
			// SetCurrentValue leaves the binding in place, so UpdateTarget can then restore the
			// bound value.
			this.SetCurrentValue(PropertyChangedTrigger.BindingProperty, new object());

			if (expression != null)
			{
				expression.UpdateTarget();
			}
		}

		#endregion // Private Methods
	}
}
