/*
 * Reports the partner name "Ixnelix" and API version 1 to the host through the IInformation
 * contract.
 */
using Prinera.Contracts.Interfaces.Info;

namespace PartnerExtensions.Ixnelix.Info
{
    public class IxnelixExtensionInfo : IInformation
    {
        
        public void Init()
        {
           
        }

        public ExtensionInfo ExtensionInfo()
        {
            return new ExtensionInfo()
                       {
                           Partner = "Ixnelix",
                           APIVersion = 1
                       };
        }
    }
}
