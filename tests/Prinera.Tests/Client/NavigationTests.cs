/*
 * Reads every NavigationTargetView attribute from the client assembly's metadata and builds the
 * view-id table from them. It then checks which view type each navigation id resolves to for the
 * Ixnelix partner and for Prinera itself. Views decodes each attribute's two int arguments into a
 * key through ViewNavigationManager.GetViewId. Target looks up the partner's key first and falls
 * back to the plain id. The common views must resolve to the same type for both sides, while the
 * authentication, help, metadata and upload-success views resolve to each side's own type.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Prinera.Client.Views;
using Xunit;

namespace Prinera.Tests.Client
{
    public class NavigationTests
    {
        // The views are WPF types, so their [NavigationTargetView] arguments are read from the client's metadata, and added as
        // MainViewModel's scan adds them (a repeated id throws).
        static Dictionary<int, string> Views()
        {
            var views = new Dictionary<int, string>();
            using (var pe = new PEReader(File.OpenRead(typeof(ViewNavigationManager).Assembly.Location)))
            {
                var md = pe.GetMetadataReader();
                foreach (var type in md.TypeDefinitions.Select(md.GetTypeDefinition))
                    foreach (var attribute in type.GetCustomAttributes().Select(md.GetCustomAttribute))
                    {
                        // Only attributes whose constructor is a MethodDefinition, that is,
                        // defined in this same assembly, and whose declaring type is
                        // NavigationTargetViewAttribute are kept; attributes of types from other
                        // assemblies refer to their constructor through a MemberReference handle
                        // and are skipped here.
                        if (attribute.Constructor.Kind != HandleKind.MethodDefinition ||
                            md.GetString(md.GetTypeDefinition(md.GetMethodDefinition((MethodDefinitionHandle)attribute.Constructor).GetDeclaringType()).Name) != "NavigationTargetViewAttribute")
                            continue;
                        var value = md.GetBlobReader(attribute.Value);
                        // A custom attribute value blob starts with the two-byte prolog, which has
                        // to be read past before the fixed arguments.
                        value.ReadUInt16();
                        // The first fixed argument goes into view, and the second is read inline
                        // as GetViewId's first argument, so the key is GetViewId(second, first);
                        // swapping the reads would build different keys.
                        var view = value.ReadInt32();
                        views.Add(ViewNavigationManager.GetViewId(value.ReadInt32(), view), md.GetString(type.Namespace) + "." + md.GetString(type.Name));
                    }
            }
            return views;
        }

        // As MainViewModel.NavigateToView: the partner's view first, else the common one.
        static string Target(Dictionary<int, string> views, string partner, ViewNavigationId id)
        {
            // If neither the partner's key nor the plain id is in the table, the indexer throws
            // KeyNotFoundException, so a navigation id with no registered view fails the test.
            var key = ViewNavigationManager.GetViewId(partner, (int)id);
            return views[views.ContainsKey(key) ? key : (int)id];
        }

        [Fact]
        public void EveryViewTheClientNavigatesToIsFoundForThePartnerAndForTheProductItself()
        {
            var views = Views();
            // Types expected to be the same for both sides, written relative to the Prinera.Client
            // namespace.
            var common = new Dictionary<ViewNavigationId, string>
            {
                { ViewNavigationId.MainLaunchView, "Views.LaunchView.LaunchViewUserControl" },
                { ViewNavigationId.RecordTabView, "Views.LaunchView.RecordTabUserControl" },
                { ViewNavigationId.LibraryTabView, "Views.LaunchView.LibraryTabUserControl" },
                { ViewNavigationId.SettingsTabView, "Views.LaunchView.SettingsTabUserControl" },
                { ViewNavigationId.ScreenCaptureOptionsView, "Views.ScreenCapture.ScreenCaptureOptionsView" },
                { ViewNavigationId.ScreenRecordingView, "Views.MediaRecordingView.MediaRecordingUserControl" },
                { ViewNavigationId.WebcamRecordingView, "Views.WebcamRecordingPreviewView.WebcamRecordingPreviewUserControl" },
                { ViewNavigationId.MediaUploadProgressView, "Views.UploadProgressView.UploadProgressUserControl" },
                { ViewNavigationId.MediaSharingView, "Views.MediaSharing.MediaSharingView" },
                { ViewNavigationId.ScreenAreaCaptureView, "Views.ScreenCapture.ScreenAreaCaptureView" },
                { ViewNavigationId.DrawTools, "Views.ScreenDrawView.DrawWindow" },
                { ViewNavigationId.AudioRecordingView, "Views.MediaRecordingView.AudioRecordingView" },
                { ViewNavigationId.SettingsWait, "Views.LaunchView.SettingsWait" },
            };
            foreach (var view in common)
            {
                // Both sides must land on the common type, so a partner-specific registration for
                // any of these ids would make one of these asserts fail.
                Assert.Equal("Prinera.Client." + view.Value, Target(views, "Ixnelix", view.Key));
                Assert.Equal("Prinera.Client." + view.Value, Target(views, "Prinera", view.Key));
            }

            // For the ids below, the resolved type differs between the two sides.
            Assert.Equal("Prinera.Client.Partner.Ixnelix.Views.IxnelixAuthWindow", Target(views, "Ixnelix", ViewNavigationId.AuthenticationView));
            Assert.Equal("Prinera.Client.Partner.Self.Views.AuthenticationView", Target(views, "Prinera", ViewNavigationId.AuthenticationView));
            Assert.Equal("Prinera.Client.Partner.Ixnelix.Views.IxnelixHelpTab", Target(views, "Ixnelix", ViewNavigationId.HelpTabView));
            Assert.Equal("Prinera.Client.Partner.Ixnelix.Views.UploadMetadataOptionsView.UploadMetadataUserControl", Target(views, "Ixnelix", ViewNavigationId.MediaMetadataUploadOptions));
            Assert.Equal("Prinera.Client.Partner.Ixnelix.Views.EnsembleUploadSuccessView", Target(views, "Ixnelix", ViewNavigationId.MediaUploadToPartnerSuccessView));
            Assert.Equal("Prinera.Client.Partner.Self.Views.HelpTabUserControl", Target(views, "Prinera", ViewNavigationId.HelpTabView));
            Assert.Equal("Prinera.Client.Partner.Self.Views.UploadMetadataOptionsView.UploadMetadataUserControl", Target(views, "Prinera", ViewNavigationId.MediaMetadataUploadOptions));
            // Unlike the other Prinera types checked here, this one is expected in
            // Prinera.Client.Views rather than Partner.Self; the test checks only the resolved
            // type name, not which of the two keys matched.
            Assert.Equal("Prinera.Client.Views.UploadProgressView.PartnerUploadSuccessUserControl", Target(views, "Prinera", ViewNavigationId.MediaUploadToPartnerSuccessView));
        }
    }
}
