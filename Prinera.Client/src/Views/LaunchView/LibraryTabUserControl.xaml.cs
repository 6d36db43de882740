/*
 * Backs the library tab and two converters that its XAML can bind to. The tab turns its view
 * model's upload-progress updates on while it is visible and off when it is hidden or unloaded.
 * The first converter builds the recording-count label from localized strings. The second returns
 * Visible when either of two collision flags is true.
 */
using System.Windows;
using System.Windows.Controls;

using Prinera.Client.ViewModel.Library;
using Microsoft.Practices.Unity;
using Prinera.Client.ViewModel.Base;
using System;
using System.Windows.Data;
using Prinera.Utilities.Localization;

namespace Prinera.Client.Views.LaunchView
{
    public class RecordingCountValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This is an unboxing cast, so the value must be a boxed int; null or any other type
            // throws.
            var count = (int)value;
            var template = LocalizationManager.GetValue("SF_LibraryTabViewModelRecording");
            string sLetter = LocalizationManager.GetValue("S_sLetterText");
            // A plural suffix is added only in the default culture: a count of 1 gets an empty
            // string, while 0 or 5 gets the localized letter. Other cultures always get an empty
            // string, which leaves pluralisation to their template.
            var pluralization = LocalizationManager.IsDefaultCulture() ? (count == 1 ? string.Empty : sLetter) : string.Empty;
            return string.Format(template, count, pluralization);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    public class LibItemExtrasVisibilityConverter : IMultiValueConverter
    {

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A short array, a null entry or a non-bool entry makes the index or cast fail,
                // and the catch then returns Collapsed, for example while bindings are still
                // unset.
                bool contentColidding = (bool)value[0];
                bool vigetteColliding = (bool)value[1];

                // The inputs (false, true) give Visible, and (false, false) gives Collapsed.
                if (contentColidding || vigetteColliding)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    
    [NavigationTargetView((int)ViewNavigationId.LibraryTabView, 0)]
    public partial class LibraryTabUserControl : UserControl
    {

        public LibraryTabUserControl()
        {
            InitializeComponent();
            this.Loaded += (object a, RoutedEventArgs d) =>
            {
                _ = this.Dispatcher.BeginInvoke(new Action(() => MainWindow.PositionScreen(0, 0)), System.Windows.Threading.DispatcherPriority.Background);
            };

            this.Unloaded += (object sender, RoutedEventArgs args) => {
                // The as operator yields null before injection or when the DataContext is another
                // type, so in those cases the handler does nothing.
                var viewModel = this.DataContext as LibraryViewModel;
                if (viewModel != null)
                {
                    viewModel.UpdateUploadProgress = false;
                }
            };

            // Upload progress updates only while the tab is shown; the Unloaded handler also stops
            // them when the control leaves the tree.
            this.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs args) => {
                var viewModel = this.DataContext as LibraryViewModel;
                if (viewModel != null)
                {
                    viewModel.UpdateUploadProgress = this.IsVisible;
                }
            };
        }

        [Dependency]
        public LibraryViewModel ViewModel
        {
            get
            {
                return this.DataContext as LibraryViewModel;
            }
            set
            {
                DataContext = value;
            }
        }
      
    }
}
