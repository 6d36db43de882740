/*
 * Adds a WasDeserialized flag to property-change notification and the deserialization callback.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Prinera.Client.ViewModel.Base
{
    public interface IStorableModelObject : INotifyPropertyChanged, IDeserializationCallback
    {
        bool WasDeserialized { get; set; }
    }
}
