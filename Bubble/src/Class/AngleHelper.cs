/*
 * Converts a distance and an angle into X and Y offsets through DeltaXYFromAngle, which is the
 * only way to get an instance.
 */
using System;

namespace Bubble.Class
{
    /// <summary>
    /// 帮助计算.
    /// 计算公示:X=cos(角度)*distance
    /// Y=sin(角度)*distance
    /// </summary>
    public class AngleHelper
    {
        public double X;
        public double Y;
        private AngleHelper()
        {
        }
        /// <summary>
        /// Angle is in radians, as Math.Cos and Math.Sin expect; for example, distance 10 at π/2
        /// gives X near 0 and Y = 10.
        /// </summary>
        public static AngleHelper DeltaXYFromAngle(double Distance, double Angle)
        {
            double DeltaX;
            double DeltaY;
            AngleHelper Ins = new AngleHelper();
            DeltaX = Distance * Math.Cos(Angle);
            DeltaY = Distance * Math.Sin(Angle);
            Ins.X = DeltaX;
            Ins.Y = DeltaY;
            return Ins;
        }
    }
}
