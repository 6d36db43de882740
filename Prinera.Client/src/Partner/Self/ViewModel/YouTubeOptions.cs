/*
 * Manages YouTube upload options: the constructor reads a stored token and the size of the first
 * recording, then starts background verification through Init when a token exists. The authorize
 * command runs an OAuth dialog, saves an accepted token and reruns Init. Init changes the bound
 * flags through InvokeUI, so they update on the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Prinera.Client.Commands;
using Prinera.Client.Partner.Self.Views;
using Prinera.Client.ViewModel;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.ClientServerShared.ProductService.DataContracts;
using Prinera.Contracts;
using Prinera.Contracts.Metadata;
using Prinera.Utilities.UI;
using Prinera.Utilities.Youtube;
namespace Prinera.Client.Partner.Self.ViewModel
{
	/// <summary>
	/// YouTube upload options: follows the Vimeo flow but performs no quota check.
	/// </summary>
	public class YoutubeOptions : ThirdPartyUploadOptions
	{
		private string token;
		private readonly long filesize;

		public YoutubeOptions(RecordingSessionMetadata metadata, ProductFeatureDefinition features)
		{
			token = AppSettings.Instance.GetValue<string>("PRINERA_YOUTUBE_TOKEN");
            // filesize stays 0 when the first recording file is missing, and First throws if
            // Recordings is empty.
            if (File.Exists(metadata.Recordings.First().GetFullFilePath()))
	            filesize = ((new FileInfo(metadata.Recordings.First().GetFullFilePath())).Length);
            RequiresAuth = true;
            AllowUpload = false;

            FeatureDisabled = !features.EnableUploadToYoutube;
			// With no stored token, Busy is never raised and the view waits for CmdAuthorize.
			if (!string.IsNullOrEmpty(token))
			{
				Busy = true;
				Init();
			}

            CmdAuthorize = new DelegateCommand(() => {
				AuthenticationService.YoutubeAuthResponse res = null;
				var oa = new OAuthentication("YouTube", abortToken =>
				{
					// res is set inside the dialog's callback and read after ShowDialog returns,
					// so it stays null if the callback never assigns it.
					res = new AuthInteractions().Youtube(abortToken.Token);
				});
				oa.ShowDialog();
				// Only a non-empty access token is required; the scope is not examined.
				if (res == null || string.IsNullOrEmpty(res.access_token))
				{
					MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error,"Failed to authorize with YouTube. Please retry", "Failed to authorize with YouTube. Please retry", 0, null);
					return;
				}

				RequiresAuth = false;
				token = res.access_token;
				AppSettings.Instance["PRINERA_YOUTUBE_TOKEN"] = res.access_token;
				AppSettings.Instance.Save();
				Init();
			});
        }

        /// <summary>
        /// A verified token always allows upload, and NoSpace is fixed to false.
        /// </summary>
        protected override void Init()
		{
			Task.Factory.StartNew(() =>
			{
				// Exceptions are not caught here, but finally still clears Busy.
				try
				{
					var svc = new AuthenticationService();
					// If verification fails, only Busy is updated.
					if (svc.VerifyToken(token))
					{
						InvokeUI(() => RequiresAuth = false);
						InvokeUI(() =>
						{
							// Integer division rounds down, e.g. 1,572,864 bytes gives "~ 1 MB".
							Size = String.Format("~ {0} MB", filesize / 1024 / 1024);
							NoSpace = false;
							AllowUpload = true;
						});
					}
				}
				finally
				{
					InvokeUI(() => Busy = false);
				}
			});
		}
	}
}
