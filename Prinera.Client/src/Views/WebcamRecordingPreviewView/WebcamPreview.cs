/*
 * WinForms user control whose layout comes entirely from its designer file.
 */
using System.Windows.Forms;

namespace Prinera.Client.Views.WebcamRecordingPreviewView
{
    public partial class WebcamPreview : UserControl
    {
        public WebcamPreview()
        {
            InitializeComponent();
        }
    }
}
