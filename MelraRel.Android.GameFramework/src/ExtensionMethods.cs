/*
 * Extension helpers for XNA drawing code that build rectangles and solid-colour textures and pass
 * stream loading on to GraphicUtility.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace MelraRel.Android.GameFramework
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// The vector is the top-left corner of the rectangle.
        /// </summary>
        public static Rectangle ToRectangle(this Vector2 position, int width, int height)
        {
            // The casts truncate toward zero, so (2.7, -1.5) becomes the corner (2, -1), not (2,
            // -2).
            return new Rectangle((int)position.X, (int)position.Y, width, height);
        }

        public static Texture2D ToTexture2D(this Color color, GraphicsDevice graphicsDevice)
        {
            return ToTexture2D(color, graphicsDevice, 1, 1);
        }

        public static Texture2D ToTexture2D(this Color color, GraphicsDevice graphicsDevice, int width, int height)
        {
            var texture = new Texture2D(graphicsDevice, width, height);
            // There is one colour entry per texel in row order, so a 4 by 2 texture takes eight
            // entries, all set to color before SetData uploads them.
            var data = new Color[width * height];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = color;
            }
            texture.SetData(data);
            return texture;
        }

        public static bool GreaterThan(this float value, float other)
        {
            return value > other;
        }

        public static Texture2D LoadTextureStream(this GraphicsDevice graphicsDevice, Stream stream)
        {
            return GraphicUtility.LoadTextureStream(graphicsDevice, stream);
        }
    }
}
