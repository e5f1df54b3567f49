using System;

namespace MelraRel.Android.GameFramework.XNA
{
    /// <summary>
    /// Outcome of a game-service call: Error on failure, otherwise State holds the reply.
    /// </summary>
    public class GameServiceResult
    {
        public Exception Error { get; set; }

        public object State { get; set; }
    }
}
