/*
 * Contract of a drawing canvas: the current tool and pen settings, undo, redo and clearing with
 * their availability flags, and a change event.
 */
using System;
using System.Windows.Media;

namespace Prinera.Utilities.DrawToolsLib
{
    public interface IDrawingCanvas
    {
        ToolType Tool { get; set; }

        bool IsHighLighter { get; set; }

        double LineWidth { get; set; }

        Color ObjectColor { get; set; }

        bool CanUndo { get; }

        bool CanRedo { get; }

        bool CanDeleteAll { get; }

        void Undo();

        void Redo();

        void DeleteAll();

        event EventHandler OnUndoRedoStatusChanged;
    }
}
