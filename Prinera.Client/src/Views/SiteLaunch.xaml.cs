/*
 * Shows a launch window that closes itself after ten seconds and fills a progress bar as the time
 * passes. When the current culture is ja-JP, it swaps in a Japanese launch image.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Prinera.Client.Views
{
    /// <summary>
    /// Interaction logic for SiteLaunch.xaml
    /// </summary>
    public partial class SiteLaunch
    {
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Countdown length in milliseconds, also used as the progress bar's maximum.
        /// </summary>
        private const double Time = 10000.0;
        private DateTime _start;
        public SiteLaunch()
        {
            InitializeComponent();
            if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.ToLower() == "ja-jp")
            {
                var uri = new System.Uri(@"pack://application:,,,/;component/Styles/Images/Launch_jp.png");
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = uri;
                // OnLoad decodes and caches the image at EndInit.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                SiteImg.Source = bitmapImage;
            }

            countdownProgress.Maximum = Time;
            _timer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(100)};
            // Every 100 ms the bar is set to the milliseconds elapsed since Loaded, measured by
            // wall clock, so a late tick still closes on time. Example: at 10,050 ms the bar
            // reaches its maximum and the window closes.
            _timer.Tick += (sender, args) =>
            {
                var current = (DateTime.Now - _start).TotalMilliseconds;
                countdownProgress.Value = current;
                if (current < Time)
                {
                    return;
                }

                _timer.Stop();
                Close();
            };

            Loaded += (sender, args) =>
            {
                // Timing starts on Loaded, so time spent before the window is shown is not
                // counted.
                _start = DateTime.Now;
                _timer.Start();
            };

            // Stopping the timer on Closing ends the ticks when the window is closed before the
            // ten seconds are up.
            Closing += (sender, args) => _timer.Stop();
        }
    }
}
