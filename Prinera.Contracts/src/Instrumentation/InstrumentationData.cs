/*
 * Bundles one session's user, software, hardware and usage records. Create fills them from the
 * stored settings and from the current machine.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Prinera.Contracts.Instrumentation
{
	[Serializable]
	public class InstrumentationData
	{
		public UserInfo UserInfo { get; set; }
		public HwInfo HwInfo { get; set; }
		public SoftwareInfo SoftwareInfo { get; set; }
		public AppUsage AppUsage { get; set; }

		public static InstrumentationData Create()
		{
			// UserID is the Base64 form of the SHA-256 hash of the email's UTF-16 bytes, which is
			// always 44 characters for the 32-byte hash. If the setting returns null, GetBytes
			// throws, so Create needs an email to be present.
			return new InstrumentationData()
				   {
					   UserInfo = new UserInfo()
					   {
						   Customer = AppSettings.Instance.GetValue<string>(AppKeys.CustomerID),
						   UserID = Convert.ToBase64String(new SHA256CryptoServiceProvider().ComputeHash(Encoding.Unicode.GetBytes(AppSettings.Instance.GetValue<string>(AppKeys.UserEmail))))
					   },
					   SoftwareInfo = new SoftwareInfo(),
					   HwInfo = new HwInfo(),
					   AppUsage = new AppUsage()
				   };
		}
	}
}
