// Stand-ins for PropertyChangedTrigger and DataTrigger of the Blend SDK
// (Microsoft.Expression.Interactions), which no package registry serves here. They hold only what
// Cannoli.Controls uses, so the real assembly can take their place.
namespace Microsoft.Expression.Interactivity.Core
{
	using System;
	using System.Windows;

	/// <summary>
	/// Fires whenever the value of its Binding property changes. Handle Fired to act on it.
	/// </summary>
	public class PropertyChangedTrigger : DependencyObject
	{
		public static readonly DependencyProperty BindingProperty = DependencyProperty.Register("Binding", typeof(object), typeof(PropertyChangedTrigger), new PropertyMetadata(OnBindingChanged));

		public object Binding
		{
			get { return this.GetValue(BindingProperty); }
			set { this.SetValue(BindingProperty, value); }
		}

		public event EventHandler Fired;

		protected DependencyObject AssociatedObject { get; private set; }

		public void Attach(DependencyObject i_AssociatedObject)
		{
			this.AssociatedObject = i_AssociatedObject;
			this.OnAttached();
		}

		public void Detach()
		{
			this.OnDetaching();
			this.AssociatedObject = null;
		}

		protected virtual void OnAttached()
		{
		}

		protected virtual void OnDetaching()
		{
		}

		/// <summary>
		/// Whether a change to the given bound value fires. Every change does here.
		/// </summary>
		protected virtual bool ShouldFire(object i_Value)
		{
			return true;
		}

		private static void OnBindingChanged(DependencyObject i_Sender, DependencyPropertyChangedEventArgs i_Args)
		{
			var trigger = (PropertyChangedTrigger)i_Sender;
			if (trigger.ShouldFire(i_Args.NewValue) && trigger.Fired != null)
			{
				trigger.Fired(trigger, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Fires only when the bound value changes to one that equals Value.
	/// </summary>
	public class DataTrigger : PropertyChangedTrigger
	{
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(DataTrigger));

		public object Value
		{
			get { return this.GetValue(ValueProperty); }
			set { this.SetValue(ValueProperty, value); }
		}

		protected override bool ShouldFire(object i_Value)
		{
			return object.Equals(i_Value, this.Value);
		}
	}
}
