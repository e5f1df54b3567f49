/*
 * Plays endless mode through the shared GameFixture: some tests reach it from the home page with
 * taps and touches, and the others build an EndlessGameScreen directly and call its private
 * methods by reflection. The constructor snapshots every StateManager.Shared key the mode writes.
 * Dispose returns to the home page and then restores those keys, so later tests in the "game"
 * collection find them as before. Private fields are reached by name through Field and Put, so
 * renaming one in the screen fails here at run time, not at compile time.
 */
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
using static Bubble.Tests.GameFixture;

namespace Bubble.Tests
{
    /// <summary>Endless mode as a player reaches it: Home "endless" → boosts → play → game over.</summary>
    [Collection("game")]
    public sealed class EndlessTests : IDisposable
    {
        readonly GameFixture fixture;
        readonly Kept kept;
        static StateManager SM => StateManager.Shared;

        public EndlessTests(GameFixture f)
        {
            fixture = f;
            // Get<T> is typed, so each key must be kept under the type the game stores it as; Kept
            // records whether the key existed so a missing one is removed again rather than set to
            // a default.
            kept = f.Keep<int>("GetMoney", "PhysicalValues", "Score", "Combo", "GameModel", "MaxChooseProNum", "EndLessMaxRow")
                .Keep<bool>("GameOverResult", "ChooseLifePro", "AllPassTipsShow").Keep<GameState>("GameState").Keep<SenceLevelData>("EndLessSaveData");
        }

        /// <summary>
        /// The home trip runs inside try so the keys are still restored when leaving the game fails
        /// an assertion.
        /// </summary>
        public void Dispose() { try { fixture.ToHome(); } finally { kept.Dispose(); } }

        /// <summary>
        /// Home, then btn_endless, then PlayButton on the boost choice; it returns only once the
        /// screen is active and GameState says Playing, waiting up to the default 1000 frames.
        /// </summary>
        EndlessGameScreen StartEndless()
        {
            fixture.Tap(fixture.ToHome(), "btn_endless");
            fixture.Tap(fixture.On<PropertyChooseScreen>(), "PlayButton");
            Assert.True(fixture.WaitFor(() => fixture.Focus is EndlessGameScreen && fixture.Focus.IsActive && SM.Get<GameState>("GameState") == GameState.Playing));
            return (EndlessGameScreen)fixture.Focus;
        }

        void BackHome()
        {
            // Game over can take a while to animate in, hence 3000 frames instead of the default.
            Assert.True(fixture.WaitFor(() => fixture.Focus is GameOverScreen && fixture.Focus.IsActive, 3000));
            fixture.Tap(fixture.Focus, "Button_Menu");
            fixture.On<HomePageScreen>();
        }

        [Fact]
        public void EndlessIsPlayedWithThePointerToGameOverAndTheHighScoreIsKept()
        {
            // A high score far above anything one run can reach lets the test tell a kept high
            // score from an overwritten one: afterwards HighScore is still 987654 and Score is
            // below it.
            SM.Set("EndLessSaveData", new SenceLevelData { Score = 5, HighScore = 987654 });
            var eg = StartEndless();
            // Aim and shoot straight up until the bubbles reach the bottom.
            Assert.True(fixture.WaitFor(() =>
            {
                // Touches only when the endless screen has focus, no shot is in flight and a
                // bubble is ready, so shots are not stacked; each touch is press, move and release
                // at (245, 300) with a frame after each.
                if (fixture.Focus == eg && !Field<bool>(eg, "fire") && Field<BubbleSprite>(eg, "playerSprite") != null)
                    fixture.Touch(eg, new Vector2(245, 300), InputType.Pressed, InputType.Moved, InputType.Released);
                return fixture.Focus is GameOverScreen && fixture.Focus.IsActive;
            }, 6000));
            var saved = SM.Get<SenceLevelData>("EndLessSaveData");
            Assert.Equal(987654, saved.HighScore);
            Assert.True(saved.Score < 987654);
            Assert.Equal("987654", Field<Label>(fixture.Focus, "highScoreLabel").Text);
            Assert.Equal(saved.Score.ToString(), Field<Label>(fixture.Focus, "yourScoreLabel").Text);
            // After a restart the store still holds it (a new StateManager over the same store).
            Assert.Equal(987654, new StateManager("__Shared").Get<SenceLevelData>("EndLessSaveData").HighScore);
            BackHome();
        }

