/*
 * Serves as the abstract base game. The constructor creates the graphics device manager and the
 * content, screen, audio and effects managers, and stores itself in the static Instance.
 * Initialize registers these as components, along with a debugger, an optional frame-rate counter
 * and an optional GameCenterManager. changeGraphicsSize maps a virtual screen size onto the back
 * buffer through the static ScreenMatrix and DisplayRectangle, and the screen capture uses that
 * rectangle as its default region. PrintScreen only records a request, which the next Draw
 * fulfils. Navigate and Popup fill a target screen's parameters, flag it and add it to the
 * ScreenManager.
 */
using System;
using System.Globalization;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using MelraRel.Android.GameFramework.XNA.Effects;
using System.Threading;
using System.Threading.Tasks;
using MelraRel.Android.GameFramework.XNA.Graphics;
using MelraRel.Android.GameFramework.GameCenter;
using MelraRel.Android.GameFramework.XNA.GameServiceModels;

namespace MelraRel.Android.GameFramework
{

	public abstract class AEGame : Game
	{
		/// <summary>
		/// Back-buffer bounds set by changeGraphicsSize; until that runs it is an empty rectangle,
		/// and PrintScreen overloads without a rectangle pass this value.
		/// </summary>
		public static Rectangle DisplayRectangle;
		public static MessageBoxIcon MessageBoxIcon_Select;
		/// <summary>
		/// Back-buffer dimensions captured on the first changeGraphicsSize call, ordered so
		/// shortSize is not greater than longSize; zero means not yet captured.
		/// </summary>
		int longSize, shortSize;
		/// <summary>
		/// Virtual design size in portrait order (X width, Y height), 480x800 unless a subclass
		/// calls setScreenSize.
		/// </summary>
		internal static Point userScreenSize;
		private FrameRateCounter frameRateCounter;
		private bool scoreloopEnabled;

		#region Public Properties

		/// <summary>
		/// Transform from virtual coordinates to back-buffer pixels, rebuilt by changeGraphicsSize
		/// and identity until then.
		/// </summary>
		public static Matrix ScreenMatrix { get; private set; }
		/// <summary>
		/// Equals userScreenSize, with X and Y swapped when the orientation is not Portrait.
		/// </summary>
		public static Vector2 ScreenSize { get; private set; }
		internal EmbeddedContentManager EmbeddedContent { get; private set; }
		/// <summary>
		/// Set to the most recently constructed game.
		/// </summary>
		public static AEGame Instance { get; set; }
		public BackgroundContentManager BackgroundContent { get; private set; }
		public ScreenManager Screens { get; private set; }
		public AudioManager AudioManager { get; private set; }
		internal EffectsManager EffectsManager { get; private set; }
		public GraphicsDeviceManager Graphics { get; private set; }
		public Debugger Debug { get; private set; }
		public bool DisplayFPS { get; set; }
		public bool IsFullScreen { get { return isFullScreen; } set { isFullScreen = value; } }
		// 多種遊戲模式
		public GameMode[] GameModes { get; set; }
		public GameMode CurrentGameMode { get; set; }

		/// <summary>
		/// Initialize GameCenter support.
		/// </summary>
		public bool GameCenterEnabled { get; set; }

		/// <summary>
		/// GameCenter configuration download Url
		/// </summary>
		public string GameCenterConfigUrl { get; set; }

		public SpriteFont DefaultFont { get; set; }

		public bool UpdateCheck { get; set; }

		private bool isFullScreen = true;



		#endregion

		public AEGame()
		{
			Instance = this;
			// Starts with a single default mode so CurrentGameMode has a value from construction.
			GameModes = new[] { GameMode.Default };
			CurrentGameMode = GameModes[0];
			Graphics = new GraphicsDeviceManager(this);
			BackgroundContent = new BackgroundContentManager(this);
			// Embedded content is given a fixed en-US culture rather than the device culture.
			EmbeddedContent = new EmbeddedContentManager(this, new CultureInfo("en-US"));
			Screens = new ScreenManager(this);
			AudioManager = new AudioManager(this);
			EffectsManager = new EffectsManager(this);
			MessageBoxIcon_Select = MessageBoxIcon.None;
			setScreenSize(new Point(480, 800));
			ScreenMatrix = Matrix.Identity;
		}

