/*
 * Fills an observable collection with Thumbs images, taken either from a presentation or from a
 * session's primary video, and raises ThumbsLoaded with 100 when done. Presentation thumbnails
 * come from seeking the state machine to evenly spaced times and decoding each current slide at
 * 170 by 100 pixels. Video thumbnails come from a native call that writes numbered JPEG files
 * beside the video, which are loaded and then deleted.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Prinera.Utilities.PInvoke;
using System.Windows;
using Prinera.Contracts.Metadata;
using System.Windows.Threading;
using Prinera.Client.ViewModel.Base;
using Prinera.Client.Model.Presentation;

namespace Prinera.Client.ViewModel.Edit
{
    public class ThumbnailsViewModel : ViewModelBase
    {
        private const int Thumbs = 17;

        private ObservableCollection<System.Windows.Media.ImageSource> _thumbnails;

        public ThumbnailsViewModel()
        {
            Thumbnails = new ObservableCollection<System.Windows.Media.ImageSource>();
        }

        public ObservableCollection<System.Windows.Media.ImageSource> Thumbnails
        {
            get
            {
                return _thumbnails;
            }
            set
            {
                _thumbnails = value;
                FirePropertyChangedEvent("Thumbnails");
            }
        }

        public event EventHandler<ProgressChangedEventArgs> ThumbsLoaded;

        private void OnThumbsLoaded(int progress)
        {
            var evt = ThumbsLoaded;
            if (evt != null) evt(this, new ProgressChangedEventArgs(progress, null));
        }

        public void Load( PresentationStateMachine presentaion )
        {
            Thumbnails.Clear();
            var length = presentaion.Duration.TotalSeconds;
            // Example: a 170 s presentation gives inc 10 and samples 0, 10, ... 160, so the last
            // sample lies one step before the end.
            var inc = length / Thumbs;
            for (int i = 0; i < Thumbs; i++ )
            {
                // Seeking moves the caller's state machine, which is left at the last sample.
                presentaion.Seek(i * inc);
                var image = presentaion.Slide;
                var asset = new BitmapImage();
                asset.BeginInit();
                asset.UriSource = new Uri(image, UriKind.Absolute);
                asset.CacheOption = BitmapCacheOption.OnLoad;
                asset.DecodePixelWidth = 170;
                asset.DecodePixelHeight = 100;
                asset.EndInit();
                Thumbnails.Add(asset);
            }
            OnThumbsLoaded(100);
        }

        public void Load(RecordingSessionMetadata session)
        {
            Thumbnails.Clear();
            // With null or empty recordings the collection is only cleared and ThumbsLoaded is not
            // raised.
            if(session.Recordings != null && session.Recordings.Any())
            {
                    string videoID = session.GetPrimaryMediaInfo().ID;
                    string video = session.GetPrimaryMediaFile();
                    string cwd = Path.GetDirectoryName(video);
                    // The work is queued on the UI dispatcher at Background priority, so Load
                    // returns at once and the native generation later runs on the UI thread.
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        GenerateVideoThumbnails(video, 170, 100, Thumbs);
                        for (int i = 1; i <= Thumbs; i++)
                        {
                            // Files are expected as "<videoID>_<i>.jpg" for i from 1 to Thumbs in
                            // the video's folder; missing ones are skipped, so fewer images may be
                            // added.
                            var thumb = Path.Combine(cwd, videoID + "_" + i + ".jpg");
                            if (File.Exists(thumb))
                            {
                                var asset = new BitmapImage();
                                asset.BeginInit();
                                asset.UriSource = new Uri(thumb, UriKind.Absolute);
                                asset.CacheOption = BitmapCacheOption.OnLoad;
                                asset.EndInit();
                                Thumbnails.Add(asset);
                                // Deleting right after EndInit works because OnLoad caching has
                                // already read the file into memory.
                                File.Delete(Path.Combine(cwd, videoID + "_" + i + ".jpg"));
                            }
                        }

                        OnThumbsLoaded(100);
                    }), DispatcherPriority.Background);
            }
        }

        private void GenerateVideoThumbnails(string video, int width, int height, int count)
        {
            PrineraAVSPInvoke.CL_MediaGenerateThumbNailSeries(video, (uint) width, (uint) height, count);
        }
    }
}
