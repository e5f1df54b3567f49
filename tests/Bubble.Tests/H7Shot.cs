using System;
using System.IO;
using System.Threading.Tasks;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.XNA.AEHighScore;
using MelraRel.Android.GameFramework.XNA.AEHighScore.LeaderBoard;
using MelraRel.Android.GameFramework.XNA.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Stubs.Server;
using Xunit;

namespace Bubble.Tests
{
    [Collection("game")]
    public class H7Shot
    {
        readonly GameFixture fixture;
        public H7Shot(GameFixture f) { fixture = f; }

        void Shot(string name)
        {
            var gd = fixture.Game.GraphicsDevice;
            int w = gd.PresentationParameters.BackBufferWidth, h = gd.PresentationParameters.BackBufferHeight;
            var data = new Color[w * h];
            gd.GetBackBufferData(data);
            var tex = new Texture2D(gd, w, h);
            tex.SetData(data);
            using var f = File.Create("/tmp/h7-" + name + ".png");
            tex.SaveAsPng(f, w, h);
        }

        static async Task<GameServiceResult> Call(Action<Action<GameServiceResult>> start)
        {
            var done = new TaskCompletionSource<GameServiceResult>();
            start(r => done.TrySetResult(r));
            return await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
        }

        [Fact]
        public async Task Look()
        {
            var server = new GameServerStandIn();
            Environment.SetEnvironmentVariable(GameServerUrl.VariableName, server.Start().ToString());
            var game = fixture.Game;
            GameMode mode = game.CurrentGameMode;
            Leaderboard.Current.Clear(mode);
            Leaderboard.Current.Save(new GameData { Mode = mode, Nickname = "Ann", Score = 300 });
            Leaderboard.Current.Save(new GameData { Mode = mode, Nickname = "Bob", Score = 100 });
            Leaderboard.Current.Save(new GameData { Mode = mode, Nickname = "Cid", Score = 200 });
            await Call(c => Leaderboard.Current.Initialize(c));
            for (int i = 0; i < 12; i++)
            {
                var u = (HighScoreUser)(await Call(c => Leaderboard.Login(UserType.Guest, "dev" + i, 0, c))).State;
                await Call(c => Leaderboard.UserInfoUpdate(1, u.id, 0, "dev" + i, "Player " + i, ((i % 10) + 1).ToString(), c));
                await Call(c => Leaderboard.SubmitScore(u.id, mode.ModeName, 100 * i + 7, OlineHighScoreScoreType.Int, c));
            }
            var screen = new HighScoreScreen { HSModeFont = game.DefaultFont };
            screen.SubmitBtn_Released += (s, e) => Leaderboard.Current.SubmitScore(mode.ModeName, (int)Leaderboard.Current.GetHighest(mode).Score, r => { if (r.Error == null) screen.SubmitScoreSccess(); });
            game.Popup(screen);
            fixture.Frames(5);
            Shot("local");
            screen.SubmitBtn_Released(screen, null);
            await Task.Delay(1500);
            fixture.Frames(30);
            Shot("24h");
            Console.WriteLine(string.Join(",", screen.highScoreListType));
            screen.ExitScreen();
            fixture.Frames(1);
        }
    }
}
