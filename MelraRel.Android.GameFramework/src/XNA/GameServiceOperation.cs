/*
 * All twelve members concern online high scores: login, user info and location, score submission,
 * and day, week and all-time score and ranking queries.
 */
namespace MelraRel.Android.GameFramework.XNA
{
    /// <summary>
    /// The online operations a game-service Task can carry.
    /// </summary>
    public enum GameServiceOperation
    {
        /// <summary>
        /// Implicit values run from 0 to 11 in this order, so inserting a member renumbers every
        /// member after it.
        /// </summary>
        OlineHighScoreUserLogin,
        OlineHighScoreUserInfoUpdate,
        OlineHighScoreUserLocationGet,
        OlineHighScoreUserSubmitScore,
        OlineHighScoreUserDayScoreGet,
        OlineHighScoreUserWeeklyScoreGet,
        OlineHighScoreUserAllScoreGet,
        OlineHighScoreUserMy24HourScoreRanking,
        OlineHighScoreUserMyAllScoreRanking,
        OlineHighScoreUserScoreRankOfDayGet,
        OlineHighScoreUserScoreRankOfWeekGet,
        OlineHighScoreUserScoreRankOfAllGet
    }
}
