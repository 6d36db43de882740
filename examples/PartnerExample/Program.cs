// Example host for the partner plug-in, doing the client's part for it: load by file name, register, sign in, upload a session folder.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Prinera.Contracts;
using Prinera.Contracts.Deployment;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Authentication;
using Prinera.Contracts.Interfaces.MediaUploads;
using Prinera.Contracts.Metadata;
using Prinera.Contracts.Utilities;
using Prinera.Logger;

namespace PartnerExample
{
    public class HostSettings : IDeploymentSettings
    {
        public string ExtensionLibrary { get { return "PartnerExtensions.Ixnelix.dll"; } }
        public string ResourceLibrary { get { return "Ixnelix.Resources"; } }
        public AppType ApplicationType { get { return AppType.PersonalCapture; } }
        public PartnerNames Partner { get { return PartnerNames.Ixnelix; } }
    }

    public static class Program
    {
        // PartnerExample [ixnelix-lc://link [session folder]]: without a link it signs in from the profile kept in the current folder.
        public static int Main(string[] args)
        {
            Start(Environment.CurrentDirectory);
            var blob = SignIn();
            Console.WriteLine("Sign-in: " + blob.Result + " as " + AppSettings.Instance.GetValue<string>("USER_EMAIL"));
            if (blob.Result != AuthenticationResult.Success || args.Length < 2)
                return blob.Result == AuthenticationResult.Success ? 0 : 1;

            var folder = new DirectoryInfo(args[1]);
            AppSettings.Instance["MEDIA_STORAGE_LOCATION"] = folder.Parent.FullName;
            var metadata = new RecordingSessionMetadata
            {
                SessionID = folder.Name,
                Title = folder.Name,
                Recordings = folder.GetFiles().Where(f => !new[] { ".jpg", ".png", ".xml" }.Contains(f.Extension.ToLower())).OrderBy(f => f.Name)
                    .Select(f => new RecordingSessionMedia { ID = Path.GetFileNameWithoutExtension(f.Name), DeviceName = f.Name, RelativePath = Path.Combine(folder.Name, f.Name),
                        MediaType = new[] { ".m4a", ".mp3", ".wav" }.Contains(f.Extension.ToLower()) ? MediaType.Audio : MediaType.Screen }).ToArray()
            };
            var uploader = DependencyInjector.Resolve<IUploader>();
            uploader.Upload(metadata);
            UploadProgress progress;
            while ((progress = uploader.GetProgress(metadata.SessionID)).Result == UploadResult.None)
            {
                Console.WriteLine("Upload: " + progress.Progress + "% " + progress.BytesUploaded + "/" + progress.TotalBytes + " bytes");
                Thread.Sleep(500);
            }
            Console.WriteLine("Upload: " + progress.Result);
            Console.WriteLine(new WebClient().DownloadString(AppSettings.Instance.GetValue<string>("IXNELIX_ENTRYURL")));
            return progress.Result == UploadResult.Success ? 0 : 1;
        }

        // What the client's start does before the partner's services are used: its settings and logger, then the plug-in as ExtensionManager loads it.
        public static void Start(string workingDirectory)
        {
            DependencyInjector.RegisterType<IDeploymentSettings, HostSettings>();
            DependencyInjector.RegisterType<ILogger, FileLogger>(new ContainerControlledLifetimeManager());
            AppSettings.Instance.UserWorkingDirectory = workingDirectory;
            AppSettings.Instance.CheckProfileSettings();
            DependencyInjector.Resolve<ILogger>().Initialize(workingDirectory);
            LoadExtension();
            if (AppSettings.Instance.HasActiveProfile())
                AppSettings.Instance.LoadProfileData();
        }

        public static void LoadExtension()
        {
            // Mono holds a connection until its response is closed, and the plug-in leaves its config reads open.
            ServicePointManager.DefaultConnectionLimit = 100;
            var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppSettings.Instance.GetValue<string>("PARTNER_EXTENSION")));
            var registration = (IRegistration)Activator.CreateInstance(assembly.GetTypes().First(t => typeof(IRegistration).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract));
            registration.RegisterDependencies();
        }

        // The partner's sign-in; what it hands back is kept in the user's profile.
        public static AuthenticationBlob SignIn()
        {
            var blob = DependencyInjector.Resolve<IAuthenticateUser>().Authenticate();
            if (blob.Result == AuthenticationResult.Success && blob.AuthData != null)
            {
                foreach (var pair in blob.AuthData)
                    AppSettings.Instance[pair.Key] = pair.Value;
                AppSettings.Instance.Save();
                AppSettings.Instance.SetActiveProfile();
            }
            return blob;
        }
    }
}
