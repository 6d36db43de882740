/*
 * Reads application settings from an XML string whose root holds MediaLocation, UseRoaming and
 * DefaultPortal child elements, and exposes them as read-only properties that only Parse can fill.
 */
using System.Xml.Linq;

namespace Prinera.Contracts
{
    public class AppCfg
    {
        public bool UseRoaming { get; private set; }
        public string MediaLocation { get; private set; }

        public string DefaultPortal { get; private set; }


        public static AppCfg Parse(string raw)
        {
            // XElement.Parse throws on malformed XML, so Parse throws too.
            var doc = XElement.Parse(raw);

            // A missing element leaves its string null; UseRoaming is true only for the exact text
            // TRUE, so "true" or a missing element gives false.
            var appCfg = new AppCfg
            {
                MediaLocation = GetElementValue(doc, "MediaLocation"),
                UseRoaming = GetElementValue(doc, "UseRoaming") == "TRUE",
                DefaultPortal = GetElementValue(doc, "DefaultPortal")
            };
            return appCfg;
        }

        private static string GetElementValue(XElement root, string name)
        {
            var element = root.Element(name);
            return element == null ? null : element.Value;
        }
    }
}
