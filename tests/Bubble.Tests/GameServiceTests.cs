using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.XNA.GameServiceModels;
using Xunit;

namespace Bubble.Tests
{
    [Collection("game")]
    public class GameServiceTests
    {
        readonly GameFixture fixture;
        public GameServiceTests(GameFixture fixture) { this.fixture = fixture; }

        /// <summary>
        /// The result stays null until the callback fires, and WaitFor runs frames while it waits.
        /// </summary>
        GameServiceResult GetItems()
        {
            GameServiceResult result = null;
            GameService.GetItems(103, "en-US", r => result = r);
            // The game loop runs meanwhile, as it would while the request is out.
            Assert.True(fixture.WaitFor(() => result != null), "callback never came");
            return result;
        }

        [Fact]
        public void CatalogueComesBackThroughGetItemsFromTheStandIn()
        {
            GameServiceResult result = GetItems();
            Assert.Null(result.Error);
            Item[] items = Assert.IsType<Item[]>(result.State);
            Assert.Equal(3, items.Length);
            Assert.Equal("coins_100", items[0].Description);
            Assert.Equal(100, items[0].GoodsList[0].Amount);
        }

        [Fact]
        public void RequestToAStandInThatIsNotRunningReachesTheCallbackAsError()
        {
            GameServiceResult result;
            using (fixture.ServerDown()) result = GetItems();
            Assert.NotNull(result.Error);
            Assert.Null(result.State);
        }
    }
}
