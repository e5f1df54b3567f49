/*
 * Draws one image or solid color fill, and when Speed is non-zero scrolls copies of it across the
 * parent's bounds so the picture repeats. InternalUpdate moves a list of tile positions each frame
 * and drops tiles that have passed the far edge in the direction of travel. It then seeds three
 * tiles when none remain, or appends one behind the last while fewer than three remain, and
 * records which tiles overlap the parent. Draw paints only those recorded tiles, or a single copy
 * at Position when Speed is zero. A color fill is drawn through a 1x1 texture, built once a
 * Context exists, either in the Color setter or in LoadContent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.Serialization;
using System.Collections.Generic;
using MelraRel.Android.GameFramework.Interface;
using IUpdateable = MelraRel.Android.GameFramework.Interface.IUpdateable;
using MelraRel.Android.GameFramework.XNA.Graphics;
using MelraRel.Android.GameFramework.XNA.Effects;
using MelraRel.Android.GameFramework.UI.Control;

namespace MelraRel.Android.GameFramework.UI.Control
{
    [DataContract]
    public class Background : Control, IUpdateable
    {
        Texture2D image;
        Texture2D backgroundTextureFromColor;
        Color color;

        /// <summary>
        /// Positions of every tile tracked while scrolling; rebuilt on each update and reseeded
        /// from Position when empty.
        /// </summary>
        List<Vector2> positions = new List<Vector2>();
        /// <summary>
        /// Tiles that overlapped the parent on the last update; Draw iterates this list when the
        /// control is moving.
        /// </summary>
        List<Vector2> visiblePositions = new List<Vector2>();
        bool enabled = true;
        public event EventHandler<EventArgs> EnabledChanged;
        Vector2 speed;
        /// <summary>
        /// Unit direction of Speed, used to place each new tile one scaled width or height behind
        /// the previous one.
        /// </summary>
        Vector2 speedNormalize;

        [DataMember]
        public Color Color
        {
            get { return color; }
            set
            {
                color = value;

                // The texture needs the game's GraphicsDevice, so before a Context exists only the
                // color is stored and LoadContent builds the texture later.
                if (Context != null)
                    backgroundTextureFromColor = ExtensionMethods.ToTexture2D(value, (Context as AEGame).GraphicsDevice, 1, 1);
            }
        }
        
        public Texture2D Image
        {
            get { return image; }
            set
            {
                image = value;

                // Sizing the control to the image makes the tile spacing follow the picture;
                // clearing the image collapses the size to zero.
                if (value != null)
                    InitSize(value.Width, value.Height);
                else
                    InitSize(0, 0);
            }
        }

        [DataMember]
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // The event fires only on a real change, so setting the same value twice raises it
                // once.
                if (enabled != value)
                {
                    enabled = value;

                    if (EnabledChanged != null)
                        EnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        [DataMember]
        public Vector2 Speed
        {
            get { return speed; }
            set
            {
                if (speed != value)
                {
                    speed = value;
                    speedNormalize = Vector2.Normalize(speed);
                }
            }
        }

        protected override void LoadContent()
        {
            // Covers a Color set before the control had a Context; a texture already built by the
            // Color setter is kept.
            if (Color != null && backgroundTextureFromColor == null && Context != null)
                backgroundTextureFromColor = ExtensionMethods.ToTexture2D(Color, (Context as AEGame).GraphicsDevice, 1, 1);

            base.LoadContent();
        }

        public void InternalUpdate(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (beRemoved)
                return;

            if (enabled)
            {
                // A zero speed leaves the tiles untouched; Draw then paints one static copy at
                // Position.
                if (Speed != Vector2.Zero)
                {
                    visiblePositions.Clear();

                    // Tiles are judged against the parent's Bounds, so the parent must be an
                    // Element.
                    Rectangle bounds = (Parent as Element).Bounds;

                    // This list collects the positions that survive this frame, and it then
                    // replaces positions.
                    List<Vector2> removalPositions = new List<Vector2>();

                    for (int i = 0; i < positions.Count; i++)
                    {
                        positions[i] += Speed * (float)elapsedTime.TotalSeconds;

                        // A tile overlapping the parent is both drawn and kept. A tile outside the
                        // parent is dropped only if it has passed the far edge on a moving axis,
                        // for example the right edge plus origin.X when moving right. A tile still
                        // outside on the near side has yet to scroll in, so it is kept.
                        if (bounds.Intersects(positions[i].ToRectangle((int)(width * scale), (int)(height * scale))))
                            visiblePositions.Add(positions[i]);
                        else if ((Speed.X > 0 && positions[i].X > bounds.X + bounds.Width + origin.X)
                            || (Speed.X < 0 && positions[i].X < bounds.X - origin.X)
                            || (Speed.Y > 0 && positions[i].Y > bounds.Y + bounds.Height + origin.Y)
                            || (Speed.Y < 0 && positions[i].Y < bounds.Y - origin.Y))
                            continue;

                        removalPositions.Add(positions[i]);
                    }

                    positions = removalPositions;

                    int count = positions.Count;

                    // With no tiles left (first update or after Reset), three are laid out from
                    // Position, each one scaled size further back against the direction of travel.
                    // Example: width 100, height 50, scale 1 and Speed (200, 0) give direction (1,
                    // 0) and offset (-100, 0), so tiles sit at Position, Position - (100, 0) and
                    // Position - (200, 0).
                    if (count == 0)
                    {
                        positions.Add(Position);
                        positions.Add(Position + (new Vector2(width * scale, height * scale) * speedNormalize * -1));
                        positions.Add(Position + (new Vector2(width * scale, height * scale) * speedNormalize * -1 * 2));
                    }
                    else if (count < 3)
                    {
                        // Only one tile is appended per update, behind the last one, so the chain
                        // refills a step at a time as tiles leave.
                        positions.Add(positions[count - 1] + (new Vector2(width * scale, height * scale) * speedNormalize * -1));
                    }
                }
            }
        }

        /// <summary>
        /// The tint is white scaled by Opacity clamped to 0..1, so it only fades and never
        /// recolors. An image is drawn at its own size times scale; the color texture is stretched
        /// to Bounds.
        /// </summary>
        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (Speed != Vector2.Zero)
            {
                // Only tiles found overlapping during the last update are drawn; before the first
                // update there are none.
                foreach (Vector2 position in visiblePositions)
                {
                    if (Image != null)
                        spriteBatch.Draw(image, position, Image.Bounds, Color.White * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, scale, SpriteEffects.None, 0);
                    else if (Color != null)
                        spriteBatch.Draw(backgroundTextureFromColor, Bounds, null, Color.White * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, SpriteEffects.None, 0);
                }
            }
            else
            {
                if (Image != null)
                    spriteBatch.Draw(image, Position, Image.Bounds, Color.White * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, scale, SpriteEffects.None, 0);
                else if (Color != null)
                    spriteBatch.Draw(backgroundTextureFromColor, Bounds, null, Color.White * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Clearing the tiles makes the next update reseed three of them from the current Position.
        /// </summary>
        public void Reset()
        {
            positions.Clear();
        }
    }
}
