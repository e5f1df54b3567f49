using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.PM;
using Bubble.Screens;
using Bubble.Sprites;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Stubs.Server;
using Xunit;
using static Bubble.Tests.GameFixture;

namespace Bubble.Tests
{
    /// <summary>The home page and what it opens: settings, help, rating, quit, recommended game, stamina, background and resume.</summary>
    [Collection("game")]
    public class HomePageTests
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        readonly GameFixture fixture;
        static StateManager SM => StateManager.Shared;
        public HomePageTests(GameFixture fixture) { this.fixture = fixture; }

        /// <summary>The quit prompt (an internal screen), once active.</summary>
        GameScreen Quit() { Assert.True(fixture.WaitFor(() => fixture.Focus.Name == "QuitConfirmScreen" && fixture.Focus.IsActive)); return fixture.Focus; }
        /// <summary>
        /// Calls GameScreen's private back-key trigger, with the screen as sender and a fresh
        /// CancelEventArgs, as a hardware back press would.
        /// </summary>
        static void Back(GameScreen screen) => typeof(GameScreen).GetMethod("TriggerBackKeyPressedEvent", Hidden).Invoke(screen, new object[] { screen, new CancelEventArgs() });
        /// <summary>
        /// Last throws when the activity has started nothing yet.
        /// </summary>
        Intent LastIntent => fixture.Activity.StartedActivities.Last();

        /// <summary>What MonoGame does when the window gains or loses the focus.</summary>
        void SetActive(bool active)
        {
            // Sets IsActive on MonoGame's private platform object, which is how a test makes the
            // game raise Activated or Deactivated.
            object platform = typeof(Game).GetField("Platform", Hidden).GetValue(fixture.Game);
            platform.GetType().GetProperty("IsActive").SetValue(platform, active);
        }

        /// <summary>What a new start of the game reads back: LoadContent (refill timer) and Current_Launching (launch count, splash).</summary>
        void ReadStateAsOnStart() => typeof(BubbleGame).GetMethod("LoadContent", Hidden).Invoke(fixture.Game, null);
        void Launch() => typeof(BubbleGame).GetMethod("Current_Launching", Hidden).Invoke(fixture.Game, null);

        [Fact]
        public void SettingsSwitchMusicSoundAndBubbleStyleAndKeepThemAcrossARestart()
        {
            var audio = AudioManager.Current;
            // Then is registered before Keep, and undo runs in reverse, so the audio flags are
            // reapplied from the keys only after the keys are restored.
            using var kept = new Kept().Then(() => { audio.IsPlayMusic = SM.Get<bool>("IsPlayMusics"); audio.IsPlaySounds = SM.Get<bool>("IsPlaySounds"); })
                .Keep<bool>("IsPlayMusics", "IsPlaySounds", "BubbleTypeContainsNum");
            bool music = SM.Get<bool>("IsPlayMusics"), sound = SM.Get<bool>("IsPlaySounds"), num = SM.Get<bool>("BubbleTypeContainsNum");
            fixture.Tap(fixture.ToHome(), "btn_setting");
            GameScreen settings = fixture.On<SettingScreen>();
            fixture.Tap(settings, "Button_Music");
            fixture.Tap(settings, "Button_Sound");
            // Taps the style button the setting is not on, so the number option flips.
            fixture.Tap(settings, num ? "Button_Choose_1" : "Button_Choose_2");
            Assert.Equal(!music, audio.IsPlayMusic);
            Assert.Equal(!sound, audio.IsPlaySounds);
            // A new sprite picks its texture at Initialize from the current style, which shows
            // that the tap took effect.
            var bubble = new BubbleSprite(fixture.Game.Content, BubbleKind.Yellow, 0, 0);
            bubble.Initialize();
            Assert.Same(fixture.Game.Content.Load<Texture2D>(num ? @"Textures\Bubble\bubbles_6" : @"Textures\Bubble\bubbles_6s"), bubble.Texture);
            fixture.Tap(settings, "ButtonOK");
            fixture.ToHome();

            // Runs the exit path that saves state; a new StateManager over "__Shared" then reads
            // back the stored values as a restart would.
            typeof(Game).GetMethod("OnExiting", Hidden).Invoke(fixture.Game, new object[] { fixture.Game, new ExitingEventArgs() });
            var afterRestart = new StateManager("__Shared");
            Assert.Equal(new[] { !music, !sound, !num }, new[] { "IsPlayMusics", "IsPlaySounds", "BubbleTypeContainsNum" }.Select(afterRestart.Get<bool>));
        }

