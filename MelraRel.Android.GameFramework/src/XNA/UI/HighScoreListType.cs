namespace MelraRel.Android.GameFramework.XNA.UI
{
    /// <summary>
    /// The list HighScoreScreen shows: this device's scores or the online 24-hour, weekly or all-time list.
    /// </summary>
    public enum HighScoreListType
    {
        Local,
        _24h,
        Weekly,
        History
    }
}
