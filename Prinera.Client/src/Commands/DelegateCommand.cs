/*
 * An ICommand built from delegates. The generic form converts the command parameter to T and
 * passes it to its execute and can-execute delegates, and the plain form wraps parameterless
 * delegates by ignoring the parameter. WPF learns when to re-check CanExecute through
 * CommandManager.RequerySuggested, not through events raised here.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Prinera.Client.Commands
{
    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action execute) : this(execute, null)
        {
        }

        /// <summary>
        /// A null canExecute stays null, so the command counts as always executable.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute)
            : base(p => execute(), canExecute == null ? (Func<object, bool>)null : p => canExecute())
        {
        }
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute) : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers join CommandManager.RequerySuggested, which WPF raises on its own after
            // input and focus changes.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Convert(parameter));
        }

        public void Execute(object parameter)
        {
            _execute(Convert(parameter));
        }

        // A parameter given in XAML arrives as a string.
        private static T Convert(object parameter)
        {
            // null becomes default(T), for example 0 when T is int.
            if (parameter == null || parameter is T)
            {
                return parameter == null ? default(T) : (T)parameter;
            }
            var converter = TypeDescriptor.GetConverter(typeof(T));
            // A TypeConverter is tried first with the invariant culture, so the string "3" becomes
            // 3 for an int command on any locale. Otherwise Convert.ChangeType is used, and it
            // throws when no conversion exists.
            return (T)(converter.CanConvertFrom(parameter.GetType())
                ? converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, parameter)
                : System.Convert.ChangeType(parameter, typeof(T), System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
