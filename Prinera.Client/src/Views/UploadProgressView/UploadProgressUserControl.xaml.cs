/*
 * Shows upload progress, reached through the navigation id in its attribute; the progress view
 * model is injected by Unity and kept only as the DataContext that the XAML binds to.
 */
namespace Prinera.Client.Views.UploadProgressView
{
	#region #using Directives

	using Prinera.Client.ViewModel.Abstraction;
	using Prinera.Client.ViewModel.Base;
	using Microsoft.Practices.Unity;
	using System.Windows;
	using System.Windows.Controls;

	#endregion

	/// <summary>
	/// Interaction logic for UploadProgressUserControl.xaml
	/// </summary>
	[NavigationTargetView((int)ViewNavigationId.MediaUploadProgressView, 0)]
	public partial class UploadProgressUserControl : UserControl
	{
		public UploadProgressUserControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The getter casts DataContext back to the interface, so null comes back as null and any
		/// other bound type throws.
		/// </summary>
		[Dependency]
		public IMediaUploadProgressViewModel ProgressViewModel
		{
			set
			{
				this.DataContext = value;
			}
			get
			{
				return (IMediaUploadProgressViewModel)this.DataContext;
			}
		}
	}
}
