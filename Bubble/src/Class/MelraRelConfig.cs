using MelraRel.Android.GameFramework;

namespace Bubble.Class
{
    /// <summary>
    /// Settings of the game's score modes: scores rank highest first, and GameMode indexes
    /// BubbleGame.GameModes.
    /// </summary>
    public static class MelraRelConfig
    {
        public static readonly Order Order = Order.DESC;

        public enum GameMode
        {
            PUZZLE = 0,
        }
    }
}
