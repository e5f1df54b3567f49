using System;

namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// Gives the process one shared Random instance.
    /// </summary>
    public sealed class RandomManager
    {        
        RandomManager()
        {
        }

        public static Random Current
        {
            get
            {
                return Nested.instance;
            }
        }

        /// <summary>
        /// Holder type: its static field is first built when Current is first read.
        /// </summary>
        class Nested
        {
            // Explicit static constructor to tell C# compiler
            // not to mark type as beforefieldinit
            static Nested()
            {
            }

            /// <summary>
            /// Created once and returned by every call to Current.
            /// </summary>
            internal static readonly Random instance = new Random();
        }
    }
}