        [Fact]
        public void HelpShowsTheVersionAndContactUsHandsOverAnEmail()
        {
            using var kept = fixture.Keep<bool>("HasShowHelpScreen");
            SM.Set("HasShowHelpScreen", true);
            fixture.Tap(fixture.ToHome(), "btn_help");
            GameScreen help = fixture.On<HelpScreen>();
            // The version shows as "V" followed by four dot-separated numbers.
            Assert.Matches(@"^V \d+\.\d+\.\d+\.\d+$", Field<Label>(help, "versionLabel").Text);
            fixture.Tap(help, "btn_contactUs");
            Intent mail = LastIntent;
            Assert.Equal(Intent.ActionSend, mail.Action);
            Assert.Equal(new[] { "support@bubble-support.example" }, mail.Extras[Intent.ExtraEmail]);
            // The subject is built from the device and app values in EnvironmentInformation.
            Assert.Equal("Bubble " + EnvironmentInformation.OSVersion + " support-" + EnvironmentInformation.DeviceId + "-" + EnvironmentInformation.AppVersion + "-" + EnvironmentInformation.DeviceName, mail.Extras[Intent.ExtraSubject]);
            Assert.False(help.Exiting);
            // A touch in the middle of the screen closes help, and ToHome then requires the home
            // page.
            fixture.Touch(help, new Vector2(240, 400), InputType.Pressed, InputType.Released);
            fixture.ToHome();
        }

        [Fact]
        public void RatingGivesThirtyCoinsAndOpensTheStorePageAndMoreGamesOpensItsPage()
        {
            using var kept = fixture.Keep<int>("GetMoney").Keep<bool>("GiveCoinTips");
            SM.Set("GiveCoinTips", false);
            int coins = SM.Get<int>("GetMoney");
            HomePageScreen home = fixture.ToHome();
            fixture.Tap(home, "btn_rate");
            fixture.Tap(fixture.On<RatingScreen>(), "button_yes");
            fixture.On<HomePageScreen>();
            // Confirming the rating adds 30 coins and opens the store page.
            Assert.Equal(coins + 30, SM.Get<int>("GetMoney"));
            Assert.Equal((Intent.ActionView, "market://details?id=com.example.bubblegame"), (LastIntent.Action, LastIntent.Data));

            // After one rating, btn_rate opens a store link straight away with no rating screen,
            // and neither it nor btn_more adds more coins.
            fixture.Tap(home, "btn_rate");
            Assert.Equal("market://details?id=com.example.bubble", LastIntent.Data);
            fixture.Tap(home, "btn_more");
            Assert.StartsWith("http://www.games.example/moregames/?b=", LastIntent.Data);
            Assert.Equal(coins + 30, SM.Get<int>("GetMoney"));
        }

        [Fact]
        public void BackKeyOpensQuitConfirmWhereCancelClosesItAndExitEndsTheGame()
        {
            Back(fixture.ToHome());
            fixture.Tap(Quit(), "button_no");
            Back(fixture.On<HomePageScreen>());
            GameScreen quit = Quit();
            // These are private fields of MonoGame's Game; the finally block resets both so the
            // shared game can keep ticking.
            FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", Hidden), suppressDraw = typeof(Game).GetField("_suppressDraw", Hidden);
            try
            {
                fixture.Tap(quit, "button_yes");   // no frame runs after it: the next tick would act on the exit
                Assert.True((bool)shouldExit.GetValue(fixture.Game));
            }
            finally
            {
                shouldExit.SetValue(fixture.Game, false);   // the one shared game must run on for the other tests
                suppressDraw.SetValue(fixture.Game, false);
            }
            // No frame ran after the exit tap, so the quit prompt is still up and can be
            // cancelled.
            fixture.Tap(quit, "button_no");
            fixture.ToHome();
        }

        [Fact]
        public void RecommendedGameComesFromTheServerWithIconAndBannerAndOpensItsStorePage()
        {
            List<PackageInfo> installed = fixture.Activity.PackageManager.InstalledPackages;
            installed.Add(new PackageInfo { PackageName = RecommendStandIn.Apps[0].Id });
            try
            {
                HomePageScreen home = fixture.ToHome();
                // The recommend list is saved in the "__AERecommend" store once the server's
                // answer arrives.
                Assert.True(fixture.WaitFor(() => new StateManager("__AERecommend").Contains("List")));
                Back(home);
                GameScreen quit = Quit();
                RecommendApp shown = null;
                // Waits until an app is chosen, its 346x200 banner is loaded, and that banner is
                // the quit prompt's button background.
                Assert.True(fixture.WaitFor(() => (shown = RecommendGameManager.Current.Recommend) != null && shown.Icon346x200Texture != null
                    && Field<Button>(quit, "button_recommend").Background == shown.Icon346x200Texture));
                Assert.Contains(shown.Id, RecommendStandIn.Apps.Skip(1).Select(a => a.Id));
                Assert.Same(shown.IconTexture, Field<Button>(home, "btn_recommend").Background);
                Assert.Equal((346, 200), (shown.Icon346x200Texture.Width, shown.Icon346x200Texture.Height));
                fixture.Tap(quit, "button_download");
                Assert.Equal("market://details?id=" + shown.Id, LastIntent.Data);
                fixture.Tap(quit, "button_no");
                fixture.ToHome();
            }
            finally { installed.Clear(); }
        }

