/*
 * Code-behind for the media sharing view. The injected view model becomes the DataContext, and
 * each click handler forwards to the matching view model action.
 */
using System.Windows;
using System.Windows.Controls;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.ClientServerShared.Utilities;

namespace Prinera.Client.Views.MediaSharing
{
    /// <summary>
    /// Interaction logic for MediaSharingView.xaml
    /// </summary>
    [NavigationTargetView((int)ViewNavigationId.MediaSharingView)]
    public partial class MediaSharingView : UserControl
    {
        public MediaSharingView()
        {
            this.InitializeComponent();
        }

        [Dependency]
        public IMediaSharingViewModel ViewModel
        {
            get { return (IMediaSharingViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        private void OnCopyLink(object sender, RoutedEventArgs e)
        {
            this.ViewModel.CopyLink();
        }

        private void OnCopyEmbedCode(object sender, RoutedEventArgs e)
        {
            this.ViewModel.CopyEmbedCode();
        }

        private void OnEmail(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Email();
        }

        private void OnShare(object sender, RoutedEventArgs e)
        {
            // The clicked element's Tag must hold a SocialNetworkingSiteType. The casts throw if
            // the sender is not a FrameworkElement or if the Tag has another type.
            this.ViewModel.ShareSocially((SocialNetworkingSiteType)((FrameworkElement)sender).Tag);
        }
    }
}
