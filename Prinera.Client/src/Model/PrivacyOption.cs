/*
 * Describes one privacy choice: a MediaPrivacyType value, a display name and an enabled flag.
 * Setters store the value and raise a change notification through ModelObject. ToString returns
 * the display name, which is null until it is set, so any control that renders items with ToString
 * shows that name.
 */
using Prinera.Client.ViewModel.Base;
using Prinera.ClientServerShared.ProductService;
using System.Reflection;

namespace Prinera.Client.Model
{
    public class PrivacyOption : ModelObject
    {
        // Constructor

        public PrivacyOption()
        {
            // New options start out enabled. Because this goes through the property setter,
            // construction already raises one change notification.
            IsPrivacyOptionEnabled = true;
        }


        // Fields

        private string _privacyOptionName;
        /// <summary>
        /// Defaults to false at field level, but the constructor sets it to true.
        /// </summary>
        private bool _isPrivacyOptionEnabled;
        private MediaPrivacyType _privacyOptionEnum;


        // Public Properties

        public MediaPrivacyType PrivacyOptionEnum
        {
            get { return _privacyOptionEnum; }
            set
            {
                _privacyOptionEnum = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string PrivacyOptionName
        {
            get { return _privacyOptionName; }
            set
            {
                _privacyOptionName = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Callers must clear this flag explicitly to disable an option.
        /// </summary>
        public bool IsPrivacyOptionEnabled
        {
            get { return _isPrivacyOptionEnabled; }
            set
            {
                _isPrivacyOptionEnabled = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }


        // Public Overriden Method

        public override string ToString() { return PrivacyOptionName; }

    }
}
