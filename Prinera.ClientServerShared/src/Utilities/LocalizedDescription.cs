using System;
using System.ComponentModel;
using System.Resources;

namespace Prinera.ClientServerShared.Utilities
{
    /// <summary>
    /// <see cref="LocalizedDescription"/> derives from default .NET <see cref="DescriptionAttribute"/> class
    /// and will return decorated values with <see cref="DescriptionAttribute"/> from specific <see cref="ResourceManager"/>
    /// </summary>
    public class LocalizedDescription : DescriptionAttribute
    {
        private readonly string _resourceKey;
        private readonly ResourceManager _resource;

        public LocalizedDescription(string resourceKey, Type resourceType)
        {
            // The lookup runs on every Description read, so it follows the current UI culture at
            // that time.
            _resource = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        /// <summary>
        /// Overrides <see cref="Description"/> getter to return a <see cref="ResourceManager" /> value
        /// </summary>
        public override string Description
        {
            get
            {
                string displayName = _resource.GetString(_resourceKey);

                // A missing or empty resource shows "[[key]]", so untranslated keys stay visible.
                return !string.IsNullOrEmpty(displayName) ? displayName : string.Format("[[{0}]]", _resourceKey);
            }
        }
    }
}
