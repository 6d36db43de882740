/*
 * Contract for initializing settings and converting them to and from flat key-value string pairs.
 */
using System.Collections.Generic;

namespace Prinera.Contracts.Interfaces.AppConfig
{
    public interface IConfigManager
    {
        void Init();
        
        void DeSerialize(IEnumerable<KeyValuePair<string, string>> rawSettings);
        
        IEnumerable<KeyValuePair<string, string>> Serialize();
    }
}
