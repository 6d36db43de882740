/*
 * Upload-options view that binds its injected view model as DataContext, repositions the main
 * window once loaded, moves keyboard focus to the Block element when the view model raises
 * ResetFocus, and opens clicked hyperlinks outside the view.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Partner.Ixnelix.ViewModel;
using Prinera.Client.Views;
using Microsoft.Practices.Unity;

namespace Prinera.Client.Partner.Ixnelix.Views.UploadMetadataOptionsView
{
    [NavigationTargetView((int)ViewNavigationId.MediaMetadataUploadOptions, (int)ViewNavigationGroup.Ixnelix)]
    public partial class UploadMetadataUserControl : UserControl
    {
        #region View model interface

        [Dependency]
        public IIxnelixUploadOptionsViewModel ViewModel
        {
            get
            {
                return (IIxnelixUploadOptionsViewModel)this.DataContext;
            } 
            set 
            {
                this.DataContext = value;
                // Requires a non-null view model; the ResetFocus handler is attached to the newly
                // assigned instance.
                this.ViewModel.ResetFocus += this.ResetFocus;
            }
        }

        #endregion

        #region Constructor

        public UploadMetadataUserControl()
        {
            this.InitializeComponent();

            this.Loaded += (a, d) =>
                {
                    // Background priority defers the repositioning until the dispatcher has
                    // finished higher-priority work such as layout and rendering of the newly
                    // loaded control.
                    this.Dispatcher.BeginInvoke(new Action(
                                                    () => MainWindow.PositionScreen(0, 0, -1)),
                                                DispatcherPriority.Background);
                };
        }

        #endregion

        private void ResetFocus(object sender, EventArgs e)
        {
            //Workaround to remove the keyboard focus.
            Block.Focus();
        }

        private void OnHyperlinkClicked(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Passes the absolute URI to Process.Start; marking the event handled keeps the
            // hyperlink from navigating by itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }

}