		/// <summary>
		/// Subclasses must set IsFullScreen, DisplayFPS and GameCenterEnabled before this runs,
		/// since they are read only here; components are added before base.Initialize so the base
		/// call initializes them too.
		/// </summary>
		protected override void Initialize()
		{
			//設定預設字型
			DefaultFont = EmbeddedContent.Load<SpriteFont>("default_font");
			// Characters missing from the font draw as '*' instead of making text drawing throw.
			DefaultFont.DefaultCharacter = '*';

			Graphics.IsFullScreen = IsFullScreen;

			Graphics.ApplyChanges();

			Components.Add(BackgroundContent);
			Components.Add(Screens);
			Components.Add(AudioManager);
			Components.Add(EffectsManager);
			Debug = new Debugger(this);
			Components.Add(Debug);
			// Read once, so turning DisplayFPS on after Initialize adds no counter.
			if (DisplayFPS)
			{
				frameRateCounter = new FrameRateCounter(this);
				Components.Add(frameRateCounter);
			}

			if (GameCenterEnabled)
				Components.Add(new GameCenterManager (this));
			
			base.Initialize();
		}

		protected override void LoadContent()
		{
			base.LoadContent();
		}

		protected override void UnloadContent()
		{
			base.UnloadContent();
		}

		/// <summary>
		/// Base handling runs first, then the GameCenterManager if one exists, then each screen in
		/// ScreenManager order.
		/// </summary>
		protected override void OnActivated(object sender, EventArgs e)
		{
			base.OnActivated(sender, e);
			if (GameCenterManager.Current != null)
				GameCenterManager.Current.OnActivated(e);
			
			if (Screens.Count > 0)
			{
				foreach (var screen in Screens.GetScreens())
					screen.Activated(e);
			}
		}

		/// <summary>
		/// Screens that report Exiting are asked to exit right after being deactivated.
		/// </summary>
		protected override void OnDeactivated(object sender, EventArgs e)
		{
			base.OnDeactivated(sender, e);
			if (GameCenterManager.Current != null)
				GameCenterManager.Current.OnDeactivated(e);

			if (RecommendGameManager.Current != null)
				RecommendGameManager.Current.OnDeactivated();

			if (Screens.Count > 0)
			{
				foreach (var screen in Screens.GetScreens())
				{
					screen.Deactivated(e);
					if (screen.Exiting)
						screen.ExitScreen();
				}
			}
		}

		/// <summary>
		/// Empty hook for subclasses to react when a PurchasedProperty is used.
		/// </summary>
		public virtual void OnPropertyUsed(PurchasedProperty property)
		{
		}

		protected override void Update(GameTime gameTime)
		{
			// Queued GameServiceRequest handbacks run here on the update loop, before the
			// components update.
			Networking.GameServiceRequest.RunHandBacks();
			base.Update(gameTime);
		}


		/// <summary>
		/// Makes changes to the screen size of the game window at runtime
		/// </summary>
		/// <param name="orientation">WindowsPhone Orientation</param> 
		public void changeGraphicsSize(DisplayOrientation orientation)
		{
			// Uses the design size as the virtual size, so userScreenSize is what gets mapped onto
			// the back buffer.
			changeGraphicsSize(orientation, new Vector2(userScreenSize.X, userScreenSize.Y));
		}

