using System;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework.Interface;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.XNA.Effects;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace MelraRel.Android.GameFramework.Sprite
{
    /// <summary>
    /// Sprite abstract base class
    /// </summary>
    [DataContract]
    public abstract class Sprite : Element, Interface.IUpdateable, Interface.IInputable, Interface.IDrawable
    {
        /// <summary>
        /// If set true, the sprite will not check this sprite's parent's
        /// matrix even if it belongs to another layer.
        /// </summary>
        [DataMember]
        public bool ParentMatrixDisabled { get; set; }
        /// <summary>
        /// Sprite must have a key. It follows the key-value structure in serialization.
        /// </summary>
        [DataMember]
        public string Key { get; set; }
        /// <summary>
        /// Id of the touch that pressed this sprite, or -1 when no touch holds it; a release
        /// outside the bounds is only honoured for the same id.
        /// </summary>
        private int touchLocationId = -1;
        private Point[] indexer;
        /// <summary>
        /// Starts at -1 so the first step through an Indexer lands on entry 0.
        /// </summary>
        private int currentIndex = -1;
        private bool enabled = true;
        private bool visible = true;
        /// <summary>
        /// X starts at -1 so the first frame step without an Indexer lands on column 0.
        /// </summary>
        private Point currentFrame = new Point(-1, 0);
        private float opacity = 1;
        private Color tintColor = Color.White;
        private bool isFrameLoop = true;
        /// <summary>
        /// One frame lasts a thirtieth of a second, 333333 ticks, unless TimeSpanPerFrame is
        /// changed.
        /// </summary>
        private TimeSpan timeSpanPerFrame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 30);
        private bool preciseCollision;
        private long timeSinceLastFrame;
        private Texture2D texture;
        private Color[] textureData;
        private Point frameSize;
        private SpriteEffects mirrorEffect;

        /// <summary>
        /// Event of Texture property changed
        /// </summary>
        public event EventHandler<EventArgs> TextureChanged;

        /// <summary>
        /// Event of Enabled property changed
        /// </summary>
        public event EventHandler<EventArgs> EnabledChanged;

        /// <summary>
        /// Event of Visible property changed
        /// </summary>
        public event EventHandler<EventArgs> VisibleChanged;

        /// <summary>
        /// Event of Moved
        /// </summary>
        public event EventHandler<TouchEventArgs> Moved;

        /// <summary>
        /// Event of Pressed
        /// </summary>
        public event EventHandler<TouchEventArgs> Pressed;

        /// <summary>
        /// Event of Released
        /// </summary>
        public event EventHandler<TouchEventArgs> Released;

        /// <summary>
        /// Texture to draw when Draw method of Sprite is called
        /// </summary>
        public Texture2D Texture
        {
            get
            {
                return texture;
            }
            set
            {
                // The first assignment always takes this branch, even when the value is null, so
                // TextureChanged fires then too.
                if (texture == null || !texture.Equals(value))
                {
                    texture = value;
                    // Pixel data is only read when precise collision was asked for at
                    // construction; otherwise, or with no texture, TextureData stays null.
                    this.textureData = null;
                    if (preciseCollision && texture != null)
                    {
                        // The buffer holds the whole sheet, e.g. a 256x128 sheet gives 32768
                        // colors, not a single frame.
                        this.textureData = new Color[texture.Width * texture.Height];
                        value.GetData(this.textureData);
                    }
                    if (TextureChanged != null)
                    {
                        TextureChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Texture data of Texture property
        /// </summary>
        public Color[] TextureData
        {
            get
            {
                return textureData;
            }
        }

        /// <summary>
        /// Opacity of the sprite
        /// </summary>
        [DataMember]
        public float Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
            }
        }

        /// <summary>
        /// Set horizontal and/or vertical mirror effects of the texture to be drawn
        /// </summary>
        [DataMember]
        public SpriteEffects MirrorEffect
        {
            get
            {
                return this.mirrorEffect;
            }
            set
            {
                this.mirrorEffect = value;
            }
        }

        /// <summary>
        /// Tint color of the texture
        /// </summary>
        [DataMember]
        public Color TintColor
        {
            get
            {
                return tintColor;
            }
            set
            {
                tintColor = value;
            }
        }

        /// <summary>
        /// Sprite's Vector2 speed
        /// </summary>
        [DataMember]
        public Vector2 Speed { get; set; }

        /// <summary>
        /// The left side of Bounds is offset
        /// </summary>
        [DataMember]
        public int CollisionOffsetLeft { get; set; }

        /// <summary>
        /// The right side of Bounds is offset
        /// </summary>
        [DataMember]
        public int CollisionOffsetRight { get; set; }

        /// <summary>
        /// The top side of Bounds is offset
        /// </summary>
        [DataMember]
        public int CollisionOffsetTop { get; set; }

        /// <summary>
        /// The bottom side of Bounds is offset
        /// </summary>
        [DataMember]
        public int CollisionOffsetBottom { get; set; }

        /// <summary>
        /// All four directions of Bounds are offset
        /// </summary>
        public int CollisionOffset
        {
            set
            {
                CollisionOffsetLeft = value;
                CollisionOffsetRight = value;
                CollisionOffsetTop = value;
                CollisionOffsetBottom = value;
            }
        }

        /// <summary>
        /// Rectangle used for collision detection
        /// </summary>
        public Rectangle Collision
        {
            get
            {
                // Offsets shrink the box inward; with width 64 and left and right offsets of 8,
                // the box starts 8 pixels in and is 48 wide.
                return (Position - origin + new Vector2(CollisionOffsetLeft, CollisionOffsetTop)).ToRectangle(width - CollisionOffsetLeft - CollisionOffsetRight, height - CollisionOffsetTop - CollisionOffsetBottom);
            }
        }

        /// <summary>
        /// Texture source rectangle's size of each frame
        /// </summary>
        [DataMember]
        public Point FrameSize
        {
            get
            {
                return frameSize;
            }
            set
            {
                frameSize = value;
                // Width and height follow the frame size, so Bounds and Collision cover one frame,
                // not the whole sheet.
                width = value.X;
                height = value.Y;
            }
        }

        /// <summary>
        /// Current frame's Point of this sprite
        /// </summary>
        [DataMember]
        public Point CurrentFrame
        {
            get
            {
                return currentFrame;
            }
            set
            {
                currentFrame = value;
            }
        }

        /// <summary>
        /// Point indicates how many frames in total in the texture sheet's width and height
        /// </summary>
        [DataMember]
        public Point SheetSize { get; set; }

        /// <summary>
        /// The time span one frame of this sprite will last
        /// </summary>
        [DataMember]
        public TimeSpan TimeSpanPerFrame
        {
            get
            {
                return timeSpanPerFrame;
            }
            set
            {
                timeSpanPerFrame = value;
            }
        }
        /// <summary>
        /// Sprite's visibility
        /// </summary>
        [DataMember]
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                if (this.visible != value)
                {
                    this.visible = value;
                    if (this.VisibleChanged != null)
                    {
                        this.VisibleChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Sprite's enable status
        /// </summary>
        [DataMember]
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                if (this.enabled != value)
                {
                    this.enabled = value;
                    if (this.EnabledChanged != null)
                    {
                        this.EnabledChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Set mouse click bounds
        /// </summary>
        [DataMember]
        public Rectangle ClickBounds { get; set; }

        /// <summary>
        /// Indicate whether the mouse is sticky on this sprite
        /// </summary>
        public bool Selected { get; private set; }

        /// <summary>
        /// Set true if you want the form to use frame indicies as loop
        /// </summary>
        [DataMember]
        public bool IsFrameLoop
        {
            get
            {
                return isFrameLoop;
            }
            set
            {
                isFrameLoop = value;
            }
        }

        /// <summary>
        /// Set Indexer array to control the frames'
        /// order to play when the texture sheet is played
        /// </summary>
        [DataMember]
        public Point[] Indexer
        {
            get
            {
                return indexer;
            }
            set
            {
                indexer = value;
                // Restarts playback so the next frame step shows the first entry of the new array.
                currentIndex = -1;
            }
        }

        /// <summary>
        /// Moved input detection disabled flag
        /// </summary>
        [DataMember]
        public bool MovedDetectionDisabled { get; set; }

        /// <summary>
        /// Sprite constructor
        /// </summary>
        public Sprite()
            : this(false)
        {

        }

        /// <summary>
        /// Sprite constructor
        /// </summary>
        /// <param name="preciseCollision">Indicate whether the collision detection should be precise</param>
        public Sprite(bool preciseCollision)
        {
            this.preciseCollision = preciseCollision;
        }

        /// <summary>
        /// DO NOT CALL THIS METHOD
        /// </summary>
        /// <param name="elapsedTime"></param>
        /// <param name="totalTime"></param>
        public void InternalUpdate(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // A sprite marked for removal gets no update, even when enabled.
            if (beRemoved) return;
            if (enabled)
            {
                Update(elapsedTime, totalTime);
            }
        }

        /// <summary>
        /// Virtual method for users to override and use
        /// </summary>
        /// <param name="elapsedTime">Time span elapsed since last update</param>
        /// <param name="totalTime">Total time span elapsed since the game started</param>
        public virtual void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            //Micro-frame update
            timeSinceLastFrame += elapsedTime.Ticks;
            // Only one frame step is taken per update, so leftover ticks carry over instead of
            // skipping frames.
            if(timeSinceLastFrame >= TimeSpanPerFrame.Ticks)
            {
                // Subtracting keeps the remainder; with 333333 ticks per frame and 400000 elapsed,
                // 66667 carry to the next update.
                timeSinceLastFrame -= TimeSpanPerFrame.Ticks;
                if(isFrameLoop)
                {
                    if(Indexer != null && Indexer.Length > 0)
                    {
                        currentIndex++;
                        //If reaching the end of the frame array
                        if(currentIndex == indexer.Length)
                        {
                            currentIndex = 0;
                        }
                        currentFrame = indexer[currentIndex];
                    }
                    else
                    {
                        // Without an Indexer the sheet is read row by row, left to right.
                        currentFrame.X++;
                        //if reaching the end of the line,
                        //go to next line
                        if(currentFrame.X == SheetSize.X)
                        {
                            currentFrame.X = 0;
                            currentFrame.Y++;
                            //if reaching the end of the texture sheet,
                            //restart on (0,0)
                            if(currentFrame.Y == SheetSize.Y)
                            {
                                currentFrame.Y = 0;
                            }
                        }
                    }
                }
                else
                {
                    if (Indexer != null && Indexer.Length > 0)
                    {
                        currentIndex++;
                        //If reaching the end of the frame array
                        if (currentIndex == indexer.Length)
                        {
                            // Without looping the last Indexer entry is held once it is reached.
                            currentIndex = indexer.Length - 1;
                        }
                        currentFrame = indexer[currentIndex];
                    }
                    else
                    {
                        currentFrame.X++;
                        //if reaching the end of the line,
                        //go to next line
                        if (currentFrame.X == SheetSize.X)
                        {
                            // On every row but the last the next row starts at column 0; on the
                            // last row X is pulled back to the final column.
                            if (currentFrame.Y != SheetSize.Y - 1)
                            {
                                currentFrame.X = 0;
                            }
                            else
                            {
                                currentFrame.X = SheetSize.X - 1;
                            }
                            currentFrame.Y++;
                            //if reaching the end of the texture sheet,
                            //stay on the last frame
                            if (currentFrame.Y == SheetSize.Y)
                            {
                                // Y is clamped back, so a non-looping sheet stays on its
                                // bottom-right frame.
                                currentFrame.Y = SheetSize.Y - 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// DO NOT CALL THIS METHOD
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="elapsedTime"></param>
        /// <param name="totalTime"></param>
        public void InternalDraw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // A sprite marked for removal is never drawn, even when visible.
            if (beRemoved) return;
            if (Visible)
            {
                Draw(spriteBatch, elapsedTime, totalTime);
            }
        }

        /// <summary>
        /// Virtual method for users to override and use
        /// </summary>
        /// <param name="spriteBatch">Sprite batch object used to render to screen</param>
        /// <param name="elapsedTime">Time span elapsed since last draw</param>
        /// <param name="totalTime">Total time span elapsed since the game started</param>
        public virtual void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // The source rectangle picks the current frame from the sheet; frame (2,1) of 32x32
            // frames starts at (64,32).
            spriteBatch.Draw(this.Texture, this.PositionForIOS,
                new Rectangle(FrameSize.X * CurrentFrame.X, FrameSize.Y * CurrentFrame.Y,
                            FrameSize.X, FrameSize.Y), tintColor * MathHelper.Clamp(opacity, 0, 1), rotation, origin, scale, mirrorEffect, 0);
        }

        /// <summary>
        /// Release the touch location id binded to this object
        /// </summary>
        public void ReleaseTouchLocationId()
        {
            this.touchLocationId = -1;
        }

        /// <summary>
        /// DO NOT CALL THIS METHOD
        /// </summary>
        /// <param name="position"></param>
        /// <param name="type"></param>
        /// <param name="touchLocationId"></param>
        /// <param name="cancel"></param>
        /// <returns></returns>
        public virtual bool CheckInput(Vector2 position, InputType type, int touchLocationId, out bool cancel)
        {
            // A removed sprite, or a Moved input while move detection is off, is neither reported
            // as hit nor cancelled.
            if(beRemoved || (MovedDetectionDisabled && type == InputType.Moved))
            {
                cancel = false;
                return false;
            }

            // Screen coordinates are brought into the sprite's own space by undoing the layer or
            // screen transform before hit testing.
            if (!ParentMatrixDisabled)
            {
                if (Layer != null)
                {
                    if(this.Layer.ParentMatrixDisabled)
                    {
                        // When the layer ignores its parent, only the layer's own matrix is
                        // undone.
                        position = Vector2.Transform(position, Matrix.Invert(this.Layer.TransformMatrix));
                    }
                    else
                    {
                        position = Vector2.Transform(Vector2.Transform(position, Screen.TransformMatrix), Matrix.Invert(this.Layer.TransformMatrix));
                    }
                }
                else if (Screen != null)
                {
                    position = Vector2.Transform(position, Matrix.Invert(Screen.TransformMatrix));
                }
            }
            else if (Layer != null && !Layer.ParentMatrixDisabled)
            {
                // With the sprite's own parent check off, only the screen matrix is applied, and
                // only when its layer does not ignore its parent.
                position = Vector2.Transform(position, Screen.TransformMatrix);
            }

            TouchEventArgs args = new TouchEventArgs(position);
            bool detection = false;
            //If mouse goes out of the bounds, remove this sprite
            //for forcedly release from being mouse sticky.
            Rectangle detect = this.Bounds;
            // A non-empty ClickBounds replaces Bounds as the hit area.
            if(ClickBounds != Rectangle.Empty)
            {
                detect = this.ClickBounds;
            }
            // Leaving the hit area with the same touch that pressed the sprite counts as a
            // release, so it does not stay selected.
            if (!detect.Contains(position.ToPoint()))
            {
                if (enabled && visible && Selected && this.touchLocationId == touchLocationId)
                {
                    this.touchLocationId = -1;
                    Selected = false;
                    if (Released != null)
                    {
                        Released(this, args);
                    }
                }
            }
            //Other wise deal with the mouse event normally
            else if (enabled && visible)
            {
                // Any input inside the hit area on an enabled, visible sprite is reported as
                // detected, even when no handler is attached.
                detection = true;
                switch (type)
                {
                    case InputType.Moved:
                        if (Moved != null)
                        {
                            Moved(this, args);
                        }
                        break;
                    case InputType.Pressed:
                        this.touchLocationId = touchLocationId;
                        Selected = true;
                        if (Pressed != null)
                        {
                            Pressed(this, args);
                        }
                        break;
                    case InputType.Released:
                        this.touchLocationId = -1;
                        Selected = false;
                        if (Released != null)
                        {
                            Released(this, args);
                        }
                        break;
                }
            }
            // Handlers can set Cancel on the args; the value is passed back to the caller.
            cancel = args.Cancel;

            return detection;
        }

        /// <summary>
        /// Apply one ore more animation effects to this sprite
        /// </summary>
        /// <param name="effects">Effect instances to apply</param>
        public void ApplyEffects(params AEBaseEffect[] effects)
        {
            foreach(AEBaseEffect effect in effects)
            {
                (Context as AEGame).EffectsManager.AddEffect(effect, this);
            }
        }

        /// <summary>
        /// Remove animation effect
        /// </summary>
        /// <param name="effects">Effect instances to remove</param>
        public void RemoveEffects(params AEBaseEffect[] effects)
        {
            foreach(AEBaseEffect effect in effects)
            {
                // Effects aimed at another target are skipped, so this sprite cannot remove them.
                if(effect.Target == this)
                {
                    (Context as AEGame).EffectsManager.RemoveEffect(effect);
                }
            }
        }

        /// <summary>
        /// Remove all effects
        /// </summary>
        public void RemoveAllEffects()
        {
            // The effects are read into an array first, so removing them does not change the set
            // being walked.
            AEBaseEffect[] effects = GetEffects();
            foreach(AEBaseEffect effect in effects)
            {
                (Context as AEGame).EffectsManager.RemoveEffect(effect);
            }
        }

        /// <summary>
        /// Get all functioning animation effects
        /// </summary>
        /// <returns></returns>
        public AEBaseEffect[] GetEffects()
        {
            return (Context as AEGame).EffectsManager.GetEffects(this);
        }
    }
}
