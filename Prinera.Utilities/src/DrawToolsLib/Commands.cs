/*
 * Undo and redo steps for DrawingCanvas: adding one graphic, and clearing all graphics. Each
 * command keeps the graphics it affects and is given the canvas on each call. The commands make
 * sense only when applied in history order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Prinera.Utilities.DrawToolsLib
{
    /// <summary>
    /// One step of the canvas history.
    /// </summary>
    public abstract class CommandBase
    {
        public abstract void Undo(DrawingCanvas canvas);

        public abstract void Redo(DrawingCanvas canvas);
    }

    public class CommandAdd : CommandBase
    {
        private readonly GraphicsBase _graphic;

        public CommandAdd(GraphicsBase graphic)
        {
            _graphic = graphic;
        }

        public override void Undo(DrawingCanvas canvas)
        {
            canvas.GraphicsList.Remove(_graphic);
        }

        public override void Redo(DrawingCanvas canvas)
        {
            canvas.GraphicsList.Add(_graphic);
        }
    }

    public class CommandDeleteAll : CommandBase
    {
        private readonly List<GraphicsBase> _graphics;

        public CommandDeleteAll(DrawingCanvas canvas)
        {
            // Snapshots the graphics at construction, so it must be created before the canvas is
            // cleared, as DeleteAll does. Undo re-adds them in their original order.
            _graphics = canvas.GraphicsList.Cast<GraphicsBase>().ToList();
        }

        public override void Undo(DrawingCanvas canvas)
        {
            _graphics.ForEach(graphic => canvas.GraphicsList.Add(graphic));
        }

        public override void Redo(DrawingCanvas canvas)
        {
            canvas.GraphicsList.Clear();
        }
    }
}
