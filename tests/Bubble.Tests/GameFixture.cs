using System;
using Bubble;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bubble.Tests
{
    /// <summary>One BubbleGame for the whole run, created as the host creates it: through BubbleActivity.</summary>
    public sealed class GameFixture : IDisposable
    {
        public BubbleActivity Activity { get; }
        public BubbleGame Game { get; }

        public GameFixture()
        {
            Activity = new BubbleActivity();
            Game = Activity.CreateGame();
            Game.RunOneFrame();
        }

        /// <summary>Runs n frames of the game loop.</summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++) Game.Tick();
        }

        public void Dispose() => Game.Dispose();
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
