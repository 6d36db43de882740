/*
 * A range slider with start and end thumbs on a canvas, placed in proportion to SelectionStart and
 * SelectionEnd over Total. Update moves both thumbs and two blocks: in Trim mode the blocks cover
 * the parts outside the selection; in other modes Block1 covers the selection and Block2 is shrunk
 * to zero width. A change to any of the four dependency properties, or to the control's size,
 * calls Update. Dragging a thumb captures the mouse and turns pointer X into seconds through the
 * property setters. Those setters round and clamp, while values set directly by bindings skip
 * them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prinera.Client.ViewModel.Edit;

namespace Prinera.Client.Views.Edit
{
    /// <summary>
    /// Interaction logic for TrimChopSlider.xaml
    /// </summary>
    public partial class TrimChopSlider : UserControl
    {
        public TrimChopSlider()
        {
            InitializeComponent();

            // Positions are fractions of the canvas width, so a resize must lay out the thumbs and
            // blocks again.
            SizeChanged += (object sender, SizeChangedEventArgs args) => Update();

            Loaded += (object sender, RoutedEventArgs args) =>
            {
                // The thumb handlers are attached on Loaded rather than in the constructor.
                StartThumb.MouseDown += OnStart;
                EndThumb.MouseDown += OnEnd;
            };
        }

        void Update()
        {
            var canvasWidth = MainCanvas.ActualWidth;

            // A Total of zero or less would make every position a division by zero, so the layout
            // is left as it is.
            if (Total <= 0)
            {
                return;
            }

            // On a 400-pixel canvas with Total 120, a SelectionStart of 30 and a SelectionEnd of
            // 90 put the thumbs at 100 and 300.
            Canvas.SetLeft(StartThumb, SelectionStart / Total * canvasWidth);
            Canvas.SetLeft(EndThumb, SelectionEnd / Total * canvasWidth);

            if (Mode == EditMode.Trim)
            {
                // Trim hides what will be cut off: with the figures above, Block1 spans 0 to 100
                // and Block2 spans 300 to 400.
                Canvas.SetLeft(Block1, 0);
                Block1.Width = SelectionStart / Total * canvasWidth;

                Canvas.SetLeft(Block2, SelectionEnd / Total * canvasWidth);
                Block2.Width = canvasWidth - SelectionEnd / Total * canvasWidth;
            }
            else
            {
                // Other modes mark the middle instead: Block1 starts at 100 and is 200 wide, and
                // Block2 gets zero width.
                Canvas.SetLeft(Block1, SelectionStart / Total * canvasWidth);
                Block1.Width = (SelectionEnd - SelectionStart) / Total * canvasWidth;

                Canvas.SetLeft(Block2, 0);
                Block2.Width = 0;
            }
        }        

        #region STARTTHUMB
        public static readonly DependencyProperty SelectionStartProperty = DependencyProperty.Register("SelectionStart", typeof(double), typeof(TrimChopSlider),
                new PropertyMetadata(0.0, StartChangedCallback));

        static void StartChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var slider = dependencyObject as TrimChopSlider;
            slider.Update();
            // The tooltip shows the start as a clock time: 75 seconds reads 00:01:15.
            slider.StartThumb.ToolTip = TimeSpan.FromSeconds(slider.SelectionStart).ToString(@"hh\:mm\:ss");
        }

        public double SelectionStart
        {
            get
            {
                return (double)GetValue(SelectionStartProperty);
            }
            set
            {
                // Rounding to whole seconds happens first, so the clamps below compare rounded
                // values.
                double newValue = Math.Round(value);

                if(newValue < 0)
                {
                    SetValue(SelectionStartProperty, 0d);
                }
                else if (newValue > SelectionEnd)
                {
                    // A start past the end is pulled back to the end, so the start never passes it
                    // through this setter.
                    SetValue(SelectionStartProperty, SelectionEnd);
                }
                else
                {
                    SetValue(SelectionStartProperty, newValue);
                }
            }
        }
        #endregion

        #region ENDTHUMB
        public static readonly DependencyProperty SelectionEndProperty = DependencyProperty.Register("SelectionEnd", typeof(double), typeof(TrimChopSlider),
                new PropertyMetadata(0.0, EndChangedCallback));

        static void EndChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var slider = dependencyObject as TrimChopSlider;
            slider.Update();
            slider.EndThumb.ToolTip = TimeSpan.FromSeconds(slider.SelectionEnd).ToString(@"hh\:mm\:ss");
        }

        public double SelectionEnd
        {
            get
            {
                return (double)GetValue(SelectionEndProperty);
            }
            set
            {
                double newValue = Math.Round(value);

                if (newValue > Total)
                {
                    // An end past Total is held 0.01 below it: with Total 120, an input of 130.4
                    // rounds to 130 and is stored as 119.99.
                    SetValue(SelectionEndProperty, Total - 0.01);
                }
                else if (newValue < SelectionStart)
                {
                    // An end below the start snaps to the start, so the range can shrink to zero
                    // length but cannot turn inside out.
                    SetValue(SelectionEndProperty, Math.Round(SelectionStart));
                }
                else
                {
                    SetValue(SelectionEndProperty, newValue);
                }
            }
        }
        #endregion

        #region TOTAL
        public static readonly DependencyProperty TotalProperty = DependencyProperty.Register("Total", typeof(double), typeof(TrimChopSlider),
                new PropertyMetadata(0.0, TotalChangedCallback));

        /// <summary>
        /// Total scales every position, so any change to it lays out the slider again.
        /// </summary>
        static void TotalChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as TrimChopSlider).Update();
        }

        public double Total
        {
            get
            {
                return (double)GetValue(TotalProperty);
            }
            set
            {
                SetValue(TotalProperty, value);
            }
        }
        #endregion

        #region MODE
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(EditMode), typeof(TrimChopSlider),
                new PropertyMetadata(EditMode.Playback, ModeChangedCallback));

        /// <summary>
        /// Mode decides whether the blocks cover the outside or the inside of the selection, so a
        /// change in Mode redraws them.
        /// </summary>
        static void ModeChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as TrimChopSlider).Update();
        }

        public EditMode Mode
        {
            get
            {
                return (EditMode)GetValue(ModeProperty);
            }
            set
            {
                SetValue(ModeProperty, value);
            }
        } 
        #endregion

        void OnStart(object sender, MouseButtonEventArgs e)
        {
            // Handled stops the press from bubbling to parent elements; capture keeps moves coming
            // while the pointer is outside the control.
            e.Handled = true;

            Mouse.Capture(this);
            MouseMove += DragStart;

            // recalculate value
            Point point = Mouse.GetPosition(MainCanvas);
            // The pointer X becomes seconds: X 100 on a 400-pixel canvas with Total 120 gives 30,
            // which the setter then rounds and clamps.
            SelectionStart = point.X / MainCanvas.ActualWidth * Total;
        }

        void StopStart()
        {
            // Releases capture and stops listening for moves, then applies the final pointer
            // position as the start.
            Mouse.Capture(null);
            MouseMove -= DragStart;

            // recalculate value
            Point point = Mouse.GetPosition(MainCanvas);
            SelectionStart = point.X / MainCanvas.ActualWidth * Total;
        }

        void DragStart(object sender, MouseEventArgs mouseEventArgs)
        {
            // No button-up handler is attached, so the drag ends on the first move that arrives
            // with the left button released.
            if (mouseEventArgs.LeftButton == MouseButtonState.Released)
            {
                StopStart();
                return;
            }

            // recalculate value
            Point point = Mouse.GetPosition(MainCanvas);
            SelectionStart = point.X / MainCanvas.ActualWidth * Total;
        }

        void OnEnd(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            // Same as the start thumb, but the value goes through SelectionEnd, which clamps to
            // Total and to the current start.
            Mouse.Capture(this);
            MouseMove += DragEnd;

            // recalculate value
            Point point = Mouse.GetPosition(MainCanvas);
            SelectionEnd = point.X / MainCanvas.ActualWidth * Total;
        }

        void StopEnd()
        {
            // Ends the end-thumb drag by releasing capture, removing the move handler and applying
            // the last pointer position.
            Mouse.Capture(null);
            MouseMove -= DragEnd;

            // recalculate value
            Point point = Mouse.GetPosition(MainCanvas);
            SelectionEnd = point.X / MainCanvas.ActualWidth * Total;
        }

        void DragEnd(object sender, MouseEventArgs mouseEventArgs)
        {
            // As with the start thumb, the drag ends on the first move seen after the button is
            // released.
            if (mouseEventArgs.LeftButton == MouseButtonState.Released)
            {
                StopEnd();
                return;
            }

            // recalculate value
            Point point = Mouse.GetPosition(MainCanvas);
            SelectionEnd = point.X / MainCanvas.ActualWidth * Total;
        }
    }
}
