namespace Prinera.Utilities.DrawToolsLib
{
    /// <summary>
    /// The drawing tools of the canvas. Callers parse the resource values S_Pointer, S_FreeHand,
    /// S_Line, S_Arrow, S_Rectangle and S_Circle into these names.
    /// </summary>
    public enum ToolType
    {
        Pointer,
        FreeHand,
        Line,
        Arrow,
        Rectangle,
        Circle,
        Text
    }
}
