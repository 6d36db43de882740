/*
 * Hosts the main launch screen. When the container injects its view model, the model becomes the
 * DataContext and the record, settings, library and help tab hosts are filled with views resolved
 * through the navigation table. Each visibility change is copied to the update manager's
 * passive-screen flag, and after loading the window is repositioned at background priority. For
 * one partner, a pending license-change flag in app settings triggers a one-time notification: the
 * flag is cleared and saved, and the message is shown after a short delay.
 */
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Prinera.Client.Model;
using Prinera.Client.ViewModel.Abstraction;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.ViewModel;
using Prinera.Utilities.Localization;

using Prinera.Contracts;
using Prinera.Contracts.Deployment;
using Prinera.Utilities;
using Prinera.Client.Views.MultiVideo;
using System;
using System.Threading.Tasks;

namespace Prinera.Client.Views.LaunchView
{
    [NavigationTargetView((int)ViewNavigationId.MainLaunchView, 0)]
    public partial class LaunchViewUserControl : UserControl
    {
        public LaunchViewUserControl()
        {
            InitializeComponent();

            // The flag follows the control's visibility, so it is true only while this screen is
            // shown.
            this.IsVisibleChanged += (sender, args) => 
            {
                UpdateManager.Instance.InPassiveScreen = this.IsVisible; 
            };

            this.Loaded += (a, d) =>
            {
                // Background priority queues the reposition behind the layout and rendering work
                // that is still pending from loading.
                _ = this.Dispatcher.BeginInvoke(new Action(() => MainWindow.PositionScreen(0, 0)), DispatcherPriority.Background);
            };
        }

        /// <summary>
        /// Unity sets this property after construction. The tab contents are assigned only in the
        /// setter, so the tabs stay unfilled until injection happens.
        /// </summary>
        [Dependency]
        public ILaunchViewModel ViewModel
        {
            
            get
            {
                return (ILaunchViewModel)DataContext;
            }
            set
            {
                DataContext = value;

                // Each tab view is looked up by its navigation id and resolved through the
                // container, so MainViewModel.Current must already exist at this point.
                recordTabItemUserControl.Content = AppComposer.Resolve(MainViewModel.Current.GetTargetView(ViewNavigationId.RecordTabView));
                // Unlike the other tabs, this result is cast to Control, so resolving anything
                // that is not a Control throws InvalidCastException here.
                var settingsTabContentControl = (Control)AppComposer.Resolve(MainViewModel.Current.GetTargetView(ViewNavigationId.SettingsTabView));
                settingsTabItemUserControl.Content = settingsTabContentControl;
                libraryTabItemUserControl.Content = AppComposer.Resolve(MainViewModel.Current.GetTargetView(ViewNavigationId.LibraryTabView));
                helpTabItemUserControl.Content = AppComposer.Resolve(MainViewModel.Current.GetTargetView(ViewNavigationId.HelpTabView));

                var deploymentSettings = new DeploymentSettings();

                // Only the IXNELIX partner gets license messages. Every other partner skips this
                // switch.
                switch (deploymentSettings.Partner)
                {
                    case PartnerNames.Ixnelix:
                        {
                            var licenseStatusUpdate = AppSettings.Instance.GetValue<bool>("IXNELIX_LICENSE_MSG");
                            if (licenseStatusUpdate)
                            {
                                var newLicenseStatus = AppSettings.Instance.GetValue<string>("IXNELIX_LICENSETYPE");
                                // Only the exact string "0" counts as a downgrade; any other
                                // value, including null, selects the upgrade message.
                                var isDowngrade = newLicenseStatus == "0";
                                var msg = isDowngrade ? "Your CaptureSpace has been downgraded to LITE" : "Your CaptureSpace has been upgraded from LITE to FULL version";

                                // Clearing and saving the flag before the notification is
                                // scheduled means the message appears at most once, even if the
                                // app closes before it is shown.
                                AppSettings.Instance["IXNELIX_LICENSE_MSG"] = false;
                                AppSettings.Instance.Save();

                                // Load license status confirmation with delay
                                _ = Task.Factory.StartNew(() =>
                                {
                                    // The 500 ms wait runs on a pool thread, and the notification
                                    // is then marshalled to the application dispatcher because it
                                    // touches UI.
                                    System.Threading.Thread.Sleep(500);
                                    _ = Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                                        MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Information, msg, msg, 0);
                                    }));
                                });                                
                            }
                        }
                        break;
                }
            }
        }
    }
}
