using System;
using MelraRel.Android.GameFramework.UI;

namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// Carries a screen's state from before and after one change.
    /// </summary>
    public class ScreenStateChangedEventArgs : EventArgs
    {
        public ScreenState OldState { get; set; }

        public ScreenState NewState { get; set; }

        public ScreenStateChangedEventArgs(ScreenState oldState, ScreenState newState)
        {
            OldState = oldState;
            NewState = newState;
        }
    }
}
