/*
 * Accumulates elapsed seconds while Enabled and returns true once per ContrlTime interval, then
 * restarts from zero and drops any overshoot. Disabling it pauses the count without resetting it.
 */
using System;

namespace Bubble.Class
{
    class TimeContrl
    {
        public float ContrlTime;
        private float t = 0;
        public bool Enabled = true;//控制计时是否走动
        public TimeContrl(float contrlTime)
        {
            ContrlTime = contrlTime;
        }


        public bool Run(TimeSpan elapsedTime)
        {
            if (Enabled)
            {
                t += (float)elapsedTime.TotalSeconds;
                if (t >= ContrlTime)
                {
                    t = 0;
                    return true;
                }
            }
            return false;

        }
    }
}
