/*
 * Draws thick 2D lines and outlines with a sprite batch by stretching a cached texture along each
 * segment and stamping a cap at every vertex. Textures are cached statically, keyed by color and
 * width, and the SolidCircle brush also rasterizes a disc for its caps. DrawLine, DrawTriangle,
 * DrawRectangle and DrawRegularPolygon each build a point list for DrawLineList. DrawCircle
 * approximates a circle with a polygon.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MelraRel.Android.GameFramework.XNA.Graphics.Graphic2D
{
    public class Line
    {
        /// <summary>
        /// Keyed by the color's string form, "_" and the width, and shared by every call; holds the
        /// texture used for segments and square caps.
        /// </summary>
        internal static Dictionary<string, Texture2D> colorCache = new Dictionary<string, Texture2D>();

        /// <summary>
        /// Uses the same keys as colorCache and holds the disc textures for SolidCircle caps.
        /// </summary>
        internal static Dictionary<string, Texture2D> circleCache = new Dictionary<string, Texture2D>();

        public static void DrawLine(AESpriteBatch spriteBatch, BrushType brush, Color color, int width, Vector2 point1, Vector2 point2)
        {
            DrawLineList(spriteBatch, brush, color, width, new Vector2[] {point1, point2});
        }

        public static void DrawLineList(AESpriteBatch spriteBatch, BrushType brush, Color color, int width, params Vector2[] points)
        {
            if (points.Length > 1)
            {
                string colorKey = color + "_" + width;

                // A SolidCircle call also needs a disc, so a key cached earlier by a square brush
                // is rebuilt here.
                if (!colorCache.ContainsKey(colorKey) || (brush == BrushType.SolidCircle && !circleCache.ContainsKey(colorKey)))
                {
                    switch (brush)
                    {
                        case BrushType.SolidCircle:
                            var circleTexture = new Texture2D(spriteBatch.GraphicsDevice, width, width);
                            var data = new Color[width * width];
                            // Pixel centers sit at +0.5. For width 4 (radius 2), the corner pixel
                            // lies at (-1.5,-1.5), about 2.12 away, and keeps default(Color),
                            // while (0.5,0.5), about 0.71 away, is filled.
                            float radius = width/2.0f;
                            for (int x = 0; x < width; x++)
                            {
                                for (int y = 0; y < width; y++)
                                {
                                    var vector =new Vector2(y-radius+0.5f,x-radius+0.5f);
                                    if (radius.GreaterThan(Vector2.Distance(vector, Vector2.Zero)))
                                    {
                                        // x is the row and y is the column, which matches the
                                        // row-major order SetData expects.
                                        data[(x) * width + y] = color;
                                    }
                                }
                            }
                            circleTexture.SetData(data);
                            colorCache[colorKey] = color.ToTexture2D(spriteBatch.GraphicsDevice);
                            circleCache[colorKey] = circleTexture;
                            break;
                        case BrushType.SolidSquare:
                        default:
                            colorCache[colorKey] = color.ToTexture2D(spriteBatch.GraphicsDevice);
                            break;
                    }
                }

                // Walks the segments from last to first. Each pass caps its start point p0, and
                // only the final segment also caps p1. With three points, i=2 caps points[1] and
                // points[2], and i=1 caps points[0].
                for (int i = points.Length - 1; i >= 1; i--)
                {
                    Vector2 p0 = points[i - 1];
                    Vector2 p1 = points[i];
                    float distance = Vector2.Distance(p0, p1);
                    // Calculate angle to rotate line
                    float angle =
                        (float) Math.Atan2(p1.Y - p0.Y, p1.X - p0.X);

                    switch (brush)
                    {
                        case BrushType.SolidCircle:
                            // The disc is drawn at scale 1 and centered on the vertex, so its
                            // diameter is the width it was built with.
                            spriteBatch.Draw(circleCache[colorKey], p0, null, Color.White, angle, new Vector2(circleCache[colorKey].Width/2.0f, circleCache[colorKey].Height/2.0f), 1.0f,
                                        SpriteEffects.None, 0);
                            if (i == points.Length - 1)
                            {
                                spriteBatch.Draw(circleCache[colorKey], p1, null, Color.White, angle, new Vector2(circleCache[colorKey].Width / 2.0f, circleCache[colorKey].Height / 2.0f), 1.0f,
                                            SpriteEffects.None, 0);    
                            }
                            break;
                        case BrushType.SolidSquare:
                        default:
                            // The color texture, scaled by width with origin (0.5,0.5), forms the
                            // square cap at the vertex.
                            spriteBatch.Draw(colorCache[colorKey], p0, null, Color.White, angle, new Vector2(0.5f, 0.5f), width,
                                        SpriteEffects.None, 0);
                            if (i == points.Length - 1)
                            {
                                spriteBatch.Draw(colorCache[colorKey], p1, null, Color.White, angle, new Vector2(0.5f, 0.5f), width,
                                            SpriteEffects.None, 0);    
                            }
                            break;
                    }
                    

                    // The segment body is centered at the midpoint and rotated by the angle. It is
                    // scaled to the distance along the line and to the width across it, so the
                    // caps fill the joints between segments.
                    spriteBatch.Draw(colorCache[colorKey], p0 + 0.5f * (p1 - p0), null, Color.White, angle,
                                    new Vector2(0.5f, 0.5f), new Vector2(distance, width), SpriteEffects.None, 0);
                }
            }
        }

        public static void DrawTriangle(AESpriteBatch spriteBatch, BrushType brush, Color color, int width, Vector2 point1, Vector2 point2, Vector2 point3)
        {
            // Repeating the first point closes the outline.
            DrawLineList(spriteBatch, brush, color, width, new Vector2[] { point1, point2, point3, point1 });
        }

        public static void DrawRectangle(AESpriteBatch spriteBatch, BrushType brush, Color color, int width, Rectangle rectangle)
        {
            // Five points run from the top-left around the corners and back to the top-left, which
            // closes the rectangle.
            DrawLineList(spriteBatch, brush, color, width, new Vector2[] {
            new Vector2 (rectangle.Left, rectangle.Top), new Vector2 (rectangle.Right, rectangle.Top), 
            new Vector2(rectangle.Right, rectangle.Bottom), new Vector2(rectangle.Left, rectangle.Bottom), 
            new Vector2(rectangle.Left,rectangle.Top)});
        }

        public static void DrawRegularPolygon(AESpriteBatch spriteBatch, BrushType brush, Color color, int width, Vector2 center, int radius, int n)
        {
            // vertexs has n+1 slots, and the last copies the first to close the shape. With n=4,
            // radius 10 and center (0,0), the points are about (10,0), (0,10), (-10,0), (0,-10),
            // (10,0).
            var step = MathHelper.TwoPi/n;
            var vertexs = new Vector2[n + 1];
            for (int i = 0; i < n; i++)
            {
                vertexs[i].X = (float) Math.Cos(step*i);
                vertexs[i].Y = (float) Math.Sin(step*i);

                vertexs[i] = center + vertexs[i]*radius;
            }
            vertexs[vertexs.Length - 1] = vertexs[0];
            DrawLineList(spriteBatch, brush, color, width, vertexs);
        }

        public static void DrawCircle(AESpriteBatch spriteBatch, BrushType brush, Color color, int width, Vector2 center, int radius)
        {
            // Uses integer division, so radius 20 gives a 10-sided polygon.
            int n = radius / 2;
            DrawRegularPolygon(spriteBatch, brush, color, width, center, radius, n);
        }
    }

}