		public static float ScaleX = 0f, ScaleY = 0f;
		protected static bool ScaleXY = true;
		public static float min;
		/// <summary>
		/// Example: in landscape with an 800x480 back buffer and userThinkScreenSize 320x480, the
		/// swapped virtual size is 480x320, so scaleX = 800/480 ≈ 1.667, scaleY = 480/320 = 1.5 and
		/// min = 1.5.
		/// </summary>
		public void changeGraphicsSize(DisplayOrientation orientation, Vector2 userThinkScreenSize)
		{
			var _screenSize = Vector2.Zero;
			// Store the WP default width and height if not already
			if (shortSize == 0) {
				shortSize = Graphics.PreferredBackBufferWidth;
				longSize = Graphics.PreferredBackBufferHeight;

				// Sorting makes the pair independent of which orientation the device reported
				// first.
				if (shortSize > longSize)
				{
					int t = longSize;
					longSize = shortSize;
					shortSize = t;
				}
			}

			// Check orientation change type
			if (orientation != DisplayOrientation.Portrait)
			{
				ScreenSize = new Vector2(userScreenSize.Y, userScreenSize.X);
				_screenSize = new Vector2(userThinkScreenSize.Y, userThinkScreenSize.X);

				// Update changes
				Graphics.PreferredBackBufferWidth = longSize;
				Graphics.PreferredBackBufferHeight = shortSize;
				Graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft;
				Graphics.ApplyChanges();
			}

			if (orientation == DisplayOrientation.Portrait)
			{
				ScreenSize = new Vector2(userScreenSize.X, userScreenSize.Y);
				_screenSize = new Vector2(userThinkScreenSize.X, userThinkScreenSize.Y);

				// Update changes
				Graphics.PreferredBackBufferWidth = shortSize;
				Graphics.PreferredBackBufferHeight = longSize;
				Graphics.SupportedOrientations = DisplayOrientation.Portrait;
				Graphics.ApplyChanges();
			}

			// Update screen scaling factor
			DisplayRectangle = new Rectangle(0, 0, Graphics.PreferredBackBufferWidth, Graphics.PreferredBackBufferHeight);
			// A zero component in userThinkScreenSize gives an infinite scale factor here.
			var scaleX = Graphics.PreferredBackBufferWidth / (float)_screenSize.X;
			var scaleY = Graphics.PreferredBackBufferHeight / (float)_screenSize.Y;
			// With ScaleXY, the single factor min keeps the aspect ratio. In landscape the virtual
			// area is centred: for 480x320 at min 1.5 it becomes 720x480, and the translations
			// place its left edge at -240*1.5+400 = 40. In portrait it scales from the top-left
			// corner. Without ScaleXY, each axis stretches independently.
			if (ScaleXY)
			{
				min = Math.Min(scaleX, scaleY);
				if (Graphics.PreferredBackBufferWidth > Graphics.PreferredBackBufferHeight)
				{
					ScreenMatrix = 
						Matrix.CreateTranslation(-_screenSize.X * 0.5f, -_screenSize.Y * 0.5f, 0) *
						Matrix.CreateScale(min, min, 1) *
						Matrix.CreateTranslation(Graphics.PreferredBackBufferWidth * 0.5f, Graphics.PreferredBackBufferHeight * 0.5f, 0);
				}
				else
				{
					ScreenMatrix = Matrix.CreateScale(min, min, 1);
				}
			}
			else
			{
				ScaleX = scaleX;
				ScaleY = scaleY;
				ScreenMatrix = Matrix.CreateScale(scaleX, scaleY, 1);
			}

			// Screens are notified last, after ScreenMatrix and DisplayRectangle hold the new
			// values.
			ScreenManager.Current.changeGraphicsSize();
		}

		/// <summary>
		/// Equal to the identity, since the translation is zero.
		/// </summary>
		public static readonly Matrix DefaultMatrix = Matrix.CreateTranslation(Vector3.Zero);

		#region PrintScreen

		/// <summary>
		/// Pending capture request, written by PrintScreen and consumed by the next Draw; a second
		/// request before that Draw replaces the first, including its callback.
		/// </summary>
		bool capture;
		Color captureBackgroundColor;
		Rectangle captureRectangle;
		bool captureBlackAndWhite;
		PrintScreenScope captureScope;
		Action<Texture2D> captured;

