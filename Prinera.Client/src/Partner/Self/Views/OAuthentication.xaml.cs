/*
 * Wait window that, once loaded, runs a supplied authentication action on a background task and
 * closes itself when the action ends. The action gets the window's CancellationTokenSource; the
 * Cancel button cancels it and closes the window without waiting for the action.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Prinera.Client.Partner.Self.Views
{
    public partial class OAuthentication : Window
    {
        private readonly Action<CancellationTokenSource> _authAction;
        private CancellationTokenSource _abortToken;

        public OAuthentication(string serverName, Action<CancellationTokenSource> authAction)
        {
            InitializeComponent();
            Title = serverName + " Authentication";
            waitMsg.Content = "Waiting for response from  " + serverName;
            _authAction = authAction;

            Loaded += OnLoaded;
        }

        #region [ OnLoaded ]

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _abortToken = new CancellationTokenSource();
            
            Task.Factory.StartNew(() =>
            {
                try
                {
                    _authAction(_abortToken);
                }
                finally
                {
                    // Close has to run on the UI thread, so it goes through the Dispatcher; the
                    // finally closes the window even when the action throws.
                    Dispatcher.Invoke(Close);
                }
            });
        }
        #endregion

        #region [ OnCancelClick ]
        
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            _abortToken.Cancel();
            Close();
        }
        #endregion
    }
}
