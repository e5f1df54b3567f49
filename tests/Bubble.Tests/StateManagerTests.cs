/*
 * Tests that values saved through a StateManager under one root are seen by a new StateManager
 * over the same root, that saved removals stick, and how reads resolve across app versions. The
 * version test changes the shared fixture's version name and restores it in the finally block.
 */
using System;
using MelraRel.Android.GameFramework;
using Xunit;

namespace Bubble.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one after another, so changing the shared version name
    /// cannot race other tests.
    /// </summary>
    [Collection("game")]
    public class StateManagerTests
    {
        readonly GameFixture fixture;

        public StateManagerTests(GameFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void ValueWrittenIsReadBackByNewStateManagerOverTheSameStore()
        {
            // A fresh GUID root, as 32 hex digits with no dashes, keeps each test's store apart
            // from other tests and earlier runs.
            string root = "test_" + Guid.NewGuid().ToString("N");
            var first = new StateManager(root);
            first.Set("GetMoney", 345);
            first.Save();

            var next = new StateManager(root);
            Assert.True(next.Contains("GetMoney"));
            Assert.Equal(345, next.Get<int>("GetMoney"));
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
            first.Save();

            Assert.False(new StateManager(root).Contains("TipsIndex"));
        }

        [Fact]
        public void AnUpdatedAppReadsEachKeyFromTheNewestVersionThatHasIt()
        {
            string root = "test_" + Guid.NewGuid().ToString("N");
            var packages = fixture.Activity.PackageManager;
            string own = packages.OwnVersionName;
            try
            {
                foreach (var (version, money) in new[] { ("9.0", 9), ("10.0", 10) })
                {
                    packages.OwnVersionName = version;
                    var old = new StateManager(root);
                    old.Set("GetMoney", money);
                    // Score is saved only under 9.0, so reading it under 11.0 must skip 10.0,
                    // which has GetMoney but not Score.
                    if (money == 9) old.Set("Score", 9);
                    old.Save();
                }
                // Nothing is saved under 11.0, so every read must come from an older version.
                packages.OwnVersionName = "11.0";
                var updated = new StateManager(root);
                // GetMoney gives 10 because 10.0 is newer than 9.0, and Score gives 9 because only
                // 9.0 has it.
                Assert.Equal((10, 9), (updated.Get<int>("GetMoney"), updated.Get<int>("Score")));
                updated.Clear();
                updated.Save();
            }
            finally { packages.OwnVersionName = own; }
        }
    }
}
