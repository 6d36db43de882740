namespace Prinera.Client.Views.LaunchView.SettingsPreview
{
    partial class SettingsPreviewControl
    {
        private System.ComponentModel.IContainer components = null;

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
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "SettingsPreviewControl";
            this.Text = "SettingsPreviewControl";
            this.ResumeLayout(false);
        }
    }
}
