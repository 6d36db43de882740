/*
 * Builds numeric view ids by packing a partner's navigation group and a view number into one int,
 * as group × 1000 + view.
 */
namespace Prinera.Client.Views
{
    public class ViewNavigationManager
    {
        /// <summary>
        /// Names must match exactly, including case. Unknown names and "Prinera" map to None, and
        /// "Galrotia" shares the Ensemble group.
        /// </summary>
        public static int GetViewId(string partner, int viewId)
        {
            var group = ViewNavigationGroup.None;
            switch (partner)
            {
                case "Ixnelix": group = ViewNavigationGroup.Ixnelix; break;
                case "QuareNia": group = ViewNavigationGroup.QuareNia; break;
                case "Medial": group = ViewNavigationGroup.Medial; break;
                case "Arc": group = ViewNavigationGroup.Arc; break;
                case "Ensemble" :
                case "Galrotia" : group = ViewNavigationGroup.Ensemble; break;
                case "Zenralia": group = ViewNavigationGroup.Zenralia; break;
                case "Prinera": group = ViewNavigationGroup.None; break;
            }
            // The partner string is first mapped to a group enum, then its integer value is used
            // in the arithmetic overload.
            return GetViewId((int) group, viewId);
        }

        /// <summary>
        /// Example: group 3 and view 8 give 3008. A view id of 1000 or more lands in the next
        /// group's range, so group 2 with view 1008 also gives 3008.
        /// </summary>
        public static int GetViewId(int viewGroupId, int viewId)
        {
            const int multiplier = 1000;
            return (viewGroupId * multiplier) + viewId;
        }
    }
}