        [Fact]
        public void StaminaTimeToTheNextPointShowsOnTheTipsScreen()
        {
            using (fixture.Keep<int>("PhysicalValues").Keep<bool>("SetStartRecordTime").Keep<DateTime>("BonusTimeStart"))
            {
                var clock = Stopwatch.StartNew();
                // Three points, with the refill timer started 10 minutes ago.
                SM.Set("PhysicalValues", 3);
                SM.Set("SetStartRecordTime", true);
                SM.Set("BonusTimeStart", DateTime.Now.AddMinutes(-10));
                ReadStateAsOnStart();
                var home = fixture.ToHome();
                var refill = new TipsScreen();
                fixture.Open(refill, () => home.Popup(refill, new NavigationParameter("tipsIndex", 0)));
                GameScreen tips = fixture.On<TipsScreen>();
                fixture.Frames(2);
                string[] texts = tips.Layers.SelectMany(l => l.Children).OfType<Label>().Select(l => l.Text).ToArray();
                Assert.Contains("3", texts);
                Match left = texts.Select(t => Regex.Match(t ?? "", @"^\+1 in (\d\d):(\d\d)$")).Single(m => m.Success);
                // A point takes 30 minutes, so 20 minutes (1200 s) remain; the lower bound allows
                // one second of rounding plus the time the test itself took.
                Assert.InRange(int.Parse(left.Groups[1].Value) * 60 + int.Parse(left.Groups[2].Value), 1199 - clock.Elapsed.TotalSeconds, 1200);
                tips.ExitScreen();
                fixture.ToHome();
            }
            // Runs after the keys are restored, so the game's refill timer matches the restored
            // values again.
            ReadStateAsOnStart();
        }

        [Fact]
        public void BackgroundSavesAndCoversAndResumeRoutesBackToTheScreenThePlayerWasOn()
        {
            HomePageScreen home = fixture.ToHome();
            fixture.Tap(home, "btn_setting");
            fixture.On<SettingScreen>();
            int deactivated = 0, activated = 0;
            EventHandler<EventArgs> onDeactivated = (s, e) => deactivated++, onActivated = (s, e) => activated++;
            // Active is set first so the false that follows is a real change and raises one
            // Deactivated.
            SetActive(true);
            fixture.Game.Deactivated += onDeactivated;
            fixture.Game.Activated += onActivated;
            try
            {
                SetActive(false);               // focus lost: MonoGame deactivates the game,
                fixture.Activity.PerformPause(); // and the host pauses the activity as Android does
                Assert.Equal((1, 0), (deactivated, activated));
                Assert.True(fixture.Activity.IsCoverShown);
                // On pause the name of the focused screen is saved to the store.
                Assert.Equal("SettingScreen", new StateManager("__Shared").Get<string>("FocusScreen"));

                fixture.Activity.PerformResume();
                SetActive(true);
                Assert.Equal((1, 1), (deactivated, activated));
                Assert.False(fixture.Activity.isPaused);
                GameScreen settings = fixture.On<SettingScreen>();
                Assert.False(fixture.Activity.IsCoverShown);
                // Resume rebuilds the stack by name: the old home instance is gone, and a new
                // HomePageScreen sits under the settings.
                Assert.DoesNotContain(home, fixture.Game.Screens.GetScreens());
                Assert.Equal(new[] { "HomePageScreen", "SettingScreen" }, fixture.Game.Screens.GetScreens().Select(s => s.Name));
                fixture.Tap(settings, "ButtonOK");
            }
            finally
            {
                // Restores a running, active game even when an assertion failed halfway through.
                if (fixture.Activity.isPaused) fixture.Activity.PerformResume();
                SetActive(true);
                fixture.Game.Deactivated -= onDeactivated;
                fixture.Game.Activated -= onActivated;
                fixture.ToHome();
            }
        }

        [Fact]
        public void PuzzleEndlessAndSmallButtonsFloatUpAndDown()
        {
            HomePageScreen home = fixture.ToHome();
            // Records every Y each button takes over 90 frames.
            var seen = new[] { "btn_puzzle", "btn_endless", "btn_help", "btn_setting" }.ToDictionary(n => n, n => new HashSet<float>());
            for (int i = 0; i < 90; i++)
            {
                fixture.Frames(1);
                foreach (var n in seen) n.Value.Add(Field<Button>(home, n.Key).Position.Y);
            }
            // Each button must take more than 20 different heights within 10 pixels below its top;
            // for btn_puzzle that is 472 to 482.
            foreach (var (name, top) in new[] { ("btn_puzzle", 482f), ("btn_endless", 570f), ("btn_help", 626f), ("btn_setting", 626f) })
            {
                Assert.True(seen[name].Count > 20, name);
                Assert.All(seen[name], y => Assert.InRange(y, top - 10.01f, top));
            }
        }