		public void PrintScreen(Action<Texture2D> completed)
		{
			PrintScreen(Color.White, DisplayRectangle, PrintScreenScope.FullScreen, false, completed);
		}

		public void PrintScreen(bool blackAndWhite, Action<Texture2D> completed)
		{
			PrintScreen(Color.White, DisplayRectangle, PrintScreenScope.FullScreen, blackAndWhite, completed);
		}

		public void PrintScreen(Color backgroundColor, bool blackAndWhite, Action<Texture2D> completed)
		{
			PrintScreen(backgroundColor, DisplayRectangle, PrintScreenScope.FullScreen, blackAndWhite, completed);
		}

		public void PrintScreen(Color backgroundColor, Rectangle rectangle, bool blackAndWhite, Action<Texture2D> completed)
		{
			PrintScreen(backgroundColor, rectangle, PrintScreenScope.FullScreen, blackAndWhite, completed);
		}

		/// <summary>
		/// Only records the request; nothing is rendered until the next Draw, and the callback is
		/// later invoked on a thread-pool task.
		/// </summary>
		public void PrintScreen(Color backgroundColor, Rectangle rectangle, PrintScreenScope scope, bool blackAndWhite, Action<Texture2D> completed)
		{
			capture = true;
			captureBackgroundColor = backgroundColor;
			captureRectangle = rectangle;
			captureScope = scope;
			captureBlackAndWhite = blackAndWhite;
			captured = completed;
		}


		/// <summary>
		/// Lock key shared by BeginDraw and EndDraw so that each frame is drawn while it is held.
		/// </summary>
		string MonitorOBJ = "AEGameGraphicsDeviceControl";
		protected override bool BeginDraw()
		{
			// The lock taken here is released in EndDraw when drawing begins, otherwise here, so
			// BeginDraw and EndDraw must stay paired on the same thread.
			Monitor.Enter(MonitorOBJ);
			bool began = false;
			try
			{
				began = base.BeginDraw();
			}
			finally
			{
				if (!began)
					Monitor.Exit(MonitorOBJ);
			}
			return began;
		}

