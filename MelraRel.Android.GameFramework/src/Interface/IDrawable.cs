using System;
using Microsoft.Xna.Framework;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace MelraRel.Android.GameFramework.Interface
{
    /// <summary>
    /// An element drawn by its screen or layer in ZIndex order; effects animate it through the
    /// position, opacity, scale and rotation.
    /// </summary>
    public interface IDrawable
    {
        int ZIndex { get; }
        bool ParentMatrixDisabled { get; }
        Vector2 Position { get; set; }
        int Width { get; }
        int Height { get; }
        float Opacity { get; set; }
        float Scale { get; set; }
        float Rotation { get; set; }
        void InternalDraw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime);
    }
}
