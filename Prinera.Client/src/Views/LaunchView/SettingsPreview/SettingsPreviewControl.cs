/*
 * A Windows Forms control that exposes its native window handle; reading the handle creates it if
 * it does not exist yet.
 */
using System.Windows.Forms;

namespace Prinera.Client.Views.LaunchView.SettingsPreview
{
    public partial class SettingsPreviewControl : Control
    {
        public SettingsPreviewControl()
        {
            InitializeComponent();
        }

        public System.IntPtr PlayerHandle
        {
            get
            {
                return Handle;
            }
        }
    }
}
