/*
 * Shows a confirmation view for a finished upload to a partner, reached through the navigation id
 * in its attribute. Unity injects its view model as the DataContext. Clicked hyperlinks are opened
 * by starting a process with the link's address.
 */
namespace Prinera.Client.Views.UploadProgressView
{
	#region #using Directives

	using Prinera.Client.ViewModel.Abstraction;
	using Microsoft.Practices.Unity;
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Navigation;

	#endregion

	/// <summary>
	/// Interaction logic for PartnerUploadSuccessUserControl.xaml
	/// </summary>
	[Prinera.Client.ViewModel.Base.NavigationTargetView((int)ViewNavigationId.MediaUploadToPartnerSuccessView)]
	public partial class PartnerUploadSuccessUserControl : UserControl
	{
		public PartnerUploadSuccessUserControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Backed only by DataContext; the getter's cast returns null when unset and throws if
		/// another type was bound.
		/// </summary>
		[Dependency]
		public IPartnerUploadSuccessViewModel ViewModel
		{
			set
			{
				this.DataContext = value;
			}
			get
			{
				return (IPartnerUploadSuccessViewModel)this.DataContext;
			}
		}

		private void OnHyperlinkClicked(object sender, RequestNavigateEventArgs e)
		{
			// An absolute URI is passed as AbsoluteUri and a relative one as its plain string.
			ProcessStartInfo info = new ProcessStartInfo(e.Uri.IsAbsoluteUri ? e.Uri.AbsoluteUri : e.Uri.ToString());
			Process.Start(info);
			// Marks the navigation handled so the hyperlink does not also navigate inside WPF.
			e.Handled = true;
		}
	}
}
