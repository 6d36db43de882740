/*
 * Whether a screen recording covers the full screen or a selected area.
 */
namespace Prinera.Client.Model
{
    public enum ScreenRecordingAreaType
    {
        FullScreen,
        SelectArea
    }
}
