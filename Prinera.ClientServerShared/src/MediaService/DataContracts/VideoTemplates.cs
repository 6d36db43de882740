/*
 * Maps a templates XML document for XmlSerializer, whose root element defaults to VideoTemplates.
 * The root holds environments, each named by an attribute and holding templates. Each template has
 * an ID attribute plus image, font and text-area child elements. The nested classes mirror this
 * nesting, and the serializer fills them through their public setters and default constructors.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prinera.ClientServerShared.MediaService.DataContracts
{
    /// <summary>
    /// Object mapping for the templates XML file.
    /// </summary>
    [Serializable]
    public class VideoTemplates
    {
        /// <summary>
        /// Each entry is read from an Environment element inside an Environments wrapper element,
        /// named after this property.
        /// </summary>
        [XmlArrayItem(ElementName = "Environment")]
        public List<EnvTemplates> Environments { get; set; }

        [Serializable]
        public class EnvTemplates
        {
            [XmlAttribute]
            public string Name { get; set; }

            /// <summary>
            /// Entries appear as Template elements inside a Templates wrapper element.
            /// </summary>
            [XmlArrayItem(ElementName = "Template")]
            public List<Template> Templates { get; set; }
        }

        [Serializable]
        public class Template
        {
            [XmlAttribute]
            public string ID { get; set; }
            public TemplateImage Image { get; set; }
            public TemplateFont Font { get; set; }
            public TemplateTextArea TextArea { get; set; }

            [Serializable]
            public class TemplateImage
            {
                public string Url { get; set; }
                public string Thumbnail { get; set; }
                public string MD5 { get; set; }
                public string SHA256 { get; set; }
                public long FileSize { get; set; }

            }

            [Serializable]
            public class TemplateFont
            {
                public string Family { get; set; }
                public bool Bold { get; set; }
                public bool Italic { get; set; }
                public string Color { get; set; }
                public string Align { get; set; }
            }

            [Serializable]
            public class TemplateTextArea
            {
                public float Top { get; set; }
                public float Left { get; set; }
                public float Right { get; set; }
                public float Bottom { get; set; }
            }
        }
    }

}
