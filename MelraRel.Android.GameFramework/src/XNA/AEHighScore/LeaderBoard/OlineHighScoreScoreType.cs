namespace MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard
{
    /// <summary>
    /// How a submitted score is sent: as whole-number text or as float text.
    /// </summary>
    public enum OlineHighScoreScoreType
    {
        Int,
        Float
    }
}
