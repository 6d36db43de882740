/*
 * Exposes application-scoped configuration through one shared, synchronized instance.
 * RemoteStorageServiceUrl has no setter. It reads the configured value by key and falls back to
 * the declared default when the configuration gives none.
 */
namespace Prinera.RemoteStorage.Properties {

    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://s3.amazonaws.com/")]
        public string RemoteStorageServiceUrl {
            get {
                return ((string)(this["RemoteStorageServiceUrl"]));
            }
        }
    }
}
