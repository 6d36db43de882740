using System;
using System.IO;
using System.Linq;
using Prinera.Contracts;
using Prinera.Contracts.Metadata;

namespace Prinera.Client.Model.Presentation
{
    /// <summary>
    /// The slide timeline of a recorded presentation folder (its slide images and the slide list
    /// the recorder writes): which slide shows at a time, cutting spans out, saving it back.
    /// </summary>
    public class PresentationStateMachine
    {
        private PresentationData _data;
        private string _slidesFolder;
        private int _current = -1;

        public event EventHandler SlideChanged;

        public TimeSpan Duration
        {
            get { return TimeSpan.FromSeconds(_data.Slides.Select(x => x.StartTime + x.Duration).DefaultIfEmpty(0).Max()); }
        }

        /// <summary>
        /// Full path of the image of the slide shown at the last seek.
        /// </summary>
        public string Slide
        {
            get { return _current < 0 ? null : Path.Combine(_slidesFolder, _data.Slides[_current].Image); }
        }

        public void Load(string presentationFolder)
        {
            _slidesFolder = Path.Combine(presentationFolder, AppSettings.Instance.GetValue<string>("PRESENTATION_SLIDE_FOLDER"));
            _data = PresentationData.DeSerialize(File.ReadAllText(MetadataFile(presentationFolder)));
            if (_data == null || !_data.Slides.Any())
            {
                throw new InvalidDataException("The presentation has no slides: " + presentationFolder);
            }
            _current = -1;
        }

        public void Save(string presentationFolder)
        {
            File.WriteAllText(MetadataFile(presentationFolder), _data.Serialize());
        }

        /// <summary>
        /// Shows the last slide that starts at or before the time (the first slide before it).
        /// </summary>
        public void Seek(double seconds)
        {
            var index = Math.Max(0, _data.Slides.FindLastIndex(x => x.StartTime <= seconds));
            if (index != _current)
            {
                _current = index;
                SlideChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Removes the span from start to end: slides inside it go, later slides move back by its
        /// length, and a slide overlapping it keeps only its part outside.
        /// </summary>
        public void Cut(double start, double end)
        {
            if (end <= start)
            {
                return;
            }
            Func<double, double> map = t => t < start ? t : t < end ? start : t - (end - start);
            _data.Slides.RemoveAll(x => x.StartTime >= start && x.StartTime < end && x.StartTime + x.Duration <= end);
            foreach (var slide in _data.Slides)
            {
                var slideEnd = map(slide.StartTime + slide.Duration);
                slide.StartTime = map(slide.StartTime);
                slide.Duration = slideEnd - slide.StartTime;
            }
            _current = -1;
        }

        private static string MetadataFile(string presentationFolder)
        {
            return Path.Combine(presentationFolder, AppSettings.Instance.GetValue<string>("PRESENTATION_METADATA_FILE"));
        }
    }
}
