/*
 * Holds named child elements and keeps three lists built from them, for update, draw and input,
 * each sorted by ascending ZIndex so every frame pass visits children in z-order. AddChild wires a
 * child's parent, screen, layer and context, initializes it and files it into each list whose
 * interface it implements; a ZIndexChanged event re-files it, and RemoveChild undoes all of it.
 * Parents call InternalUpdate and InternalDraw, which skip removed layers and honour Enabled and
 * Visible. Draw batches children by whether they opt out of the parent matrix. CheckInput turns a
 * screen point into layer space, tests Bounds, then offers it to the layer and its children in an
 * order set by Screen.ReverseBubbling.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.Interface;
using IDrawable = MelraRel.Android.GameFramework.Interface.IDrawable;
using IUpdateable = MelraRel.Android.GameFramework.Interface.IUpdateable;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.XNA.Effects;
using MelraRel.Android.GameFramework.XNA.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelraRel.Android.GameFramework.UI
{
    /// <summary>
    /// 图层类。
    /// 提供对子元素（包括子图层）的批量访问操作。
    /// </summary>
    public class Layer : Element, IInputable, IDrawable, IUpdateable
    {
        /// <summary>
        /// 指示图层的尺寸是否被赋值过。
        /// </summary>
        bool customSize;
        /// <summary>
        /// Backing value for EnabledGestures; only this class and subclasses may change it.
        /// </summary>
        GestureType enabledGestures;
        /// <summary>
        /// 获取或设置一个值，用于确定当前的手势是否为有效的。
        /// </summary>
        public GestureType EnabledGestures
        {
            get { return enabledGestures; }
            protected set
            {
                enabledGestures = value;
            }
        }

        /// <summary>
        /// 获取或设置一个值，用于确定当前图层是否接收输入事件。
        /// </summary>
        public bool Inputable { get; set; }

        /// <summary>
        /// Incremented on every AddChild call and never decreased; it supplies the numeric suffix
        /// of generated child names, so this layer never generates the same name twice.
        /// </summary>
        long childrenCounter;

        #region Event Handlers

        /// <summary>
        /// Delegate fields behind the public events; the accessors below replace them atomically,
        /// and raising an event reads the field directly.
        /// </summary>
        event EventHandler<TouchEventArgs> MovedHandler;
        event EventHandler<TouchEventArgs> PressedHandler;
        event EventHandler<TouchEventArgs> ReleasedHandler;
        /// <summary>
        /// 当图层接收到“Moved”输入类型时触发该事件。
        /// </summary>
        public event EventHandler<TouchEventArgs> Moved
        {
            // Lock-free subscribe: read the current delegate, combine it with the new handler into
            // a new delegate, and install it with CompareExchange only if the field still holds
            // what was read; if another thread changed it in between, the returned value differs
            // and the loop retries from that value.
            add
            {
                EventHandler<TouchEventArgs> handler = MovedHandler;
                EventHandler<TouchEventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    var temp = (EventHandler<TouchEventArgs>)Delegate.Combine(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref MovedHandler, temp, newHandler);
                }
                while (handler != newHandler);
            }
            // Same compare-and-swap loop with Delegate.Remove; removing a handler that was never
            // added leaves the delegate unchanged, so the loop ends after one pass.
            remove
            {
                EventHandler<TouchEventArgs> handler = MovedHandler;
                EventHandler<TouchEventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    var temp = (EventHandler<TouchEventArgs>)Delegate.Remove(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref MovedHandler, temp, newHandler);
                }
                while (handler != newHandler);
            }
        }

        /// <summary>
        /// 当图层接收到“Pressed”输入类型时触发该事件。
        /// </summary>
        public event EventHandler<TouchEventArgs> Pressed
        {
            // Same compare-and-swap pattern as the Moved accessors.
            add
            {
                EventHandler<TouchEventArgs> handler = PressedHandler;
                EventHandler<TouchEventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    var temp = (EventHandler<TouchEventArgs>)Delegate.Combine(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref PressedHandler, temp, newHandler);
                }
                while (handler != newHandler);
            }
            remove
            {
                EventHandler<TouchEventArgs> handler = PressedHandler;
                EventHandler<TouchEventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    var temp = (EventHandler<TouchEventArgs>)Delegate.Remove(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref PressedHandler, temp, newHandler);
                }
                while (handler != newHandler);
            }
        }

        /// <summary>
        /// 当图层接收到“Released”输入类型时触发该事件。
        /// </summary>
        public event EventHandler<TouchEventArgs> Released
        {
            // Same compare-and-swap pattern as the Moved accessors.
            add
            {
                EventHandler<TouchEventArgs> handler = ReleasedHandler;
                EventHandler<TouchEventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    var temp = (EventHandler<TouchEventArgs>)Delegate.Combine(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref ReleasedHandler, temp, newHandler);
                }
                while (handler != newHandler);
            }
            remove
            {
                EventHandler<TouchEventArgs> handler = ReleasedHandler;
                EventHandler<TouchEventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    var temp = (EventHandler<TouchEventArgs>)Delegate.Remove(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref ReleasedHandler, temp, newHandler);
                }
                while (handler != newHandler);
            }
        }

        event EventHandler<EventArgs> VisibleChangedHandler;
        /// <summary>
        /// 当图层的“Visible”属性值发生变化时触发该事件。
        /// </summary>
        public event EventHandler<EventArgs> VisibleChanged
        {
            // Same compare-and-swap pattern as the Moved accessors.
            add
            {
                EventHandler<EventArgs> handler = VisibleChangedHandler;
                EventHandler<EventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    var temp = (EventHandler<EventArgs>)Delegate.Combine(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref VisibleChangedHandler, temp, newHandler);
                }
                while (handler != newHandler);
            }
            remove
            {
                EventHandler<EventArgs> handler = VisibleChangedHandler;
                EventHandler<EventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    var temp = (EventHandler<EventArgs>)Delegate.Remove(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref VisibleChangedHandler, temp, newHandler);
                }
                while (handler != newHandler);
            }
        }

        event EventHandler<EventArgs> EnabledChangedHandler;
        /// <summary>
        /// 当图层的“Enabled”属性值发生变化时触发该事件。
        /// </summary>
        public event EventHandler<EventArgs> EnabledChanged
        {
            // Same compare-and-swap pattern as the Moved accessors.
            add
            {
                EventHandler<EventArgs> handler = EnabledChangedHandler;
                EventHandler<EventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    var temp = (EventHandler<EventArgs>)Delegate.Combine(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref EnabledChangedHandler, temp, newHandler);
                }
                while (handler != newHandler);
            }
            remove
            {
                EventHandler<EventArgs> handler = EnabledChangedHandler;
                EventHandler<EventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    var temp = (EventHandler<EventArgs>)Delegate.Remove(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref EnabledChangedHandler, temp, newHandler);
                }
                while (handler != newHandler);
            }
        }

        #endregion

        /// <summary>
        /// When false, InternalUpdate skips Update and CheckInput returns false after its bounds
        /// test; drawing is not affected.
        /// </summary>
        bool enabled = true;
        /// <summary>
        /// 获取或设置一个值，用于确定当前图层是否可用。
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Assigning the current value raises nothing; EnabledChanged fires only on an
                // actual change.
                if (enabled != value)
                {
                    enabled = value;
                    if (EnabledChangedHandler != null)
                        EnabledChangedHandler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// When false, InternalDraw skips Draw and CheckInput ignores input; updating still runs.
        /// </summary>
        bool visible = true;
        /// <summary>
        /// 获取或设置一个值，用于确定当前图层是否可视。
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    if (VisibleChangedHandler != null)
                        VisibleChangedHandler(this, EventArgs.Empty);
                }
            }
        }

        float opacity = 1f;
        /// <summary>
        /// 获取或设置图层的不透明度。值的范围是从 0.0（完全透明）到 1.0（完全不透明，默认值）。
        /// </summary>
        public float Opacity
        {
            get { return opacity; }
            // The value is stored as given; nothing here clamps it to the 0.0–1.0 range.
            set
            {
                opacity = value;
            }
        }

        /// <summary>
        /// 获取一个值，用于确定当前的图层是否被选中。
        /// </summary>
        public bool Selected { get; private set; }

        /// <summary>
        /// 子元素哈希表。
        /// 使用子元素的名称映射子元素对象。
        /// </summary>
        Dictionary<string, Element> children = new Dictionary<string, Element>();
        /// <summary>
        /// Returns a new array of the dictionary's values on each call, in dictionary order rather
        /// than ZIndex order.
        /// </summary>
        public Element[] Children
        {
            get
            {
                return children.Values.ToArray();
            }
        }

        /// <summary>
        /// 将本身用到的Matrix赋值为默认Matrix
        /// </summary>
        public bool ParentMatrixDisabled { get; set; }
        /// <summary>
        /// 是否不需要模块自身的矩阵变换矩阵
        /// </summary>
        public bool isFullScreen { get; set; }
        /// <summary>
        /// 是否不对子元素调用矩阵变换
        /// </summary>
        public bool isNotHandlePositionForChild { get; set; }

        /// <summary>
        /// AEGame.DefaultMatrix marks "not assigned": while the field still equals it, the getter
        /// builds the matrix from origin, scale, rotation and position.
        /// </summary>
        Matrix transformMatrix = AEGame.DefaultMatrix;
        /// <summary>
        /// 获取或设置转至屏幕坐标系的变换矩阵。
        /// </summary>
        public Matrix TransformMatrix
        {
            // Row-vector matrices apply left to right: move by -origin, scale, rotate about Z,
            // move to position. With origin (10,10), scale 2, rotation 0 and position (100,50),
            // point (20,10) becomes (10,0), then (20,0), then (120,50).
            get
            {
                // Full-screen layers skip their own transform and the screen transform entirely.
                if (isFullScreen)
                {
                    return Matrix.Identity;
                }
                var localMatrix = AEGame.DefaultMatrix;
                // An explicitly assigned matrix equal to DefaultMatrix cannot be told apart from
                // no assignment, so the computed matrix is used instead.
                if (transformMatrix != AEGame.DefaultMatrix)
                {
                    localMatrix = transformMatrix;
                }
                else
                {
                    localMatrix = Matrix.CreateTranslation(-origin.X, -origin.Y, 0) *
                 Matrix.CreateScale(scale) *
                 Matrix.CreateRotationZ(rotation) *
                 Matrix.CreateTranslation(position.X, position.Y, 0);
                }

                var matrix = localMatrix;
                // The screen's transform is chained on unless the layer opts out of it or has no
                // screen, in which case AEGame.ScreenMatrix is used.
                if (!ParentMatrixDisabled && Screen != null)
                {
                    return matrix * Screen.TransformMatrix;
                }
                return matrix * AEGame.ScreenMatrix;
            }
            set
            {
                transformMatrix = value;
            }
        }

        /// <summary>
        /// 值为true时，模块不再变换时检测
        /// </summary>
        public bool MovedDetectionDisabled { get; set; }

        /// <summary>
        /// Touch id that pressed this layer; -1 means none. While set, events from other touch ids
        /// do not reach this layer's handlers.
        /// </summary>
        int touchLocationId = -1;

        /// <summary>
        /// 更新过程的子元素集合。
        /// </summary>
        List<IUpdateable> updateableChildren = new List<IUpdateable>();
        /// <summary>
        /// 绘制过程的子元素集合。
        /// </summary>
        List<IDrawable> drawableChildren = new List<IDrawable>();
        /// <summary>
        /// 输入检测过程的子元素集合。
        /// </summary>
        List<IInputable> inputableChildren = new List<IInputable>();

        /// <summary>
        /// 构造函数。
        /// </summary>
        public Layer()
            : base()
        {
            // Both subscriptions are undone in UnloadContent.
            BeAdded += Layer_BeAdded;
            SizeChanged += Layer_SizeChanged;
        }

        /// <summary>
        /// Any size change marks the size as chosen by the caller, after which Initialize and
        /// ScreenSizeChanged stop copying the screen size.
        /// </summary>
        void Layer_SizeChanged(object sender, EventArgs e)
        {
            customSize = true;
        }

        /// <summary>
        /// 对图层进行初始化。
        /// </summary>
        public override void Initialize()
        {
            // Repeat calls do nothing, so children are initialized only once through this path.
            if (isInitialized)
                return;

            // With no assigned size the layer takes the screen's size, so Screen must already be
            // set here.
            if (!customSize)
            {
                width = Screen.Width;
                height = Screen.Height;
            }
            
            // The size is fixed before base initialization runs, and children are initialized only
            // after it.
            base.Initialize();

            // Iterates over a copy so a child's Initialize can change this layer's children
            // without breaking the loop.
            Element[] children = this.children.Values.ToArray();
            foreach (var child in children)
            {
                // Children added before the layer had a Screen or Context receive them here.
                child.Screen = Screen;
                child.Context = Context;
                child.Initialize();
            }
        }

        /// <summary>
        /// Follows a new screen size only while customSize is false; a layer whose size was
        /// assigned keeps that size.
        /// </summary>
        internal void ScreenSizeChanged(int _width, int _height)
        {
            if (!customSize)
            {
                width = _width;
                height = _height;
            }
        }

        /// <summary>
        /// 加载图层内容。
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();
        }

        /// <summary>
        /// When this layer is itself added somewhere, its current Screen and Context are pushed to
        /// children it already holds; they are not initialized here.
        /// </summary>
        void Layer_BeAdded(object sender, EventArgs e)
        {
            Element[] children = this.children.Values.ToArray();
            foreach (var child in children)
            {
                child.Screen = Screen;
                child.Context = Context;
            }
        }

        /// <summary>
        /// 卸载图层内容。
        /// </summary>
        public override void UnloadContent()
        {
            // Each removal unloads the child, so unloading a layer unloads nested layers and their
            // children in turn.
            this.Clear();

            // After this the layer no longer tracks size changes or pushes Screen and Context to
            // children when it is added again.
            BeAdded -= Layer_BeAdded;
            SizeChanged -= Layer_SizeChanged;

            base.UnloadContent();
        }


        public void InternalUpdate(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // A removed layer neither updates itself nor its children.
            if (beRemoved)
                return;
            if (enabled)
                this.Update(elapsedTime, totalTime);
        }

        /// <summary>
        /// 更新图层内的所有对象。
        /// </summary>
        public virtual void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Copy so that a child's update can add or remove siblings; children run in ascending
            // ZIndex through their own InternalUpdate.
            var updateableChildren = this.updateableChildren.ToArray();
            foreach (var child in updateableChildren)
            {
                child.InternalUpdate(elapsedTime, totalTime);
            }
        }

        public void InternalDraw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Removed or invisible layers draw nothing, children included.
            if (!beRemoved)
            {
                if (this.Visible)
                    this.Draw(spriteBatch, elapsedTime, totalTime);
            }
        }

        /// <summary>
        /// 绘制图层及图层内的所有可见对象。
        /// </summary>
        /// <param name="spriteBatch">AESpriteBatch for drawing.</param>
        public virtual void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Copy of the draw list in ascending ZIndex, so higher ZIndex children draw later, on
            // top.
            var children = drawableChildren.ToArray();

            // Returning early also means Begin is never called for an empty layer.
            if (children.Length == 0) return;
            // Mode of the currently open batch: null before the first Begin, true for a plain
            // Begin used by children that disable the parent matrix, false for a Begin with this
            // layer's TransformMatrix and rasterizer state.
            bool? enablePreCamera = null;

            foreach (var child in children)
            {
                // Culling for children that use the parent matrix: the child's position offset by
                // this layer's position, with the child's size, must overlap the screen rectangle.
                // A child at (-200,0) of width 100 in a layer at (0,0) spans x -200 to -100 and is
                // skipped.
                if (!(child).ParentMatrixDisabled && !isNotHandlePositionForChild)
                {
                    var targetRectangle = (child.Position + this.position).ToRectangle(child.Width, child.Height);
                    if (!targetRectangle.Intersects(new Rectangle(0, 0, (int)AEGame.ScreenSize.X, (int)AEGame.ScreenSize.Y)))
                        continue;
                }
                // The first child that is drawn opens the batch in the mode it needs.
                if (enablePreCamera == null)
                {
                    enablePreCamera = (child).ParentMatrixDisabled;
                    // The rasterizer state follows this layer's own ParentMatrixDisabled flag, not
                    // the child's.
                    if ((child).ParentMatrixDisabled)
                        spriteBatch.Begin(); //预设相机      
                    else
                        spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null,
                            ParentMatrixDisabled ? ScreenManager.Current.ScissorTestDisabledRasterizerState : ScreenManager.Current.ScissorTestEnabledRasterizerState, null,
                            this.TransformMatrix);
                }

                else if (enablePreCamera != (child).ParentMatrixDisabled || !spriteBatch.IsBegun)
                {
                    // A new Begin is issued when the child needs the other mode, or when the batch
                    // has been ended, for example by a nested Layer's Draw, which ends the batch
                    // itself.
                    enablePreCamera = (child).ParentMatrixDisabled;
                    if ((child).ParentMatrixDisabled)
                        spriteBatch.Begin();
                    else
                        spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null,
                            ParentMatrixDisabled ? ScreenManager.Current.ScissorTestDisabledRasterizerState : ScreenManager.Current.ScissorTestEnabledRasterizerState, null,
                             this.TransformMatrix);

                }
                (child).InternalDraw(spriteBatch, elapsedTime, totalTime);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// 释放触控ID
        /// </summary>
        public void ReleaseTouchLocationId()
        {
            // Releases the capture on this layer and then on every inputable child, from the
            // highest ZIndex down; children that are layers release their own children in turn.
            touchLocationId = -1;
            var inputableChildren = this.inputableChildren.ToArray();
            for (int i = inputableChildren.Length - 1; i >= 0; i--)
            {
                inputableChildren[i].ReleaseTouchLocationId();
            }
        }

        /// <summary>
        /// 检查图层是否与特定输入位置相交，并触发相应的输入事件。
        /// </summary>
        /// <param name="position">屏幕空间坐标。</param>
        /// <param name="type">输入类型。</param>
        /// <returns>True / False。</returns>
        public bool CheckInput(Vector2 position, InputType type, int touchLocationId, out bool cancel)
        {
            // True when this layer or one of its children accepted the input; cancel reports
            // whether a handler set TouchEventArgs.Cancel, which stops further delivery.
            bool hasChecked = false;
            cancel = false;
            // A removed layer never takes input and leaves cancel false.
            if (beRemoved) return false;

            if (MovedDetectionDisabled && type == InputType.Moved) return false;

            // The event args receive the screen-space position before the conversion below, so
            // handlers see screen coordinates.
            var eventArgs = new TouchEventArgs(position);

            // A layer inside another layer gets the position that layer has already converted.
            if (!this.ParentMatrixDisabled && this.Layer == null)
            {
                // Whenever this layer has no parent Layer, the point is taken out of screen space
                // through the inverse of Screen.TransformMatrix, whatever ParentMatrixDisabled is;
                // with a screen scale of 2, screen point (200,100) becomes (100,50). A nested
                // layer uses the point its parent passed in.
                position = Vector2.Transform(position, Matrix.Invert(Screen.TransformMatrix));
            }
            else if (this.Layer == null)
            {
                position = Vector2.Transform(position, Matrix.Invert(Screen.TransformMatrix));
            }

            // A point outside this layer's Bounds returns false before any child is asked, so
            // children outside the bounds get no input through this layer.
            if (!Bounds.Contains(position.ToPoint()))
                return false;

            // Copy so that handlers can change the children during delivery.
            var inputableChildren = this.inputableChildren.ToArray();

            // A disabled or hidden layer returns false even when the point is inside its bounds.
            if (enabled && visible)
            {
                // With ReverseBubbling the layer handles the input first and then offers it to
                // children from the lowest ZIndex up; otherwise children go first from the highest
                // ZIndex down and the layer handles it last.
                if (Screen != null && Screen.ReverseBubbling)
                {
                    if (this.Inputable)
                    {
                        // Accepts the input when no touch holds this layer or the same touch does.
                        if (this.touchLocationId == -1 || this.touchLocationId == touchLocationId)
                        {
                            hasChecked = true;
                            switch (type)
                            {
                                case InputType.Moved:
                                    if (MovedHandler != null)
                                        MovedHandler(this, eventArgs);
                                    break;
                                case InputType.Pressed:
                                    // Pressed captures the touch id and Released clears it: after
                                    // finger 3 presses, moves from finger 5 fire no handlers here
                                    // until finger 3 is released.
                                    this.touchLocationId = touchLocationId;
                                    if (PressedHandler != null)
                                        PressedHandler(this, eventArgs);
                                    break;
                                case InputType.Released:
                                    this.touchLocationId = -1;
                                    if (ReleasedHandler != null)
                                        ReleasedHandler(this, eventArgs);
                                    break;
                            }
                        }

                        // cancel is taken from the handlers' args; when true, the children are not
                        // asked.
                        cancel = eventArgs.Cancel;
                    }

                    if (!cancel)
                    {
                        // Only the first child that accepts the input gets it; each call
                        // overwrites cancel with that child's value.
                        for (int i = 0; i < inputableChildren.Length; i++)
                        {
                            if (inputableChildren[i].CheckInput(position, type, touchLocationId, out cancel))
                            {
                                hasChecked = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // The topmost child, with the highest ZIndex, is tried first; the loop stops
                    // at the first child that accepts.
                    for (int i = inputableChildren.Length - 1; i >= 0; i--)
                    {
                        if (inputableChildren[i].CheckInput(position, type, touchLocationId, out cancel))
                        {
                            hasChecked = true;
                            break;
                        }
                    }

                    // cancel holds the value set by the last child asked; when that is true, this
                    // layer's own handlers do not run.
                    if (!cancel)
                    {
                        if (this.Inputable)
                        {
                            if (this.touchLocationId == -1 || this.touchLocationId == touchLocationId)
                            {
                                hasChecked = true;
                                switch (type)
                                {
                                    case InputType.Moved:
                                        if (MovedHandler != null)
                                            MovedHandler(this, eventArgs);
                                        break;
                                    case InputType.Pressed:
                                        this.touchLocationId = touchLocationId;
                                        if (PressedHandler != null)
                                            PressedHandler(this, eventArgs);
                                        break;
                                    case InputType.Released:
                                        this.touchLocationId = -1;
                                        if (ReleasedHandler != null)
                                            ReleasedHandler(this, eventArgs);
                                        break;
                                }
                            }

                            cancel = eventArgs.Cancel;
                        }
                    }
                }
            }

            return hasChecked;

        }

        /// <summary>
        /// 应用效果
        /// </summary>
        /// <param name="effects">The effects to apply.</param>
        public void ApplyEffects(params AEBaseEffect[] effects)
        {
            // Context must be an AEGame; otherwise the cast yields null and the call throws
            // NullReferenceException.
            foreach (var effect in effects)
            {
                (Context as AEGame).EffectsManager.AddEffect(effect, this);
            }
        }

        public void RemoveEffects(params AEBaseEffect[] effects)
        {
            foreach (var effect in effects)
            {
                // Effects whose target is another element are ignored.
                if (effect.Target == this)
                    (Context as AEGame).EffectsManager.RemoveEffect(effect);
            }
        }

        public void RemoveAllEffects()
        {
            // Removes every effect the manager reports for this layer, iterating the array
            // GetEffects returned.
            foreach (var effect in GetEffects())
                (Context as AEGame).EffectsManager.RemoveEffect(effect);
        }

        public AEBaseEffect[] GetEffects()
        {
            return (Context as AEGame).EffectsManager.GetEffects(this);
        }

        /// <summary>
        /// An unknown name yields default(T), null for reference types; a known name with an
        /// incompatible T throws InvalidCastException; a null name throws from the dictionary
        /// lookup.
        /// </summary>
        public T GetChild<T>(string name)
        {
            if (HasChild(name))
            {
                object obj = children[name];
                return (T)obj;
            }
            return default(T);
        }

        public bool HasChild(string name)
        {
            return children.ContainsKey(name);
        }

        /// <summary>
        /// 添加子元素。
        /// </summary>
        public void AddChild(Element child)
        {
            // The counter advances before the name is checked, so a call that throws still uses up
            // a number.
            childrenCounter++;

            // Lets later ZIndex changes on the child re-sort it in the lists.
            child.ZIndexChanged += child_ZIndexChanged;

            child.Parent = this;
            child.Screen = Screen;
            child.Layer = this;
            child.Context = Context;

            // An unnamed child gets its type name plus the counter: the third AddChild of a Sprite
            // yields "Sprite3". A given name already present throws InvalidOperationException.
            if (string.IsNullOrEmpty(child.Name))
                child.Name = string.Format("{0}{1}", child.GetType().Name, childrenCounter);
            else if (children.ContainsKey(child.Name))
                throw new InvalidOperationException("Key is already exists.");

            // The child is initialized before it is stored, with Screen and Context already set,
            // so a child Layer can take its size from the screen.
            child.Initialize();

            // Stored before OnBeAdded runs, so the child is already reachable by name when its own
            // added notification fires.
            children[child.Name] = child;

            child.OnBeAdded();

            var updateable = child as IUpdateable;
            if (updateable != null)
                this.InsertUpdateable(updateable);

            // An inputable child is filed in the draw list too, through the cast to IDrawable.
            var inputable = child as IInputable;
            if (inputable != null)
            {
                this.InsertInputable(inputable);
                this.InsertDrawable(child as IDrawable);
            }
            else
            {
                var drawable = child as IDrawable;
                if (drawable != null)
                    this.InsertDrawable(drawable);
            }
        }

        /// <summary>
        /// Re-sorts a child after its ZIndex changes by removing it from each list and inserting it
        /// again at its new position.
        /// </summary>
        void child_ZIndexChanged(object sender, ZIndexEventArgs e)
        {
            var updateable = sender as IUpdateable;

            if (updateable != null)
            {
                updateableChildren.Remove(updateable);
                this.InsertUpdateable(updateable);
            }

            var inputable = sender as IInputable;
            if (inputable != null)
            {
                inputableChildren.Remove(inputable);
                this.InsertInputable(inputable);

                drawableChildren.Remove(sender as IDrawable);
                this.InsertDrawable(sender as IDrawable);
            }
            else
            {
                var drawable = sender as IDrawable;
                if (drawable != null)
                {
                    drawableChildren.Remove(drawable);
                    this.InsertDrawable(drawable);
                }
            }
        }

        /// <summary>
        /// 移除子元素。
        /// </summary>
        public void RemoveChild(string name)
        {
            // Null, empty or unknown names are ignored.
            if (string.IsNullOrEmpty(name) || !children.ContainsKey(name))
                return;

            Element child = children[name];

            var updateable = child as IUpdateable;
            if (updateable != null)
                updateableChildren.Remove(updateable);

            var drawable = child as IDrawable;
            if (drawable != null)
                drawableChildren.Remove(drawable);

            var inputable = child as IInputable;
            if (inputable != null)
                inputableChildren.Remove(inputable);

            // Teardown order: leave the lists, unsubscribe, UnloadContent (a child layer clears
            // its own children there), OnBeRemoved, then clear the links; Context is left set.
            child.ZIndexChanged -= child_ZIndexChanged;
            child.UnloadContent();
            child.OnBeRemoved();
            child.Parent = null;
            child.Screen = null;
            child.Layer = null;
            children.Remove(name);
        }

        /// <summary>
        /// 移除子元素。
        /// </summary>
        public void RemoveChild(Element child)
        {
            // Removes whatever child is stored under this element's name; a null element throws
            // NullReferenceException.
            RemoveChild(child.Name);
        }

        /// <summary>
        /// 移除所有子元素。
        /// </summary>
        public void Clear()
        {
            // Copy because each RemoveChild call changes the dictionary.
            var tmp = this.children.Values.ToArray();
            foreach (var child in tmp)
            {
                RemoveChild(child);
            }
        }

        #region Insert childrenItem
        /// <summary>
        /// 插入一个IUpdateable对象。
        /// 确保集合中的对象按照从小到大的顺序存储。
        /// </summary>
        private void InsertUpdateable(IUpdateable updateable)
        {
            // Keeps the list sorted by ascending ZIndex with a linear scan starting at the middle.
            // Example with [1,2,2,5] and a new 2: i = 2 and 2 is not greater than 2, so the scan
            // goes right, stops at 5 and inserts at 3, giving [1,2,2,2,5]. Equal ZIndex values
            // land after existing ones.
            if (updateableChildren.Count == 0)
            {
                updateableChildren.Add(updateable);
                return;
            }

            int i = updateableChildren.Count / 2;
            // Middle item is higher: scan left for the last item not above the new one and insert
            // after it; inserting 0 into [1,2,2,5] scans down to -1 and inserts at 0.
            if (updateableChildren[i].ZIndex > updateable.ZIndex)
            {
                i -= 1;
                for (; i >= 0; i--)
                    if (updateableChildren[i].ZIndex <= updateable.ZIndex)
                        break;
                updateableChildren.Insert(i + 1, updateable);
            }
            else
            {
                i += 1;
                for (; i < updateableChildren.Count; i++)
                    if (updateableChildren[i].ZIndex > updateable.ZIndex)
                        break;
                updateableChildren.Insert(i, updateable);
            }
        }

        /// <summary>
        /// Same middle-out insertion as InsertUpdateable, applied to the draw list.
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
                    if (drawableChildren[i].ZIndex <= drawable.ZIndex)
                        break;
                drawableChildren.Insert(i + 1, drawable);
            }
            else
            {
                i += 1;
                for (; i < drawableChildren.Count; i++)
                    if (drawableChildren[i].ZIndex > drawable.ZIndex)
                        break;
                drawableChildren.Insert(i, drawable);
            }
        }

        /// <summary>
        /// Same middle-out insertion as InsertUpdateable, applied to the input list.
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
                    if (inputableChildren[i].ZIndex <= inputable.ZIndex)
                        break;
                inputableChildren.Insert(i + 1, inputable);
            }
            else
            {
                i += 1;
                for (; i < inputableChildren.Count; i++)
                    if (inputableChildren[i].ZIndex > inputable.ZIndex)
                        break;
                inputableChildren.Insert(i, inputable);
            }
        }
        #endregion
    }

}
