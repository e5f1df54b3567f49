using System;

namespace MelraRel.Android.GameFramework.Interface
{
    /// <summary>
    /// An element updated by its screen or layer in ZIndex order.
    /// </summary>
    public interface IUpdateable
    {
        int ZIndex { get; }
        void InternalUpdate(TimeSpan elapsedTime, TimeSpan totalTime);
    }
}
