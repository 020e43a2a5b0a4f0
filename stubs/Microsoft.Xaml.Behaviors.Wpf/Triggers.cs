// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served): Interaction.Triggers, EventTrigger and
// InvokeCommandAction, the members XAML sets. The trigger subscribes to the named event of the
// element it is attached to and invokes its actions with the event's arguments.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class TriggerAction : Animatable
    {
        internal abstract void Invoke(object parameter);

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public sealed class TriggerActionCollection : FreezableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable, IAttachedObject
    {
        private static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new FrameworkPropertyMetadata(null));

        protected TriggerBase()
        {
            SetValue(ActionsProperty, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        protected DependencyObject AssociatedObject { get; private set; }

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions)
                action.Invoke(parameter);
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public class EventTrigger : TriggerBase
    {
        private EventInfo _event;
        private Delegate _handler;

        /// <summary>Name of the element's event; set before the trigger is attached.</summary>
        public string EventName { get; set; }

        protected override void OnAttached()
        {
            _event = AssociatedObject.GetType().GetEvent(EventName);
            if (_event == null)
                throw new ArgumentException($"{AssociatedObject.GetType().Name} has no event {EventName}.");
            var method = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, method);
            _event.AddEventHandler(AssociatedObject, _handler);
        }

        protected override void OnDetaching()
        {
            if (_event != null && _handler != null)
                _event.RemoveEventHandler(AssociatedObject, _handler);
            _event = null;
            _handler = null;
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal TriggerCollection(DependencyObject associatedObject)
            : base(associatedObject)
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection(AssociatedObject);
        }
    }

    /// <summary>
    /// Runs Command with CommandParameter when set, else with the event's arguments when
    /// PassEventArgsToCommand is true, else with null; a command that cannot execute is skipped.
    /// </summary>
    public sealed class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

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

        public bool PassEventArgsToCommand { get; set; }

        internal override void Invoke(object parameter)
        {
            var command = Command;
            if (command == null)
                return;
            var commandParameter = ReadLocalValue(CommandParameterProperty) != DependencyProperty.UnsetValue
                ? CommandParameter
                : (PassEventArgsToCommand ? parameter : null);
            if (command.CanExecute(commandParameter))
                command.Execute(commandParameter);
        }
    }
}
