using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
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

        void FramesUntil(Func<bool> done)
        {
            for (int i = 0; i < 1500 && !done(); i++) { fixture.Frames(1); Thread.Sleep(2); }
            Assert.True(done(), "on " + string.Join(", ", fixture.Game.Screens.GetScreens().Select(s => s.Name + ":" + s.ScreenState)));
        }

        GameScreen Focus => fixture.Game.Screens.FocusScreen;
        GameScreen WaitFor(string name) { FramesUntil(() => Focus.Name == name && Focus.IsActive); return Focus; }
        /// <summary>The home page, once active; the rating prompt it may show on its own (from the fifth launch) is declined.</summary>
        HomePageScreen Home()
        {
            FramesUntil(() => Focus.IsActive && Focus.Name is "HomePageScreen" or "RatingScreen");
            if (Focus.Name == "RatingScreen") Tap(Focus, "button_no");
            return (HomePageScreen)WaitFor("HomePageScreen");
        }
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Hidden).GetValue(o);

        /// <summary>A finger down and up on the button, in screen coordinates as the touch panel gives them.</summary>
        static void Tap(GameScreen screen, Button b)
        {
            Vector2 at = Vector2.Transform((b.ClickBounds != Rectangle.Empty ? b.ClickBounds : b.Bounds).Center.ToVector2(), screen.TransformMatrix);
            screen.CheckInput(at, InputType.Pressed, 1, out _);
            screen.CheckInput(at, InputType.Released, 1, out _);
        }
        void Tap(GameScreen screen, string button) => Tap(screen, Field<Button>(screen, button));
        static void Back(GameScreen screen) => typeof(GameScreen).GetMethod("TriggerBackKeyPressedEvent", Hidden).Invoke(screen, new object[] { screen, new CancelEventArgs() });
        Intent LastIntent => fixture.Activity.StartedActivities.Last();

        /// <summary>What MonoGame does when the window gains or loses the focus.</summary>
        void SetActive(bool active)
        {
            object platform = typeof(Game).GetField("Platform", Hidden).GetValue(fixture.Game);
            platform.GetType().GetProperty("IsActive").SetValue(platform, active);
        }

        /// <summary>What a new start of the game reads back: LoadContent (refill timer) and Current_Launching (launch count, splash).</summary>
        void ReadStateAsOnStart() => typeof(BubbleGame).GetMethod("LoadContent", Hidden).Invoke(fixture.Game, null);
        void Launch() => typeof(BubbleGame).GetMethod("Current_Launching", Hidden).Invoke(fixture.Game, null);

        /// <summary>Reads the key now and gives what puts it back.</summary>
        static Action Keep<T>(string key) { T value = SM.Get<T>(key); return () => SM.Set(key, value); }

        /// <summary>Runs the body and then puts the kept keys back, saved.</summary>
        static void Keeping(Action[] restore, Action body)
        {
            try { body(); }
            finally
            {
                foreach (var r in restore) r();
                SM.Save();
                AudioManager.Current.IsPlayMusic = SM.Get<bool>("IsPlayMusics");
                AudioManager.Current.IsPlaySounds = SM.Get<bool>("IsPlaySounds");
            }
        }

        [Fact]
        public void SettingsSwitchMusicSoundAndBubbleStyleAndKeepThemAcrossARestart()
        {
            Keeping(new[] { Keep<bool>("IsPlayMusics"), Keep<bool>("IsPlaySounds"), Keep<bool>("BubbleTypeContainsNum") }, () =>
            {
                bool music = SM.Get<bool>("IsPlayMusics"), sound = SM.Get<bool>("IsPlaySounds"), num = SM.Get<bool>("BubbleTypeContainsNum");
                Tap(Home(), "btn_setting");
                GameScreen settings = WaitFor("SettingScreen");
                Tap(settings, "Button_Music");
                Tap(settings, "Button_Sound");
                Tap(settings, num ? "Button_Choose_1" : "Button_Choose_2");
                Assert.Equal(!music, AudioManager.Current.IsPlayMusic);
                Assert.Equal(!sound, AudioManager.Current.IsPlaySounds);
                var bubble = new BubbleSprite(fixture.Game.Content, BubbleKind.Yellow, 0, 0);
                bubble.Initialize();
                Assert.Same(fixture.Game.Content.Load<Texture2D>(num ? @"Textures\Bubble\bubbles_6" : @"Textures\Bubble\bubbles_6s"), bubble.Texture);
                Tap(settings, "ButtonOK");
                Home();

                typeof(Game).GetMethod("OnExiting", Hidden).Invoke(fixture.Game, new object[] { fixture.Game, new ExitingEventArgs() });
                var afterRestart = new StateManager("__Shared");
                Assert.Equal(new[] { !music, !sound, !num }, new[] { "IsPlayMusics", "IsPlaySounds", "BubbleTypeContainsNum" }.Select(afterRestart.Get<bool>));
            });
        }

        [Fact]
        public void HelpShowsTheVersionAndContactUsHandsOverAnEmail()
        {
            Keeping(new[] { Keep<bool>("HasShowHelpScreen") }, () =>
            {
                SM.Set("HasShowHelpScreen", true);
                Tap(Home(), "btn_help");
                GameScreen help = WaitFor("HelpScreen");
                Assert.Matches(@"^V \d+\.\d+\.\d+\.\d+$", Field<Label>(help, "versionLabel").Text);
                Tap(help, "btn_contactUs");
                Intent mail = LastIntent;
                Assert.Equal(Intent.ActionSend, mail.Action);
                Assert.Equal(new[] { "support@bubble-support.example" }, mail.Extras[Intent.ExtraEmail]);
                Assert.Equal("Bubble " + EnvironmentInformation.OSVersion + " support-" + EnvironmentInformation.DeviceId + "-" + EnvironmentInformation.AppVersion + "-" + EnvironmentInformation.DeviceName, mail.Extras[Intent.ExtraSubject]);
                Assert.False(help.Exiting);
                Vector2 middle = Vector2.Transform(new Vector2(240, 400), help.TransformMatrix);
                help.CheckInput(middle, InputType.Pressed, 1, out _);
                help.CheckInput(middle, InputType.Released, 1, out _);
                Home();
            });
        }

        [Fact]
        public void RatingGivesThirtyCoinsAndOpensTheStorePageAndMoreGamesOpensItsPage()
        {
            Keeping(new[] { Keep<int>("GetMoney"), Keep<bool>("GiveCoinTips") }, () =>
            {
                SM.Set("GiveCoinTips", false);
                int coins = SM.Get<int>("GetMoney");
                HomePageScreen home = Home();
                Tap(home, "btn_rate");
                Tap(WaitFor("RatingScreen"), "button_yes");
                Home();
                Assert.Equal(coins + 30, SM.Get<int>("GetMoney"));
                Assert.Equal((Intent.ActionView, "market://details?id=com.example.bubblegame"), (LastIntent.Action, LastIntent.Data));

                Tap(home, "btn_rate");
                Assert.Equal("market://details?id=com.example.bubble", LastIntent.Data);
                fixture.Frames(2);
                Tap(home, "btn_more");
                Assert.StartsWith("http://www.games.example/moregames/?b=", LastIntent.Data);
                Assert.Equal(coins + 30, SM.Get<int>("GetMoney"));
                fixture.Frames(2);
            });
        }

        [Fact]
        public void BackKeyOpensQuitConfirmWhereCancelClosesItAndExitEndsTheGame()
        {
            Back(Home());
            Tap(WaitFor("QuitConfirmScreen"), "button_no");
            Back(Home());
            GameScreen quit = WaitFor("QuitConfirmScreen");
            Tap(quit, "button_yes");
            FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", Hidden), suppressDraw = typeof(Game).GetField("_suppressDraw", Hidden);
            Assert.True((bool)shouldExit.GetValue(fixture.Game));
            shouldExit.SetValue(fixture.Game, false);   // the one shared game must run on for the other tests
            suppressDraw.SetValue(fixture.Game, false);
            Tap(quit, "button_no");
            Home();
        }

        [Fact]
        public void RecommendedGameComesFromTheServerWithIconAndBannerAndOpensItsStorePage()
        {
            List<PackageInfo> installed = fixture.Activity.PackageManager.InstalledPackages;
            installed.Add(new PackageInfo { PackageName = RecommendStandIn.Apps[0].Id });
            try
            {
                HomePageScreen home = Home();
                FramesUntil(() => new StateManager("__AERecommend").Contains("List"));
                Back(home);
                GameScreen quit = WaitFor("QuitConfirmScreen");
                RecommendApp shown = null;
                FramesUntil(() => (shown = RecommendGameManager.Current.Recommend) != null && shown.Icon346x200Texture != null
                    && Field<Button>(quit, "button_recommend").Background == shown.Icon346x200Texture);
                Assert.Contains(shown.Id, RecommendStandIn.Apps.Skip(1).Select(a => a.Id));
                Assert.Same(shown.IconTexture, Field<Button>(home, "btn_recommend").Background);
                Assert.Equal((346, 200), (shown.Icon346x200Texture.Width, shown.Icon346x200Texture.Height));
                Tap(quit, "button_download");
                Assert.Equal("market://details?id=" + shown.Id, LastIntent.Data);
                Tap(quit, "button_no");
                Home();
            }
            finally { installed.Clear(); }
        }

        [Fact]
        public void StaminaTimeToTheNextPointShowsOnTheTipsScreen()
        {
            Keeping(new[] { Keep<int>("PhysicalValues"), Keep<bool>("SetStartRecordTime"), Keep<DateTime>("BonusTimeStart") }, () =>
            {
                SM.Set("PhysicalValues", 3);
                SM.Set("SetStartRecordTime", true);
                SM.Set("BonusTimeStart", DateTime.Now.AddMinutes(-10));
                ReadStateAsOnStart();
                Home().Popup(new TipsScreen(), new NavigationParameter("tipsIndex", 0));
                GameScreen tips = WaitFor("TipsScreen");
                fixture.Frames(2);
                string[] texts = tips.Layers.SelectMany(l => l.Children).OfType<Label>().Select(l => l.Text).ToArray();
                Assert.Contains("3", texts);
                Assert.Contains(texts, t => t == "+1 in 20:00" || t.StartsWith("+1 in 19:5"));
                tips.ExitScreen();
                Home();
            });
            ReadStateAsOnStart();
        }

        [Fact]
        public void BackgroundSavesAndCoversAndResumeRoutesBackToTheScreenThePlayerWasOn()
        {
            HomePageScreen home = Home();
            Tap(home, "btn_setting");
            WaitFor("SettingScreen");
            int deactivated = 0, activated = 0;
            EventHandler<EventArgs> onDeactivated = (s, e) => deactivated++, onActivated = (s, e) => activated++;
            SetActive(true);
            fixture.Game.Deactivated += onDeactivated;
            fixture.Game.Activated += onActivated;
            try
            {
                SetActive(false);               // focus lost: MonoGame deactivates the game,
                fixture.Activity.PerformPause(); // and the host pauses the activity as Android does
                Assert.Equal((1, 0), (deactivated, activated));
                Assert.True(fixture.Activity.IsCoverShown);
                Assert.Equal("SettingScreen", new StateManager("__Shared").Get<string>("FocusScreen"));

                fixture.Activity.PerformResume();
                SetActive(true);
                Assert.Equal((1, 1), (deactivated, activated));
                Assert.False(fixture.Activity.isPaused);
                GameScreen settings = WaitFor("SettingScreen");
                Assert.False(fixture.Activity.IsCoverShown);
                Assert.DoesNotContain(home, fixture.Game.Screens.GetScreens());
                Assert.Equal(new[] { "HomePageScreen", "SettingScreen" }, fixture.Game.Screens.GetScreens().Select(s => s.Name));
                Tap(settings, "ButtonOK");
                Home();
            }
            finally
            {
                fixture.Game.Deactivated -= onDeactivated;
                fixture.Game.Activated -= onActivated;
            }
        }

        [Fact]
        public void PuzzleEndlessAndSmallButtonsFloatUpAndDown()
        {
            HomePageScreen home = Home();
            var seen = new[] { "btn_puzzle", "btn_endless", "btn_help", "btn_setting" }.ToDictionary(n => n, n => new HashSet<float>());
            for (int i = 0; i < 90; i++)
            {
                fixture.Frames(1);
                foreach (var n in seen) n.Value.Add(Field<Button>(home, n.Key).Position.Y);
            }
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
            Keeping(new[] { Keep<int>("PhysicalValues"), Keep<bool>("SetStartRecordTime"), Keep<DateTime>("BonusTimeStart") }, () =>
            {
                Home();
                // stamina, minutes closed -> stamina, seconds to the next point
                foreach (var (before, closed, after, next) in new[] { (1, 10, 1, 1200), (3, 40, 4, 1800), (2, 65, 4, 1800), (4, 100, 5, -1) })
                {
                    SM.Set("PhysicalValues", before);
                    SM.Set("SetStartRecordTime", true);
                    SM.Set("BonusTimeStart", DateTime.Now.AddMinutes(-closed));
                    SM.Save();
                    ReadStateAsOnStart();
                    fixture.Frames(2);
                    Assert.Equal(after, SM.Get<int>("PhysicalValues"));
                    if (next > 0) Assert.InRange(fixture.Game.NextGetTime, next - 5, next);
                    else Assert.False(SM.Get<bool>("SetStartRecordTime"));
                }
            });
            ReadStateAsOnStart();
        }

        [Fact]
        public void RatingPromptComesOnceFromTheFifthLaunchAndAResumeIsNoLaunch()
        {
            Keeping(new[] { Keep<int>("LaunchCount"), Keep<bool>("RateScreenShown"), Keep<bool>("GiveCoinTips"), Keep<string>("FocusScreen") }, () =>
            {
                Home();
                SM.Set("LaunchCount", 3);
                SM.Set("RateScreenShown", false);
                Launch();
                Assert.Equal(4, SM.Get<int>("LaunchCount"));
                Home();
                fixture.Frames(5);
                Assert.Null(fixture.Game.Screens.GetScreen("RatingScreen"));

                Launch();
                Assert.Equal(5, SM.Get<int>("LaunchCount"));
                Tap(WaitFor("RatingScreen"), "button_no");
                Assert.True(SM.Get<bool>("RateScreenShown"));
                Home();

                fixture.Activity.isPaused = true;
                try { Launch(); } finally { fixture.Activity.isPaused = false; }
                Assert.Equal(5, SM.Get<int>("LaunchCount"));
                Launch();
                Home();
                fixture.Frames(5);
                Assert.Null(fixture.Game.Screens.GetScreen("RatingScreen"));
            });
        }

        [Fact]
        public void RecommendPickSkipsInstalledAppsAndDrawsTheOthersByWeight()
        {
            List<PackageInfo> installed = fixture.Activity.PackageManager.InstalledPackages;
            var picks = new List<string>();
            RecommendGameManager.RefreshHandle onRefreshed = r => { lock (picks) picks.Add(r.Id); };
            Home();
            FramesUntil(() => new StateManager("__AERecommend").Contains("List"));
            RecommendGameManager.Current.Refreshed += onRefreshed;
            try
            {
                foreach (int skipped in new[] { 1, 2 })
                {
                    installed.AddRange(RecommendStandIn.Apps.Take(skipped).Select(a => new PackageInfo { PackageName = a.Id }));
                    lock (picks) picks.Clear();
                    for (int i = 0; i < 30; i++)
                    {
                        int n = picks.Count;
                        RecommendGameManager.Current.NextRecommend();
                        FramesUntil(() => { lock (picks) return picks.Count > n; });
                    }
                    lock (picks) Assert.Equal(RecommendStandIn.Apps.Skip(skipped).Select(a => a.Id).OrderBy(x => x), picks.Distinct().OrderBy(x => x));
                    installed.Clear();
                }
            }
            finally
            {
                RecommendGameManager.Current.Refreshed -= onRefreshed;
                installed.Clear();
            }
        }
    }
}
