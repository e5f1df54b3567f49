using System;
using System.Collections.Generic;
using MelraRel.Android.GameFramework.GameCenter;
using Xunit;

namespace Bubble.Tests
{
    [Collection("game")]
    public class GameCenterTests
    {
        readonly GameFixture f;
        public GameCenterTests(GameFixture f) { this.f = f; }

        // The fixture, as the game's caller, sets GameCenterEnabled and the config URL before the game starts,
        // so AEGame creates the manager.
        static GameCenterManager Manager() => GameCenterManager.Current;

        /// <summary>
        /// Answers come back through game loop frames, so a few frames run for the logout to take
        /// effect.
        /// </summary>
        void LoggedOut(GameCenterManager gc) { if (gc.IsLogin) { gc.Logout(); f.Frames(3); } }

        [Fact]
        public void LoginLobbyLevelsAndQuickJoinReachTheirEvents()
        {
            var gc = Manager();
            LoggedOut(gc);
            var seen = new List<string>();
            EventHandler<PlayerEventArgs> login = (s, e) => seen.Add("login");
            EventHandler lobby = (s, e) => seen.Add("lobby"), levels = (s, e) => seen.Add("levels"), joined = (s, e) => seen.Add("game");
            gc.LoginSucceed += login; gc.TheLobbyJoined += lobby; gc.LevelLoaded += levels; gc.GameJoined += joined;
            try
            {
                // Login is called twice, yet the expected list holds one "login", so a second call
                // while the first is out must not raise LoginSucceed again.
                gc.Login(); gc.Login(); f.Frames(5);
                gc.JoinTheLobby(); f.Frames(3);
                gc.LoadLevels(); f.Frames(3);
                // Array.Find returns null when no level is free, which would turn this into the
                // null-level error case.
                gc.QuickJoinGame(Array.Find(gc.Levels, l => l.IsFree)); f.Frames(3);
                Assert.Equal(new[] { "login", "lobby", "levels", "game" }, seen);
                Assert.True(gc.IsLogin);
                Assert.NotNull(gc.Self.AEUserId);
                Assert.NotNull(gc.CurrentGame);
            }
            finally { gc.LoginSucceed -= login; gc.TheLobbyJoined -= lobby; gc.LevelLoaded -= levels; gc.GameJoined -= joined; }
        }

        [Fact]
        public void ACallBeforeLoginRaisesError20100()
        {
            var gc = Manager();
            LoggedOut(gc);
            var codes = new List<int>();
            EventHandler<GameCenterExceptionEventArgs> h = (s, e) => codes.Add(e.Code);
            gc.ErrorHandler += h;
            gc.JoinTheLobby();
            gc.ErrorHandler -= h;
            // No frames run between the call and the check, so error 20100 is raised at once and
            // only once.
            Assert.Equal(new[] { 20100 }, codes);
        }

        [Fact]
        public void ANullLevelRaises20007And20008()
        {
            var gc = Manager();
            var codes = new List<int>();
            EventHandler<GameCenterExceptionEventArgs> h = (s, e) => codes.Add(e.Code);
            gc.ErrorHandler += h;
            gc.CreateGame(null);
            gc.QuickJoinGame(null);
            gc.ErrorHandler -= h;
            // Neither call needs a login: CreateGame(null) reports 20007 and QuickJoinGame(null)
            // reports 20008, in call order and without a frame.
            Assert.Equal(new[] { 20007, 20008 }, codes);
        }
    }
}
