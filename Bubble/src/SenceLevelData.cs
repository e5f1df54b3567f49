/*
 * Holds one level's result: stars earned, the most stars the score can award, the score, the best
 * score and the coins gained. Each property reads and writes its backing field directly, with no
 * range checks.
 */
namespace Bubble
{
    public class SenceLevelData
    {
        int starNum=0;
        /// <summary>
        ///  得到的星星数量
        /// </summary>
        public int StarNum
        {
            get { return starNum; }
            set { starNum = value; }
        }

        int maxStarNum = 0;
        /// <summary>
        ///  分数反馈获得最大星数
        /// </summary>
        public int MaxStarNum
        {
            get { return maxStarNum; }
            set { maxStarNum = value; }
        }


        int score = 0;
        /// <summary>
        ///  得到的分数
        /// </summary>
        public int Score
        {
            get { return score; }
            set { score = value; }
        }

        int highScore = 0;
        /// <summary>
        ///  最高分数
        /// </summary>
        public int HighScore
        {
            get { return highScore; }
            set { highScore = value; }
        }

        /// <summary>
        /// Unlike the fields above, getCoin has no initializer, but as an int field it still starts
        /// at zero.
        /// </summary>
        int getCoin;

        public int GetCoin
        {
            get { return getCoin; }
            set { getCoin = value; }
        }


    }
}
