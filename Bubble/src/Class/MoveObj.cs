/*
 * Declares a disposable mover whose Run advances it by the elapsed time and returns its new
 * position and rotation.
 */
namespace Bubble.Class
{
    using System;

    using Microsoft.Xna.Framework.Graphics;

    internal interface MoveObj : IDisposable
    {
        float t { get; set; }

        bool IsStatic { get; set; }

        bool IsComplete { get; set; }

        float Speed { get; set; }

        SpriteEffects Effects { get; set; }

        MoveReslut Run(TimeSpan elapsedTime);
    }
}
