using Prinera.ClientServerShared.Utilities;

namespace Prinera.Utilities.General
{
    /// <summary>
    /// XmlSerializer round trips of the client code; hands on to the shared Serialization.
    /// </summary>
    public static class BasicXMLSerialization
    {
        public static string SerializeXML<T>(object objectToSerialize)
        {
            return Serialization.SerializeXML<T>(objectToSerialize);
        }

        public static T DeSerializeXML<T>(string serializedData)
        {
            return Serialization.DeSerializeXML<T>(serializedData);
        }
    }
}
