namespace MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard
{
    /// <summary>
    /// One row of an online list: 1-based place, player and score text as the server sends them.
    /// </summary>
    public class OlineHighScoreRank
    {
        public int seq { get; set; }

        public long userid { get; set; }

        public string user_display_name { get; set; }

        /// <summary>
        /// Avatar number as text ("1" to "10"); empty when the player chose none.
        /// </summary>
        public string icon { get; set; }

        public string score { get; set; }

        /// <summary>
        /// The player's own score in a rank reply.
        /// </summary>
        public class RowER
        {
            public string score { get; set; }
        }
    }
}
