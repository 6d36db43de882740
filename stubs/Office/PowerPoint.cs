// Stand-in for the PowerPoint interop types 009 uses beyond its own interop file (a host program: declarations only).
namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Core;

    [ComImport, Guid("91493441-5a91-11cf-8700-00aa0060263b")]
    public class ApplicationClass
    {
    }

    /// <summary>
    /// This stub declares only Presentations, Version and Quit on _Application, while the
    /// PowerPoint interop interface has many more members, such as Visible and ActivePresentation.
    /// </summary>
    [ComImport, Guid("91493442-5a91-11cf-8700-00aa0060263b"), TypeIdentifier]
    public interface _Application
    {
        [DispId(0x7d1)]
        Presentations Presentations { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(0x7de)]
        string Version { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7de)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7e5)]
        void Quit();
    }

    /// <summary>
    /// Only three events are declared here; the interop event interface declares many more, such as
    /// PresentationOpen.
    /// </summary>
    [ComVisible(false), TypeIdentifier("91493440-5a91-11cf-8700-00aa0060263b", "Microsoft.Office.Interop.PowerPoint.EApplication_Event")]
    public interface EApplication_Event
    {
        event EApplication_SlideShowNextBuildEventHandler SlideShowNextBuild;
        event EApplication_SlideShowNextSlideEventHandler SlideShowNextSlide;
        event EApplication_SlideShowEndEventHandler SlideShowEnd;
    }

    [ComImport, Guid("91493442-5a91-11cf-8700-00aa0060263b"), CoClass(typeof(ApplicationClass)), TypeIdentifier]
    public interface Application : _Application, EApplication_Event
    {
    }

    [ComImport, Guid("91493450-5a91-11cf-8700-00aa0060263b"), TypeIdentifier]
    public interface Collection
    {
    }

    [ComImport, Guid("9149349d-5a91-11cf-8700-00aa0060263b"), TypeIdentifier]
    public interface _Presentation
    {
        [DispId(0x7d1)]
        Application Application { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(0x7ff)]
        SlideShowWindow SlideShowWindow { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7ff)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(0x7db)]
        Slides Slides { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7db)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(0x7dc)]
        PageSetup PageSetup { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7dc)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(0x7df)]
        SlideShowSettings SlideShowSettings { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7df)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7f7)]
        void Close();
    }

    [ComImport, Guid("9149349d-5a91-11cf-8700-00aa0060263b"), TypeIdentifier]
    public interface Presentation : _Presentation
    {
    }

    [ComImport, Guid("9149346a-5a91-11cf-8700-00aa0060263b"), TypeIdentifier]
    public interface Slide : _Slide
    {
    }
}
