using System;

namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// Carries the ZIndex from before and after one change.
    /// </summary>
    public class ZIndexEventArgs : EventArgs
    {
        public int Previous { get; set; }

        public int Current { get; set; }

        public ZIndexEventArgs(int previous, int current)
        {
            Previous = previous;
            Current = current;
        }
    }
}
