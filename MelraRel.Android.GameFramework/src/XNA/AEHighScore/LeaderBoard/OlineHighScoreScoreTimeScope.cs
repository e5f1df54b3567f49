namespace MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard
{
    /// <summary>
    /// Period an online rank covers: the last 24 hours, the last week or all time.
    /// </summary>
    public enum OlineHighScoreScoreTimeScope
    {
        Day,
        Week,
        All
    }
}
