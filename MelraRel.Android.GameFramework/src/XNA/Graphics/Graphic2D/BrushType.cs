namespace MelraRel.Android.GameFramework.XNA.Graphics.Graphic2D
{
    /// <summary>
    /// Shape stamped at each point of a line: a square or a filled circle of the line width.
    /// </summary>
    public enum BrushType
    {
        SolidSquare,
        SolidCircle
    }
}
