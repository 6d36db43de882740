/*
 * Drives the screen-annotation toolbar for one monitor. Each tool button binds to a
 * DelegateCommand that is created lazily. The command's action sets a family of paired On/Off
 * flags so that at most one tool shows as active, then selects the matching ToolType on the
 * drawing canvas resolved from AppComposer. Most tool names are fetched through
 * LocalizationManager and parsed into ToolType, so the resource text must match an enum member
 * name. The ClickThrough property links the view model to the overlay window: it asks the media
 * controller to let input pass through the window handle and swaps the background between none and
 * a nearly transparent brush. Undo and redo availability is copied into flags both after each undo
 * or redo command and whenever the canvas raises its status event.
 */
#region

using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Prinera.Client.Commands;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.Utilities.DrawToolsLib;
using Prinera.Utilities.Localization;
using System.Windows.Media;

#endregion

namespace Prinera.Client.ViewModel
{
   /// <summary>
   /// View model for the drawing overlay of a single monitor. Every tool, undo, redo and pen call
   /// goes through the canvas held in _inkCanvas, so that canvas must exist before any command or
   /// pen setter runs.
   /// </summary>
   public class DrawViewModel : ViewModelBase, IScreenDrawViewModel
   {
      #region Fields

      /// <summary>
      /// Handle of the overlay window, passed to the media controller whenever ClickThrough is
      /// assigned. It is still IntPtr.Zero while the constructor runs, because nothing assigns it
      /// before Initialize.
      /// </summary>
      private IntPtr _drawToolContainerWindowHwnd;

      /// <summary>
      /// Backing fields for commands. Each is created on the first read of its property and reused
      /// afterwards, so every binding gets the same instance.
      /// </summary>
      private ICommand _freeHandDrawStartCommand;
      private ICommand _freeHandDrawStopCommand;
      private ICommand _highLighterStartCommand;
      private ICommand _highLighterStopCommand;
      private ICommand _clearDrawingCommand;
      private ICommand _desktopAcessCommand;
      private ICommand _redoDrawingCommand;
      private ICommand _undoDrawingCommand;
      private ICommand _drawRectangleCommand;
      private ICommand _drawCircleCommand;
      private ICommand _drawLineCommand;
      private ICommand _drawArrowCommand;
      private ICommand _stopDrawArrowCommand;
      private ICommand _stopDrawRectangleCommand;
      private ICommand _stopDrawCircleCommand;
      private ICommand _stopDrawLineCommand;

      private ICommand _desktopAcessStopCommand;
      private ICommand _closeDrawSettingsWindowCommand;
      private ICommand _doneCommand;

      /// <summary>
      /// Each tool has an On flag and an Off flag, and the command methods keep them as opposites
      /// so the view can bind to either state directly. IsDrawText has no stored Off partner;
      /// IsDrawTextOff is computed from it.
      /// </summary>
      private bool _isHighLighterOff;
      private bool _isHighLighterOn;
      private bool _isFreeHandDrawOff;
      private bool _isFreeHandDrawOn;
      private bool _clickThrough;
      private bool _isDrawRectangleOff;
      private bool _isDrawRectangleOn;
      private bool _isDrawCircleOff;
      private bool _isDrawCircleOn;
      private bool _isDrawLineOff;
      private bool _isDrawLineOn;
      private bool _isDrawArrowOff;
      private bool _isDrawArrowOn;
      private bool _isDrawText;
      private bool _isDesktopAccessOn;
      private bool _isDesktopAccessOff;
      private bool _isUndoOff;
      private bool _isUndoOn;
      private bool _isRedoOff;
      private bool _isRedoOn;

      /// <summary>
      /// Resolved from AppComposer in Initialize. It receives tool selection, highlighter mode,
      /// line width, colour, undo, redo and delete-all calls.
      /// </summary>
      private IDrawingCanvas _inkCanvas;
      private Brush _background;

