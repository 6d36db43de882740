/*
 * A minimal slice of the PowerPoint and Office COM object model, as managed interfaces, enums and
 * event delegates. It is enough to open a presentation, run a slide show, follow its slides and
 * state, read slide titles and text, and export slides to files. Every member carries a DispId
 * that must match PowerPoint's type library for a call to reach the right COM member.
 * Presentations.Open yields a presentation, SlideShowSettings.Run starts a show and returns its
 * SlideShowWindow, and that window's View exposes the current Slide and State.
 */
namespace Microsoft.Office.Core
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// TypeIdentifier pairs a type-library GUID with a full type name, and the runtime treats types
    /// with the same pair as one type across assemblies.
    /// </summary>
    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoTriState")]
    public enum MsoTriState
    {
        /// <summary>
        /// msoTrue is -1 and msoCTrue is 1, so a test for true that compares against only one of
        /// them misses the other. A check of != msoFalse accepts both.
        /// </summary>
        msoCTrue = 1,
        msoFalse = 0,
        msoTrue = -1,
        /// <summary>
        /// Mixed and Toggle are not booleans, so code that turns a tri-state into a bool has to
        /// decide what to do with them.
        /// </summary>
        msoTriStateMixed = -2,
        msoTriStateToggle = -3
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Core;

    /// <summary>
    /// Values are fixed by PowerPoint and listed out of numeric order: Running is 1, Paused is 2
    /// and Done is 5. Compare them by name, not by position in the list.
    /// </summary>
    [Guid("fb066093-3dff-4c61-9ae6-6c76c635fd55"), TypeIdentifier("91493440-5a91-11cf-8700-00aa0060263b", "Microsoft.Office.Interop.PowerPoint.PpSlideShowState")]
    public enum PpSlideShowState
    {
        ppSlideShowBlackScreen = 3,
        ppSlideShowDone = 5,
        ppSlideShowPaused = 2,
        ppSlideShowRunning = 1,
        ppSlideShowWhiteScreen = 4
    }

    /// <summary>
    /// DispIds are scoped to each interface, so 0x7d4 here and 0x7d4 on SlideShowView name
    /// different members.
    /// </summary>
    [ComImport, Guid("91493466-5a91-11cf-8700-00aa0060263b"), TypeIdentifier]
    public interface PageSetup
    {
        [DispId(0x7d4)]
        float SlideHeight { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d4)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d4)] [param: In] set; }

        [DispId(0x7d5)]
        float SlideWidth { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d5)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d5)] [param: In] set; }
    }

    /// <summary>
    /// These four delegates receive PowerPoint's application slide-show events. Begin, NextBuild
    /// and NextSlide are passed the SlideShowWindow, while End is passed the Presentation instead.
    /// </summary>
    [TypeIdentifier("91493440-5a91-11cf-8700-00aa0060263b", "Microsoft.Office.Interop.PowerPoint.EApplication_SlideShowBeginEventHandler")]
    public delegate void EApplication_SlideShowBeginEventHandler([In, MarshalAs(UnmanagedType.Interface)] SlideShowWindow Wn);

    [TypeIdentifier("91493440-5a91-11cf-8700-00aa0060263b", "Microsoft.Office.Interop.PowerPoint.EApplication_SlideShowEndEventHandler")]
    public delegate void EApplication_SlideShowEndEventHandler([In, MarshalAs(UnmanagedType.Interface)] Presentation Pres);

    [TypeIdentifier("91493440-5a91-11cf-8700-00aa0060263b", "Microsoft.Office.Interop.PowerPoint.EApplication_SlideShowNextBuildEventHandler")]
    public delegate void EApplication_SlideShowNextBuildEventHandler([In, MarshalAs(UnmanagedType.Interface)] SlideShowWindow Wn);

    [TypeIdentifier("91493440-5a91-11cf-8700-00aa0060263b", "Microsoft.Office.Interop.PowerPoint.EApplication_SlideShowNextSlideEventHandler")]
    public delegate void EApplication_SlideShowNextSlideEventHandler([In, MarshalAs(UnmanagedType.Interface)] SlideShowWindow Wn);

    [ComImport, Guid("91493462-5a91-11cf-8700-00aa0060263b"), DefaultMember("Item"), TypeIdentifier]
    public interface Presentations : Collection
    {
        /// <summary>
        /// With the defaults the file opens as not read-only, not untitled and with a window. Pass
        /// msoTrue for ReadOnly or msoFalse for WithWindow to change that; the arguments are
        /// MsoTriState values, not bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Presentation Open([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] MsoTriState ReadOnly = MsoTriState.msoFalse, [In] MsoTriState Untitled = MsoTriState.msoFalse, [In] MsoTriState WithWindow = MsoTriState.msoTrue);
    }

    [ComImport, TypeIdentifier, Guid("91493479-5a91-11cf-8700-00aa0060263b")]
    public interface Shape
    {
        /// <summary>
        /// HasTextFrame here and HasText on TextFrame are tri-state flags that let callers test for
        /// text before reading TextRange.Text.
        /// </summary>
        [DispId(0x79)]
        TextFrame TextFrame { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x79)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(0x7de)]
        MsoTriState HasTextFrame { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7de)] get; }

        [DispId(0x9e)]
        string Title { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9e)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9e)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }

    [ComImport, Guid("91493475-5a91-11cf-8700-00aa0060263b"), DefaultMember("Item"), TypeIdentifier]
    public interface Shapes : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard COM enumerator id. The custom marshaler wraps the returned COM
        /// enumerator as a .NET IEnumerator, which lets foreach walk the shapes; new hides the
        /// inherited IEnumerable.GetEnumerator.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Title here returns a Shape, not text; get the string through its
        /// TextFrame.TextRange.Text.
        /// </summary>
        [DispId(0x7d6)]
        Shape Title { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d6)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, TypeIdentifier, Guid("9149345a-5a91-11cf-8700-00aa0060263b")]
    public interface SlideShowSettings
    {
        /// <summary>
        /// Run starts the slide show and returns the SlideShowWindow whose View and HWND follow it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d8)]
        [return: MarshalAs(UnmanagedType.Interface)]
        SlideShowWindow Run();

        [DispId(0x7e0)]
        MsoTriState ShowPresenterView { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7e0)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7e0)] [param: In] set; }
    }

    [ComImport, Guid("91493459-5a91-11cf-8700-00aa0060263b"), TypeIdentifier]
    public interface SlideShowView
    {
        [DispId(0x7d4)]
        Slide Slide { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d4)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// State has a setter as well as a getter, so assigning a PpSlideShowState value is passed
        /// to the running show.
        /// </summary>
        [DispId(0x7d6)]
        PpSlideShowState State { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d6)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d6)] [param: In] set; }

        [DispId(0x7d7)]
        MsoTriState AcceleratorsEnabled { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d7)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d7)] [param: In] set; }
    }

    [ComImport, TypeIdentifier, Guid("91493453-5a91-11cf-8700-00aa0060263b")]
    public interface SlideShowWindow
    {
        [DispId(0x7d3)]
        SlideShowView View { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d3)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(0x7d4)]
        Presentation Presentation { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d4)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// HWND comes back as a 32-bit int; wrap it in an IntPtr before passing it to Win32 window
        /// functions.
        /// </summary>
        [DispId(0x7da)]
        int HWND { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7da)] get; }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7dc)]
        void Activate();
    }

    [ComImport, Guid("91493469-5a91-11cf-8700-00aa0060263b"), TypeIdentifier]
    public interface Slides : Collection
    {
        [DispId(11)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall), DispId(11)] get; }

        /// <summary>
        /// The index is marshaled as a VARIANT, so it is passed as an object, for example a boxed
        /// int such as 1 for the first slide of a 1-based Office collection.
        /// </summary>
        [DispId(0)]
        Slide this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("91493484-5a91-11cf-8700-00aa0060263b"), TypeIdentifier]
    public interface TextFrame
    {
        [DispId(0x7d3)]
        MsoTriState HasText { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d3)] get; }

        [DispId(0x7d4)]
        TextRange TextRange { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d4)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("9149348f-5a91-11cf-8700-00aa0060263b"), TypeIdentifier, DefaultMember("Text")]
    public interface TextRange : Collection
    {
        /// <summary>
        /// Text is the default member (DispId 0, DefaultMember on the interface), read and written
        /// as a BSTR string.
        /// </summary>
        [DispId(0)]
        string Text { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }

    [ComImport, Guid("9149346a-5a91-11cf-8700-00aa0060263b"), TypeIdentifier]
    public interface _Slide
    {
        [DispId(0x7d3)]
        Shapes Shapes { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d3)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// SlideID is an int identifier of its own, separate from the slide's position in Slides.
        /// </summary>
        [DispId(0x7d9)]
        int SlideID { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d9)] get; }

        /// <summary>
        /// Export writes the slide to FileName using the filter named by FilterName; both scale
        /// arguments are sent as 0 when omitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7e9)]
        void Export([In, MarshalAs(UnmanagedType.BStr)] string FileName, [MarshalAs(UnmanagedType.BStr), In] string FilterName, [In] int ScaleWidth = 0, [In] int ScaleHeight = 0);
    }
}