        // The rules the jobs rest on.

        [Fact]
        public void StaminaRefillsOnePointPerThirtyMinutesAlsoWhileTheGameIsClosed()
        {
            using (fixture.Keep<int>("PhysicalValues").Keep<bool>("SetStartRecordTime").Keep<DateTime>("BonusTimeStart"))
            {
                fixture.ToHome();
                // stamina, minutes closed -> stamina, seconds to the next point
                foreach (var (before, closed, after, next) in new[] { (3, 40, 4, 1800), (2, 65, 4, 1800), (4, 100, 5, -1) })
                {
                    var clock = Stopwatch.StartNew();
                    SM.Set("PhysicalValues", before);
                    SM.Set("SetStartRecordTime", true);
                    SM.Set("BonusTimeStart", DateTime.Now.AddMinutes(-closed));
                    SM.Save();
                    ReadStateAsOnStart();
                    fixture.Frames(2);
                    Assert.Equal(after, SM.Get<int>("PhysicalValues"));
                    // NextGetTime counts down from the read, so it may already be up to a second
                    // plus the elapsed test time below 1800.
                    if (next > 0) Assert.InRange(fixture.Game.NextGetTime, next - 1 - clock.Elapsed.TotalSeconds, next);
                    else Assert.False(SM.Get<bool>("SetStartRecordTime"));
                }
            }
            // Rereads start-up state with the restored keys so the shared game's timer matches
            // them.
            ReadStateAsOnStart();
        }

        [Fact]
        public void RatingPromptComesOnceFromTheFifthLaunchAndAResumeIsNoLaunch()
        {
            using var kept = fixture.Keep<int>("LaunchCount").Keep<bool>("RateScreenShown", "GiveCoinTips").Keep<string>("FocusScreen");
            fixture.ToHome();
            SM.Set("LaunchCount", 3);
            SM.Set("RateScreenShown", false);
            // Launch 4 counts the start but shows no prompt; launch 5 shows it.
            Launch();
            Assert.Equal(4, SM.Get<int>("LaunchCount"));
            fixture.On<HomePageScreen>();
            fixture.Frames(5);
            Assert.Null(fixture.Game.Screens.GetScreen("RatingScreen"));

            Launch();
            Assert.Equal(5, SM.Get<int>("LaunchCount"));
            fixture.Tap(fixture.On<RatingScreen>(), "button_no");
            Assert.True(SM.Get<bool>("RateScreenShown"));
            fixture.ToHome();

            // With the activity paused, Launch counts as a resume, so LaunchCount stays at 5.
            fixture.Activity.isPaused = true;
            try { Launch(); } finally { fixture.Activity.isPaused = false; }
            Assert.Equal(5, SM.Get<int>("LaunchCount"));
            // RateScreenShown is now true, so a later launch shows no prompt.
            Launch();
            fixture.On<HomePageScreen>();
            fixture.Frames(5);
            Assert.Null(fixture.Game.Screens.GetScreen("RatingScreen"));
        }

        [Fact]
        public void RecommendPickSkipsInstalledAppsAndDrawsTheOthersByWeight()
        {
            List<PackageInfo> installed = fixture.Activity.PackageManager.InstalledPackages;
            var manager = RecommendGameManager.Current;
            var drawn = new HashSet<string>();
            fixture.ToHome();
            Assert.True(fixture.WaitFor(() => new StateManager("__AERecommend").Contains("List")));
            installed.Add(new PackageInfo { PackageName = RecommendStandIn.Apps[0].Id });
            try
            {
                for (int i = 0; i < 30; i++)
                {
                    // Runs without a SynchronizationContext, as on the game thread.
                    NoContext(() => manager.NextRecommend());
                    // Reads the pick from private fields, since Recommend changes only once the
                    // pick's images are loaded.
                    RecommendApp pick = Field<RecommendApp[]>(manager, "recommendList")[Field<int>(manager, "currentRecommendIndex")];
                    drawn.Add(pick.Id);
                    Assert.True(fixture.WaitFor(() => manager.Recommend == pick));   // shown once its images are there
                }
                // Over 30 draws, every app except the installed first one comes up at least once,
                // and the installed one never does.
                Assert.Equal(RecommendStandIn.Apps.Skip(1).Select(a => a.Id).OrderBy(x => x), drawn.OrderBy(x => x));
            }
            finally { installed.Clear(); }
        }
    }
}