      /// <summary>
      /// Pen state. _penSize and _brushSize start at 3 in Initialize; of the three, only PenSize
      /// and PenColor forward changes to the canvas.
      /// </summary>
      private System.Windows.Media.Color _penColor;
      private double _penSize;
      private int _brushSize;

      /// <summary>
      /// Events exposed to the hosting windows. The close request is raised by
      /// OnScreenDrawWinwindowCloseRequested, and none of the methods here raise the
      /// settings-visibility event.
      /// </summary>
      public event EventHandler<EventArgs> OnDrawSettingsWindowVisibilityChanged;
      public event EventHandler<EventArgs> OnDrawWindowCloseRequested;
      #endregion

      public event EventHandler MinimizeTools;
      /// <summary>
      /// Copies the delegate into a local before the null check, so an unsubscribe between the
      /// check and the call cannot leave a null to invoke. Raised at Background priority by OnDone.
      /// </summary>
      protected void OnMinimizeTools()
      {
         var handler = MinimizeTools;
         if (handler != null) handler(this, EventArgs.Empty);
      }

      public event EventHandler CloseTools;
      /// <summary>
      /// Same copy-then-invoke pattern. Raised by CloseDrawSettingsWindowCommand after the tools
      /// have been reset.
      /// </summary>
      protected void OnCloseTools()
      {
         var handler = CloseTools;
         if (handler != null) handler(this, EventArgs.Empty);
      }

      /// <summary>
      /// Stores the monitor index, then runs Initialize. A new instance therefore starts with the
      /// freehand pen selected and the overlay capturing input.
      /// </summary>
      public DrawViewModel(Int32 monitor)
      {
         MonitorIndex = monitor;
         Initialize();
      }

      #region Properties
      public Int32 MonitorIndex { get; private set; }
      public ICommand FreeHandDrawStartCommand
      {
         // The null-coalescing assignment builds the command once. CanFreeHandDrawStart always
         // returns true, so the command is always executable.
         get { return _freeHandDrawStartCommand ?? (_freeHandDrawStartCommand = new DelegateCommand(FreeHandDrawStart, CanFreeHandDrawStart)); }
      }

      private Boolean CanFreeHandDrawStart()
      {
         return true;
      }

      /// <summary>
      /// Turns input pass-through off, marks freehand as the only active tool and clears
      /// highlighter mode on the canvas before selecting the freehand tool. HighLighterStart
      /// selects the same ToolType and differs only in setting IsHighLighter to true.
      /// </summary>
      private void FreeHandDrawStart()
      {
         ClickThrough = false;
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsFreeHandDrawOff = false;
         IsFreeHandDrawOn = true;
         IsHighLighterOff = true;
         IsHighLighterOn = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
         IsDrawText = false;


         _inkCanvas.IsHighLighter = false;
         // Enum.Parse throws ArgumentException if the localized text for this key is not a
         // ToolType member name, so the resource values used here must stay in step with the enum.
         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_FreeHand"));
      }


      public ICommand FreeHandDrawStopCommand
      {
         get { return _freeHandDrawStopCommand ?? (_freeHandDrawStopCommand = new DelegateCommand(FreeHandDrawStop, CanFreeHandDrawStop)); }
      }

      private Boolean CanFreeHandDrawStop()
      {
         return true;
      }

