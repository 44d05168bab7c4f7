// Stands in for Xamarin.CommunityToolkit.Behaviors.EventToCommandBehavior (package not served):
// runs Command when the attached view raises the event named EventName.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
	public class EventToCommandBehavior : Behavior<VisualElement>
	{
		public static readonly BindableProperty EventNameProperty =
			BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

		public static readonly BindableProperty CommandParameterProperty =
			BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

		VisualElement view;
		EventInfo eventInfo;
		Delegate handler;

		public string EventName
		{
			get => (string)GetValue(EventNameProperty);
			set => SetValue(EventNameProperty, value);
		}

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		public object CommandParameter
		{
			get => GetValue(CommandParameterProperty);
			set => SetValue(CommandParameterProperty, value);
		}

		protected override void OnAttachedTo(VisualElement bindable)
		{
			base.OnAttachedTo(bindable);
			view = bindable;
			BindingContext = bindable.BindingContext;
			bindable.BindingContextChanged += OnViewBindingContextChanged;
			Subscribe();
		}

		protected override void OnDetachingFrom(VisualElement bindable)
		{
			Unsubscribe();
			bindable.BindingContextChanged -= OnViewBindingContextChanged;
			view = null;
			base.OnDetachingFrom(bindable);
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(EventName) && view != null)
			{
				Unsubscribe();
				Subscribe();
			}
		}

		void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = view?.BindingContext;

		void Subscribe()
		{
			if (string.IsNullOrEmpty(EventName))
				return;

			eventInfo = view.GetType().GetRuntimeEvent(EventName)
				?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: no event '{EventName}' on {view.GetType().Name}");
			var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnTriggerHandled));
			handler = method.CreateDelegate(eventInfo.EventHandlerType, this);
			eventInfo.AddEventHandler(view, handler);
		}

		void Unsubscribe()
		{
			if (eventInfo != null && handler != null)
				eventInfo.RemoveEventHandler(view, handler);
			eventInfo = null;
			handler = null;
		}

		void OnTriggerHandled(object sender, object eventArgs)
		{
			var parameter = CommandParameter ?? eventArgs;
			var command = Command;
			if (command?.CanExecute(parameter) == true)
				command.Execute(parameter);
		}
	}
}
