/*
 * Contract for migrating a settings dictionary, with success reported as a bool, and the metadata
 * under a folder.
 */
using System.Collections.Generic;

namespace Prinera.Contracts.Interfaces
{
    public interface IClientDataMigration
    {
        bool MigrateProfileData(Dictionary<string, string> settings);
        void MigrateMetadata(string folder);
    }
}
