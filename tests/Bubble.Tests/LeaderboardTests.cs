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
    [Collection("game")]
    public class LeaderboardTests
    {
        readonly GameFixture fixture;

        public LeaderboardTests(GameFixture fixture) { this.fixture = fixture; }

        static Leaderboard NewLeaderboard() => (Leaderboard)Activator.CreateInstance(typeof(Leaderboard), true);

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
            var mode = new GameMode(9, "h7_" + order, order);
            Leaderboard.Current.Clear(mode);
            double[] scores = { 50, 120, 5, 80, 95, 10, 300, 60, 75, 1, 200, 33 };
            foreach (double s in scores)
                Leaderboard.Current.Save(new GameData { Mode = mode, Nickname = "p" + s, Score = s });

            var list = NewLeaderboard().GetList(mode);
            var expected = (order == Order.ASC ? scores.OrderBy(s => s) : scores.OrderByDescending(s => s)).Take(10).ToArray();
            Assert.Equal(expected, list.Select(d => d.Score).ToArray());
            Assert.Equal(Enumerable.Range(1, 10), list.Select(d => d.Rank));
            Assert.Equal(expected[0], NewLeaderboard().GetHighest(mode).Score);
            Assert.Equal("p33", NewLeaderboard().GetLatestNickname(mode));
            Leaderboard.Current.Clear(mode);
            Assert.Empty(NewLeaderboard().GetList(mode));
        }

        [Fact]
        public void ASubmittedScoreComesBackInTheListsAndTheOwnRank()
        {
            Leaderboard board = Leaderboard.Current;
            Call(c => board.Initialize(c));
            Assert.True(board.OnlineLeaderboardIsEnable);
            long me = board.GetUserInfo().id;
            var other = (HighScoreUser)(Call(c => Leaderboard.Login(UserType.Guest, "h7-other-device", 0, c))).State;
            Assert.NotEqual(me, other.id);

            Call(c => Leaderboard.SubmitScore(other.id, "h7online", 900, OlineHighScoreScoreType.Int, c));
            Call(c => board.SubmitScore("h7online", 1200, c));
            Call(c => board.SubmitScore("h7online", 700, c));
            Call(c => board.UserInforUpdate("3", c));

            foreach (Action<Action<GameServiceResult>> list in new Action<Action<GameServiceResult>>[] {
                c => board.Get24h_Score("h7online", 1, 10, c), c => board.GetWeekly_Score("h7online", 1, 10, c), c => board.GetAll_Score("h7online", 1, 10, c) })
            {
                var rows = ((UserRecords)(Call(list)).State).rows;
                Assert.Equal(new[] { (1, me, "1200", "3"), (2, other.id, "900", (string)null) }, rows.Select(r => (r.seq, r.userid, r.score, r.icon)));
                Assert.Equal(board.GetUserInfo().displayName, rows[0].user_display_name);
            }
            Assert.Equal(new[] { other.id }, ((UserRecords)(Call(c => board.Get24h_Score("h7online", 2, 11, c))).State).rows.Select(r => r.userid));
            Assert.Equal(new[] { me }, ((UserRecords)(Call(c => board.GetMyScoreAllRanking("h7online", 1, c))).State).rows.Select(r => r.userid));

            foreach (var scope in new[] { OlineHighScoreScoreTimeScope.Day, OlineHighScoreScoreTimeScope.Week, OlineHighScoreScoreTimeScope.All })
            {
                var rank = (UserRank)(Call(c => board.GetMyScore("h7online", scope, c))).State;
                Assert.Equal(("h7online", "1200"), (rank.modeName, rank.number.score));
            }
            Assert.Null(((UserRank)(Call(c => board.GetMyScore("h7nothing", OlineHighScoreScoreTimeScope.All, c))).State).number);
            Assert.Equal("127.0.0.1", ((UserLocation)(Call(c => Leaderboard.GetUserLocation(c))).State).Ip);
        }

        [Fact]
        public void HighScoreScreenOpenedByItsCallerShowsTheLocalList()
        {
            var game = fixture.Game;
            GameMode mode = game.CurrentGameMode;
            Leaderboard.Current.Clear(mode);
            Leaderboard.Current.Save(new GameData { Mode = mode, Nickname = "Ann", Score = 300 });
            Leaderboard.Current.Save(new GameData { Mode = mode, Nickname = "Bob", Score = 100 });
            Leaderboard.Current.Save(new GameData { Mode = mode, Nickname = "Cid", Score = 200 });
            bool cleared = false;

            var screen = new HighScoreScreen { HSModeFont = game.DefaultFont };
            screen.SubmitBtn_Released += (s, e) => { };
            screen.ClearBtn_Released += (s, e) => cleared = true;
            game.Popup(screen);
            fixture.Frames(5);
            try
            {
                Assert.Same(screen, game.Screens.FocusScreen);
                Assert.True(screen.IsLoaded);
                string[] rows = { "Ann", "300", "Cid", "200", "Bob", "100" };
                var shown = screen.Layers.Where(l => l.Visible).SelectMany(l => l.Children).OfType<Label>()
                    .Where(l => l.Visible && rows.Contains(l.Text)).OrderBy(l => l.Position.Y).ThenBy(l => l.Position.X).Select(l => l.Text);
                Assert.Equal(rows, shown);
                Assert.Contains(mode.DisplayName, screen.Layers.SelectMany(l => l.Children).OfType<Button>().Select(b => b.Text));
            }
            finally
            {
                screen.ExitScreen();
                fixture.Frames(1);
                Leaderboard.Current.Clear(mode);
            }
            Assert.DoesNotContain(screen, game.Screens.GetScreens());
            Assert.False(cleared);
        }
    }
}
