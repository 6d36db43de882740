/*
 * Hosts a WPF window whose view model is injected by Unity through the ViewModel property and kept
 * only as the DataContext, so the XAML bindings read it directly.
 */
namespace Prinera.Client.Views.DebugView
{
	#region #using Directives

	using Prinera.Client.ViewModel.Abstraction;
	using System.Windows;
	using Microsoft.Practices.Unity;

	#endregion

	/// <summary>
	/// Interaction logic for ConnectionSettings.xaml
	/// </summary>
	public partial class ConnectionSettings : Window
	{
		#region +ctor

		public ConnectionSettings()
		{
			this.InitializeComponent();
		}

		#endregion

		#region #properties

		/// <summary>
		/// The view model has no backing field: the getter casts DataContext back, so a null
		/// DataContext yields null and an object of another type throws InvalidCastException.
		/// </summary>
		[Dependency]
		public IConnectionSettingsViewModel ViewModel
		{
			set
			{
				this.DataContext = value;
			}
			get
			{
				return (IConnectionSettingsViewModel)this.DataContext;
			}
		}

		#endregion
	}
}
