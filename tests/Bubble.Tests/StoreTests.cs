/*
 * Tests the in-app store screen opened from the home page, plus one game-over screen. The store
 * tests cover its catalogue rows, refresh after a failed load, list dragging, and purchases that
 * update the coin balance kept in StateManager.Shared under "GetMoney". Private screen members are
 * read by name through Field, imported statically from GameFixture. Each store test opens the
 * store through the home page button and closes it in a finally block, waiting for removal so the
 * next test meets a new store. MarketBillingService.PaidAnswers decides whether a purchase comes
 * back paid.
 */
using System.Linq;
using Android.App;
using Bubble.Screens;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Microsoft.Xna.Framework;
using Stubs.Billing;
using Xunit;
using static Bubble.Tests.GameFixture;

namespace Bubble.Tests
{
    [Collection("game")]
    public class StoreTests
    {
        readonly GameFixture fixture;
        public StoreTests(GameFixture fixture) { this.fixture = fixture; }

        /// <summary>
        /// The buy buttons are the Button children of the list layer, in list order.
        /// </summary>
        static Button[] BuyButtons(IAPPaymentScreen store) => Field<Layer>(store, "productListLayer").Children.OfType<Button>().ToArray();

        /// <summary>
        /// Reads and writes the coin balance directly under the "GetMoney" key.
        /// </summary>
        static int Money { get => StateManager.Shared.Get<int>("GetMoney"); set => StateManager.Shared.Set("GetMoney", value); }

        /// <summary>Opens the store with the home page's store button and waits for the catalogue rows.</summary>
        IAPPaymentScreen OpenStoreFromTheHomePage()
        {
            fixture.Tap(fixture.ToHome(), "ShopButton");
            // The catalogue rows arrive after the screen opens, so the wait also needs at least
            // one buy button.
            Assert.True(fixture.WaitFor(() => fixture.Focus is IAPPaymentScreen s && s.IsActive && BuyButtons(s).Length > 0));
            return (IAPPaymentScreen)fixture.Focus;
        }

        void Close(IAPPaymentScreen store)
        {
            store.ExitScreen();
            // Waiting for removal keeps the next test's trip home from meeting this store.
            Assert.True(fixture.WaitFor(() => store.ScreenState == ScreenState.RemovedFromStack));
        }

        [Fact]
        public void StoreShowsTheStandInsCatalogueOneRowPerItem()
        {
            var store = OpenStoreFromTheHomePage();
            try
            {
                var list = Field<Layer>(store, "productListLayer");
                // The catalogue comes back with the highest price first, and names, price texts,
                // titles and positions all follow that order. The rows sit 114 apart, starting at
                // Y 143. Refresh is enabled once loading is done.
                Assert.Equal(new[] { "coins_1000", "coins_300", "coins_100" }, BuyButtons(store).Select(b => b.Name));
                Assert.Equal(new[] { "4.99$", "1.99$", "0.99$" }, BuyButtons(store).Select(b => b.Text));
                Assert.Equal(new[] { "Vault of Coins", "Chest of Coins", "Bag of Coins" }, list.Children.OfType<Label>().Select(l => l.Text));
                Assert.Equal(new[] { 143f, 257f, 371f }, BuyButtons(store).Select(b => b.Position.Y));
                Assert.True(Field<Button>(store, "buttonRefresh").Enabled);
            }
            finally { Close(store); }
        }

