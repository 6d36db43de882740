using Microsoft.Practices.Unity;
using Prinera.Client;
using Prinera.Tests.Contracts;

namespace Prinera.Tests.Client
{
    /// <summary>The client's AppComposer, made once as the start makes it; the test host's initialized logger stays registered.</summary>
    public static class ClientHost
    {
        static ClientHost()
        {
            var logger = AppHost.Logger;
            new AppComposer(new string[0]);
            AppComposer.ComposerInstance.RegisterInstance(logger);
        }

        public static void Start() { }
    }
}
