/*
 * Plain settings object for one partner integration, with admin credentials, a pin, two
 * team-settings ids, upload and domain flags, a server URL and an authentication domain. No
 * serialization attributes are applied to it.
 */
namespace Prinera.ClientServerShared.ProductService.Partners.Ensemble
	{
	public class EnsembleConfiguration
			{
		public string AdminUsername {
			get;
			set;
			}
		public string AdminPassword {
			get;
			set;
			}
		public string EnsemblePin {
			get;
			set;
			}
		public int EnsembleTeamSettingsId {
			get;
			set;
			}
		public bool IsPreferredForMediaUpload {
			get;
			set;
			}
		public bool IsUserRestrictedByDomain {
			get;
			set;
			}
		public int TeamSettingsId {
			get;
			set;
			}
		public string ServerUrl {
			get;
			set;
			}
		public string AuthenticationDomain {
			get;
			set;
			}
		}
	}
