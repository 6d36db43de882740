using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;

namespace Prinera.ClientServerShared.Utilities
{
    public class Serialization
    {
        /// <summary>
        /// Serialize into an XmlString using the XmlSerializer engine
        /// </summary>
        /// <typeparam name="T">Type of the object being serialized</typeparam>
        /// <param name="objectToSerialize">Object being serialized</param>
        /// <returns>xml string</returns>
        public static string SerializeXML<T>(object objectToSerialize)
        {
            try
            {
                var outputStringBuilder = new StringBuilder();
                using (var writer = new StringWriter(outputStringBuilder))
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof (T));
                    serializer.Serialize(writer, objectToSerialize);
                }
                return outputStringBuilder.ToString();
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Serialize into an XmlString using the XmlSerializer engine
        /// </summary>
        /// <typeparam name="T">Type of the object being serialized</typeparam>
        /// <param name="objectToSerialize">Object being serialized</param>
        /// <param name="encoding">Optional encoding type that you want to use, such as Encoding.UTF8</param>
        /// <returns>xml string</returns>
        public static string SerializeXML<T>(object objectToSerialize, Encoding encoding)
        {
            try
            {
                var outputStringBuilder = new StringBuilder();
                using (var writer = new EncodingStringWriter(outputStringBuilder, encoding))
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof (T));
                    serializer.Serialize(writer, objectToSerialize);
                }
                return outputStringBuilder.ToString();
            }
            catch (Exception) { }
            return null;
        }


        private class EncodingStringWriter : StringWriter
        {
            private readonly Encoding _encoding;
            public EncodingStringWriter(StringBuilder builder, Encoding encoding) : base(builder)
            {
                _encoding = encoding;
            }

            public override Encoding Encoding
            {
                get { return _encoding; }
            }
        }

        /// <summary>
        /// Deserialize from an XmlString using the XmlSerializer engine
        /// </summary>
        /// <typeparam name="T">Type of the object being deserialized</typeparam>
        /// <param name="serializedData">XmlString</param>
        /// <returns>Deserialized object of type T</returns>
        public static T DeSerializeXML<T>(string serializedData)
        {
            try
            {
                object deserializedObject;
                using (var stringReader = new StringReader(serializedData))
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof (T));
                    deserializedObject = serializer.Deserialize(stringReader);
                }
                return (T) deserializedObject;
            }
            catch (Exception) { }
            return default(T);
        }

        
        /// <summary>
        /// Serialize into an XmlString using the DataContract serializer engine
        /// </summary>
        /// <typeparam name="T">Type of the object being serialized</typeparam>
        /// <param name="objectToSerialize">Object being serialized</param>
        /// <returns>xml string</returns>
        public static string SerializeXMLWithContractSerializer<T>(object objectToSerialize, out string error)
        {
            error = null;
            try
            {
                var serializer = new DataContractSerializer(typeof (T));
                using (var stringWriter = new StringWriter())
                {
                    using (var textWriter = new XmlTextWriter(stringWriter))
                    {
                        serializer.WriteObject(textWriter, objectToSerialize);
                        return stringWriter.ToString();
                    }
                }
            }
            catch (Exception ex) { error = ex.Message; }
            return null;
        }

        /// <summary>
        /// Serialize into an XmlString using the DataContract serializer engine
        /// </summary>
        /// <typeparam name="T">Type of the object being serialized</typeparam>
        /// <param name="objectToSerialize">Object being serialized</param>
        /// <returns>xml string</returns>
        public static string SerializeXMLWithContractSerializer<T>(object objectToSerialize, IEnumerable<Type> knownTypes)
        {
            try
            {
                var serializer = new DataContractSerializer(typeof(T), knownTypes);
                using (var stringWriter = new StringWriter())
                {
                    using (var textWriter = new XmlTextWriter(stringWriter))
                    {
                        serializer.WriteObject(textWriter, objectToSerialize);
                        return stringWriter.ToString();
                    }
                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Deserialize from an XmlString using the DataContract serializer engine
        /// </summary>
        /// <typeparam name="T">Type of the object being deserialized</typeparam>
        /// <param name="serializedData">XmlString</param>
        /// <returns>Deserialized object of type T</returns>
        public static T DeSerializeXMLWithContractSerializer<T>(string serializedData)
        {
            try
            {
                object deserializedObject;
                var serializer = new DataContractSerializer(typeof (T));
                using (var stringReader = new StringReader(serializedData))
                {
                    using (var textWriter = new XmlTextReader(stringReader))
                    {
                        deserializedObject = serializer.ReadObject(textWriter);
                    }
                }
                return (T) deserializedObject;
            }
            catch (Exception) { }
            return default(T);
        }

        /// <summary>
        /// Deserialize from an XmlString using the DataContract serializer engine
        /// </summary>
        /// <typeparam name="T">Type of the object being deserialized</typeparam>
        /// <param name="serializedData">XmlString</param>
        /// <returns>Deserialized object of type T</returns>
        public static T DeSerializeXMLWithContractSerializer<T>(string serializedData, IEnumerable<Type> knownTypes)
        {
            try
            {
                object deserializedObject;
                var serializer = new DataContractSerializer(typeof(T), knownTypes);
                using (var stringReader = new StringReader(serializedData))
                {
                    using (var textWriter = new XmlTextReader(stringReader))
                    {
                        deserializedObject = serializer.ReadObject(textWriter);
                    }
                }
                return (T)deserializedObject;
            }
            catch (Exception) { }
            return default(T);
        }

        /// <summary>
        /// Serializes an object into a string using the binary serializer.
        /// </summary>
        /// <typeparam name="T">Specifies the type of the object that is being serialized.</typeparam>
        /// <param name="objectToSerialize">The object that is to be serialized.</param>
        /// <returns>The serialized bytes returned as a Unicode string, or null on failure.</returns>
        public static string SerializeIntoBinary<T>(object objectToSerialize)
        {
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    var binFormatter = new BinaryFormatter();
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    binFormatter.Serialize(memoryStream, objectToSerialize);
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    var buffer = memoryStream.ToArray();
                    var chars = new char[(buffer.Length + 1) / 2];
                    for (var i = 0; i < buffer.Length; i++)
                        chars[i / 2] |= (char)(i % 2 == 0 ? buffer[i] : buffer[i] << 8);
                    return new string(chars);
                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Deserializes a string into an object using the binary serializer.
        /// </summary>
        /// <typeparam name="T">Specifies the type of the object to deserialize.</typeparam>
        /// <param name="serializedData">The serialized string.</param>
        /// <returns>The deserialized object.</returns>
        public static T DeSerializeFromBinary<T>(string serializedData)
        {
            try
            {
                var bytes = new byte[serializedData.Length * 2];
                for (var i = 0; i < serializedData.Length; i++)
                {
                    bytes[2 * i] = (byte)serializedData[i];
                    bytes[2 * i + 1] = (byte)(serializedData[i] >> 8);
                }
                using (var memoryStream = new MemoryStream(bytes))
                {
                    var formatter = new BinaryFormatter();
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    return (T) formatter.Deserialize(memoryStream);
                }
            }
            catch (Exception) { }
            return default(T);
        }

        /// <summary>
        /// Returns the wrapped xml object that represents a legal xml document
        /// </summary>
        /// <param name="xmlSnippet">Catalog object serialized as xml snippet</param>
        /// <param name="wrapperName">wrapper name</param>
        /// <returns>Wrapped xml as legal xml document</returns>
        public static string GetWrappedObject(string xmlSnippet, string wrapperName)
        {
            XmlDocument doc = new XmlDocument();
            var wrapper = doc.CreateElement(wrapperName, "http://www.mediaservices.example/services/namespace/mediaservice");
            wrapper.InnerXml = xmlSnippet;
            return wrapper.OuterXml;
        }

        public static string GetWrappedObject(string xmlSnippet, string wrapperName, string serviceNameSpace)
        {
            XmlDocument doc = new XmlDocument();
            var wrapper = doc.CreateElement(wrapperName, serviceNameSpace);
            wrapper.InnerXml = xmlSnippet;
            return wrapper.OuterXml;
        }        
    }
}
