using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Bubble.Screens;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Stubs.Billing;
using Stubs.Server;
using Xunit;

namespace Bubble.Tests
{
    [Collection("game")]
    public class StoreTests
    {
        readonly GameFixture fixture;
        public StoreTests(GameFixture fixture) { this.fixture = fixture; }

        void FramesUntil(Func<bool> done)
        {
            for (int i = 0; i < 1000 && !done(); i++) { fixture.Frames(1); Thread.Sleep(2); }
            Assert.True(done());
        }

        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        static void Tap(GameScreen screen, Element target)
        {
            Vector2 at = Vector2.Transform(target.Position + new Vector2(10, 10), screen.TransformMatrix);
            screen.CheckInput(at, InputType.Pressed, 1, out _);
            screen.CheckInput(at, InputType.Released, 1, out _);
        }

        static Button[] BuyButtons(IAPPaymentScreen store) => Field<Layer>(store, "productListLayer").Children.OfType<Button>().ToArray();

        static int Money { get => StateManager.Shared.Get<int>("GetMoney"); set => StateManager.Shared.Set("GetMoney", value); }

        /// <summary>Opens the store with the home page's store button and waits for the catalogue rows.</summary>
        IAPPaymentScreen OpenStoreFromTheHomePage()
        {
            FramesUntil(() => fixture.Game.Screens.FocusScreen is HomePageScreen && fixture.Game.Screens.FocusScreen.IsActive);
            var home = (HomePageScreen)fixture.Game.Screens.FocusScreen;
            Tap(home, Field<Button>(home, "ShopButton"));
            FramesUntil(() => fixture.Game.Screens.FocusScreen is IAPPaymentScreen s && s.IsActive && BuyButtons(s).Length > 0);
            return (IAPPaymentScreen)fixture.Game.Screens.FocusScreen;
        }

        void Close(IAPPaymentScreen store)
        {
            store.ExitScreen();
            FramesUntil(() => store.ScreenState == ScreenState.RemovedFromStack);
        }

        [Fact]
        public void StoreShowsTheStandInsCatalogueOneRowPerItem()
        {
            var store = OpenStoreFromTheHomePage();
            try
            {
                var list = Field<Layer>(store, "productListLayer");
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
            int money = Money;
            var store = OpenStoreFromTheHomePage();
            try
            {
                Button coins100 = BuyButtons(store).Single(b => b.Name == "coins_100");
                int dialogs = AlertDialog.Shown.Count;
                Tap(store, coins100);
                fixture.Frames(30);
                Assert.Equal(money, Money);
                Assert.Equal(dialogs, AlertDialog.Shown.Count);

                MarketBillingService.PaidAnswers = 1;
                Tap(store, coins100);
                FramesUntil(() => Money != money);
                fixture.Frames(30);
                Assert.Equal(money + 100, Money);
                Assert.Equal(0, MarketBillingService.PaidAnswers);
                Assert.Equal("Purchase Successful", AlertDialog.Shown.Last().Title);
                Assert.Equal((money + 100).ToString(), Field<Label>(store, "lblCoin").Text);
            }
            finally
            {
                MarketBillingService.PaidAnswers = 0;
                Money = money;
                StateManager.Shared.Save();
                Close(store);
            }
        }

        [Fact]
        public void CatalogueFailureShowsTheDialogAndRefreshLoadsItOnceTheServerIsThere()
        {
            var store = OpenStoreFromTheHomePage();
            string old = Environment.GetEnvironmentVariable(GameServerUrl.VariableName);
            var server = new GameServerStandIn();
            try
            {
                Uri address = server.Start();
                server.Stop();
                Environment.SetEnvironmentVariable(GameServerUrl.VariableName, address.ToString());
                Button refresh = Field<Button>(store, "buttonRefresh");
                int dialogs = AlertDialog.Shown.Count;
                Tap(store, refresh);
                Assert.False(refresh.Enabled);
                FramesUntil(() => AlertDialog.Shown.Count > dialogs);
                Assert.Equal("Could not load the store", AlertDialog.Shown.Last().Message);
                Assert.True(refresh.Enabled);

                Environment.SetEnvironmentVariable(GameServerUrl.VariableName, old);
                Tap(store, refresh);
                FramesUntil(() => refresh.Enabled);
                Assert.Equal(3, BuyButtons(store).Length);
            }
            finally
            {
                Environment.SetEnvironmentVariable(GameServerUrl.VariableName, old);
                Close(store);
            }
        }

        [Fact]
        public void TheListFollowsAVerticalDragAndSpringsBack()
        {
            var store = OpenStoreFromTheHomePage();
            try
            {
                MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
                    new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) });
                var pp = fixture.Game.GraphicsDevice.PresentationParameters;
                TouchPanel.DisplayWidth = pp.BackBufferWidth;
                TouchPanel.DisplayHeight = pp.BackBufferHeight;
                void Touch(TouchLocationState state, float y) { addEvent.Invoke(null, new object[] { 7, state, new Vector2(40, y) }); fixture.Frames(1); }

                var list = Field<Layer>(store, "productListLayer");
                float rest = list.Position.Y;
                Touch(TouchLocationState.Pressed, 300);
                for (int y = 310; y <= 360; y += 10) Touch(TouchLocationState.Moved, y);
                Assert.True(list.Position.Y > rest);
                Touch(TouchLocationState.Released, 360);
                FramesUntil(() => list.Position.Y == 90);
            }
            finally { Close(store); }
        }

        [Fact]
        public void GameOverGoesOnWithoutAnAdWhenNoneIsReady()
        {
            FramesUntil(() => fixture.Game.Screens.FocusScreen is HomePageScreen && fixture.Game.Screens.FocusScreen.IsActive);
            bool result = StateManager.Shared.Get<bool>("GameOverResult");
            int model = StateManager.Shared.Get<int>("GameModel");
            var over = new GameOverScreen(false, 2);
            try
            {
                fixture.Game.Navigate(over);
                FramesUntil(() => over.IsActive);
                Assert.True(Field<int>(over, "waitTime") > 0);
                FramesUntil(() => Field<int>(over, "waitTime") == 0);
                Assert.False(fixture.Activity.isIsAdShowd);
                Tap(over, Field<Button>(over, "Button_Menu"));
                FramesUntil(() => fixture.Game.Screens.FocusScreen is HomePageScreen && fixture.Game.Screens.FocusScreen.IsActive);
            }
            finally
            {
                StateManager.Shared.Set("GameOverResult", result);
                StateManager.Shared.Set("GameModel", model);
                StateManager.Shared.Save();
                if (!(fixture.Game.Screens.FocusScreen is HomePageScreen))
                    fixture.Game.Navigate(new HomePageScreen());
            }
        }
    }
}
