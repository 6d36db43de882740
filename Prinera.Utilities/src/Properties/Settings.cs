namespace Prinera.Utilities.Properties {

    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        /// <summary>
        /// Synchronized wraps the instance so that reads from several threads go through one lock.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Application-scoped, so read-only at run time; the config file can override this default.
        /// The trailing slash lets paths append directly.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:4601/vimeo/")]
        public string VimeoApiAddress {
            get {
                return ((string)(this["VimeoApiAddress"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:4601/youtube/")]
        public string YoutubeApiAddress {
            get {
                return ((string)(this["YoutubeApiAddress"]));
            }
        }
    }
}
