namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// Called by AudioManager with the key of a counted sound or music once its plays are over.
    /// </summary>
    public delegate void PlayEndCallback(string key);
}
