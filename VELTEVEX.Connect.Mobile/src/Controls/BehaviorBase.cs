/*
 * Base for Xamarin.Forms behaviors that stores the view it is attached to and copies that view's
 * binding context onto the behavior, so bindings on the behavior resolve against the view's data.
 */
using System;
using Xamarin.Forms;

namespace VELTEVEX.Connect.Mobile.Controls {
	public class BehaviorBase<T> : Behavior<T> where T : View {
		public T AssociatedObject { get; private set; }

		protected override void OnAttachedTo(T bindable) {
			base.OnAttachedTo(bindable);
			AssociatedObject = bindable;

			// The context is copied here because an existing context was set before the handler
			// was attached.
			if (bindable.BindingContext != null)
				BindingContext = bindable.BindingContext;

			bindable.BindingContextChanged += OnBindingContextChanged;
		}

		protected override void OnDetachingFrom(T bindable) {
			base.OnDetachingFrom(bindable);
			bindable.BindingContextChanged -= OnBindingContextChanged;
			AssociatedObject = null;
		}

		void OnBindingContextChanged(object sender, EventArgs e) {
			OnBindingContextChanged();
		}

		protected override void OnBindingContextChanged() {
			base.OnBindingContextChanged();
			BindingContext = AssociatedObject.BindingContext;
		}
	}
}
