/*
 * Computes points for combos, shot bubbles and falling bubbles; Combo is the only state, and
 * callers set it.
 */
using MelraRel.Android.GameFramework;


namespace Bubble.Class
{
    public class GetScore
    {
        private int combo = 0;
        /// <summary>
        /// 得到连击记数
        /// </summary>
        public int Combo
        {
            get
            {
                return combo;
            }
            set
            {
                combo = value;
            }
        }

        /// <summary>
        /// 得到连击得分
        /// </summary>
        /// <returns></returns>
        public int GetComboScore()
        {
            // Combo scoring: 0 gives 0, 1 gives 100, 2 gives 200, and from 3 on each step adds
            // 500, so 3 gives 500 and 5 gives 1500.
            if (Combo == 0)
            {
                return 0;
            }
            else if (Combo < 3)
            {
                return Combo == 1 ? 100 : 200;
            }
            else
            {
                return 500 + (Combo - 3) * 500;
            }
        }
        /// <summary>
        /// 射击得到得分
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public int GetShootScore(int num)
        {
            return 100 * num;
        }
        /// <summary>
        /// 掉落得到得分
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public int GetFallScore(int num)
        {
            // Scores 100 times the triangular number of the count, so each extra bubble is worth
            // more; for example, 3 falling bubbles give 100 * 6 = 600.
            return 100 * ((1 + num) * num / 2);
        }
    }
}
