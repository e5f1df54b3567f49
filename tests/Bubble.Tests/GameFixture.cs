using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Bubble.Screens;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Stubs.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bubble.Tests
{
    /// <summary>One BubbleGame for the whole run, created as the host creates it: through BubbleActivity,
    /// with the game's servers pointed at the local stand-in and its saved state in a fresh folder.</summary>
    public sealed class GameFixture : IDisposable
    {
        public GameServerStandIn Server { get; } = new GameServerStandIn();
        public BubbleActivity Activity { get; }
        public BubbleGame Game { get; }
        public GameScreen Focus => Game.Screens.FocusScreen;
        readonly int gameThread = Environment.CurrentManagedThreadId;
        readonly string data = Path.Combine(Path.GetTempPath(), "bubble-tests-" + Guid.NewGuid().ToString("N"));

        public GameFixture()
        {
            // IsolatedStorage and the sd card live under LocalApplicationData, which follows XDG_DATA_HOME.
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            Environment.SetEnvironmentVariable(GameServerUrl.VariableName, Server.Start().ToString());
            Activity = new BubbleActivity();
            Game = Activity.CreateGame();
            // The caller's part of GameCenter: BubbleGame leaves it off.
            Game.GameCenterEnabled = true;
            Game.GameCenterConfigUrl = Server.BaseUri + "gamecenter/config.xml";
            Game.RunOneFrame();
        }

        // MonoGame's own loop also runs the graphics work queued from other threads after each tick.
        static readonly Action runQueuedWork = (Action)Delegate.CreateDelegate(typeof(Action),
            typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic));

        /// <summary>Runs n frames of the game loop.</summary>
        public void Frames(int n)
        {
            if (Environment.CurrentManagedThreadId != gameThread)
                throw new InvalidOperationException("The game runs on the thread that created it: keep tests synchronous (no await).");
            NoContext(() =>
            {
                for (int i = 0; i < n; i++)
                {
                    Game.Tick();
                    runQueuedWork();
                }
            });
        }

        /// <summary>Runs the game's code as on the device, where its thread has no SynchronizationContext: WebClient posts
        /// its answers to the one it finds, and xunit's per-test one would wait for them past the test, on another thread.</summary>
        public static void NoContext(Action a)
        {
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try { a(); } finally { SynchronizationContext.SetSynchronizationContext(context); }
        }

        /// <summary>Runs frames until done() holds, for about ten seconds at most.</summary>
        public bool WaitFor(Func<bool> done, int frames = 1000)
        {
            for (int i = 0; i < frames && !done(); i++)
            {
                Frames(1);
                Thread.Sleep(10);
            }
            return done();
        }

        /// <summary>Waits until the focus is an active T.</summary>
        public T On<T>() where T : GameScreen
        {
            Assert.True(WaitFor(() => Focus is T && Focus.IsActive), "still on " + Focus?.GetType().Name);
            return (T)Focus;
        }

        /// <summary>The home page, active: past the splash, from any other screen, the rating prompt declined.</summary>
        public HomePageScreen ToHome()
        {
            Assert.True(WaitFor(() => !(Focus is SplashScreen) && Focus.IsActive), "still on " + Focus?.GetType().Name);
            if (!(Focus is HomePageScreen || Focus is RatingScreen)) { var home = new HomePageScreen(); Open(home, () => Focus.Navigate(home)); }
            Assert.True(WaitFor(() => { if (Focus is RatingScreen r && r.IsActive) Tap(r, "button_no"); return Focus is HomePageScreen && Focus.IsActive; }));
            return (HomePageScreen)Focus;
        }

        static FieldInfo FieldOf(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance) is FieldInfo f) return f;
            throw new MissingFieldException(name);
        }

        public static T Field<T>(object o, string name) => (T)FieldOf(o, name).GetValue(o);

        public static void Put(object o, string name, object value) => FieldOf(o, name).SetValue(o, value);

        /// <summary>A finger down and up on the middle of a control, in window space as the screen's input gets it.</summary>
        public void Tap(GameScreen s, Element c)
        {
            Rectangle r = (c as Button)?.ClickBounds ?? Rectangle.Empty;
            Vector2 at = (r != Rectangle.Empty ? r : c.Bounds).Center.ToVector2();
            if (!((MelraRel.Android.GameFramework.Interface.IDrawable)c).ParentMatrixDisabled)
                at = Vector2.Transform(at, c.Layer != null ? c.Layer.TransformMatrix : s.TransformMatrix);
            NoContext(() => s.CheckInput(at, InputType.Pressed, 1, out _)); Frames(1);
            NoContext(() => s.CheckInput(at, InputType.Released, 1, out _));
        }

        public void Tap(GameScreen s, string button) => Tap(s, Field<Button>(s, button));

        /// <summary>Touches at a point of the 480x800 design space, a frame after each.</summary>
        public void Touch(GameScreen s, Vector2 p, params InputType[] types)
        {
            foreach (var t in types) { NoContext(() => s.CheckInput(Vector2.Transform(p, s.TransformMatrix), t, 1, out _)); Frames(1); }
        }

        static readonly MethodInfo addTouch = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) });

        /// <summary>A finger on the touch panel along the path (window space), for the screens that read gestures.</summary>
        public void Finger(params Vector2[] path)
        {
            Frames(10);
            for (int i = 0; i < path.Length; i++)
            {
                addTouch.Invoke(null, new object[] { 3, i == 0 ? TouchLocationState.Pressed : i == path.Length - 1 ? TouchLocationState.Released : TouchLocationState.Moved, path[i] });
                Frames(1);
            }
        }

        /// <summary>Opens a screen (open pops it up or navigates to it), which loads textures on this thread. A screen whose set-up
        /// throws is taken off the stack again and the screens that it was to replace stay, so that the tests after it find a
        /// usable game.</summary>
        public void Open(GameScreen s, Action open)
        {
            try { open(); }
            catch
            {
                if (Array.IndexOf(Game.Screens.GetScreens(), s) >= 0) Game.Screens.RemoveScreen(s.Name);
                foreach (var left in Game.Screens.GetScreens())
                    if (Field<GameScreen>(left, "nextScreen") == s) { Put(left, "nextScreen", null); Put(left, "navigatingFrom", false); }
                throw;
            }
        }

        public void Popup(GameScreen s) => Open(s, () => Game.Popup(s));

        /// <summary>Keeps StateManager.Shared keys (and whatever else is added) and puts them back, saved, on Dispose.</summary>
        public Kept Keep<T>(params string[] keys) => new Kept().Keep<T>(keys);

        /// <summary>Points the game's servers at a stand-in that is no longer running, until Dispose.</summary>
        public Kept ServerDown()
        {
            var stopped = new GameServerStandIn();
            Environment.SetEnvironmentVariable(GameServerUrl.VariableName, stopped.Start().ToString());
            stopped.Stop();
            return new Kept().Then(() => Environment.SetEnvironmentVariable(GameServerUrl.VariableName, Server.BaseUri.ToString()));
        }

        public void Dispose()
        {
            Game.Dispose();
            Server.Stop();
            try { Directory.Delete(data, true); } catch (IOException) { }
        }
    }

    public sealed class Kept : IDisposable
    {
        static StateManager Sm => StateManager.Shared;
        readonly List<Action> undo = new List<Action>();

        public Kept Keep<T>(params string[] keys)
        {
            foreach (string key in keys)
            {
                bool had = Sm.Contains(key);
                T old = Sm.Get<T>(key);
                undo.Add(() => { if (had) Sm.Set(key, old); else Sm.Remove(key); });
            }
            return this;
        }

        public Kept Set<T>(string key, T value) { Keep<T>(key); Sm.Set(key, value); return this; }

        public Kept Then(Action restore) { undo.Add(restore); return this; }

        public void Dispose()
        {
            for (int i = undo.Count - 1; i >= 0; i--) undo[i]();
            Sm.Save();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
