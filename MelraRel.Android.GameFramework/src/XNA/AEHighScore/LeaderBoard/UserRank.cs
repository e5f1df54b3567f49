namespace MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard
{
    /// <summary>
    /// 用户排位
    /// </summary>
    public class UserRank
    {
        /// <summary>
        /// 成绩
        /// </summary>
        public OlineHighScoreRank.RowER number { get; set; }
        /// <summary>
        /// 错误
        /// </summary>
        public string ERROR { get; set; }
        /// <summary>
        /// 模式名称
        /// </summary>
        public string modeName { get; set; }
    }
}
