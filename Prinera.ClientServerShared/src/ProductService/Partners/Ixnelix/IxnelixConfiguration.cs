/*
 * Plain settings object for another partner integration, with a partner id, two secrets, a pin, a
 * category number and a team-settings id. It also holds upload and domain flags and FTP server
 * details. No serialization attributes are applied to it.
 */
namespace Prinera.ClientServerShared.ProductService.Partners.Ixnelix
	{
	public class IxnelixConfiguration
			{
		public string IxnelixPartnerId {
			get;
			set;
			}
		public string IxnelixUserSecret {
			get;
			set;
			}
		public string IxnelixAdminSecret {
			get;
			set;
			}
		public string IxnelixPin  {
			get;
			set;
			}
		public int IxnelixCategory {
			get;
			set;
			}
		public int IxnelixTeamSettingsId {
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
		public string FtpServer {
			get;
			set;
			}
		public string FtpUsername {
			get;
			set;
			}
		public string FtpPassword {
			get;
			set;
			}
		/// <summary>
		/// HasCategory and CategoryName sit alongside IxnelixCategory; nothing here keeps them
		/// consistent with each other.
		/// </summary>
		public bool HasCategory{ get; set; }
		public string CategoryName{ get; set; }
		}
	}
