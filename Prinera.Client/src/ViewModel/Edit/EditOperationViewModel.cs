/*
 * Exposes three bindable values for an edit operation: the command to run, whether it has run
 * once, and whether it may run. Each setter stores the value and raises a change notification
 * named after the property; this class sets no link between them.
 */
namespace Prinera.Client.ViewModel.Edit
{
    using System.Windows.Input;

    using Prinera.Client.ViewModel.Base;

    public class EditOperationViewModel : ViewModelBase
    {
        private ICommand _cmdOperate;

        private bool _executedOnce;
        private bool _canOperate;

        public ICommand CmdOperate
        {
            get { return this._cmdOperate; }
            set
            {
                this._cmdOperate = value;
                this.FirePropertyChangedEvent("CmdOperate");
            }
        }

        public bool ExecutedOnce
        {
            get { return this._executedOnce; }
            set
            {
                this._executedOnce = value;
                this.FirePropertyChangedEvent("ExecutedOnce");
            }
        }

        public bool CanOperate
        {
            get { return this._canOperate; }
            set
            {
                this._canOperate = value;
                this.FirePropertyChangedEvent("CanOperate");
            }
        }
    }
}
