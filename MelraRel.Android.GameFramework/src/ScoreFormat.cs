namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// How a score is shown; TIME reads it as seconds. Numeric has no case of its own in
    /// Leaderboard.FormatScore and is shown like INT.
    /// </summary>
    public enum ScoreFormat
    {
        INT,
        LONG,
        FLOAT,
        DOUBLE,
        TIME,
        Numeric
    }
}
