/*
 * Loads a partner extension assembly and lets it register its own dependencies in the container.
 * The assembly file name comes from the PARTNER_EXTENSION setting and is looked up next to the
 * running executable. The first concrete type in it that implements IRegistration is created and
 * asked to register. GetExtensionInformation does not touch the assembly; it resolves IInformation
 * from the container.
 */
using Prinera.Contracts;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Info;

namespace Prinera.Client.Partner
{
    public class ExtensionManager
    {
        /// <summary>
        /// Set only after a successful load; stays null when the file is missing or loading fails.
        /// </summary>
        private Assembly _assembly;

        #region [ Singleton ]
        public static ExtensionManager Instance { get; private set; }

        static ExtensionManager()
        {
            // Built once by the static constructor, so every caller shares this instance; the
            // private constructor blocks any other.
            Instance = new ExtensionManager();
        }

        private ExtensionManager()
        { }
        #endregion
        
        public void Init()
        {
            var logger = AppComposer.Resolve<ILogger>();
            // Example: with the setting "Partner.dll", the path is that file name inside the
            // executable's own folder.
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), AppSettings.Instance.GetValue<string>("PARTNER_EXTENSION"));
            
            if (File.Exists(path))
            {
                try
                {
                    _assembly = Assembly.LoadFrom(path);

                    var interfaceType = typeof(IRegistration);
                    // First throws when no concrete implementer exists, and Activator throws when
                    // it has no parameterless constructor; both end in the catch below and are
                    // only logged.
                    var registration = (IRegistration)Activator.CreateInstance(_assembly.GetTypes().First(t => interfaceType.IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract));
                    registration.RegisterDependencies();
                }
                catch(Exception e)
                {
                    logger.LogError("Error when loading partner extension", e);    
                }
            }
            else
            {
                // A missing file is logged, not thrown, so startup goes on without partner
                // registrations.
                logger.LogError("Partner Extension DLL not found - " + path, new FileNotFoundException());
            }
        }

        public ExtensionInfo GetExtensionInformation()
        {
            var information = AppComposer.Resolve<IInformation>();
            
            return information.ExtensionInfo();
        }
    }
}
