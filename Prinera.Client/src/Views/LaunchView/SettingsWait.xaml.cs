/*
 * Shows a timed wait screen: after loading, it waits five seconds on a background task and then
 * navigates to the main launch view. The wait cannot be cancelled.
 */
namespace Prinera.Client.Views.LaunchView
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    using Prinera.Client.ViewModel;
    using Prinera.Client.ViewModel.Abstraction;
    using Prinera.Client.ViewModel.Base;

    /// <summary>
    /// Interaction logic for SettingsWait.xaml
    /// </summary>
    [NavigationTargetView((int)ViewNavigationId.SettingsWait, 0)]
    public partial class SettingsWait : UserControl
    {
        public SettingsWait()
        {
            InitializeComponent();
            this.Loaded += ScreenLoaded;
        }

        /// <summary>
        /// Every Loaded event starts its own timer, so loading the control twice leads to two
        /// navigations.
        /// </summary>
        private void ScreenLoaded(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(5000);
                // Navigation is marshalled to this control's dispatcher because it changes the UI,
                // and the sleep ran on a pool thread.
                _ = this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MainViewModel.Current.NavigateToView((int)ViewNavigationId.MainLaunchView);
                }));
            });
        }
    }
}