        [Fact]
        public void BuyAnsweredUnpaidChangesNoCoinsAndPaidAddsTheGoodsCoinsOnce()
        {
            // The using statement ties the kept coin balance to the end of the test, and Then also
            // sets PaidAnswers back to 0 at that point.
            using var kept = fixture.Keep<int>("GetMoney").Then(() => MarketBillingService.PaidAnswers = 0);
            int money = Money;
            var store = OpenStoreFromTheHomePage();
            try
            {
                Button coins100 = BuyButtons(store).Single(b => b.Name == "coins_100");
                int dialogs = AlertDialog.Shown.Count;
                // With PaidAnswers at 0 the first purchase comes back unpaid. Thirty frames later
                // the balance and the dialog count must be unchanged, so nothing was credited or
                // announced.
                fixture.Tap(store, coins100);
                fixture.Frames(30);
                Assert.Equal(money, Money);
                Assert.Equal(dialogs, AlertDialog.Shown.Count);

                // One paid answer must raise the balance by exactly 100 and keep it there 30
                // frames later, so it is credited once; for example 250 becomes 350. The success
                // dialog and the coin label must show the new total.
                MarketBillingService.PaidAnswers = 1;
                fixture.Tap(store, coins100);
                Assert.True(fixture.WaitFor(() => Money != money));
                fixture.Frames(30);
                Assert.Equal(money + 100, Money);
                Assert.Equal("Purchase Successful", AlertDialog.Shown.Last().Title);
                Assert.Equal((money + 100).ToString(), Field<Label>(store, "lblCoin").Text);
            }
            finally { Close(store); }
        }

        [Fact]
        public void CatalogueFailureShowsTheDialogAndRefreshLoadsItOnceTheServerIsThere()
        {
            var store = OpenStoreFromTheHomePage();
            try
            {
                Button refresh = Field<Button>(store, "buttonRefresh");
                int dialogs = AlertDialog.Shown.Count;
                // Inside this block the server is down: refresh is disabled while the load runs,
                // and the failure dialog then appears.
                using (fixture.ServerDown())
                {
                    fixture.Tap(store, refresh);
                    Assert.False(refresh.Enabled);
                    Assert.True(fixture.WaitFor(() => AlertDialog.Shown.Count > dialogs));
                }
                Assert.Equal("Could not load the store", AlertDialog.Shown.Last().Message);
                // Once the load has failed, refresh is enabled again. With the server back after
                // the block, a second tap reloads the three rows, and refresh turning enabled
                // marks the end of that load.
                Assert.True(refresh.Enabled);

                fixture.Tap(store, refresh);
                Assert.True(fixture.WaitFor(() => refresh.Enabled));
                Assert.Equal(3, BuyButtons(store).Length);
            }
            finally { Close(store); }
        }

        [Fact]
        public void TheListFollowsAVerticalDragAndSpringsBack()
        {
            var store = OpenStoreFromTheHomePage();
            try
            {
                var list = Field<Layer>(store, "productListLayer");
                float rest = list.Position.Y;
                // Seven touch points at x 40 running from y 300 to 360 make a 60-pixel downward
                // drag. The list must follow it down and then settle back at Y 90.
                fixture.Finger(Enumerable.Range(0, 7).Select(i => new Vector2(40, 300 + 10 * i)).ToArray());
                Assert.True(list.Position.Y > rest);
                Assert.True(fixture.WaitFor(() => list.Position.Y == 90));
            }
            finally { Close(store); }
        }

        [Fact]
        public void GameOverGoesOnWithoutAnAdWhenNoneIsReady()
        {
            fixture.ToHome();
            // An endless game has saved its score before its game over comes.
            using var kept = fixture.Keep<bool>("GameOverResult").Keep<int>("GameModel").Set("EndLessSaveData", new SenceLevelData { Score = 10, HighScore = 20 });
            var over = new GameOverScreen(false, 2);
            try
            {
                fixture.Open(over, () => fixture.Game.Navigate(over));
                Assert.True(fixture.WaitFor(() => over.IsActive));
                // waitTime must start above zero and count down to zero; no ad may be shown, and
                // the menu button must lead back to the home page.
                Assert.True(Field<int>(over, "waitTime") > 0);
                Assert.True(fixture.WaitFor(() => Field<int>(over, "waitTime") == 0));
                Assert.False(fixture.Activity.isIsAdShowd);
                fixture.Tap(over, "Button_Menu");
                fixture.On<HomePageScreen>();
            }
            finally { fixture.ToHome(); }
        }
    }
}
