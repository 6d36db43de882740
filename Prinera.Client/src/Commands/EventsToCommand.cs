/*
 * Lets markup tie any event of an element to a command. The event is looked up by name through
 * reflection and subscribed with OnEvent, which checks CanExecute and then runs the command with
 * the same parameter. Hook is called from both the Event setter and OnAttached. It subscribes
 * once, on whichever call first finds both the element and the event name.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Prinera.Client.Commands
{
    /// <summary>
    /// Runs Command, with CommandParameter, whenever the element raises the event named by Event.
    /// </summary>
    public class EventsToCommand : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(EventsToCommand));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(EventsToCommand));

        private string _event;
        /// <summary>
        /// Set after the first subscription, so later changes to Event do not move the handler.
        /// </summary>
        private bool _hooked;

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

        public string Event
        {
            get { return _event; }
            set { _event = value; Hook(); }
        }

        protected override void OnAttached()
        {
            Hook();
        }

        // Markup may set Event before or after the behavior is attached.
        private void Hook()
        {
            if (_hooked || AssociatedObject == null || _event == null) return;
            // Event must name a public event of the element's runtime type.
            var eventInfo = AssociatedObject.GetType().GetEvent(_event);
            // OnEvent binds to any handler type whose arguments derive from EventArgs, since
            // delegate binding accepts the wider parameter type.
            eventInfo.AddEventHandler(AssociatedObject, Delegate.CreateDelegate(eventInfo.EventHandlerType, this,
                typeof(EventsToCommand).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)));
            _hooked = true;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            var command = Command;
            // A null Command does nothing.
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }
    }
}
