using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace MelraRel.Android.GameFramework
{
	/// <summary>
	/// Holds the screen stack (last added on top). Each frame only the top screen gets the input,
	/// every screen is updated and then drawn from the bottom up.
	/// </summary>
	public sealed class ScreenManager : DrawableGameComponent
	{
		private List<GameScreen> screens = new List<GameScreen>();
		private AESpriteBatch spriteBatch;
		private bool initialized;

		public static ScreenManager Current { get; private set; }

		public RasterizerState ScissorTestEnabledRasterizerState { get; private set; }

		public RasterizerState ScissorTestDisabledRasterizerState { get; private set; }

		public int Count { get { return screens.Count; } }

		public GameScreen FocusScreen { get { return screens.LastOrDefault(); } }

		public ScreenManager(AEGame game)
			: base(game)
		{
			Current = this;
			ScissorTestEnabledRasterizerState = new RasterizerState { ScissorTestEnable = true };
			ScissorTestDisabledRasterizerState = new RasterizerState { ScissorTestEnable = false };
		}

		protected override void LoadContent()
		{
			spriteBatch = new AESpriteBatch(GraphicsDevice);
			initialized = true;
			// Screens added before the device existed are initialised now.
			foreach (GameScreen screen in screens.ToArray())
				screen.Initialize();
		}

		public GameScreen[] GetScreens()
		{
			return screens.ToArray();
		}

		/// <summary>
		/// The top screen of that name, or null.
		/// </summary>
		public GameScreen GetScreen(string name)
		{
			return screens.LastOrDefault(s => s.Name == name);
		}

		/// <summary>
		/// An unnamed screen is named after its type. A screen navigated to records the screens it
		/// leaves as its back history, unless it already has one (GoBack hands it over).
		/// </summary>
		public void AddScreen(GameScreen screen)
		{
			if (string.IsNullOrEmpty(screen.Name))
				screen.Name = screen.GetType().Name;

			List<BackEntity> back = screens.Where(s => s.nextScreen == screen).Select(s => new BackEntity(s.GetType(), s.ZIndex, s.IsPopup,
				s.Parameters, s.BackEntities, s.adVisible, s.adWidth, s.adHeight, s.adPosition, s.adZIndex)).ToList();
			if (back.Count > 0)
				screen.BackEntities = back;

			screen.Context = Game;
			screens.Add(screen);
			UpdateScreenStates();
			if (initialized)
				screen.Initialize();
			screen.OnBeAdded();
		}

		/// <summary>
		/// Removes the top exiting screen of that name, else the top one of that name.
		/// </summary>
		public void RemoveScreen(string name)
		{
			GameScreen screen = screens.LastOrDefault(s => s.Name == name && s.Exiting) ?? GetScreen(name);
			if (screen == null)
				return;

			screen.OnBeRemoved();
			screens.Remove(screen);
			screen.ScreenState = ScreenState.RemovedFromStack;
			screen.UnloadContent();
			UpdateScreenStates();
		}

		public override void Update(GameTime gameTime)
		{
			UpdateScreenStates();

			if (screens.Count > 0)
				FocusScreen.HandleInput(InputState.Current);

			foreach (GameScreen screen in screens.ToArray())
				screen.InternalUpdate(gameTime.ElapsedGameTime, gameTime.TotalGameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			foreach (GameScreen screen in screens.ToArray())
				screen.InternalDraw(spriteBatch, gameTime.ElapsedGameTime, gameTime.TotalGameTime);
		}

		internal void changeGraphicsSize()
		{
			foreach (GameScreen screen in screens)
				screen.changeGraphicsSize();
		}

		private void UpdateScreenStates()
		{
			bool hidden = false, suspended = false;
			for (int i = screens.Count - 1; i >= 0; i--)
			{
				GameScreen screen = screens[i];
				if (screen.Exiting || screen.NavigatingFrom)
					screen.ScreenState = ScreenState.TransitionOff;
				else if (screen.NavigatingTo)
					screen.ScreenState = ScreenState.TransitionOn;
				else
					screen.ScreenState = hidden ? ScreenState.Hidden : suspended ? ScreenState.Suspended : ScreenState.Active;

				if (screen.IsPopup)
					suspended = true;
				else
					hidden = true;
			}
		}
	}
}
