/*
 * Fills the application-wide Unity container with the default view-model and controller mappings.
 * IDrawingCanvas is always mapped and replaces any earlier mapping. Every other interface is
 * mapped only if nothing has registered it yet, so code that runs before Compose, such as the
 * client feature manager, can substitute its own implementations.
 */
using System.Windows;
using Prinera.Client.Partner.Self.ViewModel;
using Prinera.Client.ViewModel;
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Utilities.DrawToolsLib;
using Microsoft.Practices.Unity;

namespace Prinera.Client.FeatureManagement
{
    public class DefaultFeatureComposer
    {
        public void Compose()
        {
            IUnityContainer iComposer = AppComposer.ComposerInstance;

            // This mapping is unconditional, so registering IDrawingCanvas before Compose runs
            // does not override it.
            iComposer.RegisterType<IDrawingCanvas, DrawingCanvas>();

            // overridable features
            if (!iComposer.IsRegistered<IScreenCaptureOptionsViewModel>())
                iComposer.RegisterType<IScreenCaptureOptionsViewModel, ScreenCaptureOptionsViewModel>();

            // Each check applies to one interface, so overriding one mapping leaves the other
            // defaults in place. The mappings use Unity's default transient lifetime, so each
            // Resolve creates a new instance.
            if (!iComposer.IsRegistered<IMediaUploadProgressViewModel>())
                iComposer.RegisterType<IMediaUploadProgressViewModel, MediaUploadProgressViewModel>();

            if (!iComposer.IsRegistered<IMediaSharingViewModel>())
                iComposer.RegisterType<IMediaSharingViewModel, MediaSharingViewModel>();

            if (!iComposer.IsRegistered<IWebcamRecordingPreviewViewController>())
                iComposer.RegisterType<IWebcamRecordingPreviewViewController, WebcamRecordingPreviewViewController>();

            if (!iComposer.IsRegistered<IScreenAreaCaptureViewModel>())
                iComposer.RegisterType<IScreenAreaCaptureViewModel, ScreenAreaCaptureViewModel>();

            if (!iComposer.IsRegistered<IPartnerUploadSuccessViewModel>())
                iComposer.RegisterType<IPartnerUploadSuccessViewModel, PartnerUploadSuccessViewModel>();

            if (!iComposer.IsRegistered<ILaunchViewModel>())
                iComposer.RegisterType<ILaunchViewModel, LaunchViewModel>();

            if (!iComposer.IsRegistered<IRecordTabViewModel>())
                iComposer.RegisterType<IRecordTabViewModel, RecordTabViewModel>();

            if (!iComposer.IsRegistered<ISettingsViewModel>())
                iComposer.RegisterType<ISettingsViewModel, SettingsViewModel>();

            if (!iComposer.IsRegistered<IPrineraHelpTabViewModel>())
                iComposer.RegisterType<IPrineraHelpTabViewModel, PrineraHelpTabViewModel>();

            if (!iComposer.IsRegistered<IPrineraUploadOptionsViewModel>())
                iComposer.RegisterType<IPrineraUploadOptionsViewModel, PrineraUploadOptionsViewModel>();

            if (!iComposer.IsRegistered<IPrineraAuthenticationViewModel>())
                iComposer.RegisterType<IPrineraAuthenticationViewModel, PrineraAuthenticationViewModel>();
        }
    }
}
