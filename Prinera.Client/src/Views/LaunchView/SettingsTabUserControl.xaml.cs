/*
 * Hosts the settings tab. The injected settings view model becomes the DataContext, visibility
 * changes are forwarded to its IsVisible property, and Cleanup runs on unload. Two click handlers
 * switch the webcam's advanced resolution list through a dynamically typed DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Prinera.Client.Views.LaunchView.SettingsPreview;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Utilities;

using Microsoft.Practices.Unity;

using System.Runtime.CompilerServices;
using System.Windows.Automation.Peers;
using Prinera.Client.ViewModel.Base;

namespace Prinera.Client.Views.LaunchView
{
    [NavigationTargetView((int)ViewNavigationId.SettingsTabView, 0)]
    public partial class SettingsTabUserControl : UserControl
    {


        public SettingsTabUserControl()
        {
            InitializeComponent();
            // Cleanup runs each time the control leaves the visual tree. Unlike the visibility
            // handler, it does not check for a missing view model.
            this.Unloaded += (object sender, RoutedEventArgs args) => this.ViewModel.Cleanup();
            this.IsVisibleChanged += OnVisiblityChanged;            
        }

        [Unity.Dependency]
        public ISettingsViewModel ViewModel
        {
            get
            {
                return (ISettingsViewModel)DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        void OnVisiblityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
            // A visibility change that arrives before injection is dropped and is not replayed
            // later.
            if (this.ViewModel == null)
                return;

            ViewModel.IsVisible = (bool)e.NewValue;            
        }

        private void ShowAdvanced(object sender, RoutedEventArgs e)
        {
            ToggleAdvancedResolutionFor(true);
        }

        private void HideAdvanced(object sender, RoutedEventArgs e)
        {
            ToggleAdvancedResolutionFor(false);
        }

        private void ToggleAdvancedResolutionFor(Boolean show)
        {
            // Webcam is resolved at run time; if the DataContext has no such member, the click
            // throws a RuntimeBinderException.
            dynamic d = this.DataContext;
            d.Webcam.ShowAdvancedResolutions = show;
        }
    }
}
