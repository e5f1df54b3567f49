/*
 * Implements an abstract XNA screen that owns named child elements, keeps them in ZIndex-sorted
 * lists for updating, drawing and touch dispatch, and drives navigation between screens through
 * ScreenManager. Children enter through AddChild, which names, initializes and inserts them into
 * each matching list; ZIndexChanged re-sorts them, and RemoveChild reverses the steps. Each frame,
 * InternalUpdate, HandleInput and InternalDraw first check the navigation flags (navigatingTo,
 * navigatingFrom, exiting), so a screen in transition neither updates its children nor takes
 * input. Navigate and Popup mark the source and target screens, and transition effects run through
 * the game's EffectsManager, whose Completed callbacks clear those flags, raise Navigated or
 * remove the screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MelraRel.Android.GameFramework.Interface;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using MelraRel.Android.GameFramework.XNA.Effects;
using Microsoft.Xna.Framework.Graphics;
using Android.Content;
using MelraRel.Android.GameFramework.XNA.Graphics;
using IDrawable = MelraRel.Android.GameFramework.Interface.IDrawable;
using IUpdateable = MelraRel.Android.GameFramework.Interface.IUpdateable;

namespace MelraRel.Android.GameFramework.UI
{
    /// <summary>
    /// Represents the base class for game(XNA) screens. Contains any elements(interfaces and layers) as content.
    /// </summary>
    public abstract class GameScreen : Element, IInputable, IDrawable
    {
        #region Fields
        /// <summary>
        /// Acts as a sentinel: while it equals AEGame.DefaultMatrix, TransformMatrix composes the
        /// matrix from origin, scale, rotation and position instead of returning this field.
        /// </summary>
        private Matrix transformMatrix = AEGame.DefaultMatrix;
        private List<Layer> layers = new List<Layer>();
        /// <summary>
        /// Every child keyed by its Name; this is the owning collection, and the three lists below
        /// are views of the same children sorted by ascending ZIndex.
        /// </summary>
        private Dictionary<string, Element> children = new Dictionary<string, Element>();
        private List<IUpdateable> updateableChildren = new List<IUpdateable>();
        private List<IDrawable> drawableChildren = new List<IDrawable>();
        private List<List<IDrawable>> segmentDrawableChildren = new List<List<IDrawable>>();
        private List<IInputable> inputableChildren = new List<IInputable>();
        private bool enabled = true;
        private bool visible = true;

        /// <summary>
        /// Id of the touch that last pressed this screen; -1 means no touch is held, and Released
        /// or ReleaseTouchLocationId reset it to -1.
        /// </summary>
        private int touchLocationId = -1;
        private ScreenState screenState = ScreenState.Hidden;


        private Dictionary<string, object> parameters;
        private List<BackEntity> backEntities;
        private bool isPopup;
        private Microsoft.Xna.Framework.Input.Touch.GestureType enabledGestures;
        private float opacity = 1f;
        /// <summary>
        /// Increases on every AddChild, named or not, and supplies the numeric suffix of generated
        /// child names.
        /// </summary>
        private long childrenCounter;

        /// <summary>
        /// Set on each source screen by Navigate; once this target reports IsLoaded, InternalUpdate
        /// starts the source's exit.
        /// </summary>
        internal GameScreen nextScreen;
        internal bool navigatingTo;
        internal bool navigatingFrom;
        private bool exiting;

        internal AEBaseEffect transitionEffect;
        private bool transitionEffectApplied;

        /// <summary>
        /// Nullable ad settings, copied from a BackEntity when GoBack rebuilds a screen.
        /// </summary>
        internal bool? adVisible;
        internal int? adWidth;
        internal int? adHeight;
        internal int? adZIndex;
        internal Vector2? adPosition;
        #endregion

        #region Events
        /// <summary>
        /// Pressed, Moved and Released carry the touch position mapped into screen-local space
        /// through the inverse of TransformMatrix.
        /// </summary>
        public event EventHandler<TouchEventArgs> Moved;
        public event EventHandler<TouchEventArgs> Pressed;
        public event EventHandler<TouchEventArgs> Released;
        public event EventHandler<EventArgs> VisibleChanged;
        public event EventHandler<EventArgs> EnabledChanged;

        public event EventHandler<EventArgs> Navigated;
        public event EventHandler<CancelEventArgs> BackKeyPressed;
        public event EventHandler<ScreenStateChangedEventArgs> StateChanged;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        #endregion

        public DisplayOrientation Orientation { get; set; }

        public Dictionary<string, object> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        public List<BackEntity> BackEntities
        {
            get { return backEntities; }
            internal set { backEntities = value; }
        }

        public GraphicsDevice GraphicsDevice { get { return ScreenManager.Current.GraphicsDevice; } }

        public bool ReverseBubbling
        {
            get;
            set;
        }

        [Obsolete("Dont use this property in screen.", true)]
        public bool ParentMatrixDisabled
        {
            get;
            set;
        }

        /// <summary>
        /// An explicitly set matrix wins; otherwise the result maps a point by moving origin to
        /// zero, scaling, rotating about Z, moving to position, then applying AEGame.ScreenMatrix
        /// (XNA row vectors apply left to right). Example: origin (10,0), scale 2, rotation 0,
        /// position (100,0) sends (10,0) to (0,0), still (0,0), then (100,0) before the screen
        /// matrix.
        /// </summary>
        public Matrix TransformMatrix
        {
            get
            {
                if (transformMatrix != AEGame.DefaultMatrix)
                    return transformMatrix;

                return Matrix.CreateTranslation(-origin.X, -origin.Y, 0) *
                Matrix.CreateScale(scale) *
                Matrix.CreateRotationZ(rotation) *
                Matrix.CreateTranslation(position.X, position.Y, 0) * AEGame.ScreenMatrix;
            }
            set { transformMatrix = value; }
        }

        public bool IsPopup
        {
            get { return isPopup; }
            internal set { isPopup = value; }
        }

        public ScreenState ScreenState
        {
            get { return screenState; }
            internal set
            {
                // The event args are built from the old and new state before the field changes, so
                // handlers see the transition while the property already reports the new value.
                if (screenState != value)
                {
                    if (StateChanged != null)
                    {
                        ScreenStateChangedEventArgs e = new ScreenStateChangedEventArgs(screenState, value);
                        screenState = value;
                        StateChanged(this, e);
                    }
                    else
                        screenState = value;
                }
            }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    if (EnabledChanged != null)
                        EnabledChanged(this, EventArgs.Empty);
                }
            }
        }
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    if (VisibleChanged != null)
                        VisibleChanged(this, EventArgs.Empty);
                }
            }
        }
        public float Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }
        public int ZIndex
        {
            get { return base.ZIndex; }
            set
            {
            }
        }

        /// <summary>
        /// True only in ScreenState.Active; the navigation flags are tracked separately and do not
        /// affect it.
        /// </summary>
        public bool IsActive { get { return screenState == ScreenState.Active; } }

        /// <summary>
        /// Gets or sets a <see cref="Microsoft.Xna.Framework.Input.Touch.GestureType"/> that specifies enabled gestures.
        /// </summary>
        public GestureType EnabledGestures
        {
            get { return enabledGestures; }
            protected set { enabledGestures = value; }
        }

        /// <summary>
        /// Enables or disables accelorometer data on this screen.
        /// </summary>
        public bool AccelerometerEnabled
        {
            get;
            protected set;
        }

        public bool Selected
        {
            get;
            private set;
        }

        public Element[] Children
        {
            // Returns a copy, so callers may add or remove children while looping over the result.
            get { return children.Values.ToArray(); }
        }

        public bool NavigatingTo
        {
            get { return navigatingTo; }
            internal set { navigatingTo = value; }
        }

        public bool NavigatingFrom
        {
            get { return navigatingFrom; }
            internal set { navigatingFrom = value; }
        }

        public bool Exiting
        {
            get { return exiting; }
        }

        public Layer[] Layers
        {
            get { return layers.ToArray(); }
        }

        /// <summary>
        /// drawableChildren is sorted by ascending ZIndex, so scanning from the end returns the
        /// Layer with the highest ZIndex, or null when the screen has no layer.
        /// </summary>
        public Layer FocusLayer
        {
            get
            {
                IDrawable[] drawables = drawableChildren.ToArray();
                for (int i = drawables.Length - 1; i >= 0; i--)
                {
                    if (drawables[i] is Layer)
                        return drawables[i] as Layer;
                }
                return null;
            }
        }

        public bool MovedDetectionDisabled { get; set; }

        public bool CanGoBack
        {
            get
            {
                // A screen with a null or empty back list cannot go back; GoBack then only exits.
                return backEntities != null && backEntities.Count > 0;
            }
        }

        #region Constructor
        /// <summary>
        /// Parameters and the back list start empty rather than null, so Navigate and Popup can
        /// write target parameters straight away.
        /// </summary>
        public GameScreen()
        {
            parameters = new Dictionary<string, object>();
            backEntities = new List<BackEntity>();


            this.SizeChanged += new EventHandler<EventArgs>(GameScreen_SizeChanged);
        }

        /// <summary>
        /// Forwards every size change of the screen to each layer, using a copy of the layer list.
        /// </summary>
        void GameScreen_SizeChanged(object sender, EventArgs e)
        {
            foreach (var layer in this.Layers)
            {
                layer.ScreenSizeChanged(Width, Height);
            }
        }
        #endregion

        #region Common Methods
        public override void Initialize()
        {
            // Repeated calls do nothing, so the event subscriptions below are made at most once
            // per screen.
            if (IsInitialized)
                return;

            // A screen always starts at the full game screen size.
            Width = (int)AEGame.ScreenSize.X;
            Height = (int)AEGame.ScreenSize.Y;

            (ScreenManager.Current.Game as AEGame).Graphics.DeviceResetting += new EventHandler<EventArgs>(GraphicsDevice_DeviceResetting);
            (ScreenManager.Current.Game as AEGame).BackgroundContent.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(BackgroundContent_ProgressChanged);

            base.Initialize();

            // Children added before initialization were already initialized by AddChild; here they
            // are given this screen's Context and Initialize is called again, over a copy of the
            // values.
            Element[] children = this.children.Values.ToArray();
            foreach (Element child in children)
            {
                child.Context = Context;
                child.Initialize();
            }

        }

        /// <summary>
        /// The handlers are detached with new delegate instances; .NET removes a subscription that
        /// has the same target and method, so these undo the ones made in Initialize and the
        /// constructor.
        /// </summary>
        public override void UnloadContent()
        {
            (ScreenManager.Current.Game as AEGame).Graphics.DeviceResetting -= new EventHandler<EventArgs>(GraphicsDevice_DeviceResetting);
            (ScreenManager.Current.Game as AEGame).BackgroundContent.ProgressChanged -= new EventHandler<ProgressChangedEventArgs>(BackgroundContent_ProgressChanged);
            this.SizeChanged -= new EventHandler<EventArgs>(GameScreen_SizeChanged);

            // Removes every child, which also unloads each one, before the base class unloads the
            // screen.
            Clear();
            base.UnloadContent();
        }

        /// <summary>
        /// The order of checks matters: a removed or exiting screen is frozen, an unloaded one
        /// waits, a source whose target has loaded starts its exit, a source still waiting stays
        /// frozen, and a target in transition runs its entry effect instead of updating children.
        /// </summary>
        internal void InternalUpdate(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (beRemoved || exiting)
                return;

            if (!IsLoaded)
                return;

            // Runs on a source screen marked by Navigate; transitionEffect here is the cloned
            // source effect or the delay effect Navigate assigned, or null for an immediate
            // removal.
            if (nextScreen != null && nextScreen.IsLoaded)
            {
                ExitScreen(transitionEffect);
                transitionEffect = null;
                return;
            }

            if (navigatingFrom)
                return;

            if (navigatingTo)
            {
                if (transitionEffect != null)
                {
                    if (!transitionEffectApplied)
                    {
                        // The effect's Completed callback ends the entry: it clears the flags and
                        // raises Navigated, so Navigated fires only after the effect has finished.
                        transitionEffect.Completed = () =>
                        {
                            navigatingTo = false;
                            transitionEffect = null;
                            transitionEffectApplied = false;

                            if (Navigated != null)
                                Navigated(this, EventArgs.Empty);
                        };

                        ApplyEffects(transitionEffect);
                        // The field is cleared once the effect is handed to the EffectsManager;
                        // transitionEffectApplied then keeps the branch below from ending the
                        // navigation early on later frames.
                        transitionEffect = null;
                        transitionEffectApplied = true;
                    }
                }
                else if (!transitionEffectApplied)
                {
                    navigatingTo = false;

                    if (Navigated != null)
                        Navigated(this, EventArgs.Empty);
                }


                return;
            }

            // Children are updated only when the screen is enabled and no navigation is in
            // progress.
            if (enabled)
                Update(elapsedTime, totalTime);
        }

        public virtual void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Iterates a copy so that a child may add or remove children during its update; order
            // follows ascending ZIndex.
            IUpdateable[] updateables = updateableChildren.ToArray();
            foreach (IUpdateable child in updateables)
                child.InternalUpdate(elapsedTime, totalTime);
        }

        public virtual bool HandleInput(InputState input)
        {
            // The input state is refreshed with this screen's gestures and accelerometer setting
            // before any early return, so it is current even while the screen ignores input.
            input.Update(enabledGestures, AccelerometerEnabled);

            if (beRemoved || exiting || navigatingFrom || navigatingTo || !enabled || !visible)
                return false;

            // The Back button goes through TriggerBackKeyPressedEvent, which either raises
            // BackKeyPressed or falls back to exiting a popup or calling GoBack.
            if (input.IsNewButtonPress(Microsoft.Xna.Framework.Input.Buttons.Back))
                TriggerBackKeyPressedEvent(this, new CancelEventArgs(false));

            bool result;
            bool handled = false;

            // handled is reassigned for each touch location, so the returned value is the one from
            // the last location in TouchState; the out result is not read here.
            foreach (TouchLocation location in input.TouchState)
            {
                switch (location.State)
                {
                    case TouchLocationState.Moved:
                        handled = CheckInput(location.Position, InputType.Moved, location.Id, out result);
                        break;
                    case TouchLocationState.Pressed:
                        handled = CheckInput(location.Position, InputType.Pressed, location.Id, out result);
                        break;
                    case TouchLocationState.Released:
                        handled = CheckInput(location.Position, InputType.Released, location.Id, out result);
                        break;
                }
            }
            return handled;
        }

        /// <summary>
        /// Hidden screens are skipped entirely; visibility of individual children is left to their
        /// own InternalDraw.
        /// </summary>
        public void InternalDraw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (beRemoved)
                return;

            if (visible)
                Draw(spriteBatch, elapsedTime, totalTime);
        }

        public virtual void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            IDrawable[] drawables = drawableChildren.ToArray();
            if (drawables.Length == 0)
                return;

            // The scissor rectangle is the display rectangle, and the matrix-applied batch uses
            // the scissor-enabled rasterizer state so drawing is clipped to the display.
            Rectangle rectangle = AEGame.DisplayRectangle;
            // Tracks the ParentMatrixDisabled mode of the open batch; null means no batch has been
            // begun yet.
            bool? begins = null;
            foreach (IDrawable child in drawables)
            {
                // The first child decides the mode: a plain Begin when it opts out of the screen
                // matrix, otherwise a deferred batch using TransformMatrix.
                if (begins == null)
                {
                    begins = child.ParentMatrixDisabled;
                    if (child.ParentMatrixDisabled)
                        spriteBatch.Begin();
                    else
                    {
                        spriteBatch.GraphicsDevice.ScissorRectangle = rectangle;
                        spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, ScreenManager.Current.ScissorTestEnabledRasterizerState, null, TransformMatrix);
                    }
                }
                else if (begins != child.ParentMatrixDisabled || !spriteBatch.IsBegun)
                {
                    begins = child.ParentMatrixDisabled;
                    if (child.ParentMatrixDisabled)
                        spriteBatch.Begin();
                    else
                    {
                        spriteBatch.GraphicsDevice.ScissorRectangle = rectangle;
                        spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, ScreenManager.Current.ScissorTestEnabledRasterizerState, null, TransformMatrix);
                    }
                }

                child.InternalDraw(spriteBatch, elapsedTime, totalTime);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Clears the screen's held touch, then that of every inputable child from highest to
        /// lowest ZIndex.
        /// </summary>
        public void ReleaseTouchLocationId()
        {
            touchLocationId = -1;
            IInputable[] inputables = inputableChildren.ToArray();
            for (int i = inputables.Length - 1; i >= 0; i--)
                inputables[i].ReleaseTouchLocationId();
        }

        /// <summary>
        /// Default order: children from highest to lowest ZIndex get the touch first and the first
        /// to handle it stops the loop; then the screen raises its own event unless a child set
        /// cancel. With ReverseBubbling the screen's event comes first and, unless its args were
        /// cancelled, children are tried from lowest to highest ZIndex. Children receive the
        /// untransformed position; only the screen's own event args use the inverse-transformed
        /// one.
        /// </summary>
        public bool CheckInput(Vector2 position, InputType type, int touchLocationId, out bool cancel)
        {
            bool handled = false;
            cancel = false;

            // With MovedDetectionDisabled, moves are dropped before the screen or any child sees
            // them.
            if (beRemoved || (MovedDetectionDisabled && type == InputType.Moved))
                return false;

            // Maps the device position into screen-local coordinates by inverting TransformMatrix;
            // Matrix.Invert of a singular matrix, e.g. scale 0, does not give usable coordinates.
            TouchEventArgs e = new TouchEventArgs(Vector2.Transform(position, Matrix.Invert(TransformMatrix)));

            if (enabled && visible)
            {
                IInputable[] inputables = inputableChildren.ToArray();

                if (!ReverseBubbling)
                {
                    for (int i = inputables.Length - 1; i >= 0; i--)
                    {
                        if (inputables[i].Enabled && inputables[i].Visible && inputables[i].CheckInput(position, type, touchLocationId, out cancel))
                        {
                            handled = true;
                            break;
                        }
                    }
                    switch (type)
                    {
                        case InputType.Moved:
                            if (!cancel && Moved != null)
                            {
                                handled = true;
                                Moved(this, e);
                            }
                            break;

                        case InputType.Pressed:
                            // The touch id is recorded even when a child handled or cancelled the
                            // press.
                            this.touchLocationId = touchLocationId;
                            if (!cancel && Pressed != null)
                            {
                                handled = true;
                                Pressed(this, e);
                            }
                            break;

                        case InputType.Released:
                            this.touchLocationId = -1;
                            if (!cancel && Released != null)
                            {
                                handled = true;
                                Released(this, e);
                            }
                            break;
                    }

                    // The handler may set Cancel on the args; that value becomes the out parameter
                    // and replaces whatever cancel a child returned.
                    cancel = e.Cancel;
                }
                else
                {
                    switch (type)
                    {
                        case InputType.Moved:
                            if (!cancel && Moved != null)
                            {
                                handled = true;
                                Moved(this, e);
                            }
                            break;

                        case InputType.Pressed:
                            this.touchLocationId = touchLocationId;
                            if (!cancel && Pressed != null)
                            {
                                handled = true;
                                Pressed(this, e);
                            }
                            break;

                        case InputType.Released:
                            this.touchLocationId = -1;
                            if (!cancel && Released != null)
                            {
                                handled = true;
                                Released(this, e);
                            }
                            break;
                    }

                    // Only the screen's own handler decides here whether children see the touch at
                    // all.
                    cancel = e.Cancel;

                    if (!cancel)
                    {
                        for (int i = 0; i < inputables.Length; i++)
                        {
                            if (inputables[i].Enabled && inputables[i].Visible && inputables[i].CheckInput(position, type, touchLocationId, out cancel))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                }
            }

            return handled;
        }

        /// <summary>
        /// The new layer is unnamed, so AddChild gives it a generated name such as "Layer4" when it
        /// is the fourth child added.
        /// </summary>
        public Layer CreateLayer()
        {
            Layer layer = new Layer();
            AddLayer(layer);
            return layer;
        }

        public Layer CreateLayer(int zIndex)
        {
            Layer layer = CreateLayer();
            // Setting ZIndex after the add relies on ZIndexChanged to move the layer into its
            // sorted place in the lists.
            layer.ZIndex = zIndex;
            return layer;
        }

        public Layer GetLayer(string name)
        {
            return GetChild<Layer>(name);
        }

        public bool HasLayer(string name)
        {
            return HasChild(name);
        }

        public void AddLayer(Layer layer)
        {
            AddChild(layer);
        }

        public void RemoveLayer(Layer layer)
        {
            RemoveChild(layer);
        }

        public void RemoveLayer(string name)
        {
            RemoveChild(name);
        }

        /// <summary>
        /// Returns default(T) when the name is unknown; when the child is not a T, the cast throws
        /// InvalidCastException.
        /// </summary>
        public T GetChild<T>(string name)
        {
            if (children.ContainsKey(name))
            {
                object child = children[name];
                return (T)child;
            }
            return default(T);
        }

        public bool HasChild(string name)
        {
            return children.ContainsKey(name);
        }

        /// <summary>
        /// Steps in order: register as a layer, bump the counter, hook ZIndex changes, attach
        /// parent, screen and context, name or reject a duplicate name, initialize, store by name,
        /// notify the child, then insert it into each sorted list it qualifies for.
        /// </summary>
        public void AddChild(Element child)
        {
            if (child is Layer) layers.Add(child as Layer);

            childrenCounter++;

            child.ZIndexChanged += new EventHandler<ZIndexEventArgs>(child_ZIndexChanged);
            child.Parent = this;
            child.Screen = this;
            child.Context = Context;

            // Unnamed children get their type name plus the counter, e.g. an unnamed Button added
            // as the third child becomes "Button3"; an explicit name already in use throws.
            if (string.IsNullOrEmpty(child.Name))
                child.Name = string.Format("{0}{1}", child.GetType().Name, childrenCounter);
            else if (children.ContainsKey(child.Name))
                throw new InvalidOperationException("Key is already exists.");

            child.Initialize();

            children[child.Name] = child;
            child.OnBeAdded();

            IUpdateable ai = child as IUpdateable;
            if (ai != null) InsertUpdateable(ai);

            // Inputable children are also placed in the drawable list through a cast, so they are
            // both hit-tested and drawn.
            IInputable input = child as IInputable;
            if (input != null)
            {
                InsertInputable(input);

                InsertDrawable(child as IDrawable);
            }
            else
            {
                IDrawable ad = child as IDrawable;
                if (ad != null)
                    InsertDrawable(ad);
            }

        }

        /// <summary>
        /// A ZIndex change does not move a child by itself; removing and reinserting it keeps each
        /// list sorted by ascending ZIndex.
        /// </summary>
        void child_ZIndexChanged(object sender, ZIndexEventArgs e)
        {
            IUpdateable updateable = sender as IUpdateable;

            if (updateable != null)
            {
                updateableChildren.Remove(updateable);
                InsertUpdateable(updateable);
            }

            IInputable inputable = sender as IInputable;

            if (inputable != null)
            {
                inputableChildren.Remove(inputable);
                InsertInputable(inputable);
                drawableChildren.Remove(sender as IDrawable);
                InsertDrawable(sender as IDrawable);
            }
            else
            {
                IDrawable drawable = sender as IDrawable;
                if (drawable != null)
                {
                    drawableChildren.Remove(drawable);
                    InsertDrawable(drawable);
                }
            }
        }

        /// <summary>
        /// A null, empty or unknown name is ignored without error.
        /// </summary>
        public void RemoveChild(string name)
        {
            if (string.IsNullOrEmpty(name) || !children.ContainsKey(name))
                return;
            Element child = children[name];
            // The child is notified before it leaves the lists, and UnloadContent runs after it is
            // unhooked; the dictionary entry goes last.
            child.OnBeRemoved();

            IUpdateable ai = child as IUpdateable;
            if (ai != null) updateableChildren.Remove(ai);

            IDrawable ad = child as IDrawable;
            if (ad != null) drawableChildren.Remove(ad);

            IInputable input = child as IInputable;
            if (input != null) inputableChildren.Remove(input);

            if (child is Layer) layers.Remove(child as Layer);

            child.ZIndexChanged -= new EventHandler<ZIndexEventArgs>(child_ZIndexChanged);
            child.UnloadContent();
            child.Parent = null;
            child.Screen = null;

            children.Remove(name);
        }

        public void RemoveChild(Element child)
        {
            RemoveChild(child.Name);
        }

        /// <summary>
        /// Works on a copy of the values because RemoveChild deletes from the dictionary during the
        /// loop.
        /// </summary>
        public void Clear()
        {
            Element[] elements = children.Values.ToArray();
            foreach (var item in elements)
            {
                RemoveChild(item);
            }
        }

        #region Screen Methods
        /// <summary>
        /// Setting exiting first freezes the screen: InternalUpdate returns early and HandleInput
        /// ignores input while the effect runs.
        /// </summary>
        public void ExitScreen(AEBaseEffect exitEffect)
        {
            exiting = true;

            if (exitEffect != null)
            {
                transitionEffect = exitEffect;
                // When the effect completes it calls ExitScreen(null), which takes the branch
                // below and removes the screen from ScreenManager by Name.
                exitEffect.Completed = () =>
                {
                    ExitScreen(null);
                };

                ApplyEffects(exitEffect);
                transitionEffectApplied = true;

                return;
            }

            ScreenManager.Current.RemoveScreen(Name);
            exitEffect = null;
            nextScreen = null;
        }

        public void ExitScreen()
        {
            ExitScreen(null);
        }

        /// <summary>
        /// Hands the URI to Android as an Intent and starts the matching activity; navigatingTo
        /// also blocks repeated calls, and a loaded screen's next InternalUpdate, finding no
        /// transition effect, clears it again and raises Navigated.
        /// </summary>
        public void Navigate(string url)
        {
            if (navigatingTo)
                return;
            navigatingTo = true;

            Intent intent = Intent.ParseUri(url, IntentUriType.None);

            Microsoft.Xna.Framework.Game.Activity.StartActivity(intent);
        }

        public void Navigate(GameScreen target, params NavigationParameter[] parameters)
        {
            Navigate(target, false, parameters);
        }

        public void Navigate(GameScreen target, bool onlyThisScreen, params NavigationParameter[] parameters)
        {
            Navigate(target, (AEFiniteTimeEffect)null, (AEFiniteTimeEffect)null, onlyThisScreen, parameters);
        }

        public void Navigate(GameScreen target, AEFiniteTimeEffect targetEffect, params NavigationParameter[] parameters)
        {
            Navigate(target, targetEffect, (AEFiniteTimeEffect)null, false, parameters);
        }

        public void Navigate(GameScreen target, AEFiniteTimeEffect targetEffect, bool onlyThisScreen, params NavigationParameter[] parameters)
        {
            Navigate(target, targetEffect, (AEFiniteTimeEffect)null, onlyThisScreen, parameters);
        }

        public void Navigate(GameScreen target, AEFiniteTimeEffect targetEffect, AEFiniteTimeEffect sourceEffect, params NavigationParameter[] parameters)
        {
            Navigate(target, targetEffect, sourceEffect, false, parameters);
        }

        /// <summary>
        /// Ignored while this screen is exiting or leaving, or while the target is already being
        /// navigated to. Every screen in ScreenManager becomes a source unless onlyThisScreen is
        /// set; each source gets its own clone of sourceEffect, or, with only a target effect, a
        /// delay effect of the same duration so sources leave when the target's entry ends. With
        /// neither effect, sources are removed as soon as the target reports IsLoaded.
        /// </summary>
        public void Navigate(GameScreen target, AEFiniteTimeEffect targetEffect, AEFiniteTimeEffect sourceEffect, bool onlyThisScreen, params NavigationParameter[] parameters)
        {
            if (exiting || navigatingFrom || target.navigatingTo)
                return;

            ReleaseTouchLocationId();

            // Parameters are merged into the target's dictionary, so a key already present is
            // overwritten.
            foreach (var item in parameters)
            {
                target.Parameters[item.Key] = item.Value;
            }

            GameScreen[] screens = ScreenManager.Current.GetScreens();

            if (onlyThisScreen)
                screens = new GameScreen[] { this };

            target.navigatingTo = true;
            if (targetEffect != null)
                target.transitionEffect = targetEffect;

            for (int i = 0; i < screens.Length; i++)
            {
                screens[i].navigatingFrom = true;
                screens[i].nextScreen = target;
                if (sourceEffect != null)
                    screens[i].transitionEffect = sourceEffect.Clone();
                else if (targetEffect != null)
                    screens[i].transitionEffect = new AEDelayEffect(targetEffect.Duration);
            }


            ScreenManager.Current.AddScreen(target);
        }

        /// <summary>
        /// Unlike Navigate, no source screen is marked, so the current screens stay while the popup
        /// is added on top.
        /// </summary>
        public void Popup(GameScreen target, AEFiniteTimeEffect targetEffect, params NavigationParameter[] parameters)
        {
            ReleaseTouchLocationId();

            target.navigatingTo = true;
            target.IsPopup = true;

            foreach (var item in parameters)
            {
                target.Parameters[item.Key] = item.Value;
            }

            ScreenManager.Current.AddScreen(target);

            // The effect is stored after AddScreen and is applied on the popup's first loaded
            // InternalUpdate.
            if (targetEffect != null)
                target.transitionEffect = targetEffect;
        }

        public void Popup(GameScreen target, params NavigationParameter[] parameters)
        {
            Popup(target, null, parameters);
        }

        /// <summary>
        /// Each BackEntity is rebuilt by type through Activator.CreateInstance, so that type needs
        /// a public parameterless constructor, and its saved parameters, back list and ad settings
        /// are restored before it is added. This screen exits afterwards even when there was
        /// nothing to go back to.
        /// </summary>
        public void GoBack()
        {
            if (CanGoBack)
            {
                foreach (var item in backEntities)
                {
                    GameScreen screen = Activator.CreateInstance(item.Type) as GameScreen;
                    screen.ZIndex = item.ZIndex;
                    screen.IsPopup = item.IsPopup;
                    screen.Parameters = item.Parameters;
                    screen.BackEntities = item.BackEntities;

                    screen.adVisible = item.AdVisible;
                    screen.adWidth = item.AdWidth;
                    screen.adHeight = item.AdHeight;
                    screen.adPosition = item.AdPosition;
                    screen.adZIndex = item.AdZIndex;

                    ScreenManager.Current.AddScreen(screen);

                    // Navigated is raised directly on each rebuilt screen, and it does not pass
                    // through the transition handling in InternalUpdate.
                    if (screen.Navigated != null)
                        screen.Navigated(screen, EventArgs.Empty);
                }
            }
            ExitScreen();
        }
        #endregion

        #region Parameter Methods
        /// <summary>
        /// A missing key throws ArgumentException with the key as the parameter name; a stored
        /// value of another type makes the cast throw.
        /// </summary>
        public T GetParameter<T>(string key)
        {
            if (parameters.ContainsKey(key))
                return (T)parameters[key];
            throw new ArgumentException("Screen parameter is missing.", key);
        }

        public bool HasParameter(string key)
        {
            return parameters.ContainsKey(key);
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// A BackKeyPressed handler takes over completely; without one, a popup exits and a regular
        /// screen goes back. The Cancel flag of the args is not read here.
        /// </summary>
        internal void TriggerBackKeyPressedEvent(object sender, CancelEventArgs e)
        {
            if (BackKeyPressed != null)
                BackKeyPressed(this, e);
            else
            {
                if (isPopup)
                    ExitScreen();
                else
                    GoBack();
            }
        }

        /// <summary>
        /// Each effect is registered with the game's EffectsManager with this screen as its target;
        /// Context must be an AEGame.
        /// </summary>
        public void ApplyEffects(params AEBaseEffect[] effects)
        {
            foreach (var item in effects)
            {
                (Context as AEGame).EffectsManager.AddEffect(item, this);
            }
        }

        /// <summary>
        /// Only effects whose Target is this screen are removed; others in the array are skipped.
        /// </summary>
        public void RemoveEffects(params AEBaseEffect[] effects)
        {
            foreach (var item in effects)
            {
                if (item.Target == this)
                {
                    (Context as AEGame).EffectsManager.RemoveEffect(item);
                }
            }
        }

        public void RemoveAllEffects()
        {
            var effects = GetEffects();
            foreach (var item in effects)
            {
                (Context as AEGame).EffectsManager.RemoveEffect(item);
            }
        }

        public AEBaseEffect[] GetEffects()
        {
            return (Context as AEGame).EffectsManager.GetEffects(this);
        }
        #endregion

        #region Virtual Methods
        protected virtual void OnActivated(object sender, EventArgs e) { }
        /// <summary>
        /// Called from outside the class and forwards to the overridable OnActivated with this
        /// screen as sender.
        /// </summary>
        internal void Activated(EventArgs e)
        {
            OnActivated(this, e);
        }

        protected virtual void OnDeactivated(object sender, EventArgs e) { }
        /// <summary>
        /// Held touches are released before the override runs, so no press carries over to when the
        /// screen is active again.
        /// </summary>
        internal void Deactivated(EventArgs e)
        {
            ReleaseTouchLocationId();
            OnDeactivated(this, e);
        }
        #endregion

        #endregion

        #region Private Methods
        /// <summary>
        /// Keeps updateableChildren sorted by ascending ZIndex, starting at the middle and scanning
        /// linearly. An equal ZIndex goes after existing equals. Example: ZIndexes [1,3,3,5],
        /// inserting 3: index 2 holds 3, not greater, so the scan goes up and stops at index 3 (5),
        /// giving [1,3,3,3,5].
        /// </summary>
        private void InsertUpdateable(IUpdateable updateable)
        {
            if (updateableChildren.Count == 0)
            {
                updateableChildren.Add(updateable);
                return;
            }

            int i = updateableChildren.Count / 2;
            // Example of the downward scan: inserting 2 into [1,3,3,5] starts at index 2 (3 > 2),
            // steps to index 1 (3) and index 0 (1 ≤ 2), and inserts at index 1.
            if (updateableChildren[i].ZIndex > updateable.ZIndex)
            {
                i -= 1;
                for (; i >= 0; i--)
                {
                    if (updateableChildren[i].ZIndex <= updateable.ZIndex)
                        break;
                }

                updateableChildren.Insert(i + 1, updateable);
            }
            else
            {
                i += 1;
                for (; i < updateableChildren.Count; i++)
                {
                    if (updateableChildren[i].ZIndex > updateable.ZIndex)
                        break;
                }
                updateableChildren.Insert(i, updateable);
            }
        }

        /// <summary>
        /// Same ZIndex ordering as InsertUpdateable: an equal ZIndex lands after existing equals,
        /// so a child added later draws over others with the same ZIndex.
        /// </summary>
        private void InsertDrawable(IDrawable drawable)
        {
            if (drawableChildren.Count == 0)
            {
                drawableChildren.Add(drawable);
                return;
            }

            int i = drawableChildren.Count / 2;
            if (drawableChildren[i].ZIndex > drawable.ZIndex)
            {
                i -= 1;
                for (; i >= 0; i--)
                {
                    if (drawableChildren[i].ZIndex <= drawable.ZIndex)
                        break;
                }
                drawableChildren.Insert(i + 1, drawable);
            }
            else
            {
                i += 1;
                for (; i < drawableChildren.Count; i++)
                {
                    if (drawableChildren[i].ZIndex > drawable.ZIndex)
                        break;
                }
                drawableChildren.Insert(i, drawable);
            }
        }

        /// <summary>
        /// Same ordering as InsertUpdateable; since CheckInput walks this list backwards by
        /// default, a child added later with an equal ZIndex is hit-tested first.
        /// </summary>
        private void InsertInputable(IInputable inputable)
        {
            if (inputableChildren.Count == 0)
            {
                inputableChildren.Add(inputable);
                return;
            }

            int i = inputableChildren.Count / 2;
            if (inputableChildren[i].ZIndex > inputable.ZIndex)
            {
                i -= 1;
                for (; i >= 0; i--)
                {
                    if (inputableChildren[i].ZIndex <= inputable.ZIndex)
                        break;
                }
                inputableChildren.Insert(i + 1, inputable);
            }
            else
            {
                i += 1;
                for (; i < inputableChildren.Count; i++)
                {
                    if (inputableChildren[i].ZIndex > inputable.ZIndex)
                        break;
                }
                inputableChildren.Insert(i, inputable);
            }
        }

        /// <summary>
        /// Re-reads the game screen size after a graphics device reset.
        /// </summary>
        void GraphicsDevice_DeviceResetting(object sender, EventArgs e)
        {
            Width = (int)AEGame.ScreenSize.X;
            Height = (int)AEGame.ScreenSize.Y;
        }

        /// <summary>
        /// Relays progress from the game's background content loader to this screen's subscribers,
        /// with this screen as sender.
        /// </summary>
        void BackgroundContent_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, e);
        }
        #endregion



        /// <summary>
        /// Resets the screen's width and height to the current AEGame.ScreenSize, the same values
        /// Initialize uses.
        /// </summary>
        internal void changeGraphicsSize()
        {
            Width = (int)AEGame.ScreenSize.X;
            Height = (int)AEGame.ScreenSize.Y;
        }
    }
}
