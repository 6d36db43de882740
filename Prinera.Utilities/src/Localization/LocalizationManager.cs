using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Prinera.Contracts;

namespace Prinera.Utilities.Localization
{
    /// <summary>
    /// Reads the user texts of the resource assembly that the RESOURCE_ASSEMBLY setting names,
    /// for the current UI culture. A key without a value throws.
    /// </summary>
    public static class LocalizationManager
    {
        private static ResourceManager _resourceManager;

        private static ResourceManager Resources
        {
            get
            {
                if (_resourceManager == null)
                {
                    var name = AppSettings.Instance.GetValue<string>(AppKeys.ResourceAssembly);
                    _resourceManager = new ResourceManager(name + ".Resource", Assembly.Load(name));
                }
                return _resourceManager;
            }
        }

        public static string GetValue(string key)
        {
            return GetValue<string>(key);
        }

        public static T GetValue<T>(string key)
        {
            var value = Resources.GetObject(key, CultureInfo.CurrentUICulture);
            if (value == null)
            {
                throw new MissingManifestResourceException("No resource for key " + key);
            }
            return (T)value;
        }

        /// <summary>
        /// True when the current UI culture reads the neutral (default) resources.
        /// </summary>
        public static bool IsDefaultCulture()
        {
            return Resources.GetResourceSet(CultureInfo.CurrentUICulture, true, true) == Resources.GetResourceSet(CultureInfo.InvariantCulture, true, false);
        }
    }

    public static class LocalizationExtensions
    {
        public static string GetValue(this string key)
        {
            return LocalizationManager.GetValue(key);
        }
    }
}
