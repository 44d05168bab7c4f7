// Stands in for Prism.Behaviors.EventToCommandBehavior (Prism.Forms, not served): runs Command when
// the element it is attached to raises the event named EventName.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]

namespace Prism.Behaviors
{
    /// <summary>
    /// Shares the binding context of the element it is attached to, so Command binds to its view
    /// model.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsParameterPathProperty =
            BindableProperty.Create(nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

        private VisualElement _associatedObject;
        private EventInfo _eventInfo;
        private Delegate _handler;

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

        /// <summary>
        /// A property path ("Item", "A.B") read from the event's arguments as the command's
        /// parameter when CommandParameter is not set.
        /// </summary>
        public string EventArgsParameterPath
        {
            get => (string)GetValue(EventArgsParameterPathProperty);
            set => SetValue(EventArgsParameterPathProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
            Subscribe();
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            Unsubscribe();
            bindable.BindingContextChanged -= OnBindingContextChanged;
            _associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(EventName) && _associatedObject != null)
            {
                Unsubscribe();
                Subscribe();
            }
        }

        private void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = _associatedObject?.BindingContext;

        private void Subscribe()
        {
            if (string.IsNullOrEmpty(EventName))
            {
                return;
            }

            _eventInfo = _associatedObject.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: {_associatedObject.GetType().Name} has no event '{EventName}'.");
            _handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised))
                .CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(_associatedObject, _handler);
        }

        private void Unsubscribe()
        {
            if (_eventInfo != null && _handler != null)
            {
                _eventInfo.RemoveEventHandler(_associatedObject, _handler);
            }

            _eventInfo = null;
            _handler = null;
        }

        /// <summary>
        /// Prism's behavior also offers EventArgsConverter; this one does not, so the parameter
        /// comes only from CommandParameter or EventArgsParameterPath.
        /// </summary>
        private void OnEventRaised(object sender, object eventArgs)
        {
            var parameter = CommandParameter;
            if (parameter == null && !string.IsNullOrEmpty(EventArgsParameterPath))
            {
                parameter = eventArgs;
                foreach (var part in EventArgsParameterPath.Split('.'))
                {
                    if (parameter == null)
                    {
                        break;
                    }

                    var property = parameter.GetType().GetRuntimeProperty(part)
                        ?? throw new MissingMemberException(parameter.GetType().Name, part);
                    parameter = property.GetValue(parameter);
                }
            }

            var command = Command;
            if (command?.CanExecute(parameter) == true)
            {
                command.Execute(parameter);
            }
        }
    }
}
