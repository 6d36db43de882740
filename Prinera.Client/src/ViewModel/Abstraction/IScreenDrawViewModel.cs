/*
 * Contract for the on-screen drawing toolbar over an IDrawingCanvas. Each tool has a start command
 * and a separate stop command, and its state is exposed as an On flag and an Off flag that are
 * each settable on their own. Pen color and size, brush size, background and click-through sit
 * beside the canvas, and DrawToolContainerWindowHwnd holds a native window handle. Two events
 * report that settings visibility changed or that closing the window was requested.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using Prinera.Utilities.DrawToolsLib;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IScreenDrawViewModel
    {
        event EventHandler<EventArgs> OnDrawSettingsWindowVisibilityChanged;
        event EventHandler<EventArgs> OnDrawWindowCloseRequested;
        ICommand FreeHandDrawStartCommand { get; }
        ICommand FreeHandDrawStopCommand { get; }
        ICommand HighLighterStartCommand { get; }
        ICommand HighLighterStopCommand { get; }
        ICommand ClearDrawingCommand { get; }
        ICommand RedoDrawingCommand { get; }
        ICommand UndoDrawingCommand { get; }
        ICommand DrawRectangleCommand { get; }
        ICommand StopDrawRectangleCommand { get; }
        ICommand DrawCircleCommand { get; }
        ICommand StopDrawCircleCommand { get; }
        ICommand DrawLineCommand { get; }
        ICommand StopDrawLineCommand { get; }
        ICommand DesktopAcessCommand { get; }
        ICommand DesktopAcessStopCommand { get; }      
        int MonitorIndex { get; }
        IDrawingCanvas InkCanvas { get; set; }
        /// <summary>
        /// Held as IntPtr, the same handle type that GetDesktopAccess on IMediaController takes.
        /// </summary>
        IntPtr DrawToolContainerWindowHwnd { get; set; }
        Color PenColor { get; set; }
        /// <summary>
        /// PenSize is a double while BrushSize is an int.
        /// </summary>
        double PenSize { get; set; }
        int BrushSize { get; set; }
        Brush Background { get; set; }
        bool ClickThrough { get; set; }
        bool IsFreeHandDrawOff { get; set; }
        bool IsFreeHandDrawOn { get; set; }
        bool IsDrawRectangleOff { get; set; }
        bool IsDrawRectangleOn { get; set; }
        bool IsDrawCircleOff { get; set; }
        bool IsDrawCircleOn { get; set; }
        bool IsDrawLineOff { get; set; }
        bool IsDrawLineOn { get; set; }
        bool IsUndoOn { get; set; }
        bool IsUndoOff { get; set; }
        bool IsRedoOff { get; set; }
        bool IsRedoOn { get; set; }
    }
}
