using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace MelraRel.Android.GameFramework.Sprite
{
    /// <summary>
    /// Multiple automatic sprite
    /// </summary>
    [DataContract]
    public class MultipleAutomaticSprite : Sprite
    {
        /// <summary>
        /// List of positions used for drawing
        /// </summary>
        [DataMember]
        public List<MultipleAutomaticSpritePosition> Positions
        {
            get
            {
                return this.positions;
            }
            set
            {
                // A null list is ignored, so Positions is never null through this setter.
                if (value != null)
                {
                    this.positions = value;
                }
            }
        }

        /// <summary>
        /// List of visible positions in the frustrum
        /// </summary>
        public List<MultipleAutomaticSpritePosition> VisiblePositions
        {
            get
            {
                return this.visiblePositions;
            }
        }

        /// <summary>
        /// If set true, the position which is invisible will be removed automatically from the list
        /// </summary>
        public bool AutomaticallyRemoveInvisiblePosition
        {
            get
            {
                return this.automaticallyRemoveInvisiblePosition;
            }
            protected set
            {
                this.automaticallyRemoveInvisiblePosition = value;
            }
        }

        private List<MultipleAutomaticSpritePosition> positions = new List<MultipleAutomaticSpritePosition>();
        private List<MultipleAutomaticSpritePosition> visiblePositions = new List<MultipleAutomaticSpritePosition>();
        private bool automaticallyRemoveInvisiblePosition = true;

        /// <summary>
        /// MultipleAutomaticSprite constructor
        /// </summary>
        public MultipleAutomaticSprite()
            : this(false)
        {

        }

        /// <summary>
        /// MultipleAutomaticSprite constructor
        /// </summary>
        /// <param name="preciseCollision">Indicate whether the collision detection should be precise</param>
        public MultipleAutomaticSprite(bool preciseCollision)
            : base(preciseCollision)
        {

        }

        /// <summary>
        /// Virtual method for users to override and use
        /// </summary>
        /// <param name="elapsedTime">Time span elapsed since last update</param>
        /// <param name="totalTime">Total time span elapsed since the game started</param>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // The visible list is rebuilt each update; Draw and the visible-index lookups only see
            // what this pass found.
            visiblePositions.Clear();

            //Visiblity detection is performed on parent element
            Rectangle frustrum = (this.Parent as Element).Bounds;
            if (Enabled)
            {
                // Moved positions are copied into a new list, so the list is not resized while the
                // loop walks it.
                if(automaticallyRemoveInvisiblePosition)
                {
                    //Drop the positions that have moved out of the frustrum
                    List<MultipleAutomaticSpritePosition> cleared = new List<MultipleAutomaticSpritePosition>();
                    for (int index = 0; index < positions.Count; index++)
                    {
                        //Update movement
                        this.positions[index].Value += Speed * (float)elapsedTime.TotalSeconds;
                        //Check visiblity
                        if (frustrum.Intersects(
                            (this.positions[index].Value - origin * scale).ToRectangle((int)Width, (int)Height)))
                        {
                            this.visiblePositions.Add(this.positions[index]);
                        }
                        else if ((Speed.X > 0 && this.positions[index].Value.X > frustrum.X + frustrum.Width + origin.X) ||
                            (Speed.X < 0 && this.positions[index].Value.X < frustrum.X - origin.X) ||
                            (Speed.Y > 0 && this.positions[index].Value.Y > frustrum.Y + frustrum.Height + origin.Y) ||
                            (Speed.Y < 0 && this.positions[index].Value.Y < frustrum.Y - origin.Y))
                        {
                            // Skipping the Add below removes the position from the kept list.
                            continue;
                        }
                        cleared.Add(this.positions[index]);
                    }
                    this.positions = cleared;
                }
                else
                {
                    for (int index = 0; index < positions.Count; index++)
                    {
                        //Update movement
                        this.positions[index].Value += Speed * (float)elapsedTime.TotalSeconds;
                        //Check visiblity
                        if (frustrum.Intersects(
                            (this.positions[index].Value - origin * scale).ToRectangle((int)Width, (int)Height)))
                        {
                            this.visiblePositions.Add(this.positions[index]);
                        }
                    }
                }
                // Frame animation only advances while enabled; positions are then neither moved
                // nor dropped.
                base.Update(elapsedTime, totalTime);
            }
            else
            {
                for (int index = 0; index < positions.Count; index++)
                {
                    //Check visiblity
                    if (frustrum.Intersects(
                        (this.positions[index].Value - origin).ToRectangle((int)Width, (int)Height)))
                    {
                        this.visiblePositions.Add(this.positions[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Virtual method for users to override and use
        /// </summary>
        /// <param name="spriteBatch">Sprite batch object used to render to screen</param>
        /// <param name="elapsedTime">Time span elapsed since last draw</param>
        /// <param name="totalTime">Total time span elapsed since the game started</param>
        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            foreach (MultipleAutomaticSpritePosition sp in this.visiblePositions)
            {
                spriteBatch.Draw(this.Texture, sp.Value,
                    new Rectangle(FrameSize.X * CurrentFrame.X, FrameSize.Y * CurrentFrame.Y,
                        FrameSize.X, FrameSize.Y), this.TintColor * MathHelper.Clamp(this.Opacity, 0, 1),
                        rotation, origin, scale, MirrorEffect, 0);
            }
        }

        /// <summary>
        /// Add a position or multiple positions into the list
        /// </summary>
        /// <param name="position">One or more Vector2 to be added into the list of positions</param>
        public void AddPosition(params Vector2[] position)
        {
            // Ids start at 1 on an empty list and otherwise continue after the largest id present,
            // so new ids never repeat a kept one.
            long positionId = 1;
            if(positions != null && positions.Count > 0)
            {
                positionId = positions.Max(p => p.Id) + 1;
            }
            foreach(Vector2 p in position)
            {
                positions.Add(new MultipleAutomaticSpritePosition()
                {
                    Id = positionId++,
                    Value = p
                });
            }
        }

        /// <summary>
        /// Get collision rectangle at given position
        /// </summary>
        /// <param name="positionIndex">Position index in visible positions list</param>
        /// <returns>Collision rectangle on given position</returns>
        public Rectangle GetCollision(int positionIndex, bool visible)
        {
            if(visible)
            {
                // An index out of range gives Rectangle.Empty instead of throwing.
                if(positionIndex >= 0 && positionIndex < this.visiblePositions.Count)
                {
                    // Index here refers to the visible list from the last update, not the full
                    // list.
                    return (this.visiblePositions[positionIndex].Value - origin +
                        new Vector2(CollisionOffsetLeft, CollisionOffsetTop)).
                        ToRectangle(Width - CollisionOffsetLeft - CollisionOffsetRight,
                        Height - CollisionOffsetTop - CollisionOffsetBottom);
                }
                else
                {
                    return Rectangle.Empty;
                }
            }
            else
            {
                if (positionIndex >= 0 && positionIndex < this.positions.Count)
                {
                    return (this.positions[positionIndex].Value - origin +
                        new Vector2(CollisionOffsetLeft, CollisionOffsetTop)).
                        ToRectangle(width - CollisionOffsetLeft - CollisionOffsetRight,
                        height - CollisionOffsetTop - CollisionOffsetBottom);
                }
                else
                {
                    return Rectangle.Empty;
                }
            }
        }

        /// <summary>
        /// Get bounds at given position
        /// </summary>
        /// <param name="positionIndex">Position index in visible positions list</param>
        /// <returns>Bounds on given position</returns>
        public Rectangle GetBounds(int positionIndex, bool visible)
        {
            if (visible)
            {
                if (positionIndex >= 0 && positionIndex < this.visiblePositions.Count)
                {
                    return (this.visiblePositions[positionIndex].Value - origin).ToRectangle(Width, Height);
                }
                else
                {
                    return Rectangle.Empty;
                }
            }
            else
            {
                if (positionIndex >= 0 && positionIndex < this.positions.Count)
                {
                    return (this.positions[positionIndex].Value - origin).ToRectangle(Width, Height);
                }
                else
                {
                    return Rectangle.Empty;
                }
            }
        }

        /// <summary>
        /// Get bounds at given position
        /// </summary>
        /// <param name="positionIndex">Position index in positions list</param>
        /// <returns>Bounds on given position</returns>
        public Rectangle GetBounds(int positionIndex)
        {
            return GetBounds(positionIndex, false);
        }

        /// <summary>
        /// Do collision detection with a MultipleAutomaticSprite object
        /// </summary>
        /// <param name="target">The multiple automatic sprite to be checked collision with</param>
        /// <param name="selfCollisionPositions">Positions of collision on this sprite</param>
        /// <param name="targetCollisionPositions">Positions of collision on target sprite</param>
        /// <returns>If Target instersects with current sprite</returns>
        public virtual bool DetectCollision(MultipleAutomaticSprite target, out Vector2[] selfCollisionPositions,
            out Vector2[] targetCollisionPositions, bool precise)
        {
            bool collided = false;
            selfCollisionPositions = new Vector2[0];
            targetCollisionPositions = new Vector2[0];
            List<Vector2> cp = new List<Vector2>();
            List<Vector2> tp = new List<Vector2>();

            for (int selfIndex = 0; selfIndex < this.visiblePositions.Count; selfIndex++)
            {
                for (int targetIndex = 0; targetIndex < target.VisiblePositions.Count; targetIndex++)
                {
                    if (precise)
                    {
                        // Bounds are used, not the collision box, so the offsets do not affect the
                        // precise check.
                        Rectangle br = target.GetBounds(targetIndex, true);
                        Rectangle tr = this.GetBounds(selfIndex, true);

                        // The overlap of both boxes; when they do not touch, top is at least
                        // bottom and no pixels are read.
                        int top = Math.Max(tr.Top, br.Top);
                        int bottom = Math.Min(tr.Bottom, br.Bottom);
                        int left = Math.Max(tr.Left, br.Left);
                        int right = Math.Min(tr.Right, br.Right);

                        bool hitPixel = false;
                        for (int y = top; y < bottom && !hitPixel; ++y)
                        {
                            for (int x = left; x < right; ++x)
                            {
                                try
                                {
                                    // Index into the whole sheet: row offset of the current frame,
                                    // plus the row within the frame, plus the column; e.g. frame
                                    // (1,0) of 32x32 on a 64-wide sheet, pixel (3,2) gives 2*64 +
                                    // 32+3 = 163.
                                    Color cBase = TextureData[(Texture.Width * CurrentFrame.Y * tr.Height) +
                                        ((y - tr.Top) * Texture.Width) +
                                        (tr.Width * CurrentFrame.X + x - tr.Left)];
                                    Color cTop = target.TextureData[(target.Texture.Width * target.CurrentFrame.Y * br.Height) +
                                        ((y - br.Top) * target.Texture.Width) +
                                        (br.Width * target.CurrentFrame.X + x - br.Left)];
                                    // Both pixels need an alpha above 25 out of 255 for a hit, so
                                    // almost transparent edges do not count.
                                    if (cBase.A > 25 && cTop.A > 25)
                                    {
                                        hitPixel = true;
                                        break;
                                    }
                                }
                                catch
                                {
                                    // Any failure reading the pixel data, such as null
                                    // TextureData, is reported as this exception.
                                    throw new Exception("Call ScanTextureDataForPreciseCollision method first.");
                                }
                            }
                        }

                        if (hitPixel)
                        {
                            collided = true;
                            // Each position is listed once, even when it hits several on the other
                            // sprite.
                            if (!cp.Contains(this.visiblePositions[selfIndex].Value))
                            {
                                cp.Add(this.visiblePositions[selfIndex].Value);
                            }
                            if (!tp.Contains(target.VisiblePositions[targetIndex].Value))
                            {
                                tp.Add(target.VisiblePositions[targetIndex].Value);
                            }
                        }
                    }
                    else
                    {
                        if (this.GetCollision(selfIndex, true).
                            Intersects(target.GetCollision(targetIndex, true)))
                        {
                            collided = true;
                            if (!cp.Contains(this.visiblePositions[selfIndex].Value))
                            {
                                cp.Add(this.visiblePositions[selfIndex].Value);
                            }
                            if (!tp.Contains(target.VisiblePositions[targetIndex].Value))
                            {
                                tp.Add(target.VisiblePositions[targetIndex].Value);
                            }
                        }
                    }
                }

                // The outputs are refreshed after each self position, so they end holding every
                // hit found; they stay empty when this sprite has no visible positions.
                selfCollisionPositions = cp.ToArray();
                targetCollisionPositions = tp.ToArray();
            }
            return collided;
        }

        /// <summary>
        /// Do collision detection with a MultipleAutomaticSprite object
        /// </summary>
        /// <param name="target">The multiple automatic sprite to be checked collision with</param>
        /// <param name="selfCollisionPositions">Positions of collision on this sprite</param>
        /// <param name="targetCollisionPositions">Positions of collision on target sprite</param>
        /// <returns>If Target instersects with current sprite</returns>
        public virtual bool DetectCollision(MultipleAutomaticSprite target, out Vector2[] selfCollisionPositions,
            out Vector2[] targetCollisionPositions)
        {
            return DetectCollision(target, out selfCollisionPositions, out targetCollisionPositions, false);
        }

        /// <summary>
        /// Do collision detection with a SingleAutomaticSprite object
        /// </summary>
        /// <param name="target">The single automatic sprite to be checked collision with</param>
        /// <param name="selfCollisionPositions">Positions of collision on this sprite</param>
        /// <returns>If Target instersects with current sprite</returns>
        public virtual bool DetectCollision(SingleAutomaticSprite target, out Vector2[] selfCollisionPositions,
            bool precise)
        {
            // The check is handed to the target, so the result reflects that type's logic.
            return target.DetectCollision(this, out selfCollisionPositions, precise);
        }

        /// <summary>
        /// Do collision detection with a SingleAutomaticSprite object
        /// </summary>
        /// <param name="target">The single automatic sprite to be checked collision with</param>
        /// <param name="selfCollisionPositions">Positions of collision on this sprite</param>
        /// <returns>If Target instersects with current sprite</returns>
        public virtual bool DetectCollision(SingleAutomaticSprite target, out Vector2[] selfCollisionPositions)
        {
            return DetectCollision(target, out selfCollisionPositions, false);
        }

        /// <summary>
        /// Do collision detection with a UserSprite object
        /// </summary>
        /// <param name="target">The user sprite to be checked collision with</param>
        /// <param name="selfCollisionPositions">Positions of collision on this sprite</param>
        /// <returns>If Target instersects with current sprite</returns>
        public virtual bool DetectCollision(UserSprite target, out Vector2[] selfCollisionPositions,
            bool precise)
        {
            return target.DetectCollision(this, out selfCollisionPositions, precise);
        }

        /// <summary>
        /// Do collision detection with a UserSprite object
        /// </summary>
        /// <param name="target">The user sprite to be checked collision with</param>
        /// <param name="selfCollisionPositions">Positions of collision on this sprite</param>
        /// <returns>If Target instersects with current sprite</returns>
        public virtual bool DetectCollision(UserSprite target, out Vector2[] selfCollisionPositions)
        {
            return DetectCollision(target, out selfCollisionPositions, false);
        }
    }
}
