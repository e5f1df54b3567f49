/*
 * Abstract base for screen items such as sprites and UI controls. It holds position, origin, size,
 * scale, rotation and z-order, and raises events when position, size or z-order change. Content
 * loading goes through the AEGame in Context and its BackgroundContent, by default under the
 * per-element group key "{TypeName}_{Name}". Initialize marks the element initialized and then
 * calls LoadContent, and UnloadContent drops the element's own group. The screen code calls
 * OnBeAdded and OnBeRemoved to flip the removal flag and notify listeners.
 */
using System;
using System.Runtime.Serialization;

using Microsoft.Xna.Framework;

using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.Sprite;
using MelraRel.Android.GameFramework.UI.Control;

namespace MelraRel.Android.GameFramework
{
	/// <summary>
	/// The KnownType list lets the listed subclasses be serialized and deserialized where a member
	/// is declared as Element.
	/// </summary>
	[DataContract]
	[KnownType(typeof(Message))]
	[KnownType(typeof(Button))]
	[KnownType(typeof(InputBox))]
	[KnownType(typeof(Sprite.Sprite))]
	[KnownType(typeof(DynamicSprite))]
	[KnownType(typeof(UserSprite))]
	[KnownType(typeof(UI.Control.Control))]
	[KnownType(typeof(MultipleAutomaticSprite))]
	[KnownType(typeof(Label))]
	[KnownType(typeof(SingleAutomaticSprite))]
	[KnownType(typeof(Background))]
	public abstract class Element : IDisposable
	{
		/// <summary>
		/// Volatile so that a write by OnBeAdded or OnBeRemoved on one thread is seen by reads on
		/// another.
		/// </summary>
		protected volatile bool beRemoved;

		protected bool isInitialized;

		public bool IsInitialized { get { return isInitialized; } }

		protected bool isAsyncLoaded;

		protected int width;
		protected int height;
		protected float rotation;
		protected float scale = 1f;

		/// <summary>
		/// Internal so code in the same assembly can set the order directly without raising
		/// ZIndexChanged.
		/// </summary>
		internal int zIndex;

		protected Vector2 origin = Vector2.Zero;

		protected Vector2 position = Vector2.Zero;

		public event EventHandler<EventArgs> PositionChanged;
		public event EventHandler<EventArgs> SizeChanged;
		public event EventHandler<ZIndexEventArgs> ZIndexChanged;
		public event EventHandler BeAdded;
		public event EventHandler BeRemoved;
		public event EventHandler<EventArgs> Disposed;

		public object Context { get; internal set; }

		[Obsolete("已弃用，使用Screen或者Layer属性代替。")]
		public object Parent { get; internal set; }

		public GameScreen Screen { get; internal set; }

		public Layer Layer { get; internal set; }

		// You can use this object to tag memory things
		public object Tag { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public Vector2 Origin
		{
			get
			{
				return origin;
			}
			set
			{
				origin = value;
			}
		}

		[DataMember]
		public int ZIndex
		{
			get { return zIndex; }
			set
			{
				if (zIndex != value)
				{
					int previous = zIndex;

					zIndex = value;

					// Before Initialize, z-order changes are silent. After it, listeners get both
					// values, for example 2 then 5 when moving from 2 to 5.
					if (isInitialized && ZIndexChanged != null)
					{
						ZIndexChanged(this, new ZIndexEventArgs(previous, value));
					}
				}
			}
		}

