/*
 * Backs a notification banner whose text, error state and auto-hide delay are plain bindable
 * properties. IsNotificationShown shows or hides it, CmdClose hides it, and showing it with a
 * non-zero Timeout starts a timer that hides it again on the UI thread.
 */
using Prinera.Client.Commands;
using Prinera.Client.Utilities;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Views;
using Prinera.Contracts.Interfaces;
using Prinera.Utilities;
using System;
using System.Timers;


using System.Windows;
using System.Windows.Input;

 

namespace Prinera.Client.ViewModel
{
    public class NotificationViewModel : ViewModelBase
    {


        public NotificationViewModel()
        {
            // The close command only clears the flag; a pending auto-hide timer still fires later
            // and clears it again.
            CmdClose = new DelegateCommand(() =>
            {
                IsNotificationShown = false;
            });
        }

        bool _isNotificationShown;
        public bool IsNotificationShown
        {

            get { return _isNotificationShown; }
            set
            {
                _isNotificationShown = value;
                FirePropertyChangedEvent("IsNotificationShown");

                // Each show with a non-zero Timeout starts its own timer of Timeout seconds; for
                // example, 5 gives 5000 ms. Timeout 0 leaves the banner up until something hides
                // it. Showing again before the first timer fires starts a second timer, and
                // whichever fires first hides the banner.
                if (value == true && _timeout != 0)
                {
                    var closeTimer = new Timer(_timeout * 1000);
                    closeTimer.Elapsed += (sender, args) =>
                        {
                            // Stopping inside the handler makes the timer fire once. Elapsed runs
                            // off the UI thread, so the hide is posted to the application
                            // dispatcher.
                            closeTimer.Stop();
                            Application.Current.Dispatcher.BeginInvoke(new Action(() => 
                            { 
                                IsNotificationShown = false; }));
                        };

                    closeTimer.Start();

                }


            }
        }

        string _message;
        public string Message
        {
            get { return _message; }
            set { _message = value; FirePropertyChangedEvent("Message"); }
        }

        int _timeout;
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; FirePropertyChangedEvent("Timeout"); }
        }

        bool _isError;
        public bool IsError
        {
            get { return _isError; }
            set { _isError = value; FirePropertyChangedEvent("IsError"); }
        }


        ICommand _cmdClose;
        public ICommand CmdClose
        {
            get { return _cmdClose; }
            set { _cmdClose = value; FirePropertyChangedEvent("CmdClose"); }
        }



    }
}
