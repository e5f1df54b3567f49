/*
 * Adds a GameServiceOperation and an int code to Exception's message and inner exception; both are
 * set once by the constructors and are read-only outside the class.
 */
using System;

namespace MelraRel.Android.GameFramework.XNA
{
    /// <summary>
    /// A failed game-service call, naming its operation and error code.
    /// </summary>
    public class GameServiceException : Exception
    {
        /// <summary>
        /// Same as the four-argument constructor with a null inner exception.
        /// </summary>
        public GameServiceException(GameServiceOperation operation, int code, string message)
            : this(operation, code, message, null)
        {
        }

        public GameServiceException(GameServiceOperation operation, int code, string message, Exception innerException)
            : base(message, innerException)
        {
            this.Operation = operation;
            this.Code = code;
        }

        public GameServiceOperation Operation { get; private set; }

        public int Code { get; private set; }
    }
}
