/*
 * Shows a rectangular outline on screen by opening a borderless, topmost, see-through form that
 * covers the area from StartPoint to EndPoint, and paints a blue border around its client area.
 * StartPoint, EndPoint and SelectedScreenIndex must be set before Initialize, which reads them
 * once. UnInitialize closes and disposes the form.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// class to handle drawing the rectangle
    /// </summary>
    public class RectangleGraphics
    {
        private Form selectedAreaControl;

        /// <summary>
        /// start x & y co-ordinates
        /// </summary>
        public Point StartPoint { get; set; }

        /// <summary>
        /// end x & y co-ordinates
        /// </summary>
        public Point EndPoint { get; set; }

        /// <summary>
        /// selected screen index
        /// </summary>
        public int SelectedScreenIndex { get; set; }

        /// <summary>
        /// Initialize the class
        /// </summary>
        public void Initialize()
        {
            this.InitializeForm();
        }

        /// <summary>
        /// uninitialize the class
        /// </summary>
        public void UnInitialize()
        {
            this.UnInitializeForm();
        }

        private void InitializeForm()
        {
            this.selectedAreaControl = new Form();
            this.selectedAreaControl.TopMost = true;
            this.selectedAreaControl.ShowInTaskbar = false;
            this.selectedAreaControl.BackColor = System.Drawing.Color.LightGreen;
            // Making the background colour equal to TransparencyKey turns the form's interior
            // transparent, so only the painted border shows.
            this.selectedAreaControl.TransparencyKey = System.Drawing.Color.LightGreen;
            this.selectedAreaControl.FormBorderStyle = FormBorderStyle.None;
            this.selectedAreaControl.Paint += new PaintEventHandler(this.OnSelectedAreaPaint);
            this.selectedAreaControl.StartPosition = FormStartPosition.Manual;
            // An index outside Screen.AllScreens throws here. The screen's location is applied
            // first, but Left and Top below replace it with StartPoint.
            Screen whichScreen = Screen.AllScreens[SelectedScreenIndex];
            this.selectedAreaControl.Location = whichScreen.Bounds.Location;
            // For example, a start of (100,50) and an end of (400,250) give a 300 by 200 form,
            // which is then placed at (100,50).
            this.selectedAreaControl.Bounds = new Rectangle(selectedAreaControl.Location, new Size(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y));
            this.selectedAreaControl.Left = StartPoint.X;
            this.selectedAreaControl.Top = StartPoint.Y;
            this.selectedAreaControl.Show();
        }

        private void UnInitializeForm()
        {
            // The null check makes UnInitialize do nothing if Initialize never ran.
            if (this.selectedAreaControl != null)
            {
                // The paint handler is detached before the form is closed and disposed.
                this.selectedAreaControl.Paint -= new PaintEventHandler(this.OnSelectedAreaPaint);
                this.selectedAreaControl.Close();
                this.selectedAreaControl.Dispose();
            }
        }

        private void OnSelectedAreaPaint(object sender, PaintEventArgs e)
        {
            // Because the form has no border, its client rectangle spans the whole form, so the
            // outline traces its edges.
            Rectangle rect = this.selectedAreaControl.ClientRectangle;

            Pen pen = new Pen(new SolidBrush(System.Drawing.Color.Blue), 2.0F);
            e.Graphics.DrawRectangle(pen, rect);
        }
    }
}
