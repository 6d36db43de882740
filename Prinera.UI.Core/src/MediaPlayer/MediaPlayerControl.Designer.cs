namespace Prinera.UI.Core.MediaPlayer
{
    partial class MediaPlayerControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer scPlayer;
        private System.Windows.Forms.Label lblCountdown;
        private System.Windows.Forms.Timer tmrCountdown;
        private System.Windows.Forms.TableLayoutPanel tlpnlMain;
        private System.Windows.Forms.Timer tmrInvalidMedia;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.scPlayer = new System.Windows.Forms.SplitContainer();
            this.lblCountdown = new System.Windows.Forms.Label();
            this.tmrCountdown = new System.Windows.Forms.Timer(this.components);
            this.tlpnlMain = new System.Windows.Forms.TableLayoutPanel();
            this.tmrInvalidMedia = new System.Windows.Forms.Timer(this.components);
            this.scPlayer.Panel2.SuspendLayout();
            this.scPlayer.SuspendLayout();
            this.tlpnlMain.SuspendLayout();
            this.SuspendLayout();
            //
            // scPlayer
            //
            this.scPlayer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.scPlayer.BackColor = System.Drawing.Color.Transparent;
            this.scPlayer.Location = new System.Drawing.Point(3, 3);
            this.scPlayer.Name = "scPlayer";
            this.scPlayer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.scPlayer.Panel1MinSize = 1;
            //
            // scPlayer.Panel2
            //
            this.scPlayer.Panel2.Controls.Add(this.lblCountdown);
            this.scPlayer.Size = new System.Drawing.Size(171, 117);
            this.scPlayer.SplitterDistance = 77;
            this.scPlayer.TabIndex = 1;
            //
            // lblCountdown
            //
            this.lblCountdown.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCountdown.BackColor = System.Drawing.Color.White;
            this.lblCountdown.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.lblCountdown.Font = new System.Drawing.Font("Calibri", 72F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCountdown.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.lblCountdown.Location = new System.Drawing.Point(3, 3);
            this.lblCountdown.Name = "lblCountdown";
            this.lblCountdown.Size = new System.Drawing.Size(165, 30);
            this.lblCountdown.TabIndex = 0;
            this.lblCountdown.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // tmrCountdown
            //
            this.tmrCountdown.Interval = 1000;
            //
            // tlpnlMain
            //
            this.tlpnlMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpnlMain.BackColor = System.Drawing.Color.Transparent;
            this.tlpnlMain.ColumnCount = 1;
            this.tlpnlMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpnlMain.Controls.Add(this.scPlayer, 0, 0);
            this.tlpnlMain.Location = new System.Drawing.Point(3, 3);
            this.tlpnlMain.Name = "tlpnlMain";
            this.tlpnlMain.RowCount = 1;
            this.tlpnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpnlMain.Size = new System.Drawing.Size(177, 123);
            this.tlpnlMain.TabIndex = 2;
            //
            // tmrInvalidMedia
            //
            this.tmrInvalidMedia.Interval = 2500;
            //
            // MediaPlayerControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tlpnlMain);
            this.Name = "MediaPlayerControl";
            this.Size = new System.Drawing.Size(185, 131);
            this.scPlayer.Panel2.ResumeLayout(false);
            this.scPlayer.ResumeLayout(false);
            this.tlpnlMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