		protected override void Draw(GameTime gameTime)
		{
			// The capture draws into an off-screen target the size of the viewport, scoped to the
			// focus layer, the focus screen or the whole game, and then the frame is drawn again
			// to the back buffer.
			if (capture)
			{
				var renderTarget = new RenderTarget2D(GraphicsDevice, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
				GraphicsDevice.SetRenderTarget(renderTarget);
				GraphicsDevice.Clear(captureBackgroundColor);

				switch (captureScope)
				{
					case PrintScreenScope.TopLayer:
						// TopLayer and TopScreen draw with a new AESpriteBatch and require
						// Screens.FocusScreen to be set.
						Screens.FocusScreen.FocusLayer.InternalDraw(new AESpriteBatch(GraphicsDevice), gameTime.ElapsedGameTime, gameTime.TotalGameTime);
						break;
					case PrintScreenScope.TopScreen:
						Screens.FocusScreen.InternalDraw(new AESpriteBatch(GraphicsDevice), gameTime.ElapsedGameTime, gameTime.TotalGameTime);
						break;
					case PrintScreenScope.FullScreen:
					default:
						base.Draw(gameTime);
						break;
				}

				if (renderTarget != null)
				{
					capture = false;
					GraphicsDevice.SetRenderTarget(null);

					Texture2D capturedPicture = null;
					Color[] data = null;
					// A sub-rectangle is copied into a new texture; when the full DisplayRectangle
					// is requested, the render target itself becomes the result.
					if (captureRectangle != DisplayRectangle)
					{
						capturedPicture = new Texture2D(GraphicsDevice, captureRectangle.Width, captureRectangle.Height);

						data = new Color[captureRectangle.Width * captureRectangle.Height];
						renderTarget.GetData(0, captureRectangle, data, 0, data.Length);

						if (captureBlackAndWhite)
						{
							for (int i = 0; i < data.Length; i++)
							{
								// Grayscale is the plain mean summed as int, so (255, 0, 0)
								// becomes 85 in all three channels; alpha is kept.
								byte g = (byte)((data[i].R + data[i].G + data[i].B) / 3);
								data[i].R = data[i].G = data[i].B = g;
							}
						}

						capturedPicture.SetData(data);
					}
					else
					{
						capturedPicture = renderTarget;
						if (captureBlackAndWhite)
						{
							data = new Color[capturedPicture.Width * capturedPicture.Height];
							capturedPicture.GetData(data, 0, data.Length);

							for (int i = 0; i < data.Length; i++)
							{
								byte g = (byte)((data[i].R + data[i].G + data[i].B) / 3);
								data[i].R = data[i].G = data[i].B = g;
							}
							capturedPicture.SetData(data);
						}
					}

					// The callback runs on a thread-pool task rather than the draw thread, and is
					// cleared after it runs so this request delivers only once.
					Task.Run(() =>
					{
						if (captured != null)
						{
							captured(capturedPicture);
							captured = null;
						}
					});
				}
				else
				{
					GraphicsDevice.SetRenderTarget(null);
				}

				// Draws the normal frame to the back buffer so the visible frame still appears
				// after a capture.
				base.Draw(gameTime);
				return;
			}

			base.Draw(gameTime);

		}
		/// <summary>
		/// Releases the lock taken in BeginDraw even when presenting throws.
		/// </summary>
		protected override void EndDraw()
		{
			try
			{
				base.EndDraw();
			}
			finally
			{
				Monitor.Exit(MonitorOBJ);
			}
		}
		#endregion


		#region Navigate

		public void Navigate(GameScreen target, params NavigationParameter[] parameters)
		{
			Navigate(target, null, parameters);
		}

		/// <summary>
		/// Does nothing while target.navigatingTo is set, so a second call for the same screen adds
		/// it only once.
		/// </summary>
		public void Navigate(GameScreen target, AEFiniteTimeEffect targetEffect, params NavigationParameter[] parameters)
		{
			if (target.navigatingTo == false)
			{
				//push in parameters
				foreach (NavigationParameter parameter in parameters)
				{
					// Parameters with the same key overwrite earlier ones, so the last value wins.
					target.Parameters[parameter.Key] = parameter.Value;
				}

				var source = ScreenManager.Current.GetScreens();
				target.navigatingTo = true;
				if (targetEffect != null)
					target.transitionEffect = targetEffect;

				// Each screen currently in the manager is marked as leaving toward target; with an
				// effect, each also gets a delay of the same duration, so it stays while the
				// target transitions in.
				for (var i = 0; i < source.Length; i++)
				{
					source[i].navigatingFrom = true;
					source[i].nextScreen = target;

					if (targetEffect != null)
						source[i].transitionEffect = new AEDelayEffect(targetEffect.Duration);
				}

				ScreenManager.Current.AddScreen(target);
			}
		}

		public void Popup(GameScreen target, params NavigationParameter[] parameters)
		{
			Popup(target, null, parameters);
		}

		/// <summary>
		/// Unlike Navigate, this does not check navigatingTo and does not mark current screens as
		/// leaving, so the popup stacks over them; the effect is assigned after AddScreen.
		/// </summary>
		public void Popup(GameScreen target, AEFiniteTimeEffect targetEffect, params NavigationParameter[] parameters)
		{
			target.navigatingTo = true;
			target.IsPopup = true;

			//push in parameters
			foreach (NavigationParameter parameter in parameters)
			{
				target.Parameters[parameter.Key] = parameter.Value;
			}
			ScreenManager.Current.AddScreen(target);

			if (targetEffect != null)
				target.transitionEffect = targetEffect;
		}

		#endregion

		/// <summary>
		/// Changes only the design size, which takes effect at the next changeGraphicsSize call.
		/// </summary>
		protected void setScreenSize(Point erScreenSize)
		{
			userScreenSize = erScreenSize;
		}


	}
}
