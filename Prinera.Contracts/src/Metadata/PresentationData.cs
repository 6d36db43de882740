/*
 * Holds captured presentation data (start time, title, Office version and a list of slides) and
 * converts it to and from XML with XmlSerializer. The generic helpers swallow every exception, so
 * a failed Serialize or DeSerialize returns null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Prinera.Contracts.Metadata
{
    [Serializable]
    public class PresentationData
    {
        public PresentationData()
        {
            // XmlSerializer needs this parameterless constructor; a fresh object starts with an
            // empty Slides list rather than null.
            Slides = new List<PresentationSlide>();
        }

        public DateTime StartTimestamp { get; set; }

        public string Title { get; set; }
        
        public string MsOfficeVersion { get; set; }

        public List<PresentationSlide> Slides { get; set; }


        public string Serialize()
        {
            return SerializeXML<PresentationData>(this);
        }

        public static PresentationData DeSerialize(string data)
        {
            return DeSerializeXML<PresentationData>(data);
        }

        /// <summary>
        /// The serializer is built for T, not for the argument's runtime type, so T must match it;
        /// writing through a StringWriter makes the XML declaration say utf-16.
        /// </summary>
        public static string SerializeXML<T>(object objectToSerialize)
        {
            try
            {
                var xmlWriter = new StringBuilder();

                using (TextWriter textWriter = new StringWriter(xmlWriter))
                {
                    var serializer = new XmlSerializer(typeof(T));

                    serializer.Serialize(textWriter, objectToSerialize);
                }
                return xmlWriter.ToString();
            }
            catch (Exception)
            {
            }

            return null;
        }

        public static T DeSerializeXML<T>(string serializedData)
        {
            try
            {
                T deserializedObject;

                using (TextReader textReader = new StringReader(serializedData))
                {
                    var serializer = new XmlSerializer(typeof(T));

                    deserializedObject = (T) serializer.Deserialize(textReader);
                }

                return deserializedObject;
            }
            catch (Exception)
            {
            }

            return default(T);
        }
    }

    [Serializable]
    public class PresentationSlide
    {
        /// <summary>
        /// XmlSerializer skips private properties, so only the public StartTime and Duration appear
        /// in the XML.
        /// </summary>
        private double _startTime { get; set; }
        private double _duration { get; set; }

        public string Image { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public double StartTime
        {
            get { return _startTime; }
            // Rounds to two decimals with banker's rounding: 12.3456 becomes 12.35 and 0.125
            // becomes 0.12.
            set { _startTime = Math.Round(value, 2); }

        }

        public double Duration
        {
            get { return _duration; }
            set { _duration = Math.Round(value, 2); }
        }

        /// <summary>
        /// Left out of the XML, so a deserialized slide has ID 0.
        /// </summary>
        [XmlIgnore]
        public int ID { get; set; }
    }
}
