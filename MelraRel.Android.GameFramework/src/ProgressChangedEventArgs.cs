/*
 * Event data that carries one float progress value, set when it is constructed and writable
 * afterwards.
 */
using System;

namespace MelraRel.Android.GameFramework
{
    public class ProgressChangedEventArgs : EventArgs
    {
        public float Progress
        {
            get;
            set;
        }

        public ProgressChangedEventArgs(float progress)
        {
            this.Progress = progress;
        }
    }
}
