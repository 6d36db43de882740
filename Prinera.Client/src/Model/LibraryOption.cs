/*
 * Pairs a library's display name with a string id for selection lists. Each setter stores its
 * value and then raises a change notification through ModelObject, passing the reflected accessor
 * name.
 */
using Prinera.Client.ViewModel.Base;
using System.Reflection;

namespace Prinera.Client.Model
{
    public class LibraryOption : ModelObject
    {
        #region Fields

        private string _libraryName;
        /// <summary>
        /// Unlike Channel.Id, this id is a string.
        /// </summary>
        private string _id;

        #endregion

        #region Public Properties

        public string LibraryName
        {
            get { return _libraryName; }
            set
            {
                _libraryName = value;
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
