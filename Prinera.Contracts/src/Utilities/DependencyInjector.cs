/*
 * Static shortcuts to the shared Injector instance: Resolve fetches a service, and RegisterType
 * maps an interface to a class in its container.
 */
using Prinera.DI;
using Microsoft.Practices.Unity;

namespace Prinera.Contracts.Utilities
{
    public class DependencyInjector
    {
        public static T Resolve<T>()
        {
            return Injector.Instance.Resolve<T>();
        }

        public static void RegisterType<TInterface, TClass>() where TClass : TInterface
        {
            Injector.Instance.ComposerInstance.RegisterType<TInterface, TClass>();
        }

        /// <summary>
        /// With a ContainerControlledLifetimeManager, Unity hands out one shared instance per
        /// container instead of a new one for each Resolve.
        /// </summary>
        public static void RegisterType<TInterface, TClass>(ContainerControlledLifetimeManager containerControlledLifetimeManager) where TClass : TInterface
        {
            Injector.Instance.ComposerInstance.RegisterType<TInterface, TClass>(containerControlledLifetimeManager);
        }
    }
}
