using System.Collections.Generic;

namespace MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard
{
    /// <summary>
    /// 用户成绩
    /// </summary>
    public class UserRecords
    {
        /// <summary>
        /// 错误
        /// </summary>
        public string ERROR { get; set; }
        /// <summary>
        /// 成绩
        /// </summary>
        public List<OlineHighScoreRank> rows { get; set; } = new List<OlineHighScoreRank>();
    }
}
