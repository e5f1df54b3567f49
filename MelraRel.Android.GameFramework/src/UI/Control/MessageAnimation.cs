namespace MelraRel.Android.GameFramework.UI.Control
{
    using System;

    /// <summary>
    /// Flags combined by Message: Fade and the four slides act while the message comes and goes,
    /// Static and Breath also while it stays.
    /// </summary>
    [Flags]
    public enum MessageAnimation
    {
        None = 0,
        Static = 1,
        Fade = 2,
        LeftToRight = 4,
        RightToLeft = 8,
        TopToBottom = 16,
        BottomToTop = 32,
        Breath = 64
    }
}