		[DataMember]
		public Vector2 Position
		{
			get { return position; }
			set
			{
				// Assigning an equal vector raises no PositionChanged event.
				if (position != value)
				{
					position = value;

					if (PositionChanged != null)
					{
						PositionChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		[DataMember]
		public Vector2 PositionForIOS
		{
			get
			{
				if (Layer != null && !Layer.isNotHandlePositionForChild)
				{
					return position;
				}
				else
				{
					return position;
				}
			}
		}

		[DataMember]
		public int Width
		{
			get { return width; }
			set
			{
				if (width != value)
				{
					width = value;
					if (SizeChanged != null) SizeChanged(this, EventArgs.Empty);
				}
			}
		}

		public int WidthAfterScale
		{
			// Truncates toward zero; width 101 at scale 0.5 gives 50.
			get { return (int)(width * scale); }
			set
			{
				if (width != value)
				{
					width = value;
					if (SizeChanged != null) SizeChanged(this, EventArgs.Empty);
				}
			}
		}

		[DataMember]
		public int Height
		{
			get { return height; }
			set
			{
				if (height != value)
				{
					height = value;
					if (SizeChanged != null) SizeChanged(this, EventArgs.Empty);
				}
			}
		}

		public int HeightAfterScale
		{
			get { return (int)(height * scale); }
		}

		public Rectangle Bounds
		{
			// The top-left corner is Position minus origin, so position (100,50) with origin
			// (10,10) starts at (90,40). It uses the unscaled size.
			get { return (Position - origin).ToRectangle(Width, Height); }
		}

		public Rectangle BoundsAfterScale
		{
			// Both the origin offset and the size are scaled here, so origin (10,10) at scale 2
			// shifts the corner by (20,20).
			get { return (Position - origin * scale).ToRectangle(WidthAfterScale, HeightAfterScale); }
		}

		[DataMember]
		public float Scale
		{
			get { return scale; }
			// Scale and Rotation setters raise no events, unlike Position and size.
			set { scale = value; }
		}

		[DataMember]
		public float Rotation
		{
			get { return rotation; }
			set { rotation = value; }
		}

		public bool IsLoaded
		{
			get
			{
				// Once BackgroundContent reports the group loaded, the true result is cached and
				// no more queries are made.
				if (!isAsyncLoaded)
				{
					// For a Button named "ok", the group key is "Button_ok".
					isAsyncLoaded = (Context as AEGame).BackgroundContent.CheckLoaded(string.Format("{0}_{1}", GetType().Name, Name));
				}

				return isAsyncLoaded;
			}
		}

		public virtual void Initialize()
		{
			// The flag is set before LoadContent, so overrides and ZIndex changes made during
			// loading already see the element as initialized.
			isInitialized = true;

			LoadContent();
		}

		protected virtual void LoadContent()
		{ }

		/// <summary>
		/// Queues a background load into an explicitly named group; the overload below uses the
		/// element's own group key.
		/// </summary>
		public void Load<T>(string group, string key, string path)
		{
			(Context as AEGame).BackgroundContent.Load<T>(group, key, path);
		}

		public void Load<T>(string key, string path)
		{
			(Context as AEGame).BackgroundContent.Load<T>(string.Format("{0}_{1}", GetType().Name, Name), key, path);
		}

		public T LoadSync<T>(string key, string path)
		{
			// Unlike Load, this returns the asset directly instead of only queuing it.
			return (Context as AEGame).BackgroundContent.LoadSync<T>(string.Format("{0}_{1}", GetType().Name, Name), key, path);
		}

		public T LoadSync<T>(string group, string key, string path)
		{
			return (Context as AEGame).BackgroundContent.LoadSync<T>(group, key, path);
		}

		public void UnLoad(string group)
		{
			(Context as AEGame).BackgroundContent.UnLoad(group);
		}

		/// <summary>
		/// Drops only this element's own group; shared groups must be released through
		/// UnLoad(group).
		/// </summary>
		private void UnLoad()
		{
			(Context as AEGame).BackgroundContent.UnLoad(string.Format("{0}_{1}", GetType().Name, Name));
		}

		public T Get<T>(string group, string key)
		{
			return (Context as AEGame).BackgroundContent.Get<T>(group, key);
		}

		public T Get<T>(string key)
		{
			return (Context as AEGame).BackgroundContent.Get<T>(string.Format("{0}_{1}", GetType().Name, Name), key);
		}

		/// <summary>
		/// Only raises Disposed; it does not unload content.
		/// </summary>
		public void Dispose()
		{
			if (Disposed != null)
				Disposed(this, EventArgs.Empty);
		}

		public virtual void UnloadContent()
		{
			UnLoad();
		}

		internal void OnBeAdded()
		{
			// Clearing the flag means an element that was removed and then re-added is no longer
			// treated as removed.
			beRemoved = false;

			if (BeAdded != null)
				BeAdded(this, null);
		}

		internal void OnBeRemoved()
		{
			beRemoved = true;

			if (BeRemoved != null)
				BeRemoved(this, null);
		}

		/// <summary>
		/// Sets both dimensions and raises SizeChanged at most once. Setting Width and then Height
		/// instead could raise it twice.
		/// </summary>
		protected void InitSize(int width, int height)
		{
			bool changed = false;
			if (this.width != width)
			{
				this.width = width;
				changed = true;
			}
			if (this.height != height)
			{
				this.height = height;
				changed = true;
			}
			if (changed && SizeChanged != null) SizeChanged(this, EventArgs.Empty);
		}
	}
}
