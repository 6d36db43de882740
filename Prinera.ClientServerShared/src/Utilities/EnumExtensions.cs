using System;
using System.ComponentModel;

namespace Prinera.ClientServerShared.Utilities
{
    /// <summary>
    /// Class used to expose extensions for the Enum type. Usful for retrieving custom attributes bound to Enum instances.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Enum GetDescription extension.
        /// </summary>
        /// <param name="enumValue">Enum value to retrieve description for.</param>
        /// <returns>Retrieved description attribute value</returns>
        public static string GetDescription(this Enum enumValue)
        {
            var enumType = enumValue.GetType();
            // Combined flags or undefined values give a ToString with no matching field. Those
            // return an empty string.
            var field = enumType.GetField(enumValue.ToString());
            if (field == null)
                return string.Empty;

            var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Without an attribute the member name is returned. LocalizedDescription is a
            // DescriptionAttribute and is found here.
            return attributes.Length > 0 ? attributes[0].Description : enumValue.ToString();

        }
    }

}
