/*
 * Holds the bindable state of an introduction dialog: whether it is shown, an FAQ link, a
 * never-show flag and an OK command. Each setter stores the value and raises a change notification
 * named after the property.
 */
namespace Prinera.Client.ViewModel.Edit
{
    using System.Windows.Input;

    using Prinera.Client.ViewModel.Base;

    public class EditIntrodutionViewModel : ViewModelBase
    {
        private bool _showDialog;
        private bool _neverShow;
        private ICommand _cmdOk;
        private string _faqURL;

        public string FaqURL
        {
            get { return this._faqURL; }
            set
            {
                this._faqURL = value;
                this.FirePropertyChangedEvent("FaqURL");
            }
        }

        public bool ShowDialog
        {
            get { return this._showDialog; }
            set
            {
                this._showDialog = value;
                this.FirePropertyChangedEvent("ShowDialog");
            }
        }

        public bool NeverShow
        {
            get { return this._neverShow; }
            set
            {
                this._neverShow = value;
                this.FirePropertyChangedEvent("NeverShow");

                // Setting NeverShow to true also runs CmdOk at once with a null parameter, so
                // CmdOk must be assigned beforehand to have any effect. Setting it to false runs
                // nothing.
                if (this._neverShow)
                {
                    if (this.CmdOk != null)
                    {
                        CmdOk.Execute(null);
                    }
                }
            }
        }

        public ICommand CmdOk
        {
            get { return this._cmdOk; }
            set
            {
                this._cmdOk = value;
                this.FirePropertyChangedEvent("CmdOk");
            }
        }
    }
}
