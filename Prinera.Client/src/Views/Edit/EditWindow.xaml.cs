/*
 * Hosts a full-screen video editing window that keeps a seek slider in step with the media
 * playback of an EditSessionViewModel and overlays editable title and description text on a slide
 * canvas. When the DataContext is set, the window subscribes to the view model's property changes
 * and wires handlers onto its playback and selection objects. A 30 ms DispatcherTimer, started and
 * stopped by the playback's IsPlaying changes, copies the media position into the slider and
 * enforces the trim and chop bounds. Text layout is rebuilt from the slide info's percentage-based
 * text area whenever the theme updates or the mode switches to titles or credits, and typed text
 * is written back to the slide info when a text box loses focus. A multi-value converter at the
 * end decides whether the player is visible.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using Prinera.Client.Dpi;
using Prinera.Client.ViewModel;
using Prinera.Client.ViewModel.Edit;
using Prinera.Contracts.Deployment;
using Prinera.Utilities.Localization;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Threading.Timer;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using Path = System.IO.Path;
using System.ComponentModel;
using System.Windows.Data;

namespace Prinera.Client.Views.Edit
{
    /// <summary>
    /// Interaction logic for EditWindow.xaml
    /// </summary>
    public partial class EditWindow : DpiAwareWindow
    {
        /// <summary>
        /// Drives the slider and position text while media plays. It is started and stopped only
        /// from the IsPlaying handler in WirePlayback.
        /// </summary>
        readonly DispatcherTimer _pollTimer;

        /// <summary>
        /// Set from DataContext on every DataContextChanged. It stays null until a context of type
        /// EditSessionViewModel arrives, and most handlers below dereference it without a check.
        /// </summary>
        EditSessionViewModel _viewmodel;

        #region Constructors

        /// <summary>
        /// Wires all the window's event handlers. No media is touched here, because the view model
        /// only becomes available later through DataContextChanged.
        /// </summary>
        public EditWindow()
        {
            InitializeComponent();

            // The logo is loaded only for Prinera partner deployments. For any other partner, both
            // image sources are cleared.
            if ( new DeploymentSettings().Partner == PartnerNames.Prinera )
            {
                // Any failure while building the bitmap, such as a malformed URI or an unreadable
                // file, is swallowed so the window still opens. The two image sources then keep
                // whatever they had before.
                try
                {
                    BitmapImage logo = new BitmapImage();
                    logo.BeginInit();
                    logo.UriSource = new Uri(MainViewModel.Current.Logo);
                    // OnLoad decodes the whole image during EndInit, so the source file is not
                    // held open afterwards.
                    logo.CacheOption = BitmapCacheOption.OnLoad;
                    logo.EndInit();
                    CreditsLogo.Source = logo;
                    ImgLogo.Source = logo;
                }
                catch
                {
                    
                }
            }
            else
            {
                ImgLogo.Source = null;
                CreditsLogo.Source = null;
            }
            

            // Place the default title text
            TitlePlaceHolder.AppendText(LocalizationManager.GetValue("S_SlideTitleDefaultText"));
            DescPlaceHolder.AppendText(LocalizationManager.GetValue("S_SlideDesc1DefaultText") + Environment.NewLine + LocalizationManager.GetValue("S_SlideDesc1DefaultText"));

            _pollTimer = new System.Windows.Threading.DispatcherTimer();
            // A 30 ms interval gives roughly 33 slider updates per second.
            _pollTimer.Interval = TimeSpan.FromMilliseconds(30);
            _pollTimer.Tick += (s, e) =>
                       {
                           scrubber.Value = _viewmodel.MediaPlayback.MediaPosition;
                           // Floor makes the label show whole seconds only. For example, 3725.8 s
                           // is displayed as 01:02:05.
                           PlaybackPositionTxt.Text = TimeSpan.FromSeconds(Math.Floor(scrubber.Value)).ToString(@"hh\:mm\:ss");
                           // In Trim mode, playback loops back to the selection start and pauses
                           // once it reaches the selection end. With a selection of 10–25 s, a
                           // tick at 25.02 s seeks to 10 and pauses.
                           if ( _viewmodel.Mode == EditMode.Trim && scrubber.Value >= _viewmodel.Selection.End )
                           {
                               _viewmodel.MediaPlayback.Seek(_viewmodel.Selection.Start);
                               _viewmodel.MediaPlayback.Pause();
                           }
                           // In Chop mode, the limit is Selection.Total rather than End. Reaching
                           // it rewinds to 0 and pauses.
                           if ( _viewmodel.Mode == EditMode.Chop && scrubber.Value >= _viewmodel.Selection.Total )
                           {
                               _viewmodel.MediaPlayback.Seek(0);
                               _viewmodel.MediaPlayback.Pause();
                           }
                       };

            // Seekbar controls:
            scrubber.Minimum = 0;
            // Moving the slider seeks the media to the slider's new value in seconds and refreshes
            // the position label.
            scrubber.ValueChanged += ( o, eventArgs ) =>
                                                    {
                                                        _viewmodel.MediaPlayback.Seek(eventArgs.Value);
                                                        PlaybackPositionTxt.Text = TimeSpan.FromSeconds(scrubber.Value).ToString(@"hh\:mm\:ss");
                                                    };

            // While the user drags, the current position is shown in place of the selection-start
            // label.
            scrubber.SlidingStarted += ( o, eventArgs ) =>
                                  {
                                      PlaybackPositionTxt.Visibility = Visibility.Visible;
                                      SelectionStartTxt.Visibility = Visibility.Collapsed;
                                  };
            // Releasing the slider always resumes playback, even if the media was paused before
            // the drag began.
            scrubber.SlidingStopped += ( o, eventArgs ) => this._viewmodel.MediaPlayback.Play();

            // Each new EditSessionViewModel gets a fresh PropertyChanged subscription. Playback
            // and selection are wired immediately, and later replacements of those objects are
            // re-wired through the "MediaPlayback" and "Selection" notifications.
            DataContextChanged += ( sender, args ) =>
                                {
                                    _viewmodel = DataContext as EditSessionViewModel;
                                    if ( _viewmodel == null ) return;
                                    _viewmodel.PropertyChanged += ( o, eventArgs ) =>
                                                                {
                                                                    // On a theme update, any imported background image
                                                                    // is dropped. The text is laid out again before the
                                                                    // placeholder checks run, because those checks read
                                                                    // the text that UpdateRichTextTheme has just put in
                                                                    // the boxes.
                                                                    if ( eventArgs.PropertyName == "ThemeUpdated" )
									                                {
                                                                        SlideCanvas.Background = null;
                                                                        UpdateRichTextTheme();
                                                                        ShowTitlePlaceholder();
                                                                        ShowDescPlaceholder();
                                                                    }
                                                                    if ( eventArgs.PropertyName == "MediaPlayback" )
									                                {
                                                                        WirePlayback();
                                                                    }
                                                                    if (eventArgs.PropertyName == "Selection")
									                                {
                                                                        WireSelection();
                                                                    }
                                                                    if ( eventArgs.PropertyName == "Mode" )
									                                {
                                                                        // Only the AddTitles and AddCredits modes show the
                                                                        // text overlay, so the layout is recomputed only
                                                                        // when switching into them.
                                                                        if ( _viewmodel.Mode == EditMode.AddTitles || _viewmodel.Mode == EditMode.AddCredits )
									                                    {
                                                                            UpdateRichTextTheme();
                                                                        }
                                                                    }
                                                                };
                                    if ( _viewmodel != null )
                                    {
                                        WirePlayback();
                                        WireSelection();
                                    }
                                };
            // Manual startup location lets PlaceWindow set Left and Top itself instead of WPF
            // centring the window.
            WindowStartupLocation = WindowStartupLocation.Manual;
            // Place onscreen on load    
            Loaded += (sender, args) =>
                    {
                        // This runs in Loaded because PlaceWindow needs a PresentationSource,
                        // which exists only once the window is connected to a visual tree.
                        PlaceWindow();
                        // The key handler is attached on load and removed on unload, so arrow keys
                        // act only while the window is shown.
                        KeyUp += HandleKeys;
                    };
            Unloaded += ( sender, args ) =>
                      {
                          KeyUp -= HandleKeys;
                      };
        }

        /// <summary>
        /// The arrow keys step playback by 5 seconds, clamped to the range from 0 to MediaDuration.
        /// At 3 s, Left seeks to 0. At 118 s with a 120 s duration, Right seeks to 120.
        /// </summary>
        private void HandleKeys( object sender, KeyEventArgs args )
        {
            if ( args.Key == Key.Left )
            {
                _viewmodel.MediaPlayback.Seek(Math.Max(scrubber.Value - 5, 0)); 
            }
            else if ( args.Key == Key.Right )
            {
                _viewmodel.MediaPlayback.Seek(Math.Min(scrubber.Value + 5, _viewmodel.MediaPlayback.MediaDuration));
            }
        }

        #endregion

        #region Slide Background Helper Functions

        /// <summary>
        /// Sizes the window to the working area of the screen found from
        /// MainWindow.MainWindowHandle. Screen.WorkingArea is in device pixels, so each value is
        /// divided by the DPI scale to get WPF units. At 150% scaling, a 2880-pixel-wide work area
        /// becomes a 1920-unit-wide window.
        /// </summary>
        void PlaceWindow()
        {
            System.Windows.PresentationSource source = System.Windows.PresentationSource.FromVisual( this );

            // M11 and M22 of TransformToDevice are the horizontal and vertical DPI scale factors,
            // which are 1.0 at 96 DPI.
            double scaleX = source.CompositionTarget.TransformToDevice.M11;
            double scaleY = source.CompositionTarget.TransformToDevice.M22;
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(MainWindow.MainWindowHandle);
            this.Left = ( ( screen.WorkingArea.Left - 1 ) / scaleX );
            this.Top = ( screen.WorkingArea.Top / scaleY );
            this.Width = ( screen.WorkingArea.Width / scaleX );
            this.Height = ( screen.WorkingArea.Height / scaleY );
        }

        /// <summary>
        /// Rebuilds position, size, font and content of the title and description boxes and their
        /// placeholders from SlideInfo. It does nothing when SlideInfo is null.
        /// </summary>
        void UpdateRichTextTheme()
        {
            // Update position, size, content and font settings:
            SlideInfoViewModel viewModel = _viewmodel.SlideInfo;
            if ( viewModel == null ) return;

            // TextArea values are percentages of Richtextpanel's current size. For an 800×600
            // panel and a TextArea of 10, 10, 80, 16.67, this gives left 80, top 60, width 640 and
            // height 100. Before layout has run, ActualWidth and ActualHeight are 0, so every
            // value is 0.
            double left = viewModel.TextArea.Left * Richtextpanel.ActualWidth / 100;
            double top = viewModel.TextArea.Top * Richtextpanel.ActualHeight / 100;
            double width = viewModel.TextArea.Width * Richtextpanel.ActualWidth / 100;
            double height = viewModel.TextArea.Height * Richtextpanel.ActualHeight / 100;

            // Title Textbox
            TitleGrid.SetValue( Canvas.LeftProperty, left );
            TitleGrid.SetValue( Canvas.TopProperty, top );
            TitleGrid.Width = width;
            TitleGrid.Height = height;

            // Title text is 60% of the text-area height, so a height of 100 gives 60 px. The
            // description below uses 30%, which gives 30 px.
            TitleTextBox.Document.FontSize = height * 0.6;
            TitleTextBox.Document.FontFamily = viewModel.FontInfo.Family;
            TitleTextBox.Document.FontWeight = viewModel.FontInfo.Weight;
            TitleTextBox.Document.FontStyle = viewModel.FontInfo.Style;
            TitleTextBox.Document.TextAlignment = viewModel.FontInfo.TextAlign;
            TitleTextBox.Foreground = new SolidColorBrush(viewModel.FontInfo.Color);

            // Clearing the blocks before appending replaces the box content with the stored title
            // instead of adding to it.
            TitleTextBox.Document.Blocks.Clear();
            TitleTextBox.AppendText(viewModel.Title);

            // Title PlaceHolder
            TitlePlaceHolder.Document.FontSize = height * 0.6;
            TitlePlaceHolder.Document.FontFamily = viewModel.FontInfo.Family;
            TitlePlaceHolder.Document.FontWeight = viewModel.FontInfo.Weight;
            TitlePlaceHolder.Document.FontStyle = viewModel.FontInfo.Style;
            TitlePlaceHolder.Document.TextAlignment = viewModel.FontInfo.TextAlign;
            TitlePlaceHolder.Foreground = new SolidColorBrush(viewModel.FontInfo.Color);

            // Desc Textbox
            DescrGrid.SetValue( Canvas.LeftProperty, left );
            // The description sits 10 units below the title and takes the remaining height minus
            // 40. With a panel height of 600, top = 60 and height = 100, it starts at 170 and is
            // 400 high. If top + height + 40 exceeds the panel height, the height is held at 0,
            // since WPF rejects a negative Height.
            DescrGrid.SetValue( Canvas.TopProperty, top + height + 10 );
            DescrGrid.Width = width;
            DescrGrid.Height = Math.Max(0, Richtextpanel.ActualHeight - top - height - 40) ;
            DescTextBox.Height = Math.Max(0, Richtextpanel.ActualHeight - top - height - 40);
            DescPlaceHolder.Height = Math.Max(0, Richtextpanel.ActualHeight - top - height - 40);
            DescTextBox.Document.FontSize = height * 0.3;
            DescTextBox.Document.FontFamily = viewModel.FontInfo.Family;
            DescTextBox.Document.FontWeight = viewModel.FontInfo.Weight;
            DescTextBox.Document.FontStyle = viewModel.FontInfo.Style;
            DescTextBox.Document.TextAlignment = viewModel.FontInfo.TextAlign;
            DescTextBox.Foreground = new SolidColorBrush(viewModel.FontInfo.Color);

            // The description box content is replaced in the same way with the stored description.
            DescTextBox.Document.Blocks.Clear();
            DescTextBox.AppendText(viewModel.Description);

            // Desc PlaceHolder
            DescPlaceHolder.Document.FontSize = height * 0.3;
            DescPlaceHolder.Document.FontFamily = viewModel.FontInfo.Family;
            DescPlaceHolder.Document.FontWeight = viewModel.FontInfo.Weight;
            DescPlaceHolder.Document.FontStyle = viewModel.FontInfo.Style;
            DescPlaceHolder.Document.TextAlignment = viewModel.FontInfo.TextAlign;
            DescPlaceHolder.Foreground = new SolidColorBrush(viewModel.FontInfo.Color);
        }

        /// <summary>
        /// Hooks the current playback object when it is not null. Each call adds another handler,
        /// and handlers on earlier playback objects are not removed.
        /// </summary>
        void WirePlayback()
        {
            if ( _viewmodel.MediaPlayback != null )
            {
                _viewmodel.MediaPlayback.PropertyChanged += ( s, e ) =>
                                                          {
                                                              if ( e.PropertyName == "IsPlaying" )
                                                              {
                                                                  switch (_viewmodel.Mode)
                                                                  {
                                                                      case EditMode.Playback:
                                                                          // In Playback mode the position label stays visible
                                                                          // whether playing or paused.
                                                                          if ( _viewmodel.MediaPlayback.IsPlaying )
                                                                          {
                                                                              this._pollTimer.Start();
                                                                              PlaybackPositionTxt.Visibility = Visibility.Visible;
                                                                              SelectionStartTxt.Visibility = Visibility.Collapsed;
                                                                          }
                                                                          else
                                                                          {
                                                                              this._pollTimer.Stop();
                                                                              PlaybackPositionTxt.Visibility = Visibility.Visible;
                                                                              SelectionStartTxt.Visibility = Visibility.Collapsed;
                                                                          }
                                                                          break;
                                                                      default:
                                                                          // In every other mode, pausing switches the label
                                                                          // back to the selection start, and playing shows the
                                                                          // live position.
                                                                          if ( _viewmodel.MediaPlayback.IsPlaying )
                                                                          {
                                                                              this._pollTimer.Start();
                                                                              PlaybackPositionTxt.Visibility = Visibility.Visible;
                                                                              SelectionStartTxt.Visibility = Visibility.Collapsed;
                                                                          }
                                                                          else
                                                                          {
                                                                              this._pollTimer.Stop();
                                                                              PlaybackPositionTxt.Visibility = Visibility.Collapsed;
                                                                              SelectionStartTxt.Visibility = Visibility.Visible;
                                                                          }
                                                                          break;
                                                                  }
                                                              }
                                                              if ( e.PropertyName == "MediaDuration" )
                                                              {
                                                                  // A new duration resets the slider range to the
                                                                  // range from 0 to MediaDuration and moves the slider
                                                                  // back to the start.
                                                                  scrubber.Maximum = _viewmodel.MediaPlayback.MediaDuration;
                                                                  scrubber.Value = 0;
                                                              }
                                                          };
            }
        }

        /// <summary>
        /// Hands the selection object to the slider. Any change to the selection then pauses
        /// playback, so the user edits the range against a still frame.
        /// </summary>
        void WireSelection()
        {
            scrubber.Selection = _viewmodel.Selection;
            _viewmodel.Selection.PropertyChanged += ( s, e ) =>
                                                  {
                                                      if ( this._viewmodel.MediaPlayback.IsPlaying )
                                                          this._viewmodel.MediaPlayback.Pause();
                                                  };
        }

        void ShowTitlePlaceholder()
        {
            // A TextRange spanning the whole document yields its full plain text. Whitespace-only
            // text counts as empty after Trim, so the placeholder still shows.
            TextRange textRange = new TextRange( TitleTextBox.Document.ContentStart, TitleTextBox.Document.ContentEnd );
            // Hidden, rather than Collapsed, keeps the placeholder's layout slot when text is
            // present.
            TitlePlaceHolder.Visibility = string.IsNullOrEmpty( textRange.Text.Trim() ) ? Visibility.Visible : Visibility.Hidden;
        }

        void ShowDescPlaceholder()
        {
            TextRange textRange = new TextRange( DescTextBox.Document.ContentStart, DescTextBox.Document.ContentEnd );
            DescPlaceHolder.Visibility = string.IsNullOrEmpty( textRange.Text.Trim() ) ? Visibility.Visible : Visibility.Hidden;
        }

        #endregion

        #region Event handlers:

        // Imports a image from a file
        private void OnStartImport(object sender, RoutedEventArgs e)
        {
            // The WinForms dialog lists only .jpg, .bmp and .jpeg files. A cancelled dialog leaves
            // the background unchanged.
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog { Filter = "Images|*.jpg; *.bmp; *.jpeg;" };
            var result = ofd.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The chosen image fills the slide canvas until the next "ThemeUpdated"
                // notification clears the background.
                SlideCanvas.Background = new ImageBrush(new BitmapImage(new Uri(ofd.FileName)));
            }
        }

        #region Title

        private void OnTitleTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // Making placeholder invisible, when we got focus on a textbox.
            TitlePlaceHolder.Visibility = Visibility.Collapsed;

            TitleHandle.Stroke = Brushes.Black;
            // An alpha of 100 out of 255 draws the drag handle outline as semi-transparent black
            // while the title box has focus.
            TitleHandle.Stroke = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
        }

        /// <summary>
        /// Losing focus hides the handle, stores the trimmed title in SlideInfo, and then shows the
        /// placeholder again if the box is empty.
        /// </summary>
        private void OnTitleTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TitleHandle.Stroke = Brushes.Transparent;
            TextRange textRange = new TextRange(TitleTextBox.Document.ContentStart, TitleTextBox.Document.ContentEnd);
            _viewmodel.SlideInfo.Title = textRange.Text.Trim();
            ShowTitlePlaceholder();
        }

        #endregion

        #region Description

        /// <summary>
        /// The description handle gets the same semi-transparent outline as the title handle.
        /// </summary>
        private void OnDescTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            DescHandle.Stroke = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
            // Making placeholder invisible, when we got focus on a textbox.
            DescPlaceHolder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Saves the trimmed description into SlideInfo in the same way as the title. A box holding
        /// only whitespace stores an empty string.
        /// </summary>
        private void OnDescTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            DescHandle.Stroke = Brushes.Transparent;
            TextRange textRange = new TextRange(DescTextBox.Document.ContentStart, DescTextBox.Document.ContentEnd);
            _viewmodel.SlideInfo.Description = textRange.Text.Trim();
            ShowDescPlaceholder();
        }
        #endregion

        /// <summary>
        /// Mouse entry reveals the formatting bar. Nothing here hides it again.
        /// </summary>
        private void OnTitleTextBoxMouseEnter(object sender, MouseEventArgs e)
        {
            TitleFormatBar.Visibility = Visibility.Visible;
        }

        private void OnDescTextBoxMouseEnter(object sender, MouseEventArgs e)
        {
            DescFormatBar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Passes the link's absolute URI to Process.Start. Marking the event handled stops the
        /// RequestNavigate event from being processed further.
        /// </summary>
        void OnHyperlinkClicked( object sender, RequestNavigateEventArgs e )
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void OnMinimizeClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Pauses playback, hides both placeholders, and disables the clicked button for about one
        /// second. A thread-pool thread sleeps for that time and then re-enables the button through
        /// its Dispatcher, because WPF controls may only be changed on the thread that owns them.
        /// </summary>
        private void OnApply(object sender, RoutedEventArgs e)
        {
            if (_viewmodel.MediaPlayback.IsPlaying)
            {
                _viewmodel.MediaPlayback.Pause();
            }
            TitlePlaceHolder.Visibility = Visibility.Collapsed;
            DescPlaceHolder.Visibility = Visibility.Collapsed;
            var applyBtn = sender as Button;
            applyBtn.IsEnabled = false;
            ThreadPool.QueueUserWorkItem(a =>
            {
                Thread.Sleep(1000);
                applyBtn.Dispatcher.Invoke((Action) (() =>
                {
                    applyBtn.IsEnabled = true;
                }));
            });
        }
        /// <summary>
        /// Follows the same pause-and-disable pattern as OnApply, but leaves the placeholders as
        /// they are.
        /// </summary>
        void OnDoneClick(object sender, RoutedEventArgs e)
        {

            if ( _viewmodel.MediaPlayback.IsPlaying)
            {
                _viewmodel.MediaPlayback.Pause();
            }            

            var applyBtn = sender as Button;
            applyBtn.IsEnabled = false;
            ThreadPool.QueueUserWorkItem(a =>
            {
                Thread.Sleep(1000);
                applyBtn.Dispatcher.Invoke((Action) (() =>
                {
                    applyBtn.IsEnabled = true;
                }));
            });
        }

        /// <summary>
        /// Holds the cursor's offset inside the dragged grid at the moment the drag began.
        /// Subtracting it keeps the grid fixed relative to the cursor. Title and description share
        /// it, so only one drag can be in progress at a time.
        /// </summary>
        private Point _delta;

        /// <summary>
        /// Capturing the mouse on SlideCanvas keeps move events arriving even when the cursor
        /// leaves the grid or the canvas.
        /// </summary>
        void StartTitleDrag(object sender, MouseButtonEventArgs e)
        {
            _delta = Mouse.GetPosition( TitleGrid );
            Mouse.Capture( SlideCanvas );
            SlideCanvas.PreviewMouseMove += MoveTitle;
        }

        void StartDescDrag( object sender, MouseButtonEventArgs e )
        {
            _delta = Mouse.GetPosition( DescrGrid );
            Mouse.Capture( SlideCanvas );
            SlideCanvas.PreviewMouseMove += MoveDesc;
        }

        /// <summary>
        /// A drag ends on the first move event seen after the left button is released, which
        /// releases capture and unsubscribes. With _delta at (20, 5) and the cursor at (300, 200)
        /// on the canvas, the title is placed at Left 280 and Top 195.
        /// </summary>
        void MoveTitle( object sender, MouseEventArgs e )
        {
            if ( e.LeftButton == MouseButtonState.Released )
            {
                Mouse.Capture( null );
                SlideCanvas.PreviewMouseMove -= MoveTitle;
                return;
            }

            Point newLocation = Mouse.GetPosition( SlideCanvas );
            Canvas.SetTop( TitleGrid, newLocation.Y - _delta.Y );
            Canvas.SetLeft( TitleGrid, newLocation.X - _delta.X );
        }



        /// <summary>
        /// Mirrors MoveTitle for the description grid, using the same shared _delta.
        /// </summary>
        void MoveDesc( object sender, MouseEventArgs e )
        {
            if ( e.LeftButton == MouseButtonState.Released )
            {
                Mouse.Capture( null );
                SlideCanvas.PreviewMouseMove -= MoveDesc;
                return;
            }
            Point newLocation = Mouse.GetPosition( SlideCanvas );
            Canvas.SetTop( DescrGrid, newLocation.Y - _delta.Y );
            Canvas.SetLeft( DescrGrid, newLocation.X - _delta.X );
        }

        /// <summary>
        /// Asks the clicked Grid to take focus. If it accepts, the focused text box loses focus,
        /// and its LostFocus handler saves the text.
        /// </summary>
        void Defocus( object sender, MouseButtonEventArgs e )
        {
            ( sender as Grid ).Focus();
        }


        #endregion
    }
    //End of EditWindow class

    #region Value Converters

    public class PlayerVisibilityConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        /// <summary>
        /// Returns Visible only when values[0] is an EditSessionViewModel that is not processing
        /// and shows neither the instructions dialog nor the cancel confirmation, and whose mode is
        /// Trim, Chop or Playback. An empty values array, a value of another type, or any other
        /// state returns Collapsed.
        /// </summary>
        public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
        	EditSessionViewModel viewmodel = values.Length > 0 ? values[0] as EditSessionViewModel : null;
            if (viewmodel != null 
             && viewmodel.Processing.IsProcessing == false 
             && viewmodel.Instructions.ShowDialog == false 
             && viewmodel.DisplayCancelConfirmation == false
             && ((viewmodel.Mode == EditMode.Trim || viewmodel.Mode == EditMode.Chop)
                || viewmodel.Mode == EditMode.Playback))
                return Visibility.Visible;
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Returning null means this converter can only be used one way, from the view model to the
        /// view.
        /// </summary>
        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
        {
            return null;
        }

        #endregion
    }

    #endregion
}
