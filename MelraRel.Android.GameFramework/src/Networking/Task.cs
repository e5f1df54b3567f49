using System;
using MelraRel.Android.GameFramework.XNA;

namespace MelraRel.Android.GameFramework.Networking
{
    /// <summary>
    /// One game-service request: GameServiceRequest fills Response or Error and ElapsedTime, then
    /// hands it to the send callback.
    /// </summary>
    public class Task
    {
        public string Id { get; } = Guid.NewGuid().ToString("N");

        public GameServiceOperation Operation { get; set; }

        public TimeSpan ElapsedTime { get; set; }

        public Action<GameServiceResult> Completed { get; set; }

        public Exception Error { get; set; }

        public string Response { get; set; }
    }
}
