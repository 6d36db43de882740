/*
 * Converts between the host's metadata dictionary and string pairs, carrying only the Tags entry
 * in each direction.
 */
using System.Collections.Generic;
using Prinera.Contracts.Interfaces;

namespace PartnerExtensions.Ixnelix
{
    public class MetadataDecorator : IMetadataDecorator
    {

        public const string Tags = "Tags";
        
        public IEnumerable<KeyValuePair<string, string>> Serialize(Dictionary<string, object> metadata)
        {
            // Writes an empty Tags entry into the caller's own dictionary when it is absent, so
            // that dictionary is changed and the single returned pair always exists.
            if (!metadata.ContainsKey(Tags))
            {
                metadata[Tags] = string.Empty;
            }
            return new []
                       {
                            new KeyValuePair<string, string>(Tags, metadata[Tags].ToString())
                       };
        }

        public Dictionary<string, object> DeSerialize(IEnumerable<KeyValuePair<string, string>> rawdata)
        {
            Dictionary<string, object> metadata = new Dictionary<string, object>();

            foreach (var item in rawdata)
            {
                string key = item.Key;
                // Every other key is dropped; if Tags appears more than once, the last value wins.
                if (key == MetadataDecorator.Tags)
                {
                    metadata[item.Key] = item.Value;
                }
            }
            return metadata;
        }
    }
}
