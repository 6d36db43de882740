/*
 * Contract for syncing local sessions; callers supply callbacks that load and save metadata and
 * one that receives progress as an int.
 */
using System;
using Prinera.Contracts.Metadata;

namespace Prinera.Contracts.Interfaces
{
	public interface ILibrarySync
	{
		void SyncItems(string[] localSessions, Func<string, RecordingSessionMetadata> loadMetadata, Action<RecordingSessionMetadata> saveMetadata, Action<int> notifyProgress);
	}
}
