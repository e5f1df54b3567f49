using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bubble.Screens;
using Bubble.Sprites;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Microsoft.Xna.Framework;
using Xunit;

namespace Bubble.Tests
{
    /// <summary>Endless mode as a player reaches it: Home "endless" → boosts → play → game over.</summary>
    [Collection("game")]
    public class EndlessTests
    {
        readonly GameFixture fixture;
        public EndlessTests(GameFixture f) { fixture = f; }

        static StateManager SM => StateManager.Shared;
        GameScreen Focus => fixture.Game.Screens.FocusScreen;
        static T F<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);

        void Until(Func<bool> done, int max = 1500)
        {
            for (int i = 0; i < max && !done(); i++) fixture.Frames(1);
            Assert.True(done(), "timed out on " + Focus?.GetType().Name);
        }

        // Positions are in the 480x800 design space; the screen gets them as touches in window space.
        void Touch(GameScreen s, Vector2 p, InputType t) => s.CheckInput(Vector2.Transform(p, s.TransformMatrix), t, 1, out _);
        void Tap(GameScreen s, string button)
        {
            Vector2 p = F<Button>(s, button).Bounds.Center.ToVector2();
            Touch(s, p, InputType.Pressed); fixture.Frames(1);
            Touch(s, p, InputType.Released); fixture.Frames(1);
        }

        EndlessGameScreen StartEndless()
        {
            Until(() => { if (Focus is RatingScreen r && r.IsActive) Tap(r, "button_no"); return Focus is HomePageScreen && Focus.IsActive; });
            Tap(Focus, "btn_endless");
            Until(() => Focus is PropertyChooseScreen && Focus.IsActive);
            Tap(Focus, "PlayButton");
            Until(() => Focus is EndlessGameScreen && Focus.IsActive && SM.Get<GameState>("GameState") == GameState.Playing);
            return (EndlessGameScreen)Focus;
        }

        void BackHome()
        {
            Until(() => Focus is GameOverScreen && Focus.IsActive, 3000);
            Tap(Focus, "Button_Menu");
            Until(() => Focus is HomePageScreen && Focus.IsActive);
        }

        void Keeping(Action test)
        {
            var save = SM.Get<SenceLevelData>("EndLessSaveData");
            int money = SM.Get<int>("GetMoney");
            try { test(); }
            finally
            {
                if (save == null) SM.Remove("EndLessSaveData"); else SM.Set("EndLessSaveData", save);
                SM.Set("GetMoney", money);
                SM.Save();
            }
        }

        [Fact]
        public void EndlessIsPlayedWithThePointerToGameOverAndTheHighScoreIsKept()
        {
            Keeping(() =>
            {
                SM.Set("EndLessSaveData", new SenceLevelData { Score = 5, HighScore = 987654 });
                var eg = StartEndless();
                // Aim and shoot straight up until the bubbles reach the bottom.
                Until(() =>
                {
                    if (Focus == eg && !F<bool>(eg, "fire") && F<BubbleSprite>(eg, "playerSprite") != null)
                    {
                        Touch(eg, new Vector2(245, 300), InputType.Pressed);
                        Touch(eg, new Vector2(245, 300), InputType.Moved);
                        Touch(eg, new Vector2(245, 300), InputType.Released);
                    }
                    return Focus is GameOverScreen && Focus.IsActive;
                }, 6000);
                var saved = SM.Get<SenceLevelData>("EndLessSaveData");
                Assert.Equal(987654, saved.HighScore);
                Assert.True(saved.Score < 987654);
                Assert.Equal("987654", F<Label>(Focus, "highScoreLabel").Text);
                Assert.Equal(saved.Score.ToString(), F<Label>(Focus, "yourScoreLabel").Text);
                // After a restart the store still holds it (a new StateManager over the same store).
                Assert.Equal(987654, new StateManager("__Shared").Get<SenceLevelData>("EndLessSaveData").HighScore);
                BackHome();
            });
        }

        [Fact]
        public void NewRowsPushTheBoardDownAndBubblesAtTheLineEndTheGame()
        {
            Keeping(() =>
            {
                var eg = StartEndless();
                var grid = F<EndBubbleSprite[][]>(eg, "ExsitBubble");
                var layer = F<Layer>(eg, "BubbleLayer");
                // The player clears every visible row (and what hung from it drops): new rows come in
                // above and push the old ones down.
                var drop = grid.Skip(10).SelectMany(r => r).Where(b => b != null).ToList();
                foreach (var b in drop) grid[b.newGridX][b.gridY] = null;
                drop.AddRange((List<EndBubbleSprite>)typeof(EndlessGameScreen).GetMethod("CheckFallBobble", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(eg, null));
                foreach (var b in drop) { layer.RemoveChild(b); grid[b.newGridX][b.gridY] = null; }
                int col = Enumerable.Range(0, 10).First(j => grid[0][j] != null);
                EndBubbleSprite top = grid[0][col];
                float y0 = layer.Position.Y;
                int score0 = SM.Get<int>("Score");
                fixture.Frames(1);
                Assert.Same(top, grid[10][col]);
                Assert.Equal(10, top.newGridX);
                Assert.Contains(grid.Take(10).SelectMany(r => r), b => b != null && b.Position.Y < top.Position.Y);
                Until(() => layer.Position.Y >= y0 + 120, 300);
                Until(() => SM.Get<int>("Score") >= score0 + 1000 && !F<bool>(eg, "moveDown"), 300);

                // Lowest bubble just above the line at 570: danger, still playing; on the line: game over.
                float lowest = grid.SelectMany(r => r).Where(b => b != null).Max(b => b.Position.Y);
                layer.Position = new Vector2(0, 569 - lowest);
                fixture.Frames(1);
                Assert.Equal(GameState.Playing, SM.Get<GameState>("GameState"));
                Assert.True(F<bool>(eg, "beDangrous"));
                layer.Position = new Vector2(0, 570 - lowest);
                fixture.Frames(1);
                Assert.Equal(GameState.GameOver, SM.Get<GameState>("GameState"));
                BackHome();
            });
        }

        [Fact]
        public void TheHighScoreOnlyRises()
        {
            Keeping(() =>
            {
                var eg = new EndlessGameScreen();
                MethodInfo setData = typeof(EndlessGameScreen).GetMethod("SetData", BindingFlags.NonPublic | BindingFlags.Instance);
                int score = SM.Get<int>("Score");
                SM.Remove("EndLessSaveData");
                foreach (var (s, high) in new[] { (300, 300), (100, 300), (700, 700), (0, 700) })
                {
                    SM.Set("Score", s);
                    setData.Invoke(eg, null);
                    var saved = SM.Get<SenceLevelData>("EndLessSaveData");
                    Assert.Equal((s, high), (saved.Score, saved.HighScore));
                }
                SM.Set("Score", score);
            });
        }
    }
}
