/*
 * Names of the settings entries this extension keeps in the application settings, held as
 * constants so that the code reading and the code writing a setting share one spelling.
 */
namespace PartnerExtensions.Ixnelix
{
    public class CustomKeys
    {
        public const string DropFolderName = "IXNELIX_DROPFOLDER_NAME";
        public const string UploadServerUrl = "IXNELIX_UPLOAD_SERVER_URL";
        public const string UploadServerPort = "IXNELIX_UPLOAD_SERVER_PORT";
        public const string UploadServerUsername = "IXNELIX_UPLOAD_USERNAME";
        public const string UploadServerPassword = "IXNELIX_UPLOAD_PASSWORD";
        public const string UploadCategory = "IXNELIX_UPLOAD_CATEGORY";
        public const string LoginUrl = "IXNELIX_LOGIN_URL";
        public const string ConfigUrl = "IXNELIX_CONFIG_URL";
        /// <summary>
        /// The stored value is the encrypted ks; ConfigXml decrypts it when reading and encrypts it
        /// when writing.
        /// </summary>
        public const string IxnelixToken = "IXNELIX_KS_TOKEN";
        public const string ServiceUrl = "IXNELIX_SVC_URL";
        public const string UpdateUrl = "IXNELIX_UPDATE_URL";
        public const string AppHost = "IXNELIX_APPHOST";
        public const string AppUri = "IXNELIX_APPURI";
        public const string EntryUrl = "IXNELIX_ENTRYURL";
        public const string ClientLicenseType = "IXNELIX_LICENSETYPE";
        public const string ShowLicenseMessage = "IXNELIX_LICENSE_MSG";
        public const string BgSession = "IXNELIX_BG_SESSION";
    }
}
