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

        /// <summary>Runs n frames of the game loop.</summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++) Game.Tick();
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
