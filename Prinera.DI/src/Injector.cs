/*
 * A process-wide singleton, created on first use of the type, owns one Unity container and
 * forwards every resolve request to it, optionally with parameter overrides.
 */
namespace Prinera.DI
{
    using System;
    using System.Linq;
    using Microsoft.Practices.Unity;

    public class Injector
    {
        static Injector()
        {
            Instance = new Injector();
        }

        Injector()
        {
            ComposerInstance = new UnityContainer();
        }

        public static Injector Instance { get; private set; }

        public IUnityContainer ComposerInstance { get; protected set; }

        public object Resolve(Type type, ParameterOverrides parameterOverrides)
        {
            // Only overrides that are Unity.Resolution.ResolverOverride instances reach the
            // container, and the null name selects the unnamed registration.
            return ComposerInstance.Resolve(type, null, parameterOverrides.OfType<Unity.Resolution.ResolverOverride>().ToArray());
        }

        public T Resolve<T>()
        {
            return ComposerInstance.Resolve<T>();
        }

        public object Resolve(Type type)
        {
            return ComposerInstance.Resolve(type, (string)null);
        }
    }
}
