/*
 * An empty user control that ServerForm docks to fill its client area; its window handle is passed
 * to the server on Load.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Prinera.RecordingProcess
{
	public class preview : UserControl
	{
		private IContainer components;

		public preview()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
	}
}
