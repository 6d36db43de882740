/*
 * Registers the three Ixnelix partner view models in the shared Unity container, then runs the
 * default composition. DefaultFeatureComposer skips interfaces that are already registered, so any
 * of those interfaces mapped here before Compose runs keeps this mapping.
 */
using Microsoft.Practices.Unity;
using Prinera.Client.FeatureManagement;
using Prinera.Client.FeatureManagement.Abstraction;
using Prinera.Client.Partner.Ixnelix.ViewModel;
using Prinera.Client.ViewModel;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Contracts;
using Prinera.Utilities.DrawToolsLib;
using Prinera.Client.Partner.Self.ViewModel;

namespace Prinera.Client.FeatureManagement
{
    public class ClientFeatureManager : IClientFeatureManager
    {
        public void EnableFeatures()
        {
            IUnityContainer iComposer  = AppComposer.ComposerInstance;

            iComposer.RegisterType<IIxnelixUploadOptionsViewModel, IxnelixUploadOptionsViewModel>();
            iComposer.RegisterType<IIxnelixHelpViewModel, IxnelixHelpViewModel>();
            iComposer.RegisterType<IIxnelixAuthViewModel, IxnelixAuthViewModel>();

            new DefaultFeatureComposer().Compose();
        }
    }
}
