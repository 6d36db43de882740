/*
 * Kinds of recorded media; the values follow declaration order from None as 0, so reordering
 * changes stored values.
 */
namespace Prinera.Contracts.Metadata
{
    [System.Serializable]
    public enum MediaType
    {
        None,
        Screen,
        ScreenWebcam,
        Audio,
        Webcam,
        MultiVideo,
		Presentation,
        GoToExternalWeb,
        Image,
        ClosedCaption,
        Chat,
        ActiveWindow
    }
}
