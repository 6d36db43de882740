/*
 * Attribute holding a target view id and an optional group id, which defaults to 0; both are fixed
 * at construction.
 */
using System;

namespace Prinera.Client.ViewModel.Base
{
    public class NavigationTargetViewAttribute : Attribute
    {
        private readonly int _navigationTargetViewId;
        private readonly int _navigationGroupId;

        public NavigationTargetViewAttribute(int navigationTargetViewId, int navigationGroupId = 0)
        {
            _navigationTargetViewId = navigationTargetViewId;
            _navigationGroupId = navigationGroupId;
        }

        public int NavigationTargetViewId
        {
            get { return _navigationTargetViewId; }
        }

        /// <summary>
        /// Returns the value passed as navigationGroupId.
        /// </summary>
        public int NavigationGroupViewId
        {
            get { return _navigationGroupId; }
        }
    }
}
