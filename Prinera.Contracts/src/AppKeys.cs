/*
 * Holds the string keys under which application settings are stored and looked up. The
 * instrumentation code reads CustomerID and UserEmail through AppSettings.Instance.GetValue. Each
 * constant is a compile-time value, so changing one changes which stored entry callers read.
 * Assemblies compiled against the old value keep it until they are rebuilt.
 */
namespace Prinera.Contracts
{
    public static class AppKeys
    {
        public const string IsConnectedToInternet = "CONNECTED_TO_INTERNET";

        public const string IsAuthenticated = "APP_AUTHENTICATED";
        /// <summary>
        /// InstrumentationData.Create reads this and hashes it with SHA-256 before storing it as
        /// UserID, so the raw address is not kept in the record.
        /// </summary>
        public const string UserEmail = "USER_EMAIL";
        /// <summary>
        /// Copied unchanged into UserInfo.Customer of each instrumentation record.
        /// </summary>
        public const string CustomerID = "CUSTOMER_ID";

        public const string PreferredCam = "PREF_CAM";
        public const string PreferredMic = "PREF_MIC";
        public const string MixAudio = "MIX_AUDIO";

        public const string ScreenCaptureResolution = "SCREEN_RESOLUTION";
        public const string CameraOutputResolution = "CAMERA_RESOLUTION";

        public const string DeleteMediaAfterUpload = "DELETE_UPLOADED";

        public const string UseBaselineCapture = "USE_BASELINE";

        public const string ShowEditIntroduction = "SHOW_EDIT_INTRO";

        public const string MediaStorageLocation = "MEDIA_STORAGE_LOCATION";

        public const string UserAuthData = "APP_USER_AUTH_DATA";

        public const string RecordingTimeLimit = "APP_USER_RECORD_TIME_LIMIT";

        public const string CanDisableEditBranding = "APP_CAN_DISBALE_EDIT_BRANDING";

        /// <summary>
        /// Three numbered camera slots, each with its own device, resolution and resolution-stream
        /// key; the trailing digit selects the slot.
        /// </summary>
        public const string MultiVideo_PrefCam_1 = "MV_CAM_1";
        public const string MultiVideo_PrefCam_2 = "MV_CAM_2";
        public const string MultiVideo_PrefCam_3 = "MV_CAM_3";

        public const string MultiVideo_PrefCam_1_Resolution = "MV_CAM_1_RES";
        public const string MultiVideo_PrefCam_2_Resolution = "MV_CAM_2_RES";
        public const string MultiVideo_PrefCam_3_Resolution = "MV_CAM_3_RES";

        public const string MultiVideo_PrefCam_1_ResolutionStream = "MV_CAM_1_RES_STR";
        public const string MultiVideo_PrefCam_2_ResolutionStream = "MV_CAM_2_RES_STR";
        public const string MultiVideo_PrefCam_3_ResolutionStream = "MV_CAM_3_RES_STR";

        public const string MultiVideo_RecordScreen = "MV_REC_SCREEN";
        public const string MultiVideo_Screen_Quality = "MV_SCREEN_HQ";
        public const string MultiVideo_Screen_Index = "MV_SCREEN_IX";
        
        public const string MultiVideo_RecordPresentation = "MV_REC_PPT";
        public const string MultiVideo_PresentationFile = "MV_PPT_FILE";

        public const string MultiVideo_PrefMic = "MV_MIC";
        public const string MultiVideo_RecordAudio = "MV_REC_AUDIO";
        public const string MultiVideo_MaxCams = "MV_MAX_CAMS";

        public const string ShowAppUpdateNotice = "APP_SHOW_UPDATE_NOTICE";

        public const string DontShowScreenAreaMessage = "APP_DONT_SCREEN_AREA_MSG";

        public const string LicenseAccessCode = "LICENSE_ACCESSCODE";
        public const string LicenseOrg = "LICENSE_ORG";
        public const string LicenseProduct = "LICENSE_PRODUCT";

        public const string AuthenticationType = "Authentication_Type";

        public const string PartnerExtension = "PARTNER_EXTENSION";
        public const string ResourceAssembly = "RESOURCE_ASSEMBLY";

        public const string PresentationSlideFolder = "PRESENTATION_SLIDE_FOLDER";
        public const string PresentationMetadataFile = "PRESENTATION_METADATA_FILE";
    }
}
