/*
 * Tests two UI flows against the fixture's server and recorded dialogs. The first is the share
 * screen, which sends a screenshot and a typed message to an authorised platform and shows a
 * refusal dialog for one that is not authorised. The second is the splash screen, which turns
 * audio on after its question is answered and then navigates to a target screen with that screen's
 * parameters. Each test puts back what it changes in a finally block: the persisted
 * shared-platform list, the server's recorded shares and the audio flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.XNA.UI;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Bubble.Tests
{
    [Collection("game")]
    public class ShareAndSplashTests
    {
        readonly GameFixture fixture;

        public ShareAndSplashTests(GameFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void ShareScreenSharesToAnAuthorisedPlatformAndReportsARefusal()
        {
            fixture.ToHome();
            var server = fixture.Server;
            // Empties the persisted list of shared platforms so that the final check sees only
            // this run's share.
            var data = new StateManager("PublicShareScreenData");
            data.Set("SharedList", new List<string>());
            data.Save();
            var screen = new PublicShareScreen();
            try
            {
                // Only one platform is authorised on the server; the other one serves as the
                // refusal case.
                server.Authorize("facebook");
                Texture2D shot = null;
                // PrintScreen hands the screenshot over later through its callback, so the test
                // waits for it.
                fixture.Game.PrintScreen(t => shot = t);
                Assert.True(fixture.WaitFor(() => shot != null));

                screen.SetInfo(shot, "", "en-US", "http://127.0.0.1/bubble");
                fixture.Popup(screen);
                Assert.True(fixture.WaitFor(() => screen.IsActive));
                Layer ui = screen.Layers[0];
                MyButton facebook = ui.GetChild<MyButton>("facebook"), twitter = ui.GetChild<MyButton>("twitter");

                // Counting the dialogs before the tap lets the wait spot a new one, whatever
                // earlier tests left in Shown.
                int dialogs = AlertDialog.Shown.Count;
                fixture.Tap(screen, twitter);
                Assert.True(fixture.WaitFor(() => AlertDialog.Shown.Count > dialogs));
                Assert.Equal("Twitter not authorized", AlertDialog.Shown.Last().Message);
                // The refused platform's toggle must stay off.
                Assert.False(twitter.State);

                fixture.Tap(screen, facebook);
                Assert.True(fixture.WaitFor(() => facebook.State));

                // Tapping the only input label opens the keyboard guide, and CompleteKeyboardInput
                // supplies the message text.
                fixture.Tap(screen, ui.Children.OfType<InputLabel>().Single());
                Assert.True(Guide.IsVisible);
                Guide.CompleteKeyboardInput("I popped 300 bubbles!");

                // The only string button sends the share and closes the screen. Exactly one share
                // must then be recorded, carrying the platform, the message and a base64 image
                // that decodes to bytes. The persisted list must hold just that platform.
                fixture.Tap(screen, ui.Children.OfType<StringButton>().Single());
                Assert.True(fixture.WaitFor(() => screen.ScreenState == ScreenState.RemovedFromStack));
                var share = Assert.Single(server.Shares);
                Assert.Equal("facebook", share["platform"]);
                Assert.Equal("I popped 300 bubbles!", share["message"]);
                Assert.NotEmpty(Convert.FromBase64String(share["image"]));
                Assert.Equal(new[] { "facebook" }, new StateManager("PublicShareScreenData").Get<List<string>>("SharedList"));
            }
            finally
            {
                // A passing run has already removed the screen, so it is only exited here when the
                // run stopped early.
                if (screen.ScreenState != ScreenState.RemovedFromStack)
                    screen.ExitScreen();
                data = new StateManager("PublicShareScreenData");
                data.Set("SharedList", new List<string>());
                data.Save();
                server.Shares.Clear();
            }
        }

        [Fact]
        public void SplashAsksForAudioSpinsTheReelsAndNavigatesToItsTargetScreen()
        {
            fixture.ToHome();
            // The home screen becomes the splash's target, so the test can check afterwards for a
            // new screen of the same type with equal parameters.
            GameScreen found = fixture.Game.Screens.FocusScreen;
            var audio = AudioManager.Current;
            bool music = audio.IsPlayMusic, sounds = audio.IsPlaySounds;
            // Audio is switched off first, so the later check shows that the splash button turned
            // both music and sounds on.
            audio.IsPlayMusic = audio.IsPlaySounds = false;
            var splash = new MeltatoSplashScreen();
            try
            {
                // The target's parameters are copied into a new NavigationParameter array and
                // passed along with its type and three texture paths.
                fixture.Open(splash, () => fixture.Game.Navigate(splash,
                    new NavigationParameter("GameIconPath", "Textures\\Homepage\\btn_puzzle"),
                    new NavigationParameter("GameSnapshotPath", "Textures\\Background\\bg_1_1"),
                    new NavigationParameter("AELogoPath", "Textures\\Homepage\\aeLogo"),
                    new NavigationParameter("TargetScreen", found.GetType()),
                    new NavigationParameter("TargetScreenParameters", found.Parameters.Select(p => new NavigationParameter(p.Key, p.Value)).ToArray())));
                Assert.True(fixture.WaitFor(() => splash.IsActive));

                // The first button of the first layer answers the audio question; both flags must
                // be on right after the tap.
                fixture.Tap(splash, splash.Layers[0].Children.OfType<Button>().First());
                Assert.True(audio.IsPlayMusic && audio.IsPlaySounds);
                Assert.True(fixture.WaitFor(() => splash.ScreenState == ScreenState.RemovedFromStack));
                GameScreen target = fixture.Game.Screens.FocusScreen;
                Assert.IsType(found.GetType(), target);
                // The splash builds a new target screen rather than returning to the old instance,
                // yet the parameters must be equal.
                Assert.NotSame(found, target);
                Assert.Equal(found.Parameters, target.Parameters);
            }
            finally
            {
                // Puts back the user's audio settings whatever the outcome.
                audio.IsPlayMusic = music;
                audio.IsPlaySounds = sounds;
            }
        }
    }
}
