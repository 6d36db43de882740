/*
 * Provides the upload-success control for the Ixnelix navigation group, with its view model
 * injected through the Dependency property and kept as DataContext.
 */
using System.Windows.Controls;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Microsoft.Practices.Unity;

namespace Prinera.Client.Partner.Ixnelix.Views
{
	[NavigationTargetView((int)Client.Views.ViewNavigationId.MediaUploadToPartnerSuccessView, (int)Client.Views.ViewNavigationGroup.Ixnelix)]
	public partial class EnsembleUploadSuccessView : UserControl
	{
		[Dependency]
		public IPartnerUploadSuccessViewModel ViewModel
		{
			get
			{
				// Throws InvalidCastException when DataContext is not an
				// IPartnerUploadSuccessViewModel.
				return (IPartnerUploadSuccessViewModel) this.DataContext;
			}
			// Setting DataContext lets the control's bindings read from the injected view model.
			set
			{
				this.DataContext = value;
			}
		}

		public EnsembleUploadSuccessView()
		{
			this.InitializeComponent();
		}
	}
}
