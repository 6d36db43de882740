/*
 * A view for choosing where an upload goes and entering its metadata. The view model is injected
 * through the Unity-marked ViewModel property, which becomes the DataContext and subscribes to its
 * ResetFocus event. Mouse handlers write one of three destination keys into the view model, and
 * the two converters compare the bound destination with a ConverterParameter to pick a text brush
 * or a visibility. Hyperlinks open in the shell's default handler.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Navigation;
using Prinera.Client.Partner.Self.ViewModel;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Views;
using Microsoft.Practices.Unity;
using System.Globalization;
using System.Windows.Threading;

namespace Prinera.Client.Partner.Self.Views.UploadMetadataOptionsView
{
    [NavigationTargetView((int)ViewNavigationId.MediaMetadataUploadOptions)]
    public partial class UploadMetadataUserControl : UserControl
    {
        public UploadMetadataUserControl()
        {
            InitializeComponent();

            Loaded += (a, d) =>
            {
                // Queued at Background priority, below rendering, so the window is positioned
                // after the loaded content has been laid out.
                Dispatcher.BeginInvoke((new Action(() => MainWindow.PositionScreen())), DispatcherPriority.Background);
                
            };
        }
        [Dependency]
        public IPrineraUploadOptionsViewModel ViewModel
        {
            get { return (IPrineraUploadOptionsViewModel)DataContext; }
            // The value must be non-null, because the getter casts DataContext back and the next
            // line subscribes to it. Each assignment adds a further ResetFocus subscription.
            set
            {
                DataContext = value;

                ViewModel.ResetFocus += ResetFocus;
            }
        }
        private void ResetFocus(object sender, EventArgs e)
        {
            Block.Focus();
        }

        private void OnVimeo(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The three handlers store the keys "VIMEO", "PRINERA" and "YOUTUBE", which must match
            // the ConverterParameter strings used by the converters.
            ViewModel.UploadDestination = "VIMEO";
        }

        private void OnEvnemex(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ViewModel.UploadDestination = "PRINERA";
        }

        private void OnYT(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ViewModel.UploadDestination = "YOUTUBE";
        }

        private void OnHyperlinkClicked(object sender, RequestNavigateEventArgs e)
        {
            // Launches the link's absolute URI through the shell, and marking the event handled
            // stops the hyperlink from also navigating inside the control.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }

    public class UploadDestinationConverter : IValueConverter
    {
        /// <summary>
        /// Both value and parameter must be non-null; a case-sensitive string match gives black,
        /// and anything else gives light grey (220,220,220).
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            String currentValue = value.ToString();
            String targetValue = parameter.ToString();
            if (currentValue == targetValue)
            {
                return new SolidColorBrush(Colors.Black);
            }
            return new SolidColorBrush(Color.FromRgb(220,220,220));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding is one-way; converting back is rejected.
            throw new NotSupportedException();
        }
    }

    public class UploadDestinationVisConverter : IValueConverter
    {
        /// <summary>
        /// Uses the same string comparison as UploadDestinationConverter, so only the element whose
        /// parameter matches the current destination is visible.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String currentValue = value.ToString();
            String targetValue = parameter.ToString();
            if (currentValue == targetValue)
            {
                return System.Windows.Visibility.Visible;
            }
            return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
