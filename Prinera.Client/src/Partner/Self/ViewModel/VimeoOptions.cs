/*
 * Vimeo upload options: the constructor reads a saved token and the first recording's file size,
 * starts with authorization required and upload disallowed, and checks the account at once when a
 * token exists. The authorize command runs an OAuth dialog, stores an accepted token and repeats
 * the same check. Init does the check on a background task and pushes every result back through
 * InvokeUI.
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
using Prinera.Utilities.Vimeo;

namespace Prinera.Client.Partner.Self.ViewModel
{
	public class VimeoOptions : ThirdPartyUploadOptions
	{
		private string token;
		private readonly long filesize;

		public VimeoOptions(RecordingSessionMetadata metadata, ProductFeatureDefinition features)
		{
			token = AppSettings.Instance.GetValue<string>("PRINERA_VIMEO_TOKEN");
            // If the file is missing, filesize stays 0, so any account that reports a quota passes
            // the space check.
            if (File.Exists(metadata.Recordings.First().GetFullFilePath()))
	            filesize = ((new FileInfo(metadata.Recordings.First().GetFullFilePath())).Length);
            RequiresAuth = true;
            AllowUpload = false;

            FeatureDisabled = !features.EnableUploadToVimeo;
			if (!string.IsNullOrEmpty(token))
			{
				Busy = true;
				Init();
			}

            CmdAuthorize = new DelegateCommand(() => {
				AuthenticationService.VimeoAuthResponse res = null;
				var oa = new OAuthentication("Vimeo", abortToken =>
				{
					res = new AuthInteractions().Vimeo(abortToken.Token);
				});
				oa.ShowDialog();
				// res is read after the modal dialog returns and stays null if the callback never
				// set it; a token is accepted only if its scope contains upload.
				if (res == null || string.IsNullOrEmpty(res.access_token) || !(res.scope.Contains("upload")))
				{
					MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, "Failed to authorize with Vimeo. Please retry", "Failed to authorize with Vimeo. Please retry", 0, null);
					return;
				}
				
				RequiresAuth = false;
				token = res.access_token;
				AppSettings.Instance["PRINERA_VIMEO_TOKEN"] = res.access_token;
				AppSettings.Instance.Save();
				Init();
			});
        }

        protected override void Init()
		{
			Task.Factory.StartNew(() =>
			{
				try
				{
					var svc = new AuthenticationService();
					if (svc.VerifyToken(token))
					{
						InvokeUI(() => RequiresAuth = false);
						var us = new UploadService(token);
						var user = us.GetAccountDetails();
						InvokeUI(() =>
						{
							// Integer division truncates, e.g. 3,000,000 bytes gives 2929 and then
							// 2, shown as ~ 2 MB.
							Size = String.Format("~ {0} MB", filesize / 1024 / 1024);
							NoSpace = (null == user.upload_quota || filesize > user.upload_quota.space.free);
							AllowUpload = !NoSpace;
						});
					}
				}
				catch (Exception)
				{
					InvokeUI(() => MainViewModel.Current.ShowModelessNotification(UserInteractionEventArg.ModelessNotificationType.Error, "Failed to check the Vimeo account. Please retry", "Failed to check the Vimeo account. Please retry", 0, null));
				}
				finally
				{
					// Runs whether the token verified, failed verification or an exception was
					// reported.
					InvokeUI(() => Busy = false);
				}
			});
		}
	}
}
