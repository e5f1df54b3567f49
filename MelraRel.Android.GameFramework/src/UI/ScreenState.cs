namespace MelraRel.Android.GameFramework.UI
{
    /// <summary>
    /// Set by ScreenManager: Active on top, Suspended under a popup, Hidden under another screen,
    /// TransitionOn while navigated to, TransitionOff while leaving, RemovedFromStack once removed.
    /// </summary>
    public enum ScreenState
    {
        Active,
        Hidden,
        TransitionOn,
        TransitionOff,
        Suspended,
        RemovedFromStack
    }
}
