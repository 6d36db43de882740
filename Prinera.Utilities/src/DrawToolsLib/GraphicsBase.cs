/*
 * Drawn shapes for a WPF canvas, each one a DrawingVisual that renders itself into its own
 * drawing. A shape is created at the press point and grows through MoveTo calls while the mouse
 * drags. Normalize brings it to its canonical form, and RefreshDrawing re-renders it by replaying
 * the subclass's Draw into a fresh context. LineWidth and ObjectColor are read only when Pen is
 * built, so a change to them shows only after the next RefreshDrawing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Prinera.Utilities.DrawToolsLib
{
    /// <summary>
    /// One drawn object on the canvas.
    /// </summary>
    public abstract class GraphicsBase : DrawingVisual
    {
        public double LineWidth { get; set; }

        public Color ObjectColor { get; set; }

        /// <summary>
        /// A new pen is built on every read, with round caps and joins, so the current color and
        /// width are always used.
        /// </summary>
        protected Pen Pen
        {
            get { return new Pen(new SolidColorBrush(ObjectColor), LineWidth) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round, LineJoin = PenLineJoin.Round }; }
        }

        /// <summary>Moves the drawing end to the given point while the mouse drags.</summary>
        public virtual void MoveTo(Point point)
        {
        }

        /// <summary>Puts the object in its canonical form once it is complete.</summary>
        public virtual void Normalize()
        {
        }

        public void RefreshDrawing()
        {
            // RenderOpen replaces the visual's earlier content, and disposing the context at the
            // end of the using block commits what Draw wrote.
            using (var context = RenderOpen())
            {
                Draw(context);
            }
        }

        protected abstract void Draw(DrawingContext context);
    }

    public class GraphicPolyLine : GraphicsBase
    {
        /// <summary>
        /// Holds the start point followed by every point that MoveTo adds, so it is never empty
        /// when Draw reads its first entry.
        /// </summary>
        private readonly List<Point> _points = new List<Point>();

        public GraphicPolyLine(Point start)
        {
            _points.Add(start);
        }

        public override void MoveTo(Point point)
        {
            _points.Add(point);
        }

        protected override void Draw(DrawingContext context)
        {
            var geometry = new StreamGeometry();
            using (var figure = geometry.Open())
            {
                // The figure starts at the first point, unfilled and open, and every segment after
                // it is stroked with smooth joins.
                figure.BeginFigure(_points[0], false, false);
                figure.PolyLineTo(_points, true, true);
            }
            // A null brush means only the outline is stroked and nothing is filled.
            context.DrawGeometry(null, Pen, geometry);
        }
    }

    public class GraphicLine : GraphicsBase
    {
        protected Point Start;
        protected Point End;

        public GraphicLine(Point start)
        {
            // Both ends start at the press point, so a line drawn before any MoveTo is a single
            // point.
            Start = End = start;
        }

        public override void MoveTo(Point point)
        {
            End = point;
        }

        protected override void Draw(DrawingContext context)
        {
            context.DrawLine(Pen, Start, End);
        }
    }

    public class GraphicArrow : GraphicLine
    {
        public GraphicArrow(Point start) : base(start)
        {
        }

        protected override void Draw(DrawingContext context)
        {
            base.Draw(context);
            // Points from the tip back toward the start; each barb of the head is this direction
            // turned by 30 degrees one way or the other.
            Vector back = Start - End;
            // A zero-length line has no direction to normalize, so only the base line is drawn and
            // the head is skipped.
            if (back.Length == 0)
            {
                return;
            }
            back.Normalize();
            // The barb length is four line widths, but at least 10. For example, width 2 gives 10
            // and width 5 gives 20.
            back *= Math.Max(10, LineWidth * 4);
            var left = new Matrix();
            left.Rotate(30);
            var right = new Matrix();
            right.Rotate(-30);
            context.DrawLine(Pen, End, End + left.Transform(back));
            context.DrawLine(Pen, End, End + right.Transform(back));
        }
    }

    public class GraphicRectangle : GraphicsBase
    {
        protected Point Start;
        protected Point End;

        public GraphicRectangle(Point start)
        {
            Start = End = start;
        }

        /// <summary>
        /// Rect(Start, End) is the smallest rectangle that holds both points, so dragging up or
        /// left still gives a positive size. For example, Start (50,40) and End (10,10) give X 10,
        /// Y 10, width 40 and height 30.
        /// </summary>
        protected Rect Bounds
        {
            get { return new Rect(Start, End); }
        }

        public override void MoveTo(Point point)
        {
            End = point;
        }

        /// <summary>
        /// Reorders the corners so that Start is the top-left and End the bottom-right; the drawn
        /// area stays the same.
        /// </summary>
        public override void Normalize()
        {
            var bounds = Bounds;
            Start = bounds.TopLeft;
            End = bounds.BottomRight;
        }

        protected override void Draw(DrawingContext context)
        {
            context.DrawRectangle(null, Pen, Bounds);
        }
    }

    public class GraphicEllipse : GraphicRectangle
    {
        public GraphicEllipse(Point start) : base(start)
        {
        }

        protected override void Draw(DrawingContext context)
        {
            var bounds = Bounds;
            // Draws the ellipse inscribed in the bounds, centered in the rectangle with radii of
            // half the width and half the height. For example, bounds (10,10,40,30) give center
            // (30,25) and radii 20 and 15.
            context.DrawEllipse(null, Pen, new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2), bounds.Width / 2, bounds.Height / 2);
        }
    }

    public class GraphicImage : GraphicRectangle
    {
        private readonly ImageSource _image;

        public GraphicImage(ImageSource image, Point point) : base(point)
        {
            _image = image;
            // The far corner comes from the image's own size, so the image first appears at its
            // natural size; a later MoveTo moves this corner and stretches the image.
            End = new Point(point.X + image.Width, point.Y + image.Height);
        }

        protected override void Draw(DrawingContext context)
        {
            context.DrawImage(_image, Bounds);
        }
    }
}
