/*
 * A seekbar whose Value assignments go through a swappable handler delegate. Mode picks that
 * handler: playback-style modes store any value, Trim clamps it to the Selection range, and Chop
 * jumps past the selected range. While the user drags, a seek handler takes over that rounds,
 * clamps and raises ValueChanged. Mouse down captures the mouse, swaps in the seek handler and
 * subscribes to move and button-up events. StopSliding undoes all of that and restores the Mode's
 * handler. The thumb is placed with a horizontal translation in proportion to Value over the
 * Minimum–Maximum range.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Prinera.Client.ViewModel.Edit;

namespace Prinera.Client.Views.Edit
{
    /// <summary>
    /// Interaction logic for Seekbar.xaml
    /// </summary>
    public partial class Seekbar : UserControl
    {
        #region Fields

        private double _minimum;
        private double _maximum;
        /// <summary>
        /// Written only by the handler methods; the Value getter returns it directly.
        /// </summary>
        private double _value;
        /// <summary>
        /// True from mouse down until StopSliding.
        /// </summary>
        private bool _sliding;
        /// <summary>
        /// The handler that the Value setter calls; ModeChangedCallback, OnMouseDown and
        /// StopSliding replace it.
        /// </summary>
        private Action<double> _valueHandler;

        #endregion

        #region Events

        /// <summary>
        /// The value has changed.
        /// </summary>
        public event EventHandler<SeekbarEventArgs> ValueChanged;

        protected void OnValueChanged(SeekbarEventArgs e)
        {
            // The delegate is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var valueChanged = ValueChanged;

            if (valueChanged != null)
                valueChanged(this, e);
        }

        /// <summary>
        /// The user has started dragging the thumb.
        /// </summary>
        public event EventHandler SlidingStarted;

        protected void OnSlidingStarted()
        {
            var slidingStarted = SlidingStarted;

            if (slidingStarted != null)
                slidingStarted(this, EventArgs.Empty);
        }

        /// <summary>
        /// The user has stopped dragging the thumb.
        /// </summary>
        public event EventHandler SlidingStopped;

        protected void OnSlidingStopped()
        {
            var slidingStopped = SlidingStopped;

            if (slidingStopped != null)
                slidingStopped(this, EventArgs.Empty);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Seekbar" /> class.
        /// </summary>
        public Seekbar()
        {
            // Assigned before InitializeComponent, so any Value assignment, even one made while
            // the markup loads, finds a handler.
            _valueHandler = PlaybackValueSetter;
            InitializeComponent();
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Picks the handler for the new Mode. AddTitles and AddCredits share the playback handler,
        /// and a Mode not listed keeps the current handler.
        /// </summary>
        private static void ModeChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var seekbar = dependencyObject as Seekbar;

            switch (seekbar.Mode)
            {
                case EditMode.Playback:
                    seekbar._valueHandler = seekbar.PlaybackValueSetter;
                    break;

                case EditMode.Trim:
                    seekbar._valueHandler = seekbar.TrimValueSetter;
                    break;

                case EditMode.Chop:
                    seekbar._valueHandler = seekbar.ChopValueSetter;
                    break;
                case EditMode.AddTitles:
                    seekbar._valueHandler = seekbar.PlaybackValueSetter;
                    break;
                case EditMode.AddCredits:
                    seekbar._valueHandler = seekbar.PlaybackValueSetter;
                    break;
            }

            // Non-playback modes reset Value to 0 through the new handler; in Trim mode with a
            // Selection.Start of 5, that 0 is clamped to 5 and raises ValueChanged.
            if (seekbar.Mode != EditMode.Playback)
            {
                seekbar.Value = 0;
            }

            seekbar.UpdateThumbGfx();
        }

        /// <summary>
        /// Defaults to Playback, which matches the handler the constructor assigns.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(EditMode), typeof(Seekbar),
            new PropertyMetadata(EditMode.Playback, ModeChangedCallback));

        public EditMode Mode
        {
            get { return (EditMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        } 

        #endregion

        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        /// <value>The minimum.</value>
        public double Minimum
        {
            get { return _minimum; }
            set
            {
                _minimum = value;
                // The thumb is moved again whenever the range changes, because its offset depends
                // on Maximum minus Minimum.
                UpdateThumbGfx();
            }
        }

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        /// <value>The maximum.</value>
        public double Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                UpdateThumbGfx();
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public double Value
        {
            get { return _value; }
            set
            {
                // There is no check here; the current handler alone decides what is stored,
                // clamped or raised.
                _valueHandler(value);
            }
        }

        /// <summary>
        /// Read by the Trim and Chop handlers, so it must be set before a value reaches them in
        /// those modes.
        /// </summary>
        public TrimChopSelectionViewModel Selection { get; set; }

        /// <summary>
        /// Called when [mouse down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
        void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from bubbling to parent elements.
            e.Handled = true;

            _sliding = true;
            // The seek handler replaces the Mode's handler for the whole drag, including the first
            // value computed below.
            _valueHandler = SeekValueSetter;
            // Capture keeps move and button-up events coming to this control after the pointer
            // leaves it.
            Mouse.Capture(this);
            MouseMove += DragSlider;
            MouseLeftButtonUp += OnMouseUp;

            // recalculate value
            Point point = Mouse.GetPosition(MainCanvas);
            // The pointer X is scaled to the range: at X 100 on a 400-pixel canvas with Maximum
            // 120 and Minimum 0, Value becomes 30.
            Value = point.X / MainCanvas.ActualWidth * (_maximum - _minimum);

            // Raised after the first seek value, so listeners have already had ValueChanged for
            // the press point.
            OnSlidingStarted();
        }

        void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            StopSliding();
        }

        /// <summary>
        /// Stop sliding.
        /// </summary>
        void StopSliding()
        {
            // recalculate value
            Point point = Mouse.GetPosition(MainCanvas);
            // This final assignment still goes through the seek handler, so the release point can
            // raise ValueChanged before SlidingStopped.
            Value = point.X / MainCanvas.ActualWidth * (_maximum - _minimum);

            // Capture is released and both handlers are removed, so later mouse movement no longer
            // moves the thumb.
            Mouse.Capture(null);
            _sliding = false;

            MouseMove -= DragSlider;
            MouseLeftButtonUp -= OnMouseUp;

            OnSlidingStopped();

            // Puts back the Mode's handler, in the same way as ModeChangedCallback, once the drag
            // is over.
            switch (Mode)
            {
                case EditMode.Playback:
                    _valueHandler = PlaybackValueSetter;
                    break;

                case EditMode.Trim:
                    _valueHandler = TrimValueSetter;
                    break;

                case EditMode.Chop:
                    _valueHandler = ChopValueSetter;
                    break;
                case EditMode.AddTitles:
                    _valueHandler = PlaybackValueSetter;
                    break;
                case EditMode.AddCredits:
                    _valueHandler = PlaybackValueSetter;
                    break;
            }
        }

        /// <summary>
        /// Drags the slider.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="mouseEventArgs">The <see cref="System.Windows.Input.MouseEventArgs" /> instance containing the event data.</param>
        void DragSlider(object sender, MouseEventArgs mouseEventArgs)
        {
            // A move with the button up is ignored; the release itself is handled through
            // MouseLeftButtonUp and StopSliding.
            if (mouseEventArgs.LeftButton == MouseButtonState.Released) return;

            // recalculate value
            Point point = Mouse.GetPosition(MainCanvas);
            Value = point.X / MainCanvas.ActualWidth * (_maximum - _minimum);
        }

        /// <summary>
        /// Updates the thumb GFX.
        /// </summary>
        void UpdateThumbGfx()
        {
            // The offset is Value times pixels per unit: on a 400-pixel canvas with a range of
            // 120, a Value of 30 moves the thumb 100 pixels.
            Thumb.RenderTransform = new TranslateTransform((MainCanvas.ActualWidth / (Maximum - Minimum)) * Value, 0);
        }

        /// <summary>
        /// Values outside Selection are clamped to its edge and raise ValueChanged, so listeners
        /// learn of the correction; values inside are stored without an event.
        /// </summary>
        void TrimValueSetter(double value)
        {
            if (value < Selection.Start)
            {
                _value = Selection.Start;
                OnValueChanged(new SeekbarEventArgs { Value = _value });
            }
            else if (value > Selection.End)
            {
                _value = Selection.End;
                OnValueChanged(new SeekbarEventArgs { Value = _value });
            }
            else
            {
                _value = value;
            }

            UpdateThumbGfx();
        }

        void ChopValueSetter(double value)
        {
            // Negative input is treated as 0 before the selection and maximum checks.
            if (value < 0)
            {
                value = 0;
            }

            // The comparisons are strict: with a Selection of 10 to 20, a value of 15 jumps to 20
            // and raises ValueChanged, while 10 or 20 is stored as given.
            if (value > Selection.Start && value < Selection.End)
            {
                _value = Selection.End;
                OnValueChanged(new SeekbarEventArgs { Value = _value });
            }
            else if (value > _maximum)
            {
                // Values past Maximum are held 0.1 below it, and no event is raised.
                _value = _maximum - 0.1;
            }
            else
            {
                _value = value;
            }

            UpdateThumbGfx();
        }

        /// <summary>
        /// Stores any value unchanged and raises no event; it is used for Playback, AddTitles and
        /// AddCredits.
        /// </summary>
        void PlaybackValueSetter(double value)
        {
            _value = value;
            UpdateThumbGfx();
        }

        void SeekValueSetter(double value)
        {
            // Seek positions are whole units: 42.6 becomes 43.
            value = Math.Round(value);

            // limiters
            if (value < 0)
            {
                value = 0;
            }
            else if (value > _maximum)
            {              
                // Held 0.1 below Maximum: with Maximum 120, a value of 130 becomes 119.9.
                value = _maximum - 0.1;
            }

            // A change smaller than half a unit is dropped, so a drag within the same whole value
            // raises no repeated ValueChanged.
            if (Math.Abs(value - _value) < 0.5) return;

            _value = value;
            UpdateThumbGfx();

            // Raised only after the stored value and thumb have been updated, so handlers that
            // read Value see the new position.
            OnValueChanged(new SeekbarEventArgs { Value = _value });   
        }

        #region SeekbarEventArgs Class

        /// <summary>
        /// Event args for the <see cref="Seekbar.ValueChanged" /> event.
        /// </summary>
        public class SeekbarEventArgs : EventArgs
        {
            /// <summary>
            /// A new value was assigned to the seekbar.
            /// </summary>
            public double Value { get; set; }
        } 

        #endregion
    }
}
