/*
 * Base for bindable models. It raises INotifyPropertyChanged through an overridable hook and
 * strips a "set_" prefix from names, so "set_Title" is reported as "Title".
 */
using System;
using System.ComponentModel;

namespace Prinera.Client.ViewModel.Base
{
    [Serializable]
    public class ModelObject : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of binary serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChangedEvent([Localizable(false)] string property)
        {
            var eventArgs = new PropertyChangedEventArgs(CheckPropertyName(property));
            OnPropertyChanged(eventArgs);
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs eventArg)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, eventArg);
            }
        }

        /// <summary>
        /// A null name throws from StartsWith.
        /// </summary>
        public static string CheckPropertyName(string property)
        {
            if (property.StartsWith("set_"))
            {
                return property.Substring("set_".Length);
            }
            return property;
        }
    }
}
