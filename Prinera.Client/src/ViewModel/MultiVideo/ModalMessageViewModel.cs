/*
 * Holds the text and the choices for a modal prompt, all bindable. A single command passes the
 * chosen action's number to the callback given at construction. Each setter raises a
 * property-change notification, so a bound view updates when Message, Actions or the command is
 * replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Prinera.Client.Commands;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.ViewModel.MultiVideo.Devices;
using Microsoft.Practices.ObjectBuilder2;

namespace Prinera.Client.ViewModel.MultiVideo
{
    public class ModalMessageViewModel : ViewModelBase
    {
        private ObservableCollection<UserInteractionAction> _actions;
        private string _message;
        private ICommand _cmdAction;

        public ModalMessageViewModel(Action<int> callback)
		{
            // The view's command parameter is handed to the callback as an int. The caller decides
            // what each number means.
            CmdAction = new DelegateCommand<int>(callback);
		}

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                FirePropertyChangedEvent("Message");
            }
        }

        /// <summary>
        /// Bindings see a whole new list only through this setter; changes inside the collection
        /// are reported by the collection itself.
        /// </summary>
        public ObservableCollection<UserInteractionAction> Actions
        {
            get { return _actions; }
            set
            {
                _actions = value;
                FirePropertyChangedEvent("Actions");
            }
        }

        public ICommand CmdAction
        {
            get { return _cmdAction; }
            set
            {
                _cmdAction = value;
                FirePropertyChangedEvent("CmdAction");
            }
        }
    }
}
