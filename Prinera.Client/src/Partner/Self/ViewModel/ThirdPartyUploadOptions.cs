/*
 * Base view model for third-party upload option screens, holding the bindable state flags, the
 * size text and the authorize command, with each setter raising property-changed. Subclasses fill
 * these in, using Init for their setup and InvokeUI to marshal updates from background work onto
 * the UI thread.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Prinera.Client.ViewModel.Base;

namespace Prinera.Client.Partner.Self.ViewModel
{
	public class ThirdPartyUploadOptions : ViewModelBase
	{
		private bool requiresAuth;
		private bool noSpace;
		private bool allowUpload;
		private bool busy;
		private string size;
		private ICommand cmdAuthorize;
		private bool _featureDisabled;

		public bool Busy
		{
			get { return busy; }
			set
			{
				busy = value;
				FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
			}
		}
		public ICommand CmdAuthorize
		{
			get { return cmdAuthorize; }
			set
			{
				cmdAuthorize = value;
				FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
			}
		}
		public bool RequiresAuth
		{
			get { return requiresAuth; }
			set
			{
				requiresAuth = value;
				FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
			}
		}

		public bool NoSpace
		{
			get { return noSpace; }
			set
			{
				noSpace = value;
				FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
			}
		}

		public string Size
		{
			get { return size; }
			set
			{
				size = value;
				FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
			}
		}

		public bool AllowUpload
		{
			get { return allowUpload; }
			set
			{
				allowUpload = value;
				FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
			}
		}

		public bool FeatureDisabled
		{
			get { return _featureDisabled; }
			set
			{
				_featureDisabled = value;
				FirePropertyChangedEvent(nameof(FeatureDisabled));
			}
		}

		protected void InvokeUI(Action action)
		{
			// Dispatcher.Invoke is synchronous: the calling thread waits until the action has run
			// on the application's UI thread.
			Application.Current.Dispatcher.Invoke(action);
		}

		/// <summary>
		/// Empty by default; subclasses override it and decide when to call it.
		/// </summary>
		protected virtual void Init()
		{
		}
	}
}
