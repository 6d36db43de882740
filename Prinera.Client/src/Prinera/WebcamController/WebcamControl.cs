/*
 * A WinForms control that shows one label as a caption and keeps it centred across the top
 * whenever the control resizes; Caption and ShowCaption read and write that label directly.
 */
using System.Windows.Forms;

namespace Prinera.WebcamController
{
  public class WebcamControl : System.Windows.Forms.UserControl
  {
    private System.Windows.Forms.Label lblName;

    private System.ComponentModel.IContainer components = null;

    public WebcamControl()
    {
      InitializeComponent();

      this.Resize += ( sender, args ) =>
      {
        // Centring uses the label's current width, so with AutoSize a 220-wide control and a
        // 60-wide label give Left = 80.
        lblName.Left = ( this.ClientSize.Width - lblName.Width ) / 2;
        lblName.Top = 10;
      };
    }

    public string Caption
    {
      get { return lblName.Text; }
      set { lblName.Text = value; }
    }

    public bool ShowCaption
    {
      get { return lblName.Visible; }
      set { lblName.Visible = value; }
    }

    protected override void Dispose( bool disposing )
    {
      if ( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.lblName = new Label();
      this.SuspendLayout();
      // lblName
      this.lblName.AutoSize = true;
      this.lblName.BackColor = System.Drawing.Color.White;
      this.lblName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lblName.Cursor = System.Windows.Forms.Cursors.SizeNS;
      this.lblName.Location = new System.Drawing.Point( 81, 0 );
      this.lblName.Name = "lblName";
      this.lblName.Size = new System.Drawing.Size( 2, 15 );
      this.lblName.TabIndex = 0;
      this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // WebcamControl
      this.AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add( this.lblName );
      this.Enabled = false;
      this.Name = "WebcamControl";
      this.Size = new System.Drawing.Size( 220, 157 );
      this.ResumeLayout( false );
      this.PerformLayout();

    }

  }
}
