using System;
using System.Threading;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.XNA.GameServiceModels;
using Stubs.Server;
using Xunit;

namespace Bubble.Tests
{
    [Collection("game")]
    public class GameServiceTests
    {
        readonly GameFixture fixture;
        public GameServiceTests(GameFixture fixture) { this.fixture = fixture; }

        GameServiceResult GetItemsFrom(Uri server)
        {
            string before = Environment.GetEnvironmentVariable(GameServerUrl.VariableName);
            Environment.SetEnvironmentVariable(GameServerUrl.VariableName, server.ToString());
            try
            {
                GameServiceResult result = null;
                using var done = new ManualResetEventSlim();
                GameService.GetItems(103, "en-US", r => { result = r; done.Set(); });
                // The game loop runs meanwhile, as it would while the request is out.
                for (int i = 0; i < 1000 && !done.IsSet; i++) { fixture.Frames(1); Thread.Sleep(10); }
                Assert.True(done.IsSet, "callback never came");
                return result;
            }
            finally { Environment.SetEnvironmentVariable(GameServerUrl.VariableName, before); }
        }

        [Fact]
        public void CatalogueComesBackThroughGetItemsFromTheStandIn()
        {
            GameServiceResult result = GetItemsFrom(fixture.Server.BaseUri);
            Assert.Null(result.Error);
            Item[] items = Assert.IsType<Item[]>(result.State);
            Assert.Equal(3, items.Length);
            Assert.Equal("coins_100", items[0].Description);
            Assert.Equal(100, items[0].GoodsList[0].Amount);
        }

        [Fact]
        public void RequestToAStandInThatIsNotRunningReachesTheCallbackAsError()
        {
            var server = new GameServerStandIn();
            Uri address = server.Start();
            server.Stop();
            GameServiceResult result = GetItemsFrom(address);
            Assert.NotNull(result.Error);
            Assert.Null(result.State);
        }
    }
}
