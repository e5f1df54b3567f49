using System;
using MelraRel.Android.GameFramework;
using Xunit;

namespace Bubble.Tests
{
    [Collection("game")]
    public class StateManagerTests
    {
        public StateManagerTests(GameFixture fixture) { }

        [Fact]
        public void ValueWrittenIsReadBackByNewStateManagerOverTheSameStore()
        {
            // A fresh root per run keeps stale data from another run or test from satisfying
            // Contains.
            string root = "test_" + Guid.NewGuid().ToString("N");
            var first = new StateManager(root);
            first.Set("GetMoney", 345);
            first.Save();

            var next = new StateManager(root);
            Assert.True(next.Contains("GetMoney"));
            Assert.Equal(345, next.Get<int>("GetMoney"));
            // Clear and save so finished runs don't leave their keys in the store.
            next.Clear();
            next.Save();
        }

        [Fact]
        public void KeyRemovedAndSavedIsGoneForNewStateManager()
        {
            string root = "test_" + Guid.NewGuid().ToString("N");
            var first = new StateManager(root);
            first.Set("TipsIndex", 4);
            first.Save();
            first.Remove("TipsIndex");
            // The removal must be saved as well, because a new StateManager reads only what was
            // saved.
            first.Save();

            Assert.False(new StateManager(root).Contains("TipsIndex"));
        }
    }
}
