/*
 * Gives the host the title logo as a pack-style URI into the Images folder of the
 * Ixnelix.Resources assembly.
 */
using Prinera.Contracts.Interfaces;
namespace PartnerExtensions.Ixnelix
{
    public class LogoManager : ILogoManager
    {
        public string LogoUri
        {
            get
            {
                return "/Ixnelix.Resources;component/Images/logo_Title.png";
            }
        }
    }
}