      /// <summary>
      /// Resets every tool flag to Off and returns the canvas to the pointer tool. ClickThrough is
      /// left unchanged, so the overlay keeps capturing input until desktop access is chosen.
      /// </summary>
      private void FreeHandDrawStop()
      {
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOff = true;
         IsHighLighterOn = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
         IsDrawText = false;
         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));
      }

      public ICommand HighLighterStartCommand
      {
         get { return _highLighterStartCommand ?? (_highLighterStartCommand = new DelegateCommand(HighLighterStart, CanHighLighterStart)); }
      }

      private Boolean CanHighLighterStart()
      {
         return true;
      }

      /// <summary>
      /// Same as freehand start, except the canvas is switched into highlighter mode. Strokes from
      /// the shared freehand tool are then drawn as highlighter strokes.
      /// </summary>
      private void HighLighterStart()
      {
         ClickThrough = false;
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOn = true;
         IsHighLighterOff = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
         IsDrawText = false;


         _inkCanvas.IsHighLighter = true;
         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_FreeHand"));
      }

      public ICommand HighLighterStopCommand
      {
         get { return _highLighterStopCommand ?? (_highLighterStopCommand = new DelegateCommand(HighLighterStop, CanHighLighterStop)); }
      }

      private Boolean CanHighLighterStop()
      {
         return true;
      }

      /// <summary>
      /// Mirrors FreeHandDrawStop. It does not touch _inkCanvas.IsHighLighter, so that flag stays
      /// true until FreeHandDrawStart sets it back to false.
      /// </summary>
      private void HighLighterStop()
      {
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOn = false;
         IsHighLighterOff = true;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
         IsDrawText = false;
         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));
      }

      public ICommand DrawRectangleCommand
      {
         get
         {
            return _drawRectangleCommand ??
                   (_drawRectangleCommand = new DelegateCommand(DrawRectangle, CanDrawRectangle));
         }
      }

      private Boolean CanDrawRectangle()
      {
         return true;
      }

      /// <summary>
      /// Activates the rectangle tool. Like every shape start, it turns click-through off so the
      /// overlay, not the windows underneath, receives the mouse input that draws the shape.
      /// </summary>
      private void DrawRectangle()
      {
         ClickThrough = false;
         IsDrawRectangleOff = false;
         IsDrawRectangleOn = true;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
         IsDrawText = false;

         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOff = true;
         IsHighLighterOn = false;

         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Rectangle"));
      }

      public ICommand StopDrawRectangleCommand
      {
         get
         {
            return _stopDrawRectangleCommand ??
                   (_stopDrawRectangleCommand = new DelegateCommand(StopDrawRectangle, CanStopDrawRectangle));
         }
      }

      private Boolean CanStopDrawRectangle()
      {
         return true;
      }

      /// <summary>
      /// The stop commands for rectangle, circle, line and arrow share this body: every flag goes
      /// Off and the pointer tool is selected, with ClickThrough unchanged.
      /// </summary>
      private void StopDrawRectangle()
      {
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOff = true;
         IsHighLighterOn = false;
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
         IsDrawText = false;
         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));
      }

      public ICommand DrawCircleCommand
      {
         get
         {
            return _drawCircleCommand ??
                   (_drawCircleCommand = new DelegateCommand(DrawCircle, CanDrawCircle));
         }
      }

      private Boolean CanDrawCircle()
      {
         return true;
      }

      /// <summary>
      /// Circle variant of the shape start: capture input, mark circle as the only active tool,
      /// select the circle tool.
      /// </summary>
      private void DrawCircle()
      {
         ClickThrough = false;
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOff = true;
         IsHighLighterOn = false;
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = false;
         IsDrawCircleOn = true;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
         IsDrawText = false;

         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Circle"));
      }

      public ICommand StopDrawCircleCommand
      {
         get
         {
            return _stopDrawCircleCommand ??
                   (_stopDrawCircleCommand = new DelegateCommand(StopDrawCircle, CanStopDrawCircle));
         }
      }

      private Boolean CanStopDrawCircle()
      {
         return true;
      }

      /// <summary>
      /// Same reset as StopDrawRectangle; which shape was active does not matter.
      /// </summary>
      private void StopDrawCircle()
      {
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOff = true;
         IsHighLighterOn = false;
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
         IsDrawText = false;
         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));
      }

      public ICommand DrawLineCommand
      {
         get
         {
            return _drawLineCommand ??
                   (_drawLineCommand = new DelegateCommand(DrawLine, CanDrawLine));
         }
      }

      private Boolean CanDrawLine()
      {
         return true;
      }

      /// <summary>
      /// Line variant of the shape start. The line and arrow flags are cleared like any other tool,
      /// so at most one of them is ever On.
      /// </summary>
      private void DrawLine()
      {
         ClickThrough = false;
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOff = true;
         IsHighLighterOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = false;
         IsDrawLineOn = true;
         IsDrawText = false;

         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Line"));
      }

      public ICommand StopDrawLineCommand
      {
         get
         {
            return _stopDrawLineCommand ??
                   (_stopDrawLineCommand = new DelegateCommand(StopDrawLine, CanStopDrawLine));
         }
      }

      private Boolean CanStopDrawLine()
      {
         return true;
      }

      /// <summary>
      /// Same full reset to the pointer tool as the other stop commands.
      /// </summary>
      private void StopDrawLine()
      {
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOff = true;
         IsHighLighterOn = false;
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
         IsDrawText = false;
         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));
      }

      public ICommand DrawArrowCommand
      {
         get
         {
            return _drawArrowCommand ??
                   (_drawArrowCommand = new DelegateCommand(DrawArrow, CanDrawArrow));
         }
      }

      private Boolean CanDrawArrow()
      {
         return true;
      }

      /// <summary>
      /// Arrow variant of the shape start, selecting the arrow tool by its localized name.
      /// </summary>
      private void DrawArrow()
      {
         ClickThrough = false;
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOff = true;
         IsHighLighterOn = false;
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = false;
         IsDrawArrowOn = true;
         IsDrawText = false;

         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Arrow"));
      }

      public ICommand StopDrawArrowCommand
      {
         get
         {
            return _stopDrawArrowCommand ??
                   (_stopDrawArrowCommand = new DelegateCommand(StopDrawArrow, CanStopDrawArrow));
         }
      }

      private Boolean CanStopDrawArrow()
      {
         return true;
      }

      /// <summary>
      /// Same full reset to the pointer tool as the other stop commands.
      /// </summary>
      private void StopDrawArrow()
      {
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOff = true;
         IsHighLighterOn = false;
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
         IsDrawText = false;
         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));
      }

      public ICommand ClearDrawingCommand
      {
         get { return _clearDrawingCommand ?? (_clearDrawingCommand = new DelegateCommand(ClearDrawing, CanClearDrawing)); }
      }

      private Boolean CanClearDrawing()
      {
         // Clear is executable only while the canvas reports, through CanDeleteAll, that there is
         // something to delete.
         return _inkCanvas.CanDeleteAll;
      }

      /// <summary>
      /// Deletes every canvas object. Unlike undo and redo, it does not call UpdateUndoRedoStatus
      /// directly; the undo and redo flags change only if the canvas raises
      /// OnUndoRedoStatusChanged.
      /// </summary>
      private void ClearDrawing()
      {
         _inkCanvas.DeleteAll();
      }


      public ICommand RedoDrawingCommand
      {
         get { return _redoDrawingCommand ?? (_redoDrawingCommand = new DelegateCommand(RedoDrawing, CanRedoDrawing)); }
      }

      /// <summary>
      /// Executable only while the canvas history has a step to redo.
      /// </summary>
      private Boolean CanRedoDrawing()
      {
         return _inkCanvas.CanRedo;
      }

      /// <summary>
      /// Redoes on the canvas, then refreshes all four undo and redo flags at once rather than
      /// waiting for the canvas event.
      /// </summary>
      private void RedoDrawing()
      {
         _inkCanvas.Redo();
         UpdateUndoRedoStatus();
      }

      public ICommand TextDrawCommand
      {
         // Unlike the other command properties, this getter builds a new DelegateCommand on every
         // read. Its can-execute lambda always returns true.
         get { return new DelegateCommand(DrawText, () => { return true; }); }
      }
     


      /// <summary>
      /// Inserts a rendered text image at point p. The image is wrapped in a GraphicImage, added to
      /// the canvas's GraphicsList and redrawn, then the newest object is normalized and recorded
      /// as a CommandAdd so that Undo can remove it. It requires _inkCanvas to be the concrete
      /// DrawingCanvas. It finishes by switching to desktop access, which turns click-through on
      /// and selects the pointer tool.
      /// </summary>
      public void AddTextImage(ImageSource img, Point p)
      {
         DrawingCanvas ink = _inkCanvas as DrawingCanvas;
         GraphicImage im = new GraphicImage(img, p);
         ink.GraphicsList.Add(im);
         im.RefreshDrawing();

         // Count guards the index: with zero items, Count - 1 would be -1. With Count 3, the
         // object normalized and recorded in history is ink[2].
         if (ink.Count > 0)
         {
            ink[ink.Count - 1].Normalize();
            ink.AddCommandToHistory(new CommandAdd(ink[ink.Count - 1]));
         }
         DesktopAcess();
      }
     
      /// <summary>
      /// Selects the text tool directly as ToolType.Text rather than through a localized name.
      /// Setting IsDrawText also raises the notification for IsDrawTextOff.
      /// </summary>
      private void DrawText()
      {
        ClickThrough = false;
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOff = true;
         IsHighLighterOn = false;
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
        IsDrawText = true;

         _inkCanvas.Tool = ToolType.Text;
      }

      public ICommand UndoDrawingCommand
      {
         get { return _undoDrawingCommand ?? (_undoDrawingCommand = new DelegateCommand(UndoDrawing, CanUndoDrawing)); }
      }

      /// <summary>
      /// Executable only while the canvas history has a step to undo.
      /// </summary>
      private Boolean CanUndoDrawing()
      {
         return _inkCanvas.CanUndo;
      }

      /// <summary>
      /// Undoes on the canvas, then refreshes the undo and redo flags immediately, the same way
      /// RedoDrawing does.
      /// </summary>
      private void UndoDrawing()
      {
         _inkCanvas.Undo();
         UpdateUndoRedoStatus();
      }


      public ICommand DesktopAcessCommand
      {
         get
         {
            return _desktopAcessCommand ??
                   (_desktopAcessCommand = new DelegateCommand(DesktopAcess, CanDesktopAcess));
         }
      }

      private Boolean CanDesktopAcess()
      {
         return true;
      }

      /// <summary>
      /// Hands the mouse back to the desktop. Click-through goes on, desktop access becomes the
      /// only active mode, every drawing flag goes Off and the pointer tool is selected.
      /// AddTextImage also ends by calling this.
      /// </summary>
      private void DesktopAcess()
      {
         ClickThrough = true;
         IsDesktopAccessOff = false;
         IsDesktopAccessOn = true;
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOff = true;
         IsHighLighterOn = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawArrowOff = true;
         IsDrawArrowOn = false;
         IsDrawText = false;

         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));
      }

      public ICommand DesktopAcessStopCommand
      {
         get
         {
            return _desktopAcessStopCommand ??
                   (_desktopAcessStopCommand = new DelegateCommand(DesktopAcessStop, CanDesktopAcessStop));
         }
      }

      private Boolean CanDesktopAcessStop()
      {
         return true;
      }

      /// <summary>
      /// Only restores input capture and the desktop-access pair of flags. The tool flags and the
      /// pointer tool set by DesktopAcess stay as they are.
      /// </summary>
      private void DesktopAcessStop()
      {
         ClickThrough = false;
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;

      }

      public ICommand CloseDrawSettingsWindowCommand
      {
         get
         {
            // Executing first resets the tools through CloseDrawSettingsWindow and then raises
            // CloseTools. Subscribers therefore see the canvas already in pointer mode with
            // click-through on.
            return _closeDrawSettingsWindowCommand ??
                   (_closeDrawSettingsWindowCommand = new DelegateCommand(() => { CloseDrawSettingsWindow(); OnCloseTools(); }, CanCloseDrawSettingsWindow));
         }
      }

      private Boolean CanCloseDrawSettingsWindow()
      {
         return true;
      }

      /// <summary>
      /// Turns click-through on and clears the freehand, rectangle, circle, line and text flags
      /// before choosing the pointer tool.
      /// </summary>
      private void CloseDrawSettingsWindow()
      {
         ClickThrough = true;
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;
         IsDrawText = false;
         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));
      }


      public ICommand DoneCommand
      {
         get
         {
            return _doneCommand ??
                   (_doneCommand = new DelegateCommand(OnDone, CanDone));
         }
      }

      private Boolean CanDone()
      {
         return true;
      }

      /// <summary>
      /// Clears all drawings without consulting CanClearDrawing, then resets the tools.
      /// OnMinimizeTools is queued on the dispatcher at Background priority, so it runs after
      /// pending higher-priority dispatcher work rather than inside this command.
      /// </summary>
      private void OnDone()
      {
         ClearDrawing();
         CloseDrawSettingsWindow();
         Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(OnMinimizeTools));
      }

      /// <summary>
      /// Whether the overlay lets mouse input reach the windows beneath it. Every assignment tells
      /// the media controller about the current window handle, changes Background and raises a
      /// notification.
      /// </summary>
      public Boolean ClickThrough
      {
         get
         {
            return _clickThrough;
         }
         set
         {
            _clickThrough = value;
            //Set whether the window should allow click,move or resize events to pass through it
            MainViewModel.Current.MediaControllerInstance.GetDesktopAccess(DrawToolContainerWindowHwnd, _clickThrough);
            // A null background leaves no hit-testable surface where nothing is drawn, so clicks
            // fall through. An alpha of 1 out of 255 is practically invisible but still
            // hit-testable.
            if (_clickThrough)
            {
               Background = null;
            }
            else
            {
               //Set to semi transparent to capture all events above other windows 
               Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
            }
            // Inside a setter, GetCurrentMethod().Name yields the accessor name, which C# emits as
            // set_ followed by the property name. Every setter below uses the same pattern.
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }


      /// <summary>
      /// Plain notifying flag. None of these setters compare with the old value, so every
      /// assignment raises a notification even when nothing changed.
      /// </summary>
      public Boolean IsFreeHandDrawOff
      {
         get { return _isFreeHandDrawOff; }
         set
         {
            _isFreeHandDrawOff = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      public Boolean IsFreeHandDrawOn
      {
         get { return _isFreeHandDrawOn; }
         set
         {
            _isFreeHandDrawOn = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      public Boolean IsHighLighterOn
      {
         get { return _isHighLighterOn; }
         set
         {
            _isHighLighterOn = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      public Boolean IsHighLighterOff
      {
         get { return _isHighLighterOff; }
         set
         {
            _isHighLighterOff = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }
      public Boolean IsDrawRectangleOff
      {
         get { return _isDrawRectangleOff; }
         set
         {
            _isDrawRectangleOff = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      public Boolean IsDrawRectangleOn
      {
         get { return _isDrawRectangleOn; }
         set
         {
            _isDrawRectangleOn = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }
      public Boolean IsDrawCircleOff
      {
         get { return _isDrawCircleOff; }
         set
         {
            _isDrawCircleOff = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      public Boolean IsDrawCircleOn
      {
         get { return _isDrawCircleOn; }
         set
         {
            _isDrawCircleOn = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      public Boolean IsDrawLineOff
      {
         get { return _isDrawLineOff; }
         set
         {
            _isDrawLineOff = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }
      public Boolean IsDrawLineOn
      {
         get { return _isDrawLineOn; }
         set
         {
            _isDrawLineOn = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      public Boolean IsDrawArrowOff
      {
         get { return _isDrawArrowOff; }
         set
         {
            _isDrawArrowOff = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      public Boolean IsDrawArrowOn
      {
         get { return _isDrawArrowOn; }
         set
         {
            _isDrawArrowOn = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }
      public Boolean IsDesktopAccessOn
      {
         get { return _isDesktopAccessOn; }
         set
         {
            _isDesktopAccessOn = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      public Boolean IsDesktopAccessOff
      {
         get { return _isDesktopAccessOff; }
         set
         {
            _isDesktopAccessOff = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      /// <summary>
      /// The undo and redo pairs are written only by Initialize and UpdateUndoRedoStatus, never by
      /// the tool commands.
      /// </summary>
      public Boolean IsUndoOn
      {
         get { return _isUndoOn; }
         set
         {
            _isUndoOn = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }



      public Boolean IsUndoOff
      {
         get { return _isUndoOff; }
         set
         {
            _isUndoOff = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      public Boolean IsRedoOff
      {
         get { return _isRedoOff; }
         set
         {
            _isRedoOff = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      public Boolean IsRedoOn
      {
         get { return _isRedoOn; }
         set
         {
            _isRedoOn = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      /// <summary>
      /// Also assigns IsDrawTextOff. That setter ignores the value and only raises its own
      /// notification, because its getter is computed from _isDrawText.
      /// </summary>
      public Boolean IsDrawText
      {
         get { return _isDrawText; }
         set
         {
            _isDrawText = value;
            IsDrawTextOff = !value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      public Boolean IsDrawTextOff
      {
         get { return !_isDrawText; }
         set { FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
      }





      /// <summary>
      /// Replacing the canvas does not move the OnUndoRedoStatusChanged subscription made in
      /// WireUpEvents. UnWireEvents detaches from whichever canvas is current when it is called.
      /// </summary>
      public IDrawingCanvas InkCanvas
      {
         get { return _inkCanvas; }
         set
         {
            _inkCanvas = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      /// <summary>
      /// Stores the size and pushes it to the canvas LineWidth through SetPenSize.
      /// </summary>
      public Double PenSize
      {
         get { return _penSize; }
         set
         {
            _penSize = value;
            SetPenSize(_penSize);
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }
      public Brush Background
      {
         get { return _background; }
         set
         {
            _background = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      /// <summary>
      /// Forwards the colour to the canvas ObjectColor. Initialize sets the canvas colour to orange
      /// directly, without assigning _penColor.
      /// </summary>
      public System.Windows.Media.Color PenColor
      {
         get { return _penColor; }
         set
         {
            _penColor = value;
            _inkCanvas.ObjectColor = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      /// <summary>
      /// Only stored and notified; nothing in this class passes it to the canvas.
      /// </summary>
      public Int32 BrushSize
      {
         get { return _brushSize; }
         set
         {
            _brushSize = value;
            FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
         }
      }

      /// <summary>
      /// Must be assigned before ClickThrough changes if the media controller is to act on the real
      /// window, since the setter reads the handle at that moment.
      /// </summary>
      public IntPtr DrawToolContainerWindowHwnd
      {
         get { return _drawToolContainerWindowHwnd; }
         set { _drawToolContainerWindowHwnd = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
      }

      #endregion


      #region Methods


      /// <summary>
      /// Sets the initial flag state, turns click-through on and seeds the pen size, then resolves
      /// the canvas. The canvas must be resolved before FreeHandDrawStart, which dereferences it,
      /// so that call and WireUpEvents come last. FreeHandDrawStart then turns click-through off
      /// again, leaving freehand as the starting tool.
      /// </summary>
      private void Initialize()
      {
         IsFreeHandDrawOff = true;
         IsFreeHandDrawOn = false;
         IsHighLighterOff = true;
         IsHighLighterOn = false;
         IsDesktopAccessOff = true;
         IsDesktopAccessOn = false;
         IsUndoOff = true;
         IsUndoOn = false;
         IsRedoOff = true;
         IsRedoOn = false;
         IsDrawText = false;
         IsDrawRectangleOff = true;
         IsDrawRectangleOn = false;
         IsDrawCircleOff = true;
         IsDrawCircleOn = false;
         IsDrawLineOff = true;
         IsDrawLineOn = false;

         ClickThrough = true;

         // The fields are set instead of PenSize because the PenSize setter would call SetPenSize
         // before _inkCanvas exists.
         _penSize = 3;
         _brushSize = 3;

         _inkCanvas = AppComposer.Resolve<IDrawingCanvas>();

         // These are default settings for the drawing canvas
         _inkCanvas.LineWidth = _penSize;
         // Pen defaults go straight to the canvas, because PenColor's setter is not used here.
         _inkCanvas.ObjectColor = System.Windows.Media.Colors.Orange;
         FreeHandDrawStart();

         WireUpEvents();
      }


      /// <summary>
      /// Subscribes once per instance. Pair it with UnWireEvents so the canvas stops calling back
      /// into this view model.
      /// </summary>
      private void WireUpEvents()
      {
         _inkCanvas.OnUndoRedoStatusChanged += OnUpdateUndoRedoStatus;

      }

      /// <summary>
      /// Detaches the undo and redo handler from the canvas that is current at the time of the
      /// call.
      /// </summary>
      public void UnWireEvents()
      {
         _inkCanvas.OnUndoRedoStatusChanged -= OnUpdateUndoRedoStatus;
      }




      /// <summary>
      /// Re-raises a window close request as OnDrawWindowCloseRequested, with this view model as
      /// the sender.
      /// </summary>
      private void OnScreenDrawWinwindowCloseRequested(object sender, EventArgs e)
      {
         if (OnDrawWindowCloseRequested != null)
         {
            OnDrawWindowCloseRequested(this, new EventArgs());
         }
      }

      /// <summary>
      /// Escape cancels any active tool. FreeHandDrawStop clears every flag and selects the
      /// pointer, and the pointer is then assigned once more.
      /// </summary>
      private void OnScreenDrawWindowPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
      {
         if (e.Key == System.Windows.Input.Key.Escape)
         {
            FreeHandDrawStop();
            _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));
         }
      }

      /// <summary>
      /// Opening the settings window restarts freehand drawing, which also turns input capture back
      /// on.
      /// </summary>
      private void ShowScreenDrawSettingsWindow(object sender, EventArgs e)
      {
         FreeHandDrawStart();
      }

      /// <summary>
      /// Cancels the close so the window instance stays alive, then lets input pass through the
      /// overlay and selects the pointer tool.
      /// </summary>
      private void OnScreenDrawSettingsWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
      {
         e.Cancel = true;
         ClickThrough = true;
         _inkCanvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue("S_Pointer"));

      }


      /// <summary>
      /// Canvas event handler that ignores its arguments and just re-reads the history state.
      /// </summary>
      private void OnUpdateUndoRedoStatus(object sender, EventArgs e)
      {
         UpdateUndoRedoStatus();
      }

      /// <summary>
      /// Reads CanRedo and CanUndo from the canvas and writes each pair as opposites. For example,
      /// if the canvas reports CanRedo true and CanUndo false, IsRedoOn and IsUndoOff become true
      /// and the other two become false.
      /// </summary>
      private void UpdateUndoRedoStatus()
      {
         if (_inkCanvas.CanRedo)
         {
            IsRedoOff = false;
            IsRedoOn = true;
         }
         else
         {
            IsRedoOff = true;
            IsRedoOn = false;
         }

         if (_inkCanvas.CanUndo)
         {
            IsUndoOff = false;
            IsUndoOn = true;
         }
         else
         {
            IsUndoOff = true;
            IsUndoOn = false;
         }
      }

      /// <summary>
      /// Only reached through the PenSize setter, so the canvas line width always matches the last
      /// PenSize assigned.
      /// </summary>
      private void SetPenSize(Double penSize)
      {
         _inkCanvas.LineWidth = penSize;
      }

      #endregion


   }
}
