using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.XNA.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Stubs.Server;
using Xunit;

namespace Bubble.Tests
{
    [Collection("game")]
    public class ShareAndSplashTests
    {
        readonly GameFixture fixture;

        public ShareAndSplashTests(GameFixture fixture) { this.fixture = fixture; }

        void FramesUntil(Func<bool> done)
        {
            for (int i = 0; i < 1000 && !done(); i++)
            {
                fixture.Frames(1);
                Thread.Sleep(2);
            }
            Assert.True(done());
        }

        /// <summary>The game's own splash navigates every screen away; a test opens its screen after it.</summary>
        void WaitForTheGamesHomePage()
        {
            FramesUntil(() => !(fixture.Game.Screens.FocusScreen is Bubble.Screens.SplashScreen) && fixture.Game.Screens.FocusScreen.IsActive);
        }

        static void Tap(GameScreen screen, Element target)
        {
            Vector2 at = Vector2.Transform(target.Position + new Vector2(10, 10), screen.TransformMatrix);
            screen.CheckInput(at, InputType.Pressed, 1, out _);
            screen.CheckInput(at, InputType.Released, 1, out _);
        }

        [Fact]
        public void ShareScreenSharesToAnAuthorisedPlatformAndReportsARefusal()
        {
            WaitForTheGamesHomePage();
            var server = new GameServerStandIn();
            string old = Environment.GetEnvironmentVariable(GameServerUrl.VariableName);
            Environment.SetEnvironmentVariable(GameServerUrl.VariableName, server.Start().ToString());
            var data = new StateManager("PublicShareScreenData");
            data.Set("SharedList", new List<string>());
            data.Save();
            var screen = new PublicShareScreen();
            try
            {
                server.Authorize("facebook");
                Texture2D shot = null;
                fixture.Game.PrintScreen(t => shot = t);
                FramesUntil(() => shot != null);

                screen.SetInfo(shot, "", "en-US", "http://127.0.0.1/bubble");
                fixture.Game.Popup(screen);
                FramesUntil(() => screen.IsActive);
                Layer ui = screen.Layers[0];
                MyButton facebook = ui.GetChild<MyButton>("facebook"), twitter = ui.GetChild<MyButton>("twitter");

                int dialogs = AlertDialog.Shown.Count;
                Tap(screen, twitter);
                FramesUntil(() => AlertDialog.Shown.Count > dialogs);
                Assert.Equal("Twitter not authorized", AlertDialog.Shown.Last().Message);
                Assert.False(twitter.State);

                Tap(screen, facebook);
                FramesUntil(() => facebook.State);

                Tap(screen, ui.Children.OfType<InputLabel>().Single());
                Assert.True(Guide.IsVisible);
                Guide.CompleteKeyboardInput("I popped 300 bubbles!");

                Tap(screen, ui.Children.OfType<StringButton>().Single());
                FramesUntil(() => screen.ScreenState == ScreenState.RemovedFromStack);
                var share = Assert.Single(server.Shares);
                Assert.Equal("facebook", share["platform"]);
                Assert.Equal("I popped 300 bubbles!", share["message"]);
                Assert.NotEmpty(Convert.FromBase64String(share["image"]));
                Assert.Equal(new[] { "facebook" }, new StateManager("PublicShareScreenData").Get<List<string>>("SharedList"));
            }
            finally
            {
                if (screen.ScreenState != ScreenState.RemovedFromStack)
                    screen.ExitScreen();
                data = new StateManager("PublicShareScreenData");
                data.Set("SharedList", new List<string>());
                data.Save();
                Environment.SetEnvironmentVariable(GameServerUrl.VariableName, old);
                server.Stop();
            }
        }

        [Fact]
        public void SplashAsksForAudioSpinsTheReelsAndNavigatesToItsTargetScreen()
        {
            WaitForTheGamesHomePage();
            GameScreen found = fixture.Game.Screens.FocusScreen;
            var audio = AudioManager.Current;
            bool music = audio.IsPlayMusic, sounds = audio.IsPlaySounds;
            audio.IsPlayMusic = audio.IsPlaySounds = false;
            var splash = new MeltatoSplashScreen();
            try
            {
                fixture.Game.Navigate(splash,
                    new NavigationParameter("GameIconPath", "Textures\\Homepage\\btn_puzzle"),
                    new NavigationParameter("GameSnapshotPath", "Textures\\Background\\bg_1_1"),
                    new NavigationParameter("AELogoPath", "Textures\\Homepage\\aeLogo"),
                    new NavigationParameter("TargetScreen", found.GetType()),
                    new NavigationParameter("TargetScreenParameters", found.Parameters.Select(p => new NavigationParameter(p.Key, p.Value)).ToArray()));
                FramesUntil(() => splash.IsActive);

                Tap(splash, splash.Layers[0].Children.OfType<Button>().First());
                Assert.True(audio.IsPlayMusic && audio.IsPlaySounds);
                FramesUntil(() => splash.ScreenState == ScreenState.RemovedFromStack);
                GameScreen target = fixture.Game.Screens.FocusScreen;
                Assert.IsType(found.GetType(), target);
                Assert.NotSame(found, target);
                Assert.Equal(found.Parameters, target.Parameters);
            }
            finally
            {
                audio.IsPlayMusic = music;
                audio.IsPlaySounds = sounds;
            }
        }
    }
}
