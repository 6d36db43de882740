/*
 * Defines a serializable video template model: an ID plus download data for a background image, a
 * text area and a font. It also defines a provider that fills this model from a remote XML list.
 * The provider downloads the list and deserializes it into the shared VideoTemplates contract. It
 * then takes the environment named WINDOWS and copies each of its templates field by field into
 * the model. On the way, the font alignment string is turned into an enum.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Prinera.ClientServerShared.MediaService.DataContracts;

namespace Prinera.Contracts.Interfaces
{
    /// <summary>
    /// Holds the templates the provider returns, in the order the XML lists them.
    /// </summary>
    [Serializable]
    public class VideoTemplateCollection
    {
        public VideoTemplate[] VideoTemplates { get; set; }
    }

    [Serializable]
    public class VideoTemplate
    {
        /// <summary>
        /// Where to fetch a template's image, with the checksums and byte size the XML gives for
        /// it.
        /// </summary>
        [Serializable]
        public class ImageData
        {
            public string DownloadUrl { get; set; }

            public string MD5 { get; set; }

            public string SHA256 { get; set; }

            public long Size { get; set; }
        }

        /// <summary>
        /// Edges of the template's text area, copied unchanged from the XML.
        /// </summary>
        [Serializable]
        public class TextData
        {
            public float Top { get; set;}
            public float Left { get; set;}
            public float Bottom { get; set;}
            public float Right { get; set; }
        }

        [Serializable]
        public class FontData
        {
            public string Family { get; set; }
            public bool Bold { get; set; }
            public bool Italic { get; set; }
            /// <summary>
            /// Colour string copied unchanged from the XML's Color field.
            /// </summary>
            public string HexColor { get; set; }
            public FontAlign Align { get; set; }

            public enum FontAlign
            {
                Left,
                Center,
                Right
            }

            /// <summary>
            /// Maps an alignment word to FontAlign, ignoring case. "left" and "l" give Left, and
            /// "right" and "r" give Right. Anything else, such as "Center", "middle" or an empty
            /// string, gives Center. A null argument throws on ToLowerInvariant.
            /// </summary>
            public static FontData.FontAlign FontAlignFromStr(string align)
            {
                align = align.ToLowerInvariant();
                if (align == "left")
                    return FontData.FontAlign.Left;
                if (align == "right")
                    return FontData.FontAlign.Right;

                if (align == "l")
                    return FontData.FontAlign.Left;
                if (align == "r")
                    return FontData.FontAlign.Right;

                return FontData.FontAlign.Center;
            }
        }

        public string ID { get; set; }

        public ImageData Image { get; set; }

        public TextData TextArea { get; set; }

        public FontData Font { get; set; }
    }

    public class DefaultPartnerVideoTemplates : IVideoTemplates
    {
        public VideoTemplateCollection GetVideoTemplates()
        {
            // When the setting is present, it overrides the built-in list address. GetResponse
            // throws on network or HTTP errors, and that exception reaches the caller.
            HttpWebRequest request = WebRequest.Create(AppSettings.Instance.GetValue<string>("PARTNER_TEMPLATES_URL") ?? "https://storage.example/partnertemplates/list2.xml") as HttpWebRequest;
            
            var response = request.GetResponse();

            using (var reader = response.GetResponseStream())
            {
                var body = new StreamReader(reader).ReadToEnd();

                // A null deserialization result is reported as "Invalid data".
                var templateDoc = Prinera.ClientServerShared.Utilities.Serialization.DeSerializeXML<VideoTemplates>(body);

                if (templateDoc == null)
                    throw new Exception("Invalid data");

                // Only the first environment whose name is exactly "WINDOWS" is used; the
                // comparison is case-sensitive.
                var windowsTemplates = templateDoc.Environments.FirstOrDefault(x => x.Name == "WINDOWS");
                if (windowsTemplates == null)
                    throw new Exception("No Windows-OS specific templates");

                // Each source template's Font, TextArea and Image must be present, since their
                // members are read with no null checks.
                var collection = new VideoTemplateCollection
                {
                    VideoTemplates = windowsTemplates.Templates.Select(x=>new VideoTemplate
                    {
                        ID = x.ID,
                        Font = new VideoTemplate.FontData
                        {
                            Bold = x.Font.Bold,
                            Italic = x.Font.Italic,
                            Align = VideoTemplate.FontData.FontAlignFromStr(x.Font.Align),
                            HexColor = x.Font.Color,
                            Family = x.Font.Family,
                        },
                        TextArea = new VideoTemplate.TextData
                        {
                            Bottom = x.TextArea.Bottom,
                            Left = x.TextArea.Left,
                            Right = x.TextArea.Right,
                            Top = x.TextArea.Top
                        },
                        Image = new VideoTemplate.ImageData
                        {
                            DownloadUrl = x.Image.Url,
                            MD5 = x.Image.MD5,
                            SHA256 = x.Image.SHA256,
                            Size = x.Image.FileSize
                        }
                    }).ToArray()
                };

                return collection;
            }
        }
    }
}
