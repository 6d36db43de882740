/*
 * A serializable string-keyed bag of arbitrary values for extension data. SerializedStore converts
 * it to and from an XElement named after the partner reported by the resolved IInformation, with
 * an IMetadataDecorator turning values into and out of text; both services must be registered with
 * DependencyInjector before that property is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Info;
using Prinera.Contracts.Utilities;

namespace Prinera.Contracts.Metadata
{
    [Serializable]
    public class AdditionalMetadata
    {
        private Dictionary<string, object> _store = new Dictionary<string, object>();

        public object this[string key] 
        {
            get
            {
                // Throws KeyNotFoundException for a missing key; HasKey or GetValue avoid that.
                return _store[key];
            }
            set 
            {
                _store[key] = value;
            }        
        }

        public T GetValue<T>(string key)
        {
            try
            {
                // A missing key or mismatched type returns default(T): a boxed int read as long
                // fails the unboxing cast and yields 0.
                return (T)_store[key];
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public bool HasKey(string key)
        {
            return _store.ContainsKey(key);
        }


        public XElement SerializedStore
        {
            get
            {
                string elementName = DependencyInjector.Resolve<IInformation>().ExtensionInfo().Partner;
                var x = DependencyInjector.Resolve<IMetadataDecorator>().Serialize(_store);
                return new XElement(elementName, x.Select(x1 => new XElement(x1.Key, x1.Value)).ToArray());
            }
            set
            {
                string elementName = DependencyInjector.Resolve<IInformation>().ExtensionInfo().Partner;
                // A null element or one with another name leaves the store unchanged; a match
                // replaces the whole store, and duplicate child names make ToDictionary throw.
                if (value != null && value.Name.ToString() == elementName)
                {
                    _store = DependencyInjector.Resolve<IMetadataDecorator>().DeSerialize(value.Elements().ToDictionary(x => x.Name.ToString(), x => x.Value));
                }
            }
        }
    }
}
