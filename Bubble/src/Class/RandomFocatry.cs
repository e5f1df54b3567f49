/*
 * Static random helpers that all draw from one shared Random instance, with bounds accepted in
 * either order.
 */
using System;

namespace Bubble.Class
{
    class RandomFocatry
    {
        /// <summary>
        /// 产生a b两数之间含有3位小数的随机数
        /// </summary>
        /// <param name="a">要产生的范围数1</param>
        /// <param name="b">要产生的范围数2</param>
        /// <returns>返回产生的随机数</returns>
        public static float ARandomB(float a, float b)
        {
            // Works in thousandths with an exclusive top. For example, ARandomB(0, 6.2831855f)
            // calls Next(0, 6283) and returns a value from 0 to 6.282.
            if (b > a)
                return random.Next((int)(a * 1000), (int)(b * 1000)) / 1000f;
            else
                return random.Next((int)(b * 1000), (int)(a * 1000)) / 1000f;
        }
        /// <summary>
        /// 产生a b两数之间含的随机数
        /// </summary>
        /// <param name="a">要产生的范围数1</param>
        /// <param name="b">要产生的范围数2</param>
        /// <returns>返回产生的随机数</returns>
        public static int ARandomB(int a, int b)
        {
            if (b > a)
                return random.Next(a, b);
            else
                return random.Next(b, a);
        }
        public static float RandomDouble()
        {
            return (float)random.NextDouble();
        }
        /// <summary>
        /// 产生prop概率是否能中下面代码捕获 true
        /// </summary>
        /// <param name="prop">0 -- 1</param>
        /// <returns></returns>
        public static bool Random(float prop)
        {
            // Draws 0-9999 and succeeds when the draw is below prop * 10000. Prop 0.25 succeeds
            // for 2500 of those values, prop 0 never succeeds and prop 1 always does.
            int i = random.Next(0, 10000);
            if (i < prop * 10000)
                return true;
            else
                return false;
        }


        public static Random random = new Random();
    }
}
