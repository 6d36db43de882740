#region

using System.ComponentModel;
using System.Windows.Forms;
using Prinera.UI.Core.MediaManager;
using Prinera.Utilities.PInvoke;
using Prinera.Utilities.UI;

#endregion

namespace Prinera.UI.Core.MediaPlayer
{
    /// <summary>
    ///     Class provides viewing in window for webcam
    /// </summary>
    public class WebCamPreviewPlayer : Form, IWebCamPreviewPlayer
    {
        #region PlayerLocation
        private WindowLocation _playerLocation = WindowLocation.TopRight;
        #endregion

        private IContainer components = null;
        private int _oldWidth;
        private int _oldHeight;

        /// <summary>
        /// Player Handle
        /// </summary>
        public nint PlayerHandle
        {
            get { return this.Handle; }
        }

        /// <summary>
        /// Determines where the form should appear on active screen
        /// </summary>
        public WindowLocation PlayerLocation
        {
            get { return _playerLocation; }
            set { _playerLocation = value; }
        }

        /// <summary>
        ///     Sets maintained Aspect Ratio
        /// </summary>
        public float AspectRatio
        {
            get
            {
                return _aspectRatio;
            }
            set
            {
                // The setter stores the incoming value as the ratio to maintain.
                _aspectRatio = value;
                // Resetting the stored height makes MaintainAspectRatioOnResize treat the size as
                // changed and recompute it from the current size.
                _oldHeight = 0;
                MaintainAspectRatioOnResize();
                WindowHandler.SetLocation(this, _playerLocation);
            }
        }
    
        float _aspectRatio;

        /// <summary>
        ///     Constructs a hidden, resizable preview window
        /// </summary>
        public WebCamPreviewPlayer()
        {
            // Runs before InitializeComponent, so the first ratio pass uses the default form size;
            // OnLoad scales again once the designer size is in place.
            AspectRatio = 1.33f;
            InitializeComponent();
            Visible = false;
            // Replaces the borderless style that InitializeComponent sets, so the window can be
            // resized at its edges.
            FormBorderStyle = FormBorderStyle.Sizable;
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // Scale on Resize to Maintain Aspect Ratio
            MaintainAspectRatioOnResize();
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                User32.ReleaseCapture();
                // Emulates a mouse-down on the caption (WM_NCLBUTTONDOWN with HTCAPTION) after the
                // capture is released, so Windows drags the borderless form as if its title bar
                // were grabbed.
                User32.SendMessage(Handle, 0xa1, 0x02, 0);
            }
        }

        protected override void OnResizeEnd(System.EventArgs e)
        {
            // The ratio is corrected before the native video is resized, so the video is fitted to
            // the final dimensions.
            MaintainAspectRatioOnResize();
            PrineraAVSPInvoke.CL_ResizeScreenVideo();
            base.OnResizeEnd(e);
        }

        /// <summary>
        ///     Begins preview at PlayerLocation
        /// </summary>
        public bool StartPreview()
        {
            return StartPreview(PlayerLocation);
        }

        /// <summary>
        ///     Starts Preview at Selected WindowLocation
        /// </summary>
        /// <param name="webCamPreviewLocation">Where to position the player</param>
        public bool StartPreview(WindowLocation webCamPreviewLocation)
        {
            Visible = true;
            TopMost = true;
            WindowHandler.SetLocation(this, webCamPreviewLocation);
            return true;
        }

        /// <summary>
        ///     Starts Preview at Selected WindowLocation
        /// </summary>
        /// <param name="webCamPreviewLocation">Where to position the player</param>
        /// <param name="selectedScreenIndex">Selected screen to position the player</param>
        public bool StartPreview(WindowLocation webCamPreviewLocation, int selectedScreenIndex)
        {
            // Throws IndexOutOfRangeException when the index is not a valid index into
            // Screen.AllScreens.
            var selectedScreen = Screen.AllScreens[selectedScreenIndex];
            var screenBounds = selectedScreen.WorkingArea;
            Top = screenBounds.Top;
            Left = screenBounds.Left;
            Visible = true;
            TopMost = true;
            // Now on the chosen screen, the player is placed at the location passed in.
            WindowHandler.SetLocation(this, webCamPreviewLocation);
            return true;
        }

        /// <summary>
        /// Turn preview on or off
        /// </summary>
        /// <param name="isVisible">CameraPreview viewing</param>
        public void ToggleWebCamPreview(bool isVisible)
        {
            Visible = isVisible;
        }

        /// <summary>
        ///     Sets the preview background to black when there is no webcam
        /// </summary>
        public void NoWebCamPreview()
        {
            BackColor = System.Drawing.Color.Black;
        }

        /// <summary>
        ///     Hides the preview window
        /// </summary>
        public bool StopPreview()
        {
            MethodInvoker invoker = () =>
            {
                TopMost = false;
                Visible = false;
                Invalidate();
                // Pumps pending messages so the hide is carried out immediately, before the method
                // returns.
                Application.DoEvents();
            };
            // Visibility must change on the thread that owns the handle, so calls from other
            // threads are marshalled.
            if (InvokeRequired) Invoke(invoker);
            else invoker();
            return true;
        }

        /// <summary>
        ///     Maintains Aspect Ratio by Scaling, changes Width and Height accordingly
        /// </summary>
        void MaintainAspectRatioOnResize()
        {
            // Maintain Ratio
            if (_oldWidth != Width && _oldHeight != Height)
            {
                // When both sides changed, width wins and height follows, e.g. a width of 290 at
                // 1.33 gives (int)(290 / 1.33) = 218.
                Height = (int)(Width * (1 / AspectRatio));
                _oldHeight = Height;
                _oldWidth = Width;
            }
            else if (_oldWidth != Width)
            {
                _oldWidth = Width;
                // The stored width is updated before Height is set, so a resize raised by this
                // assignment finds the width unchanged.
                Height = (int)(Width * (1 / AspectRatio));
                _oldHeight = Height;
            }
            else
            {
                // Only a pure height change drives the width, e.g. a height of 218 gives (int)(218
                // * 1.33) = 289.
                if (_oldHeight != Height)
                {
                    _oldHeight = Height;
                    Width = (int)(Height * (AspectRatio));
                    _oldWidth = Width;
                }
            }
        }

        // Hide the preview instead of closing the form
        void OnWebCamPreviewPlayerClosing(object sender, FormClosingEventArgs e)
        {
            StopPreview();
            // Cancelling keeps the form and its handle alive, so a later StartPreview can show it
            // again.
            e.Cancel = true;
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer
        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            SuspendLayout();
            // 
            // WebCamPreviewPlayer
            // 
            AccessibleName = "Webcam Preview";
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(290, 218);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            Name = "WebCamPreviewPlayer";
            ShowIcon = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            FormClosing += OnWebCamPreviewPlayerClosing;
            ResumeLayout(false);
        }
    
        #endregion
    }
}
