/*
 * Converts a metadata dictionary to flat string pairs and back again.
 */
using System.Collections.Generic;

namespace Prinera.Contracts.Interfaces
{
	public interface IMetadataDecorator
	{
		IEnumerable<KeyValuePair<string,string>> Serialize(Dictionary<string, object> metadata);
		Dictionary<string,object> DeSerialize(IEnumerable<KeyValuePair<string,string>> rawdata);
	}
}
