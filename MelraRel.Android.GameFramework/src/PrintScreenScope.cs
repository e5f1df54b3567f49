namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// What AEGame.PrintScreen captures: every screen, the focus screen, or its top layer.
    /// </summary>
    public enum PrintScreenScope
    {
        FullScreen,
        TopLayer,
        TopScreen
    }
}
