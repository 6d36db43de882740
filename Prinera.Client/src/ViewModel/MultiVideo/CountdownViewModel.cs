/*
 * Counts down once per second from a given number of seconds and publishes each value for binding.
 * It raises CountdownComplete when the count reaches zero or below, and CountdownCancelled when
 * the cancel command runs. Nothing ticks until StartCountdown is called. Timer ticks are moved
 * onto the UI dispatcher, so the setter and both events run on the UI thread. StopCountdown stops
 * the timer and puts the displayed value back to the full duration.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Prinera.Client.Commands;
using Prinera.Client.ViewModel.Base;
using Prinera.Utilities;
using Microsoft.Practices.Unity;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Prinera.Client.ViewModel.MultiVideo
{
    public class CountdownViewModel : ViewModelBase
    {
        private readonly int _duration;
        private int _countdown;
        private ICommand _cmdCancel;
        private bool _canPause;
        private bool _canDraw;
        private bool _isPresentation;
        /// <summary>
        /// Fires every 1000 ms and keeps repeating until it is stopped.
        /// </summary>
        private readonly Timer _timer = new Timer(1000);
        public event EventHandler CountdownComplete;
        public event EventHandler CountdownCancelled;

        /// <summary>
        /// With a duration of zero or less, setting Countdown here already runs the completion
        /// path. No handler can be attached yet, so no event is raised.
        /// </summary>
        public CountdownViewModel(int duration = 5)
	    {
	        _duration = duration;
            Countdown = duration;

            // Elapsed runs on a thread-pool thread. Dispatcher.Invoke runs the decrement
            // synchronously on the UI thread, so this needs a running WPF Application.
            _timer.Elapsed +=
                (sender, args) => Application.Current.Dispatcher.Invoke(() => Countdown--);

            // Stopping first resets the count and ends the ticks, so no completion can follow a
            // cancel.
            CmdCancel = new DelegateCommand(() =>
            {
                StopCountdown();
                OnCountdownCancelled();
            });
	    }

        public int Countdown
        {
            get { return _countdown; }
            set
            {
                _countdown = value;
                FirePropertyChangedEvent("Countdown");

                // StopCountdown resets the backing field to the duration without coming back
                // through this setter, so a non-positive duration completes only once.
                if (_countdown <= 0)
                {
                    // The timer is stopped before the event is raised, so a handler that calls
                    // StartCountdown again is not undone.
                    StopCountdown();
                    OnCountdownComplete();
                }
            }
        }

        public ICommand CmdCancel
        {
            get { return _cmdCancel; }
            set
            {
                _cmdCancel = value;
                FirePropertyChangedEvent("CmdCancel");
            }
        }

        /// <summary>
        /// CanPause, CanDraw and IsPresentation are only stored and announced; nothing in this
        /// class reads them.
        /// </summary>
        public bool CanPause
        {
            get { return _canPause; }
            set
            {
                _canPause = value;
                FirePropertyChangedEvent("CanPause");
            }
        }

        public bool CanDraw
        {
            get { return _canDraw; }
            set
            {
                _canDraw = value;
                FirePropertyChangedEvent("CanDraw");
            }
        }

        public bool IsPresentation
        {
            get { return _isPresentation; }
            set
            {
                _isPresentation = value;
                FirePropertyChangedEvent("IsPresentation");
            }
        }

        // Public Methods
        public void StartCountdown()
        {
            // Example with duration 5: the count shows 5, then 4, 3, 2, 1 and 0 at roughly
            // one-second intervals. At 0 the timer stops and CountdownComplete fires about five
            // seconds after the start.
            _timer.Start();
            Countdown = _duration;
        }

        public void StopCountdown()
        {
            // Resetting writes the field and raises the change notification, so bound views see
            // the full duration again after a stop or a completion.
            _countdown = _duration;
            FirePropertyChangedEvent("Countdown");
            _timer.Stop();
        }

        private void OnCountdownComplete()
        {
            if (CountdownComplete != null)
                CountdownComplete(this, EventArgs.Empty);
        }

        private void OnCountdownCancelled()
        {
            if (CountdownCancelled != null)
                CountdownCancelled(this, EventArgs.Empty);
        }

    }
}
