namespace MelraRel.Android.GameFramework.XNA.UI
{
    /// <summary>
    /// Part of HighScoreScreen the touch is dragging: none yet, or the score list.
    /// </summary>
    public enum HighScoreScreenArea
    {
        None,
        HighScoreArea
    }
}
