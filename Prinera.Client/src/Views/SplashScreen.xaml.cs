/*
 * When the splash screen loads, it sets the logo height from the deployment partner: 40 for Medial
 * and 60 for the other listed partners. Any partner not listed keeps the height given in the XAML.
 */
using System.Windows;

namespace Prinera.Client.Views
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen
    {
        public SplashScreen()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
            {
                // A new DeploymentSettings is read each time the window loads. Because this runs
                // on Loaded, it overrides the height from the XAML.
                switch (new DeploymentSettings().Partner)
                {
                    case Contracts.Deployment.PartnerNames.Zenralia:
                        Logo.Height = 60;
                        break;
                    case Contracts.Deployment.PartnerNames.Galrotia:
                        Logo.Height = 60;
                        break;
                    case Contracts.Deployment.PartnerNames.Arc:
                        Logo.Height = 60;
                        break;
                    case Contracts.Deployment.PartnerNames.Ensemble:
                        Logo.Height = 60;
                        break;
                    case Contracts.Deployment.PartnerNames.Medial:
                        Logo.Height = 40;
                        break;
                    case Contracts.Deployment.PartnerNames.QuareNia:
                        Logo.Height = 60;
                        break;
                    case Contracts.Deployment.PartnerNames.SYREVEL:
                        Logo.Height = 60;
                        break;
                }
            };
        }
    }
}
