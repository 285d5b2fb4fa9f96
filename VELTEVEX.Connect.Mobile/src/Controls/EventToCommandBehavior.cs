/*
 * Bridges a view event to an ICommand through reflection. On attach, the behaviour looks up the
 * event by name, builds a delegate of that event's own handler type bound to OnEvent, and
 * subscribes it. On detach, it removes that same delegate. EventName is read only once, in
 * OnAttachedTo, so it must be set before the behaviour is attached; changing it later has no
 * effect.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace VELTEVEX.Connect.Mobile.Controls {
	/// <summary>
	/// Runs Command when the attached view raises the event named by EventName. The command gets
	/// CommandParameter, or the event's args when no parameter is set.
	/// </summary>
	public class EventToCommandBehavior : BehaviorBase<View> {
		public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

		Delegate _handler;
		EventInfo _eventInfo;

		public string EventName {
			get { return (string)GetValue(EventNameProperty); }
			set { SetValue(EventNameProperty, value); }
		}

		public ICommand Command {
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public object CommandParameter {
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		protected override void OnAttachedTo(View bindable) {
			base.OnAttachedTo(bindable);
			// GetRuntimeEvent also finds public events inherited from a base class of the view; an
			// unknown name stops the attach with an ArgumentException.
			_eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
			if (_eventInfo == null)
				throw new ArgumentException(string.Format("EventToCommandBehavior: {0} has no event named {1}", bindable.GetType().Name, EventName));
			var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
			// CreateDelegate converts OnEvent to the event's exact handler type, e.g.
			// EventHandler<TextChangedEventArgs>. This works because a reference-type parameter
			// declared as EventArgs accepts any derived args.
			_handler = method.CreateDelegate(_eventInfo.EventHandlerType, this);
			_eventInfo.AddEventHandler(bindable, _handler);
		}

		protected override void OnDetachingFrom(View bindable) {
			// The stored delegate must be the one removed, since a newly created delegate would
			// not match the subscription.
			_eventInfo?.RemoveEventHandler(bindable, _handler);
			_handler = null;
			base.OnDetachingFrom(bindable);
		}

		void OnEvent(object sender, EventArgs eventArgs) {
			var parameter = CommandParameter ?? eventArgs;
			// CanExecute is checked with the same parameter that Execute then receives.
			if (Command != null && Command.CanExecute(parameter))
				Command.Execute(parameter);
		}
	}
}
