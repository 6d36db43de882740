/*
 * A user control that hosts the Windows Media Player ActiveX control, docked to fill it, with its
 * initial state loaded from resources.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Prinera.UI.Core.WinMediaPlayer
{
    public class Player : UserControl
    {
        /// <summary>
        /// Public, so callers drive playback through the hosted control directly.
        /// </summary>
        public AxWMPLib.AxWindowsMediaPlayer axPlayer;
        private IContainer components;

        public Player()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Player));
            this.axPlayer = new AxWMPLib.AxWindowsMediaPlayer();
            ((System.ComponentModel.ISupportInitialize)(this.axPlayer)).BeginInit();
            this.SuspendLayout();
            //
            // axPlayer
            //
            this.axPlayer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axPlayer.Enabled = true;
            this.axPlayer.Location = new System.Drawing.Point(0, 0);
            this.axPlayer.Name = "axPlayer";
            this.axPlayer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axPlayer.OcxState")));
            this.axPlayer.Size = new System.Drawing.Size(489, 353);
            this.axPlayer.TabIndex = 0;
            //
            // Player
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.axPlayer);
            this.Name = "Player";
            this.Size = new System.Drawing.Size(489, 353);
            ((System.ComponentModel.ISupportInitialize)(this.axPlayer)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
