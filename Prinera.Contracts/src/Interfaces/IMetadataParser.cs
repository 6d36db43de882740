/*
 * Builds a RecordingSessionMetadata from raw text.
 */
using Prinera.Contracts.Metadata;

namespace Prinera.Contracts.Interfaces
{
	public interface IMetadataParser
	{
		RecordingSessionMetadata Parse(string raw);
	}
}
