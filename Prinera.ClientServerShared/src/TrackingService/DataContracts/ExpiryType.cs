/*
 * Declares expiry periods: Never is explicitly 0, so an unset value reads as Never, and the rest
 * follow as Daily 1 through Custom 6.
 */
using System.Runtime.Serialization;

using System.ServiceModel.Configuration;

namespace Prinera.ClientServerShared.TrackingService.DataContracts
{
    [DataContract(Namespace = "http://www.prinera.example/services/namespace/TrackingService")]
    public enum ExpiryType
    {
        Never = 0x0,
        Daily,
        Hourly,
        Weekly,
        Monthly,
        Yearly,
        Custom
    }
}
