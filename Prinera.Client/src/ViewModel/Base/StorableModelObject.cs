/*
 * Model base that records when it has been deserialized and notifies listeners.
 */
using System;
using System.Xml.Serialization;

namespace Prinera.Client.ViewModel.Base
{
    [Serializable]
    public class StorableModelObject : ModelObject, IStorableModelObject
    {
        public StorableModelObject()
        {

        }

        /// <summary>
        /// WasDeserialized is set before DeserializationDone is raised, so handlers already see
        /// true.
        /// </summary>
        public virtual void OnDeserialization(object sender)
        {
            WasDeserialized = true;

            if (DeserializationDone != null)
            {
                DeserializationDone(sender, EventArgs.Empty);
            }
        }

        [field: NonSerialized]
        public event EventHandler<EventArgs> DeserializationDone;

        /// <summary>
        /// XmlIgnore keeps this flag out of XML output.
        /// </summary>
        [XmlIgnore]
        public bool WasDeserialized { get; set; }
    }
}
