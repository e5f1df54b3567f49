/*
 * Holds the outcome of one movement step: a position and a rotation.
 */
namespace Bubble.Class
{
    using Microsoft.Xna.Framework;

    public struct MoveReslut
    {
        public Vector2 Position;
        public float Roation;
    }
}
