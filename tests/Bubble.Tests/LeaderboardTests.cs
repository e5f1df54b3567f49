/*
 * Tests the leaderboard in four ways: local storage of the best ten scores per game mode,
 * ascending and descending; online submission and rank lookup; a user update that the server
 * refuses; and the high score screen listing saved local scores. Local tests clear their mode
 * before and after, so rows from other runs cannot enter the list. Online tests go through Call,
 * which turns each callback API into a blocking step by waiting on the fixture. Only successful
 * results get past that step.
 */
using System;
using System.Linq;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.XNA.AEHighScore;
using MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard;
using MelraRel.Android.GameFramework.XNA.UI;
using Xunit;

namespace Bubble.Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one after another and gives them one shared GameFixture,
    /// which matters because these tests change Leaderboard.Current.
    /// </summary>
    [Collection("game")]
    public class LeaderboardTests
    {
        readonly GameFixture fixture;

        public LeaderboardTests(GameFixture fixture) { this.fixture = fixture; }

        /// <summary>
        /// Builds a separate Leaderboard through its non-public constructor (the true flag allows
        /// one), so the reads below show that saved scores outlive the instance that saved them.
        /// </summary>
        static Leaderboard NewLeaderboard() => (Leaderboard)Activator.CreateInstance(typeof(Leaderboard), true);

        /// <summary>
        /// Hands the callback to the starter, keeps the result it receives and waits through the
        /// fixture until one arrives. It fails with "no answer" on timeout and also fails if the
        /// result carries an Error, so callers only ever see successful results.
        /// </summary>
        GameServiceResult Call(Action<Action<GameServiceResult>> start)
        {
            GameServiceResult result = null;
            start(r => result = r);
            Assert.True(fixture.WaitFor(() => result != null), "no answer");
            Assert.Null(result.Error);
            return result;
        }

        [Theory]
        [InlineData(Order.ASC)]
        [InlineData(Order.DESC)]
        public void LocalScoresKeepTheBestTenInOrderAcrossANewLeaderboard(Order order)
        {
            // Putting the order in the mode name gives each theory case its own mode.
            var mode = new GameMode(9, "h7_" + order, order);
            Leaderboard.Current.Clear(mode);
            // Twelve distinct scores force two out of the ten kept. In ascending order 200 and 300
            // drop, and in descending order 5 and 1 drop. The last one saved is 33, so the latest
            // nickname must be "p33", which is the top score under neither order.
            double[] scores = { 50, 120, 5, 80, 95, 10, 300, 60, 75, 1, 200, 33 };
            foreach (double s in scores)
                Leaderboard.Current.Save(new GameData { Mode = mode, Nickname = "p" + s, Score = s });

            var list = NewLeaderboard().GetList(mode);
            var expected = (order == Order.ASC ? scores.OrderBy(s => s) : scores.OrderByDescending(s => s)).Take(10).ToArray();
            Assert.Equal(expected, list.Select(d => d.Score).ToArray());
            Assert.Equal(Enumerable.Range(1, 10), list.Select(d => d.Rank));
            // The highest is the first expected entry: 1 for ascending and 300 for descending.
            Assert.Equal(expected[0], NewLeaderboard().GetHighest(mode).Score);
            Assert.Equal("p33", NewLeaderboard().GetLatestNickname(mode));
            Leaderboard.Current.Clear(mode);
            Assert.Empty(NewLeaderboard().GetList(mode));
        }

        [Fact]
        public void ASubmittedScoreComesBackInTheListAndTheOwnRank()
        {
            Leaderboard board = Leaderboard.Current;
            Call(c => board.Initialize(c));
            // Initialize has to succeed and turn on the online board before any submit or query.
            Assert.True(board.OnlineLeaderboardIsEnable);
            long me = board.GetUserInfo().id;
            Call(c => board.SubmitScore("h7online", 1200, c));
            // Rows come back in the result's State as UserRecords, and each score is a string,
            // hence the match on "1200".
            var rows = ((UserRecords)Call(c => board.GetAll_Score("h7online", 1, 10, c)).State).rows;
            Assert.Contains(rows, r => r.userid == me && r.score == "1200");
            // Asks for the signed-in user's rank over the All scope; the State is a UserRank
            // naming the mode and holding the score as a string.
            var rank = (UserRank)Call(c => board.GetMyScore("h7online", OlineHighScoreScoreTimeScope.All, c)).State;
            Assert.Equal(("h7online", "1200"), (rank.modeName, rank.number.score));
        }

        [Fact]
        public void AnUpdateTheServerRefusesLeavesTheSignedInPlayerAsHeWas()
        {
            Leaderboard board = Leaderboard.Current;
            Call(c => board.Initialize(c));
            var me = board.GetUserInfo();
            GameServiceResult refused = null;
            // The update names a device that does not exist; it must come back with an Error and
            // leave the signed-in id and display name as they were.
            Leaderboard.UserInfoUpdate(1, -1, board.HighScoreAppId, "no-such-device", "Nobody", r => refused = r);
            Assert.True(fixture.WaitFor(() => refused != null), "no answer");
            Assert.NotNull(refused.Error);
            Assert.Equal((me.id, me.displayName), (board.GetUserInfo().id, board.GetUserInfo().displayName));
        }

        [Fact]
        public void HighScoreScreenOpenedByItsCallerShowsTheLocalList()
        {
            var game = fixture.Game;
            GameMode mode = game.CurrentGameMode;
            // Uses the game's current mode, whose display name the screen must show on one of its
            // buttons.
            Leaderboard.Current.Clear(mode);
            // Saved in the order 300, 100, 200; the screen must list them as 300, 200, 100, each
            // score beside its own nickname.
            Leaderboard.Current.Save(new GameData { Mode = mode, Nickname = "Ann", Score = 300 });
            Leaderboard.Current.Save(new GameData { Mode = mode, Nickname = "Bob", Score = 100 });
            Leaderboard.Current.Save(new GameData { Mode = mode, Nickname = "Cid", Score = 200 });

            var screen = new HighScoreScreen { HSModeFont = game.DefaultFont };
            fixture.Popup(screen);
            // Gives the popup a few frames to load and take focus before it is inspected.
            fixture.Frames(5);
            try
            {
                Assert.Same(screen, game.Screens.FocusScreen);
                Assert.True(screen.IsLoaded);
                string[] rows = { "Ann", "300", "Cid", "200", "Bob", "100" };
                // Keeps only visible labels on visible layers whose text is one of the expected
                // cells, then sorts them top to bottom and left to right, so they read row by row
                // as name then score.
                var shown = screen.Layers.Where(l => l.Visible).SelectMany(l => l.Children).OfType<Label>()
                    .Where(l => l.Visible && rows.Contains(l.Text)).OrderBy(l => l.Position.Y).ThenBy(l => l.Position.X).Select(l => l.Text);
                Assert.Equal(rows, shown);
                Assert.Contains(mode.DisplayName, screen.Layers.SelectMany(l => l.Children).OfType<Button>().Select(b => b.Text));
            }
            finally
            {
                // One frame after ExitScreen lets the screen manager drop the screen, which the
                // check after the finally block confirms.
                screen.ExitScreen();
                fixture.Frames(1);
                Leaderboard.Current.Clear(mode);
            }
            Assert.DoesNotContain(screen, game.Screens.GetScreens());
        }
    }
}
