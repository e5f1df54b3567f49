using System;
using Bubble;
using MelraRel.Android.GameFramework;
using Stubs.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bubble.Tests
{
    /// <summary>One BubbleGame for the whole run, created as the host creates it: through BubbleActivity,
    /// with the game's servers pointed at the local stand-in.</summary>
    public sealed class GameFixture : IDisposable
    {
        public GameServerStandIn Server { get; } = new GameServerStandIn();
        public BubbleActivity Activity { get; }
        public BubbleGame Game { get; }
        readonly int gameThread = Environment.CurrentManagedThreadId;

        public GameFixture()
        {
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
                .GetMethod("Run", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic));

        /// <summary>Runs n frames of the game loop.</summary>
        public void Frames(int n)
        {
            if (Environment.CurrentManagedThreadId != gameThread)
                throw new InvalidOperationException("The game runs on the thread that created it: keep tests synchronous (no await).");
            for (int i = 0; i < n; i++)
            {
                Game.Tick();
                runQueuedWork();
            }
        }

        /// <summary>Runs frames until done() holds, for about ten seconds at most.</summary>
        public bool WaitFor(Func<bool> done, int frames = 1000)
        {
            for (int i = 0; i < frames && !done(); i++)
            {
                Frames(1);
                System.Threading.Thread.Sleep(10);
            }
            return done();
        }

        public void Dispose()
        {
            Game.Dispose();
            Server.Stop();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
