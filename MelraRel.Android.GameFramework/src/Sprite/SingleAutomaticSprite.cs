/*
 * Moves a sprite each frame by its Speed scaled by the elapsed seconds, and tests it for overlap
 * with other sprites. Each collision test has two modes. The rectangle mode calls Intersects on
 * the Collision values. The per-pixel mode scans the overlap of the two Bounds and compares alpha
 * in each sprite's TextureData at its current animation frame. Tests against a
 * MultipleAutomaticSprite run once per entry of its VisiblePositions and report which positions
 * were hit. A test against a UserSprite is handed to that sprite with this one as its target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MelraRel.Android.GameFramework.Sprite
{
    /// <summary>
    /// 单屏运动精灵
    /// </summary>
    [DataContract]
    public class SingleAutomaticSprite : Sprite
    {
        /// <summary>
        /// Serialized as a member of the data contract and marked obsolete, so any code that reads
        /// or writes it gets a compiler warning.
        /// </summary>
        [DataMember]
        [Obsolete(@"DataContract 标识。")]
        public uint DataContractFlag { get; set; }

        /// <summary>
        /// Chains to the other constructor with false, so the base receives false for
        /// preciseCollision.
        /// </summary>
        public SingleAutomaticSprite() : this(false)
        {
        }

        public SingleAutomaticSprite(bool preciseCollision) : base(preciseCollision)
        {
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Nothing changes while Enabled is false, not even the base update.
            if (this.Enabled)
            {
                // Moves by velocity times frame time: Speed (10, -5) over 0.5 s shifts Position by
                // (5, -2.5). The move comes before the base update, so the base sees the new
                // position.
                this.Position += this.Speed*(float) elapsedTime.TotalSeconds;
                base.Update(elapsedTime, totalTime);
            }
        }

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
            // Becomes true on the first visible position that collides and stays true; the loop
            // still visits every position so that all hits are collected.
            var result = false;
            collisionPositions = new Vector2[] {};
            var cp = new List<Vector2>();
            // With no visible positions the loop does nothing, and the method returns false with
            // an empty array.
            for (var index = 0; index < target.VisiblePositions.Count; index++)
            {
                if (precise)
                {
                    var targetRectangle = target.GetBounds(index, true);
                    // Clips both rectangles to their overlap; if they do not overlap, top >=
                    // bottom or left >= right, neither loop runs, and this position counts as no
                    // hit.
                    int top = Math.Max(Bounds.Top, targetRectangle.Top),
                        bottom = Math.Min(Bounds.Bottom, targetRectangle.Bottom),
                        left = Math.Max(Bounds.Left, targetRectangle.Left),
                        right = Math.Min(Bounds.Right, targetRectangle.Right);

                    bool isFind = false;
                    for (int y = top; y < bottom; y++)
                    {
                        // Set by the inner break; stops the row loop as soon as one overlapping
                        // pixel is found.
                        if (isFind)
                        {
                            break;
                        }
                        for (int x = left; x < right; x++)
                        {
                            try
                            {
                                // Maps a screen pixel into the sprite sheet, whose frames are the
                                // size of Bounds and laid out in a grid. With texture width 128, a
                                // 32x32 frame, CurrentFrame (1, 2), Bounds at (100, 50) and pixel
                                // (110, 60), the index is 128*2*32 + 128*10 + 32*1 + 10 = 9514,
                                // which is row 74, column 42 of the sheet.
                                Color thecolor = this.TextureData[
                                    this.Texture.Width*this.CurrentFrame.Y*this.Bounds.Height +
                                    this.Texture.Width*(y - this.Bounds.Top) + this.Bounds.Width*this.CurrentFrame.X +
                                    x - this.Bounds.Left];
                                Color targetColar = target.TextureData[
                                    target.Texture.Width*target.CurrentFrame.Y*
                                    targetRectangle.Height +
                                    target.Texture.Width*(y - targetRectangle.Top) +
                                    targetRectangle.Width*target.CurrentFrame.X + x -
                                    targetRectangle.Left];

                                // Both pixels need alpha above 25 out of 255, so nearly
                                // transparent pixels never collide.
                                if (thecolor.A > 25 && targetColar.A > 25)
                                {
                                    isFind = true;
                                    break;
                                }
                            }
                            catch
                            {
                                // Any failure in the two lookups, such as TextureData not filled
                                // or an index outside it, surfaces as this single exception.
                                throw new Exception("Call ScanTextureDataForPreciseCollision method first.");
                            }
                        }
                    }

                    if (isFind)
                    {
                        result = true;
                        // Keeps each position once, even if it appears at several indices.
                        if (!cp.Contains(target.VisiblePositions[index].Value))
                        {
                            cp.Add(target.VisiblePositions[index].Value);
                        }
                    }
                }

                else
                {
                    // Rectangle mode asks the target for its collision value at this index.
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
            // Replaces the empty array assigned at the start with the collected positions, in
            // VisiblePositions order.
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
            // Runs the same pixel test as the MultipleAutomaticSprite overload once, over the
            // target's whole Bounds and current frame, without collecting positions.
            bool result = false;
            if (precise)
            {
                var targetRectangle = target.Bounds;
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
            // Hands the test to UserSprite.DetectCollision(SingleAutomaticSprite, bool) with this
            // sprite as its target, so both classes give the same answer for this pair.
            return target.DetectCollision(this, precise);
        }

        /// <summary>
        /// 探测碰撞.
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
