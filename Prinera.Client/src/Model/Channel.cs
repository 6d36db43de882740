/*
 * Holds a channel's id, name, description and its selected, disabled and private flags, and builds
 * two display strings from the name and description. Each setter stores its value and then calls
 * FirePropertyChangedEvent from StorableModelObject with the reflected name of the running
 * accessor, such as set_Name.
 */
#region Using directives
using Prinera.Client.ViewModel.Base;
using Prinera.Utilities.Localization;
using System;
using System.ComponentModel;
using System.Reflection;
#endregion

namespace Prinera.Client.Model
{
    public class Channel : StorableModelObject
    {
        public long Id { get; set; }

        public string DisplayName
        {
            get
            {
                var spaceText = LocalizationManager.GetValue("S_SpaceText");
                var ellipsesText = LocalizationManager.GetValue("S_EllipsesText");
                // Names longer than 22 characters keep their first 22 and get the localized space
                // and ellipsis texts appended. Shorter names are padded with spaces to 26. A
                // 30-character name gives 22 characters plus both texts, while "News" gives "News"
                // followed by 22 spaces. Name must be set before this is read.
                return Name.Length > 22 ? Name.Substring(0, 22) + spaceText + ellipsesText : Name.PadRight(26);
            }
        }

        public string DisplayNameDetailed
        {
            // The newline and Description are added only when Description is neither null nor
            // empty, so a channel without a description shows just its name.
            get { return Name + (!string.IsNullOrEmpty(Description) ? Environment.NewLine + Description : string.Empty); }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        private bool _isDisabled;
        public bool IsDisabled
        {
            get { return _isDisabled; }
            set { _isDisabled = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }

        private bool _isPrivate;
        public bool IsPrivate
        {
            get { return _isPrivate; }
            set { _isPrivate = value; FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name); }
        }
    }
}
