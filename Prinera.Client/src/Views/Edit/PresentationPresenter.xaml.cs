using System.Windows.Controls;

namespace Prinera.Client.Views.Edit
{
    /// <summary>
    /// Interaction logic for PresentationPresenter.xaml
    /// </summary>
    public partial class PresentationPresenter : UserControl
    {
        /// <summary>
        /// This control has no logic of its own beyond loading its markup.
        /// </summary>
        public PresentationPresenter()
        {
            InitializeComponent();
        }
    }
}
