namespace MelraRel.Android.GameFramework.UI
{
    /// <summary>
    /// Where a control places its text inside its padded area. Default and VerticalCenter centre
    /// it both ways; for a control sized to its text only the vertical centring shows.
    /// </summary>
    public enum AlignmentType
    {
        Default,
        Left,
        Center,
        Right,
        TopLeft,
        TopMiddle,
        TopRight,
        BottomLeft,
        BottomMiddle,
        BottomRight,
        VerticalCenter
    }
}
