/*
 * Two bindable view models describing a text slide: SlideInfoViewModel holds the title,
 * description, background and text area, and FontViewModel holds the font settings it references
 * through FontInfo. Every setter stores the value and raises PropertyChanged with the property's
 * name, without comparing it to the old value.
 */
using Prinera.Client.ViewModel.Base;
using System.Windows;
using System.Windows.Media;

namespace Prinera.Client.ViewModel.Edit
{
    public class SlideInfoViewModel : ViewModelBase
    {
        private string _title;
        private string _description;
        private string _background;
        private FontViewModel _fontInfo;
        /// <summary>
        /// The text area is a Rect, a value type, so a changed area must be assigned as a whole to
        /// raise a notification.
        /// </summary>
        private Rect _textarea;

        public Rect TextArea
        {
            get
            {
                return _textarea;
            }
            set
            {
                _textarea = value;
                FirePropertyChangedEvent("TextArea");
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                FirePropertyChangedEvent("Title");
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                FirePropertyChangedEvent("Description");
            }
        }

        /// <summary>
        /// Background is kept as a plain string; nothing here checks or loads it.
        /// </summary>
        public string Background 
        {
            get
            {
                return _background;
            }
            set
            {
                _background = value;
                FirePropertyChangedEvent("Background");
            }
        }

        /// <summary>
        /// Replacing FontInfo raises a notification here, but edits to the current FontViewModel's
        /// properties raise events only on that object.
        /// </summary>
        public FontViewModel FontInfo
        {
            get
            {
                return _fontInfo;
            }
            set
            {
                _fontInfo = value;
                FirePropertyChangedEvent("FontInfo");
            }
        }
    }

    /// <summary>
    /// Font settings for the slide text, each property holding one WPF text setting with its own
    /// change notification.
    /// </summary>
    public class FontViewModel : ViewModelBase
    {
        private double _size;
        private FontFamily _family;
        /// <summary>
        /// Color is a struct, so changing one channel means assigning a whole new Color to get a
        /// notification.
        /// </summary>
        private Color _color;
        private FontWeight _weight;
        private FontStyle _style;
        private TextAlignment _textAlign;

        /// <summary>
        /// Size carries no unit or range check and accepts any double.
        /// </summary>
        public double Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
                FirePropertyChangedEvent("Size");
            }
        }

        public FontWeight Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                _weight = value;
                FirePropertyChangedEvent("Weight");
            }
        }

        public FontStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
                FirePropertyChangedEvent("Style");
            }
        }

        public FontFamily Family
        {
            get
            {
                return _family;
            }
            set
            {
                _family = value;
                FirePropertyChangedEvent("Family");
            }
        }

        public TextAlignment TextAlign
        {
            get
            {
                return _textAlign;
            }
            set
            {
                _textAlign = value;
                FirePropertyChangedEvent("TextAlign");
            }
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
                FirePropertyChangedEvent("Color");
            }
        }
    }
}
