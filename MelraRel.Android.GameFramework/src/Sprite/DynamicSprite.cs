/*
 * Implements a frame-animated sprite whose source rectangles and origins come from parallel
 * per-frame arrays. Update advances the frame on a tick timer, either through the Indexer order or
 * through frame numbers in sequence, and either loops or holds on the last frame. InternalUpdate
 * and InternalDraw skip removed sprites and gate the work on Enabled and Visible. CheckInput maps
 * a touch position through the screen and layer matrices and hit-tests it against the current
 * frame's scaled bounds or ClickBounds. It then raises Moved, Pressed or Released and remembers
 * which touch id selected the sprite. currentFrame is the shared state that sets width and height
 * and picks the rectangle and origin used for drawing, collision and hit-testing.
 */
using System;
using System.Runtime.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.Interface;
using MelraRel.Android.GameFramework.XNA.Effects;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace MelraRel.Android.GameFramework.Sprite
{
    [DataContract]
    public abstract class DynamicSprite : Element, Interface.IUpdateable, IInputable, Interface.IDrawable
    {
        [DataMember]
        public bool ParentMatrixDisabled { get; set; }

        [DataMember]
        public string Key { get; set; }

        private Texture2D texture;
        public Texture2D Texture
        {
            get { return texture; }
            set
            {
                // When the current texture is null this branch always runs, so assigning null
                // again still clears TextureData and raises TextureChanged.
                if (texture == null || !texture.Equals(value))
                {
                    texture = value;

                    // Pixel data is copied only when precise collision was chosen at construction,
                    // and on every texture change, so TextureData stays in step with Texture (null
                    // with it).
                    textureData = null;
                    if (preciseCollision && texture != null)
                    {
                        textureData = new Color[texture.Width * texture.Height];
                        // The array is sized Width*Height, so it holds the whole texture and not
                        // just the current frame.
                        value.GetData<Color>(textureData);
                    }

                    if (TextureChanged != null) TextureChanged(this, EventArgs.Empty);
                }
            }
        }

        private Color[] textureData;
        public Color[] TextureData { get { return textureData; } }

        private float opacity = 1.0f;
        [DataMember]
        public float Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }

        private SpriteEffects mirrorEffect;
        [DataMember]
        public SpriteEffects MirrorEffect
        {
            get { return mirrorEffect; }
            set { mirrorEffect = value; }
        }

        private Color tintColor = Color.White;
        [DataMember]
        public Color TintColor
        {
            get { return tintColor; }
            set { tintColor = value; }
        }

        [DataMember]
        public float Speed { get; set; }

        [DataMember]
        public Vector2 Direction { get; set; }

        [DataMember]
        public int CollisionOffsetLeft { get; set; }
        [DataMember]
        public int CollisionOffsetRight { get; set; }
        [DataMember]
        public int CollisionOffsetTop { get; set; }
        [DataMember]
        public int CollisionOffsetBottom { get; set; }
        /// <summary>
        /// Write-only shorthand that gives all four collision offsets the same value.
        /// </summary>
        public int CollisionOffset
        {
            set
            {
                this.CollisionOffsetLeft = value;
                this.CollisionOffsetRight = value;
                this.CollisionOffsetTop = value;
                this.CollisionOffsetBottom = value;
            }
        }

        /// <summary>
        /// The corner is position minus origin plus the frame origin plus the left and top offsets,
        /// and the size is the current width and height less the offsets. For example, position
        /// (100,50), origin (16,16), frame origin (0,0), offsets of 2 and a 32x32 frame give the
        /// corner (86,36) and a size of 28x28.
        /// </summary>
        public Rectangle Collision
        {
            get
            {
                return new Vector2(position.X - origin.X + this.FramesOrigin[this.currentFrame].X + CollisionOffsetLeft,
                    position.Y - origin.Y + this.FramesOrigin[this.currentFrame].Y + CollisionOffsetTop).ToRectangle(
                        width - CollisionOffsetLeft - CollisionOffsetRight,
                        height - CollisionOffsetTop - CollisionOffsetBottom);
            }
        }

        private uint currentFrame;
        [DataMember]
        public uint CurrentFrame
        {
            get { return currentFrame; }
            set
            {
                // An index past the end of the frame array is still stored, but width and height
                // keep the previous frame's size.
                if (currentFrame != value)
                {
                    currentFrame = value;
                    
                    if (currentFrame < framesRectangle.Length)
                    {
                        width = framesRectangle[currentFrame].Width;
                        height = framesRectangle[currentFrame].Height;
                    }
                }
            }
        }

        /// <summary>
        /// One frame lasts 333333 ticks, about a thirtieth of a second, unless TimeSpanPerFrame is
        /// changed.
        /// </summary>
        private TimeSpan timeSpanPerFrame = TimeSpan.FromTicks(333333L);
        [DataMember]
        public TimeSpan TimeSpanPerFrame
        {
            get { return timeSpanPerFrame; }
            set { timeSpanPerFrame = value; }
        }

        private bool visible = true;
        [DataMember]
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    if (VisibleChanged != null) VisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        private bool enabled = true;
        [DataMember]
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    if (EnabledChanged != null) EnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        [DataMember]
        public Rectangle ClickBounds { get; set; }

        public bool Selected { get; private set; }
        [DataMember]
        public bool MovedDetectionDisabled { get; set; }

        private bool isFrameLoop = true;
        [DataMember]
        public bool IsFrameLoop
        {
            get { return isFrameLoop; }
            set { isFrameLoop = value; }
        }

        private Rectangle[] framesRectangle;
        [DataMember]
        public Rectangle[] FramesRectangle
        {
            get { return framesRectangle; }
            set 
            { 
                framesRectangle = value;
                // Replacing the frames does not change currentFrame; it only refreshes width and
                // height when currentFrame is within the new array.
                if (framesRectangle != null && currentFrame < framesRectangle.Length)
                {
                    width = framesRectangle[currentFrame].Width;
                    height = framesRectangle[currentFrame].Height;
                }
            }
        }

        private Vector2[] framesOrigin;
        [DataMember]
        public Vector2[] FramesOrigin
        {
            get { return framesOrigin; }
            set { framesOrigin = value; }
        }

        private uint[] indexer;
        [DataMember]
        public uint[] Indexer
        {
            get { return indexer; }
            set 
            { 
                // Restarting the cursor makes a new sequence begin at its first entry.
                indexer = value;
                cursor = 0;
            }
        }

        private uint cursor;
        /// <summary>
        /// The next playback position. It is an index into Indexer when one is set, otherwise a
        /// frame number.
        /// </summary>
        [DataMember]
        public uint Cursor
        {
            get { return cursor; }
            set { cursor = value; }
        }

        /// <summary>
        /// Fixed at construction, and read only by the Texture setter to decide whether pixel data
        /// is copied.
        /// </summary>
        private bool preciseCollision;

        /// <summary>
        /// Ticks accumulated since the last frame change.
        /// </summary>
        private long timeSinceLastFrame;

        public event EventHandler<EventArgs> TextureChanged;
        public event EventHandler<EventArgs> EnabledChanged;
        public event EventHandler<EventArgs> VisibleChanged;

        public event EventHandler<TouchEventArgs> Moved;
        public event EventHandler<TouchEventArgs> Pressed;
        public event EventHandler<TouchEventArgs> Released;

        /// <summary>
        /// -1 means no touch currently holds the sprite.
        /// </summary>
        private int touchLocationId = -1;

        public DynamicSprite() : this(false) { }

        public DynamicSprite(bool preciseCollision)
        {
            this.preciseCollision = preciseCollision;
        }

        /// <summary>
        /// Removed sprites are skipped entirely, and a disabled sprite does not call Update, so its
        /// animation freezes.
        /// </summary>
        public void InternalUpdate(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (beRemoved) return;
            if (enabled) this.Update(elapsedTime, totalTime);
        }

        public virtual void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // FramesRectangle must be set before the first update, because its Length is read
            // here.
            if (framesRectangle.Length > 0)
            {
                this.timeSinceLastFrame += elapsedTime.Ticks;
                if (this.timeSinceLastFrame >= this.TimeSpanPerFrame.Ticks)
                {
                    // Subtracting instead of zeroing keeps the remainder, and at most one frame is
                    // advanced per call. With 333333 ticks per frame, 500000 elapsed advances once
                    // and leaves 166667; a further 200000 reaches 366667, advances again and
                    // leaves 33334.
                    this.timeSinceLastFrame -= this.TimeSpanPerFrame.Ticks;

                    if (isFrameLoop)
                    {
                        if (this.Indexer != null && this.Indexer.Length > 0)
                        {
                            // Looping wraps the cursor, so an Indexer of {2,0,1} shows 2,0,1,2,0,…
                            if (cursor >= indexer.Length) cursor = 0;
                            this.CurrentFrame = indexer[cursor];
                            cursor++;
                        }
                        else
                        {
                            if (cursor >= framesRectangle.Length) cursor = 0;
                            this.CurrentFrame = cursor;
                            cursor++;
                        }
                    }
                    else
                    {
                        if (this.Indexer != null && this.Indexer.Length > 0)
                        {
                            // Without looping, the cursor is clamped back to the last entry on
                            // each tick. Three frames therefore show 0,1,2,2,2,… and the last
                            // frame repeats indefinitely.
                            if (cursor >= indexer.Length) cursor = (uint)(indexer.Length - 1);
                            this.CurrentFrame = indexer[cursor];
                            cursor++;
                        }
                        else
                        {
                            if (cursor >= framesRectangle.Length) cursor = (uint)(framesRectangle.Length - 1);
                            this.CurrentFrame = cursor;
                            cursor++;
                        }
                    }
                }
            }
        }

        public void InternalDraw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (beRemoved) return;
            if (Visible) this.Draw(spriteBatch, elapsedTime, totalTime);
        }
        
        public virtual void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Opacity is clamped before it scales the tint, so 1.5 draws fully opaque and -0.2
            // draws fully transparent. FramesOrigin needs an entry for every drawn frame.
            if (framesRectangle.Length > 0)
            {
                spriteBatch.Draw(this.Texture, position, framesRectangle[currentFrame], tintColor * MathHelper.Clamp(opacity, 0.0f, 1.0f),
                    rotation, framesOrigin[currentFrame], scale, mirrorEffect, 0.0f);
            }
        }

        /// <summary>
        /// Only the touch tracking is cleared and Selected is left unchanged. After this, the
        /// drag-off release below no longer matches any touch id other than -1.
        /// </summary>
        public void ReleaseTouchLocationId()
        {
            this.touchLocationId = -1;
        }

        public bool CheckInput(Vector2 position, InputType type, int touchLocationId, out bool cancel)
        {
            // Removed sprites, and move events when MovedDetectionDisabled is set, report no hit
            // and no cancel.
            if (beRemoved || (MovedDetectionDisabled && type == InputType.Moved))
            {
                cancel = false;
                return false;
            }

            // The input point is brought into the sprite's coordinate space. With a layer, the
            // inverse layer transform is applied, first passing the point through the screen
            // matrix unless the layer itself ignores its parent. Without a layer, the inverse
            // screen transform is applied.
            if (!ParentMatrixDisabled)
            {
                if (Layer != null)
                {
                    if (Layer.ParentMatrixDisabled)
                    {
                        position = Vector2.Transform(position, Matrix.Invert(this.Layer.TransformMatrix));
                    }
                    else
                    {
                        position = Vector2.Transform(Vector2.Transform(position, this.Screen.TransformMatrix), Matrix.Invert(this.Layer.TransformMatrix));
                    }
                }
                else if (Screen != null)
                {
                    position = Vector2.Transform(position, Matrix.Invert(this.Screen.TransformMatrix));
                }
            }
            else
            {
                // With ParentMatrixDisabled set, only the screen matrix is applied, and only when
                // the sprite's layer follows its parent.
                if (Layer != null && !Layer.ParentMatrixDisabled)
                {
                    position = Vector2.Transform(position, this.Screen.TransformMatrix);
                }
            }

            bool check = false;
            TouchEventArgs args = new TouchEventArgs(position);
            // The hit box is the current frame scaled about its origin. For example, position
            // (100,100), frame origin (16,16), scale 2 and a 32x32 frame give the corner (68,68)
            // and a size of 64x64.
            Rectangle bounds = (this.position - this.framesOrigin[currentFrame] * this.scale).ToRectangle(
                Convert.ToInt32(framesRectangle[currentFrame].Width * this.scale),
                Convert.ToInt32(framesRectangle[currentFrame].Height * this.scale));

            // A non-empty ClickBounds replaces the computed box as-is, without being scaled or
            // moved with the sprite.
            if (ClickBounds != Rectangle.Empty) bounds = ClickBounds;
            
            if (bounds.Contains(position.ToPoint()))
            {
                // A hit on a disabled or hidden sprite returns false and raises nothing.
                if (enabled && visible)
                {
                    check = true;
                    switch (type)
                    {
                        case InputType.Moved:
                            if (Moved != null) Moved(this, args);
                            break;
                        case InputType.Pressed:
                            // The touch id is stored so that the same touch leaving the bounds
                            // later can be matched and released.
                            this.touchLocationId = touchLocationId;
                            Selected = true;
                            if (Pressed != null) Pressed(this, args);
                            break;
                        case InputType.Released:
                            this.touchLocationId = -1;
                            Selected = false;
                            if (Released != null) Released(this, args);
                            break;
                    }
                }
            }
            else
            {
                // Dragging off: any input type from the touch that pressed the sprite, arriving
                // outside the bounds, deselects the sprite and raises Released.
                if (enabled && visible && Selected && this.touchLocationId == touchLocationId)
                {
                    this.touchLocationId = -1;
                    Selected = false;
                    if (Released != null) Released(this, args);
                }
            }

            // cancel carries the args' Cancel value after any handler ran. The return value says
            // only whether the point hit an enabled, visible sprite.
            cancel = args.Cancel;
            return check;
        }

        /// <summary>
        /// Context must be an AEGame. Each effect is registered with the effects manager together
        /// with this sprite.
        /// </summary>
        public void ApplyEffects(params AEBaseEffect[] effects)
        {
            foreach (var x in effects)
            {
                (this.Context as AEGame).EffectsManager.AddEffect(x, this);
            }
        }

        public void RemoveEffects(params AEBaseEffect[] effects)
        {
            foreach (var x in effects)
            {
                // Effects whose Target is a different object are ignored, so this method can only
                // detach effects bound to this sprite.
                if (x.Target == this) (this.Context as AEGame).EffectsManager.RemoveEffect(x);
            }
        }

        public AEBaseEffect[] GetEffects()
        {
            // Lookup is delegated to the game's effects manager, keyed by this sprite.
            return (this.Context as AEGame).EffectsManager.GetEffects(this);
        }
    }
}
