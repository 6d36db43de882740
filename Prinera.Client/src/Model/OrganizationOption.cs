/*
 * Pairs an organization's display name with a string id for selection lists. Each setter stores
 * its value and then raises a change notification through ModelObject, passing the reflected name
 * of the running accessor.
 */
using Prinera.Client.ViewModel.Base;
using System.Reflection;

namespace Prinera.Client.Model
{
    public class OrganizationOption : ModelObject
    {
        #region Fields

        private string _organizationName;
        private string _id;

        #endregion

        #region Public Properties

        public string OrganizationName
        {
            get { return _organizationName; }
            set
            {
                _organizationName = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion
    }
}