        [Fact]
        public void NewRowsPushTheBoardDownAndBubblesAtTheLineEndTheGame()
        {
            var eg = StartEndless();
            // The grid is indexed [newGridX][gridY]; this test treats rows from index 10 on as the
            // visible board and rows 0–9 as the rows waiting above it.
            var grid = Field<EndBubbleSprite[][]>(eg, "ExsitBubble");
            var layer = Field<Layer>(eg, "BubbleLayer");
            // The player clears every visible row (and what hung from it drops): new rows come in
            // above and push the old ones down.
            var drop = grid.Skip(10).SelectMany(r => r).Where(b => b != null).ToList();
            // Cells are emptied before CheckFallBobble runs, so it sees the cleared rows as gone
            // and returns the bubbles left hanging.
            foreach (var b in drop) grid[b.newGridX][b.gridY] = null;
            drop.AddRange((List<EndBubbleSprite>)typeof(EndlessGameScreen).GetMethod("CheckFallBobble", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(eg, null));
            foreach (var b in drop) { layer.RemoveChild(b); grid[b.newGridX][b.gridY] = null; }
            // First throws if row 0 has no bubble in columns 0–9, so the test relies on the
            // waiting row holding at least one.
            int col = Enumerable.Range(0, 10).First(j => grid[0][j] != null);
            EndBubbleSprite top = grid[0][col];
            float y0 = layer.Position.Y;
            int score0 = SM.Get<int>("Score");
            // One frame after the board empties, every row moves down ten: the same sprite from
            // grid[0][col] now sits at grid[10][col] with newGridX 10, and new bubbles above it
            // fill rows 0–9.
            fixture.Frames(1);
            Assert.Same(top, grid[10][col]);
            Assert.Equal(10, top.newGridX);
            Assert.Contains(grid.Take(10).SelectMany(r => r), b => b != null && b.Position.Y < top.Position.Y);
            // The layer then scrolls at least 120 pixels, and the score rises by at least 1000
            // once moveDown clears.
            Assert.True(fixture.WaitFor(() => layer.Position.Y >= y0 + 120, 300));
            Assert.True(fixture.WaitFor(() => SM.Get<int>("Score") >= score0 + 1000 && !Field<bool>(eg, "moveDown"), 300));

            // Lowest bubble just above the line at 570: danger, still playing; on the line: game over.
            float lowest = grid.SelectMany(r => r).Where(b => b != null).Max(b => b.Position.Y);
            // The offset puts the lowest bubble one pixel above the line: if its Y is 400, the
            // layer goes to 169, the bubble ends up at 569, and the game keeps playing but flags
            // danger; at 170 it reaches 570 and the game ends.
            layer.Position = new Vector2(0, 569 - lowest);
            fixture.Frames(1);
            Assert.Equal(GameState.Playing, SM.Get<GameState>("GameState"));
            Assert.True(Field<bool>(eg, "beDangrous"));
            layer.Position = new Vector2(0, 570 - lowest);
            fixture.Frames(1);
            Assert.Equal(GameState.GameOver, SM.Get<GameState>("GameState"));
            BackHome();
        }

        [Fact]
        public void AShotStoppedAtTheTopTakesTheNearestFreeCellAndLeavesTheTakenOnes()
        {
            // Between two taken cells the search once went back and forth for ever; at the edge it overwrote a bubble.
            foreach (var (taken, x, free) in new[] { (new[] { 3, 4 }, 45 + 3.6f * 44, 5), (new[] { 0, 1 }, 45f, 2) })
            {
                // The screen is never opened: only the fields AddLeaveBubble reads are set, on
                // fresh layers.
                var eg = new EndlessGameScreen();
                // Cases: a shot stopped over taken columns 3 and 4 must land in 5; a shot at the
                // left edge with 0 and 1 taken must land in 2.
                var grid = Enumerable.Range(0, eg.GRID_Y_SIZE).Select(_ => new EndBubbleSprite[eg.GRID_X_SIZE]).ToArray();
                foreach (int c in taken) grid[0][c] = new EndBubbleSprite(null, BubbleKind.Red, 0, c);
                Put(eg, "ExsitBubble", grid); Put(eg, "BubbleLayer", new Layer()); Put(eg, "MaskLayer", new Layer());
                Put(eg, "checkBubble", new BubbleSprite(null, BubbleKind.Bomb, 0, 0) { Position = new Vector2(x, 40) });
                var add = typeof(EndlessGameScreen).GetMethod("AddLeaveBubble", BindingFlags.NonPublic | BindingFlags.Instance);
                // Running the search on a task with a 10-second limit turns an endless search into
                // a failed assertion instead of a hung run.
                Assert.True(System.Threading.Tasks.Task.Run(() => add.Invoke(eg, null)).Wait(TimeSpan.FromSeconds(10)), "no cell found");
                Assert.Equal(BubbleKind.Bomb, grid[0][free]?.kind);   // a bomb stays off the layer, so no art is loaded
                Assert.All(taken, c => Assert.Equal(BubbleKind.Red, grid[0][c].kind));
            }
        }

        [Fact]
        public void TheHighScoreOnlyRises()
        {
            // SetData takes Score from the store and writes EndLessSaveData; the key is removed
            // first so the first call starts with no save.
            var eg = new EndlessGameScreen();
            MethodInfo setData = typeof(EndlessGameScreen).GetMethod("SetData", BindingFlags.NonPublic | BindingFlags.Instance);
            SM.Remove("EndLessSaveData");
            // Score 300, then 100, 700 and 0 gives high scores 300, 300, 700 and 700: Score is
            // copied each time and HighScore keeps the maximum.
            foreach (var (s, high) in new[] { (300, 300), (100, 300), (700, 700), (0, 700) })
            {
                SM.Set("Score", s);
                setData.Invoke(eg, null);
                var saved = SM.Get<SenceLevelData>("EndLessSaveData");
                Assert.Equal((s, high), (saved.Score, saved.HighScore));
            }
        }
    }
}
