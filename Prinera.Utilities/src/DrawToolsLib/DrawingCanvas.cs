/*
 * A transparent canvas that turns mouse drags into graphics and keeps them as extra visual
 * children. Pressing the left button creates a graphic for the current tool, using the chosen
 * width and colour. Moving the mouse reshapes it, and releasing the button finalizes it and
 * records a CommandAdd. Undo and Redo walk the command list with a cursor. Every change to the
 * history raises OnUndoRedoStatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Prinera.Utilities.DrawToolsLib
{
    /// <summary>
    /// A transparent canvas the user draws on with the mouse in the chosen tool, colour and width.
    /// Every addition, and clearing the canvas, is kept in an undo/redo history.
    /// </summary>
    public class DrawingCanvas : Canvas, IDrawingCanvas
    {
        /// <summary>
        /// Alpha used for highlighter strokes: 0x60 is 96 of 255, about 38% opacity.
        /// </summary>
        private const byte HighLighterAlpha = 0x60;

        /// <summary>
        /// _nextUndo indexes the command the next Undo reverts, and -1 means there is nothing to
        /// undo. Commands after it form the redo tail. For example, with three commands and
        /// _nextUndo = 0, one undo and two redos are possible.
        /// </summary>
        private readonly List<CommandBase> _history = new List<CommandBase>();
        private int _nextUndo = -1;
        /// <summary>
        /// The graphic being drawn between button down and button up; null when no drag is in
        /// progress.
        /// </summary>
        private GraphicsBase _current;

        public DrawingCanvas()
        {
            // GraphicsList is a VisualCollection parented to this canvas, so its visuals are not
            // UIElement children. The VisualChildrenCount and GetVisualChild overrides are what
            // expose them to WPF.
            GraphicsList = new VisualCollection(this);
            Background = Brushes.Transparent;
            LineWidth = 1;
            ObjectColor = Colors.Black;
        }

        public event EventHandler OnUndoRedoStatusChanged;

        public VisualCollection GraphicsList { get; private set; }

        public ToolType Tool { get; set; }

        public bool IsHighLighter { get; set; }

        public double LineWidth { get; set; }

        public Color ObjectColor { get; set; }

        public int Count
        {
            get { return GraphicsList.Count; }
        }

        public GraphicsBase this[int index]
        {
            get { return (GraphicsBase)GraphicsList[index]; }
        }

        public bool CanUndo
        {
            get { return _nextUndo >= 0; }
        }

        public bool CanRedo
        {
            get { return _nextUndo < _history.Count - 1; }
        }

        public bool CanDeleteAll
        {
            get { return GraphicsList.Count > 0; }
        }

        /// <summary>
        /// Panel children come first, then the graphics, matching the index split in
        /// GetVisualChild.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return base.VisualChildrenCount + GraphicsList.Count; }
        }

        /// <summary>
        /// Drops any redo tail before appending, so a new action after some undos discards those
        /// undone commands. For example, five commands with _nextUndo = 2 lose indices 3 and 4, and
        /// the new command becomes index 3.
        /// </summary>
        public void AddCommandToHistory(CommandBase command)
        {
            _history.RemoveRange(_nextUndo + 1, _history.Count - _nextUndo - 1);
            _history.Add(command);
            _nextUndo = _history.Count - 1;
            RaiseUndoRedoStatusChanged();
        }

        public void Undo()
        {
            if (!CanUndo)
            {
                return;
            }
            // The post-decrement undoes the command at the cursor, then moves the cursor back by
            // one.
            _history[_nextUndo--].Undo(this);
            RaiseUndoRedoStatusChanged();
        }

        public void Redo()
        {
            if (!CanRedo)
            {
                return;
            }
            // The pre-increment moves the cursor to the next command first, then reapplies that
            // command.
            _history[++_nextUndo].Redo(this);
            RaiseUndoRedoStatusChanged();
        }

        public void DeleteAll()
        {
            if (!CanDeleteAll)
            {
                return;
            }
            // The command snapshots the graphics before its Redo clears them, so this order
            // matters.
            var command = new CommandDeleteAll(this);
            command.Redo(this);
            AddCommandToHistory(command);
        }

        protected override Visual GetVisualChild(int index)
        {
            int children = base.VisualChildrenCount;
            // For example, with 2 panel children and 3 graphics, index 3 returns GraphicsList[1].
            return index < children ? base.GetVisualChild(index) : GraphicsList[index - children];
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var point = e.GetPosition(this);
            switch (Tool)
            {
                case ToolType.FreeHand: _current = new GraphicPolyLine(point); break;
                case ToolType.Line: _current = new GraphicLine(point); break;
                case ToolType.Arrow: _current = new GraphicArrow(point); break;
                case ToolType.Rectangle: _current = new GraphicRectangle(point); break;
                case ToolType.Circle: _current = new GraphicEllipse(point); break;
                // Any other tool starts no drag and captures no mouse.
                default: return;
            }
            _current.LineWidth = LineWidth;
            // The highlighter keeps the chosen RGB but sets alpha to 0x60, replacing the colour's
            // own alpha.
            _current.ObjectColor = IsHighLighter ? Color.FromArgb(HighLighterAlpha, ObjectColor.R, ObjectColor.G, ObjectColor.B) : ObjectColor;
            GraphicsList.Add(_current);
            _current.RefreshDrawing();
            // Mouse capture keeps move and up events arriving when the pointer leaves the canvas
            // during the drag.
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Moves reshape the graphic only while a drag is in progress and the left button is
            // still held.
            if (_current == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            _current.MoveTo(e.GetPosition(this));
            _current.RefreshDrawing();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_current == null)
            {
                return;
            }
            // The release point is applied once more before Normalize. The graphic has been in
            // GraphicsList since the press, so CommandAdd only records it in the history without
            // adding it again.
            _current.MoveTo(e.GetPosition(this));
            _current.Normalize();
            _current.RefreshDrawing();
            AddCommandToHistory(new CommandAdd(_current));
            _current = null;
            ReleaseMouseCapture();
        }

        private void RaiseUndoRedoStatusChanged()
        {
            OnUndoRedoStatusChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
