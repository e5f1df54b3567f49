/*
 * Tests a user-controlled sprite for overlap with automatic sprites and with other user sprites.
 * The rectangle mode compares Collision values with Intersects. The per-pixel mode clips both
 * Bounds to their overlap and looks for a pixel where both sprites' TextureData, read at their
 * current frames, has alpha above 25. The MultipleAutomaticSprite overloads repeat the test for
 * each entry of VisiblePositions and return the distinct positions that were hit.
 * SingleAutomaticSprite.DetectCollision with a UserSprite target calls the SingleAutomaticSprite
 * overload here, and every overload without a precise flag uses rectangle mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Color = Microsoft.Xna.Framework.Color;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace MelraRel.Android.GameFramework.Sprite
{
    /// <summary>
    /// 用户控制精灵
    /// </summary>
    /// <remarks>
    /// 继承自<see cref="Sprite"/>
    /// </remarks>
    [DataContract]
    public class UserSprite : Sprite
    {
        /// <summary>
        /// 初始化 <see cref="UserSprite"/> class.
        /// </summary>
        public UserSprite() : this(false)
        {
        }

        /// <summary>
        /// 初始化 <see cref="UserSprite"/> class.
        /// </summary>
        /// <param name="preciseCollision">精确碰撞检测</param>
        public UserSprite(bool preciseCollision) : base(preciseCollision)
        {
        }

        /// <summary>
        /// Serialized through the data contract and marked obsolete, so any code that reads or
        /// writes it gets a compiler warning.
        /// </summary>
        [Obsolete(@"DataContract 标识。")]
        [DataMember]
        public uint DataContractFlag { get; set; }

        /// <summary>
        /// 探测碰撞
        /// </summary>
        /// <param name="target">目标</param>
        /// <param name="collisionPositions">碰撞坐标</param>
        /// <param name="precise">精确探测?</param>
        /// <returns>是否碰撞</returns>
        public virtual bool DetectCollision(MultipleAutomaticSprite target, out Vector2[] collisionPositions,
                                            bool precise)
        {
            // Stays true once any visible position collides; the loop continues so that every hit
            // position is gathered.
            var result = false;
            collisionPositions = new Vector2[] {};
            var cp = new List<Vector2>();
            // An empty VisiblePositions yields false and an empty array.
            for (var index = 0; index < target.VisiblePositions.Count; index++)
            {
                if (precise)
                {
                    // Bounds of the target at this index; the scan below uses this rectangle both
                    // for clipping and as the target's frame size and origin in the index
                    // arithmetic.
                    var targetRectangle = target.GetBounds(index, true);
                    // Overlap rectangle; when the sprites do not touch, top >= bottom or left >=
                    // right and no pixel is read.
                    int top = Math.Max(Bounds.Top, targetRectangle.Top),
                        bottom = Math.Min(Bounds.Bottom, targetRectangle.Bottom),
                        left = Math.Max(Bounds.Left, targetRectangle.Left),
                        right = Math.Min(Bounds.Right, targetRectangle.Right);

                    bool isFind = false;
                    // Scans row by row from the overlap's top-left; the first matching pixel ends
                    // both loops through isFind.
                    for (int y = top; y < bottom; y++)
                    {
                        if (isFind)
                        {
                            break;
                        }
                        for (int x = left; x < right; x++)
                        {
                            try
                            {
                                // The index adds four parts: the frame-row offset (Texture.Width *
                                // CurrentFrame.Y * Bounds.Height), the row within the frame, the
                                // frame-column offset (Bounds.Width * CurrentFrame.X) and the
                                // column within the frame. With texture width 64, 16x16 frames,
                                // CurrentFrame (2, 1), Bounds at (0, 0) and pixel (3, 5), that
                                // gives 1024 + 320 + 32 + 3 = 1379, which is row 21, column 35.
                                Color thecolor = this.TextureData[
                                    this.Texture.Width*this.CurrentFrame.Y*this.Bounds.Height +
                                    this.Texture.Width*(y - this.Bounds.Top) + this.Bounds.Width*this.CurrentFrame.X +
                                    x - this.Bounds.Left];
                                // Applies the same mapping to the target, with its rectangle for
                                // this index as frame size and origin.
                                Color targetColar = target.TextureData[
                                    target.Texture.Width*target.CurrentFrame.Y*
                                    targetRectangle.Height +
                                    target.Texture.Width*(y - targetRectangle.Top) +
                                    targetRectangle.Width*target.CurrentFrame.X + x -
                                    targetRectangle.Left];

                                // The threshold of 25 out of 255 ignores faint edges, and both
                                // pixels must pass it.
                                if (thecolor.A > 25 && targetColar.A > 25)
                                {
                                    isFind = true;
                                    break;
                                }
                            }
                            catch
                            {
                                // Every exception from the two lookups ends here, so an unfilled
                                // TextureData and an index past the array end report the same
                                // message.
                                throw new Exception("Call ScanTextureDataForPreciseCollision method first.");
                            }
                        }
                    }

                    if (isFind)
                    {
                        result = true;
                        // Reports positions that repeat across indices only once; Contains makes
                        // this linear in the hits found so far.
                        if (!cp.Contains(target.VisiblePositions[index].Value))
                        {
                            cp.Add(target.VisiblePositions[index].Value);
                        }
                    }
                }

                else
                {
                    // Rectangle mode compares this sprite's Collision with the target's collision
                    // value for this index.
                    if (this.Collision.Intersects(target.GetCollision(index, true)))
                    {
                        result = true;
                        if (!cp.Contains(target.VisiblePositions[index].Value))
                        {
                            cp.Add(target.VisiblePositions[index].Value);
                        }
                    }
                }
            }
            // Overwrites the empty array assigned on entry; the order follows VisiblePositions.
            collisionPositions = cp.ToArray();
            return result;
        }

        /// <summary>
        /// 探测碰撞
        /// </summary>
        /// <param name="target">目标</param>
        /// <param name="collisionPositions">碰撞坐标</param>
        /// <returns>是否碰撞</returns>
        public virtual bool DetectCollision(MultipleAutomaticSprite target, out Vector2[] collisionPositions)
        {
            // Uses rectangle mode by default.
            return this.DetectCollision(target, out collisionPositions, false);
        }

        /// <summary>
        /// 探测碰撞
        /// </summary>
        /// <param name="target">目标精灵</param>
        /// <param name="precise">精确模式</param>
        /// <returns>
        /// 是否发生碰撞
        /// </returns>
        public virtual bool DetectCollision(SingleAutomaticSprite target, bool precise)
        {
            // Runs the pixel test once for a single target, using its whole Bounds and current
            // frame; no positions are collected.
            var result = false;
            if (precise)
            {
                // The target's Bounds serve both as the clip rectangle and as its frame size and
                // origin in the index below.
                Microsoft.Xna.Framework.Rectangle targetRectangle = target.Bounds;
                int top = Math.Max(Bounds.Top, targetRectangle.Top),
                    bottom = Math.Min(Bounds.Bottom, targetRectangle.Bottom),
                    left = Math.Max(Bounds.Left, targetRectangle.Left),
                    right = Math.Min(Bounds.Right, targetRectangle.Right);

                bool isFind = false;
                // As soon as isFind is set, the next pass of this loop exits, so at most one extra
                // row check runs after a hit.
                for (int y = top; y < bottom; y++)
                {
                    if (isFind)
                    {
                        break;
                    }
                    for (int x = left; x < right; x++)
                    {
                        try
                        {
                            Color thecolor = this.TextureData[
                                this.Texture.Width*this.CurrentFrame.Y*this.Bounds.Height +
                                this.Texture.Width*(y - this.Bounds.Top) + this.Bounds.Width*this.CurrentFrame.X + x -
                                this.Bounds.Left];
                            Color targetColar = target.TextureData[
                                target.Texture.Width*target.CurrentFrame.Y*targetRectangle.Height +
                                target.Texture.Width*(y - targetRectangle.Top) +
                                targetRectangle.Width*target.CurrentFrame.X + x - targetRectangle.Left];

                            if (thecolor.A > 25 && targetColar.A > 25)
                            {
                                isFind = true;
                                break;
                            }
                        }
                        catch
                        {
                            // Lookup failures of any kind are reported with this one message.
                            throw new Exception("Call ScanTextureDataForPreciseCollision method first.");
                        }
                    }
                }

                if (isFind)
                {
                    result = true;
                }
            }
            else
            {
                // Rectangle path, taken when precise is false.
                if (this.Collision.Intersects(target.Collision))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// 探测碰撞
        /// </summary>
        /// <param name="target">目标精灵</param>
        /// <returns>
        /// 是否发生碰撞
        /// </returns>
        public virtual bool DetectCollision(SingleAutomaticSprite target)
        {
            // Uses rectangle mode by default.
            return this.DetectCollision(target, false);
        }

        /// <summary>
        /// 探测碰撞
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="precise">if set to <c>true</c> [precise].</param>
        /// <returns>
        /// 是否碰撞
        /// </returns>
        public virtual bool DetectCollision(UserSprite target, bool precise)
        {
            // Applies the same two modes with another UserSprite as target; the pixel test treats
            // both sprites alike, each read through its own Bounds and CurrentFrame.
            var result = false;
            if (precise)
            {
                // The target's Bounds act as the clip rectangle and as its frame size in the index
                // arithmetic.
                Microsoft.Xna.Framework.Rectangle targetRectangle = target.Bounds;
                int top = Math.Max(Bounds.Top, targetRectangle.Top),
                    bottom = Math.Min(Bounds.Bottom, targetRectangle.Bottom),
                    left = Math.Max(Bounds.Left, targetRectangle.Left),
                    right = Math.Min(Bounds.Right, targetRectangle.Right);

                bool isFind = false;
                for (int y = top; y < bottom; y++)
                {
                    if (isFind)
                    {
                        break;
                    }
                    for (int x = left; x < right; x++)
                    {
                        try
                        {
                            // Reads this sprite's pixel from its current frame in the sheet,
                            // offset by the pixel's distance from Bounds' top-left.
                            Color thecolor = this.TextureData[
                                this.Texture.Width*this.CurrentFrame.Y*this.Bounds.Height +
                                this.Texture.Width*(y - this.Bounds.Top) + this.Bounds.Width*this.CurrentFrame.X + x -
                                this.Bounds.Left];
                            Color targetColar = target.TextureData[
                                target.Texture.Width*target.CurrentFrame.Y*targetRectangle.Height +
                                target.Texture.Width*(y - targetRectangle.Top) +
                                targetRectangle.Width*target.CurrentFrame.X + x - targetRectangle.Left];

                            // A hit needs alpha above 25 in both sprites at the same screen pixel.
                            if (thecolor.A > 25 && targetColar.A > 25)
                            {
                                isFind = true;
                                break;
                            }
                        }
                        catch
                        {
                            // Any out-of-range index or missing TextureData ends up as this
                            // exception.
                            throw new Exception("Call ScanTextureDataForPreciseCollision method first.");
                        }
                    }
                }

                if (isFind)
                {
                    result = true;
                }
            }
            else
            {
                // Rectangle path, taken when precise is false.
                if (this.Collision.Intersects(target.Collision))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 探测碰撞
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>
        /// 是否碰撞
        /// </returns>
        public virtual bool DetectCollision(UserSprite target)
        {
            // Uses rectangle mode by default.
            return this.DetectCollision(target, false);
        }
    }
}
