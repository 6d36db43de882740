namespace Prinera.Utilities.UI
{
    /// <summary>
    /// Where a window sits in the working area of its screen.
    /// </summary>
    public enum WindowLocation
    {
        Top,
        TopRight,
        BottomRight
    }
}
