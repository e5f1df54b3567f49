/*
 * Runs the game's top-level lifecycle on Android. The constructor sets the frame rate, portrait
 * full-screen graphics and the two game modes; Initialize starts the game services and then
 * Current_Launching; LoadContent loads sounds, the font and the effect list. Player progress sits
 * in the shared StateManager under string keys: launch count, one-time tip flags, coins, sound
 * settings and stamina. OnDeactivated stores the name of the focused screen and the current
 * BubbleVariable, and OnActivated reads that name back to pick the music and decide whether to
 * push a BackLoadingScreen. Each frame, Update hides the cover view if it is showing and
 * regenerates stamina, one point per 1800 seconds up to 5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.XNA.GameServiceModels;
using Bubble.Screens;
using System.Xml.Serialization;
using System.IO;
using System.Globalization;
using static AndroidBubble.Bubble.Resource;
using Android.App;
using Android.Content;

namespace Bubble
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class BubbleGame : AEGame
    {
        public static bool refreshRecommendAfterTombstone = false;
        public bool isNeedGetPurchase = true;
        public TimeSpan timePastSinceLastGet;
        public float timeDatio;
        public float currentDatio;
        private bool isDeactivated = false;
        public bool hasDeactivated = false;
        public TimeSpan timeDelayToGet;
        private bool isFirstStart = true;
        /// <summary>
        /// Created in Current_Launching, so it is null until Initialize has run; OnDeactivated and
        /// OnPropertyUsed both dereference it.
        /// </summary>
        public VariableBank variableBank;
        /// <summary>
        /// Written to the StateManager under "BubbleVariable" on deactivation, but only when it is
        /// not null.
        /// </summary>
        public BubbleVariable bubbleVar;
        public System.Resources.ResourceManager resource;
        public BubbleData.EffectList el;
        /// <summary>
        /// When the app resumes, backgroundSong plays for menu screens and groundSong for gameplay
        /// screens; LoadSound loads both.
        /// </summary>
        public Song backgroundSong, groundSong;
        /// <summary>
        /// 闪屏是否正在显示
        /// </summary>
        public bool isCoverShowing = true;
        private float DrawTime = 0;
        private List<string> strs = new List<string>();

        /// <summary>
        /// Start of the current stamina interval. LoadContent reads it from "BonusTimeStart", and
        /// it is written back on every reset, so time spent while the app was closed still counts.
        /// </summary>
        private DateTime bonusTimeStart;
        /// <summary>
        /// 奖励时间
        /// </summary>
        private TimeSpan TimeSpan_BonusTime;
        /// <summary>
        /// Seconds until the next stamina point. It is refreshed only while stamina is below 5 and
        /// no point was granted in that frame; for example, 500 s into an interval it holds 1300.
        /// </summary>
        public float NextGetTime = 0;
        /// <summary>
        /// Total coins from the most recent purchase, recomputed from zero in OnPropertyUsed.
        /// </summary>
        private int coins;

        private const int GameServiceGameId = 0;
        private const int RecommendGameBannerId = 0;

        public BubbleGame()
            : base()
        {
            Content.RootDirectory = "Content";
            // 166666 ticks of 100 ns each is about 16.67 ms, which gives roughly 60 updates per
            // second.
            TargetElapsedTime = TimeSpan.FromTicks(166666);//帧频
            InactiveSleepTime = TimeSpan.FromSeconds(1);//待机
            IsFullScreen=true;
            UpdateCheck = true;
            // Two modes with ids 1 and 2; the array order must match MelraRelConfig.GameMode,
            // because the PUZZLE value is cast and used as an index into this array.
            GameModes = new GameMode[2] 
            { 
                new GameMode(1, "puzzle",Bubble.Class.MelraRelConfig.Order, ScoreFormat.Numeric),
                new GameMode(2, "endless",Bubble.Class.MelraRelConfig.Order, ScoreFormat.Numeric),
            };
            CurrentGameMode = GameModes[(int)Bubble.Class.MelraRelConfig.GameMode.PUZZLE];
            // The game also saves when it closes, not only when it is sent to the background.
            Exiting += new EventHandler<ExitingEventArgs>(Current_Closing);
            #region 屏幕设置
            Graphics.IsFullScreen = true;
            changeGraphicsSize(DisplayOrientation.Portrait);
            Graphics.PreferMultiSampling = true;
            Graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            // PresentInterval is set in the DeviceCreated handler because the GraphicsDevice does
            // not exist yet while the constructor runs.
            Graphics.DeviceCreated += new EventHandler<EventArgs>(Graphics_DeviceCreated);
            Graphics.SupportedOrientations = DisplayOrientation.Portrait;
            #endregion
        }

        void Graphics_DeviceCreated(object sender, EventArgs e)
        {
            // PresentInterval.One waits for one vertical retrace per present, which ties drawing
            // to the display refresh.
            Graphics.GraphicsDevice.PresentationParameters.PresentationInterval = PresentInterval.One;
        }

        void Current_Closing(object sender, EventArgs e)
        {
            StateManager.Shared.Save();
        }

        /// <summary>
        /// State is stored and saved before the pause screen is closed, so the saved name can still
        /// be "PauseScreen". OnActivated treats that name as gameplay and resumes with the gameplay
        /// song.
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs args)
        {
            base.OnDeactivated(sender, args);
            RecommendGameManager.Current.OnDeactivated();
            variableBank.hasDeactivated = true;
            // Re-reads the sound settings; if another app now controls the media player, music and
            // sound are switched off and saved that way.
            SetSound();
            hasDeactivated = true;
            if (Screens.FocusScreen != null)
            {
                // With no focused screen, the home page is recorded instead, so OnActivated finds
                // a name either way.
                MelraRel.Android.GameFramework.StateManager.Shared.Set<String>("FocusScreen", Screens.FocusScreen.GetType().Name);
            }
            else
            {
                MelraRel.Android.GameFramework.StateManager.Shared.Set<String>("FocusScreen", "HomePageScreen");
            }
            if (bubbleVar != null)
            {
                MelraRel.Android.GameFramework.StateManager.Shared.Set<BubbleVariable>("BubbleVariable", bubbleVar);
            }
            // Persists at once, so the stored screen name, board and settings survive if the app
            // is not resumed.
            MelraRel.Android.GameFramework.StateManager.Shared.Save();


            MediaPlayer.Stop();
            if (Screens.FocusScreen != null && "PauseScreen".Equals(Screens.FocusScreen.GetType().Name))
            {
                Screens.GetScreen("PauseScreen").ExitScreen();
            }
            // While the activity is handling an in-app purchase, the cover view is not shown and
            // isCoverShowing is left as it was.
            if (((BubbleActivity)Game.Activity).isInAppHandling)
            {
                return;
            }
            ((BubbleActivity)Game.Activity).showBg();
            // Makes the next Update call hideBg, so the cover stays up only until the first frame
            // after returning.
            isCoverShowing = true;
        }

        protected override void OnActivated(object sender, EventArgs args)
        {
            base.OnActivated(sender, args);
            // Runs only on a return from pause; the flag is cleared at the end, so a later
            // activation without a pause does nothing here.
            if (((BubbleActivity)Game.Activity).isPaused)
            {
                // Menu-type screens get a BackLoadingScreen on top. The payment screen counts only
                // when no level, scene or property-choice screen lies beneath it.
                if (Screens.FocusScreen.Name.Equals("HomePageScreen") || Screens.FocusScreen.Name.Equals("QuitConfirmScreen")
                || Screens.FocusScreen.Name.Equals("SettingScreen") || Screens.FocusScreen.Name.Equals("HelpScreen")
                || (Screens.FocusScreen.Name.Equals("IAPPaymentScreen") && Screens.GetScreen("LevelGameScreen") == null && Screens.GetScreen("SceneChooseScreen") == null && Screens.GetScreen("PropertyChooseScreen") == null)
                || Screens.FocusScreen.Name.Equals("RatingScreen") || Screens.FocusScreen.Name.Equals("GameOverScreen"))
                    Screens.AddScreen(new BackLoadingScreen());
                isDeactivated = false;
                #region 播放声音
                // The name read here is the one stored by OnDeactivated, because Current_Launching
                // leaves "FocusScreen" untouched when isPaused is set. Gameplay screens resume
                // with groundSong and all others with backgroundSong; nothing plays if music is
                // off.
                if (StateManager.Shared.Get<String>("FocusScreen").Equals("LevelGameScreen") ||
                    StateManager.Shared.Get<String>("FocusScreen").Equals("EndlessGameScreen") ||
                    StateManager.Shared.Get<String>("FocusScreen").Equals("PauseScreen") ||
                    StateManager.Shared.Get<String>("FocusScreen").Equals("GameOverScreen") ||
                    StateManager.Shared.Get<String>("FocusScreen").Equals("PropertyChooseScreen"))
                {
                    if (StateManager.Shared.Get<bool>("IsPlayMusics"))//背景音乐
                    {
                        MediaPlayer.Stop();
                        MediaPlayer.Play(groundSong);
                        MediaPlayer.IsRepeating = true;
                    }
                }
                else
                {
                    if (StateManager.Shared.Get<bool>("IsPlayMusics"))//背景音乐
                    {
                        MediaPlayer.Stop();
                        MediaPlayer.Play(backgroundSong);
                        MediaPlayer.IsRepeating = true;
                    }
                }
                #endregion
                ((BubbleActivity)Game.Activity).isPaused = false;
            }
        }

        /// <summary>
        /// 当APP有启动的时候
        /// </summary>
        void Current_Launching()
        {
            //设置一个启动统计数字
            int k = MelraRel.Android.GameFramework.StateManager.Shared.Get<int>("LaunchCount");
            // LaunchCount is raised and focus is reset to the home page only on a fresh start;
            // after a pause, k keeps the stored count.
            if (!((BubbleActivity)Game.Activity).isPaused)
            {
                MelraRel.Android.GameFramework.StateManager.Shared.Set<int>("LaunchCount", ++k);
                MelraRel.Android.GameFramework.StateManager.Shared.Set<String>("FocusScreen", "HomePageScreen");
            }
            // First-launch defaults: 5 stamina, 100 coins, and sound and music on. A return from
            // pause in the first session keeps what was earned.
            if (k == 1 && !((BubbleActivity)Game.Activity).isPaused)
            {
                //场景全部清亮
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>(Config.SenceName[0] + "_UnLoackTipsShow", false);
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>(Config.SenceName[1] + "_UnLoackTipsShow", false);
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>(Config.SenceName[2] + "_UnLoackTipsShow", false);
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>(Config.SenceName[3] + "_UnLoackTipsShow", false);
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>(Config.SenceName[0] + "_CoinUnlock", false);
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>(Config.SenceName[1] + "_CoinUnlock", false);
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>(Config.SenceName[2] + "_CoinUnlock", false);
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>(Config.SenceName[3] + "_CoinUnlock", false);
                #region 一次性提示区域
                // Sets the six one-time help flags, TipsHelp0 through TipsHelp5, to false.
                for (int i = 0; i < 6; i++)
                {
                    MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("TipsHelp" + i, false);
                }
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("AllPassTipsShow", false);
                #endregion

                MelraRel.Android.GameFramework.StateManager.Shared.Set<int>("MaxChooseProNum", 1);
                MelraRel.Android.GameFramework.StateManager.Shared.Set<int>("ShootType", 1);
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("RateScreenShown", false);//评价窗口
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("ShowHelpScreen", false);//开始显示帮助界面
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("IsPlayMusics", true);//设置
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("IsPlaySounds", true);//设置
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("BubbleTypeContainsNum", false);//因为体验感不强，没进行设置


                // 5 is also the ceiling GetPhysicalValues regenerates to, so no regeneration timer
                // runs until stamina is spent.
                MelraRel.Android.GameFramework.StateManager.Shared.Set<int>("PhysicalValues", 5);
                MelraRel.Android.GameFramework.StateManager.Shared.Set<int>("GetMoney", 100);
            }
            // The variable bank is rebuilt on every launch, fresh or resumed, with empty property
            // lists and cleared flags.
            variableBank = new VariableBank();
            variableBank.endlessTakePro = new List<int>();
            variableBank.puzzleTakePro = new List<int>();
            variableBank.hasDeactivated = false;
            variableBank.failedBack = false;
            String culture = CultureInfo.CurrentUICulture.Name;
            // Only the exact culture name "zh-CN" selects Chinese; every other culture, including
            // other Chinese ones, gets English and an empty suffix.
            switch (culture)
            {
                case "zh-CN":
                    Config.needChinese = true;
                    Config.isChinese = "_chn";
                    break;
                default:
                    Config.needChinese = false;
                    Config.isChinese = String.Empty;
                    break;
            }
            // On a return from pause, the splash screen is skipped and the existing screens are
            // kept.
            if (((BubbleActivity)Game.Activity).isPaused)
            {
                return;
            }
            Screens.AddScreen(new SplashScreen());
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            GameService.Initialize(GameServiceGameId, 103, false);
            base.Initialize();
            // The recommendation manager receives Graphics.GraphicsDevice, so it is set up after
            // base.Initialize. Current_Launching runs last, after both services are started.
            RecommendGameManager.Initialize(Graphics.GraphicsDevice, RecommendGameBannerId, null, false);
            Current_Launching();
        }

        private void LoadSound()
        {
            // Each effect is registered under a string key that other code uses to play it.
            AudioManager.Current.AddSoundEffect("Bombo_Sound", Content.Load<SoundEffect>(@"Sound\bombo"));
            AudioManager.Current.AddSoundEffect("BubbleCombo_Sound", Content.Load<SoundEffect>(@"Sound\bubble_combo"));
            AudioManager.Current.AddSoundEffect("BubbleDis_Sound", Content.Load<SoundEffect>(@"Sound\bubble_dis"));
            AudioManager.Current.AddSoundEffect("BubbleNoDis_Sound", Content.Load<SoundEffect>(@"Sound\bubble_no_dis"));
            AudioManager.Current.AddSoundEffect("Button_Click", Content.Load<SoundEffect>(@"Sound\button_click"));
            AudioManager.Current.AddSoundEffect("BuyPro_Sound", Content.Load<SoundEffect>(@"Sound\buy_pro"));
            AudioManager.Current.AddSoundEffect("ChangeBubble_Sound", Content.Load<SoundEffect>(@"Sound\change_bubble"));
            AudioManager.Current.AddSoundEffect("LevelBegin_Sound", Content.Load<SoundEffect>(@"Sound\level_begin"));
            AudioManager.Current.AddSoundEffect("LevelUp_Sound", Content.Load<SoundEffect>(@"Sound\level_up"));
            AudioManager.Current.AddSoundEffect("LevelFailed_Sound", Content.Load<SoundEffect>(@"Sound\level_failed"));
            AudioManager.Current.AddSoundEffect("GetMoney_Sound", Content.Load<SoundEffect>(@"Sound\get_money"));
            AudioManager.Current.AddSoundEffect("StarGive_Sound", Content.Load<SoundEffect>(@"Sound\star_give"));
            AudioManager.Current.AddSoundEffect("Ele_Sound", Content.Load<SoundEffect>(@"Sound\ele"));
            AudioManager.Current.AddSoundEffect("BubbleShoot_Sound", Content.Load<SoundEffect>(@"Sound\bubble_shoot"));
            AudioManager.Current.AddSoundEffect("BubbleFall_Sound", Content.Load<SoundEffect>(@"Sound\bubble_fall"));
            AudioManager.Current.AddSoundEffect("LifePro_Sound", Content.Load<SoundEffect>(@"Sound\life_pro"));
            AudioManager.Current.AddSoundEffect("RoundyCry_Sound", Content.Load<SoundEffect>(@"Sound\roundyCry"));
            AudioManager.Current.AddSoundEffect("ModeClick_Sound", Content.Load<SoundEffect>(@"Sound\modeclick"));
            AudioManager.Current.AddSoundEffect("StarGive2_Sound", Content.Load<SoundEffect>(@"Sound\star2_give"));
            AudioManager.Current.AddSoundEffect("StarGive3_Sound", Content.Load<SoundEffect>(@"Sound\star3_give"));
            AudioManager.Current.AddSoundEffect("Waring_Sound", Content.Load<SoundEffect>(@"Sound\waring"));
            AudioManager.Current.AddSoundEffect("LevelComplete_Sound", Content.Load<SoundEffect>(@"Sound\youwin"));
            AudioManager.Current.AddSoundEffect("UnlockSence_Sound", Content.Load<SoundEffect>(@"Sound\unlocksence"));
            AudioManager.Current.AddSoundEffect("AllPass_Sound", Content.Load<SoundEffect>(@"Sound\allpass"));
            AudioManager.Current.AddSoundEffect("EndlessOver_Sound", Content.Load<SoundEffect>(@"Sound\endlessover"));
            // The two songs are kept as fields rather than registered, because OnActivated plays
            // them directly through MediaPlayer.
            backgroundSong = Content.Load<Song>(@"Sound\background");
            groundSong = Content.Load<Song>(@"Sound\background1");

            AudioManager.Current.AddSoundEffect("Splash", Content.Load<SoundEffect>(@"Sound\splash"));
            // Runs after loading, so the AudioManager flags reflect the saved settings and
            // media-player control.
            SetSound();
        }
        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Restores the interval start before the first Update, so regeneration counts time
            // spent while the game was closed.
            bonusTimeStart = StateManager.Shared.Get<DateTime>("BonusTimeStart");

            LoadSound();
            DefaultFont = Content.Load<SpriteFont>("Fonts/scorefont");
            // EffectData.xml is deserialized with XmlSerializer; a missing file or malformed XML
            // throws here, during content load.
            using (Stream stream = TitleContainer.OpenStream("Content/EffectData.xml"))
            {
                XmlSerializer xs = new XmlSerializer(typeof(BubbleData.EffectList));
                el = (BubbleData.EffectList)xs.Deserialize(stream);
            }
            base.LoadContent();
        }

        private void SetSound()
        {
            // GameHasControl is false when the user's own music is playing. Both flags are then
            // switched off and stored, overriding the saved choices.
            if (!MediaPlayer.GameHasControl)
            {
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("IsPlaySounds", false);
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("IsPlayMusics", false);
            }
            // Missing keys default to on; a key set to false above is present, so it stays false.
            if (!MelraRel.Android.GameFramework.StateManager.Shared.Contains("IsPlaySounds"))
            {
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("IsPlaySounds", true);
            }
            if (!MelraRel.Android.GameFramework.StateManager.Shared.Contains("IsPlayMusics"))
            {
                MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("IsPlayMusics", true);
            }
            AudioManager.Current.IsPlayMusic = MelraRel.Android.GameFramework.StateManager.Shared.Get<Boolean>("IsPlayMusics");
            AudioManager.Current.IsPlaySounds = MelraRel.Android.GameFramework.StateManager.Shared.Get<Boolean>("IsPlaySounds");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // isCoverShowing starts true and is set again on deactivation, so the activity's cover
            // view is hidden on the first frame after each start or return.
            if (isCoverShowing)//闪屏关闭
            {
                isCoverShowing = false;
                ((BubbleActivity)Game.Activity).hideBg();
            }
            // Stamina is recalculated every frame, before the screens update, so they see the
            // current value.
            GetPhysicalValues();
            // Any exception from the screens' update is caught and dropped, and the next frame
            // runs as usual; Draw does the same.
            try
            {
                base.Update(gameTime);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            try
            {
                base.Draw(gameTime);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 运算得到体力值
        /// </summary>
        private void GetPhysicalValues()
        {
            // Regenerates only while stamina is below 5; at 5 or more, SetStartRecordTime is
            // cleared so the next drop starts a fresh interval.
            if (MelraRel.Android.GameFramework.StateManager.Shared.Get<int>("PhysicalValues") < 5)
            {
                // The first frame below 5 starts the interval at the current time and stores that
                // time.
                if (!MelraRel.Android.GameFramework.StateManager.Shared.Get<Boolean>("SetStartRecordTime"))
                {
                    MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("SetStartRecordTime", true);
                    bonusTimeStart = DateTime.Now;
                    MelraRel.Android.GameFramework.StateManager.Shared.Set<DateTime>("BonusTimeStart", bonusTimeStart);
                }
                TimeSpan_BonusTime = DateTime.Now - bonusTimeStart;
                // Two or more whole intervals have passed: all of them are added at once, capped
                // at 5, and the remainder is dropped. For example, 4000 s with 2 stamina gives
                // 4000/1800 = 2.22, which casts to 2, so stamina becomes 4 and a new interval
                // starts now; the extra 400 s are lost.
                if ((float)TimeSpan_BonusTime.TotalSeconds / 1800f >= 2)
                {
                    float PhysicalValues = (float)TimeSpan_BonusTime.TotalSeconds / 1800f;
                    bonusTimeStart = DateTime.Now;
                    MelraRel.Android.GameFramework.StateManager.Shared.Set<DateTime>("BonusTimeStart", bonusTimeStart);
                    MelraRel.Android.GameFramework.StateManager.Shared.Set<int>("PhysicalValues", MelraRel.Android.GameFramework.StateManager.Shared.Get<int>("PhysicalValues") + (int)PhysicalValues >= 5 ? 5 : MelraRel.Android.GameFramework.StateManager.Shared.Get<int>("PhysicalValues") + (int)PhysicalValues);
                    TimeSpan_BonusTime = DateTime.Now - bonusTimeStart;
                }
                // Exactly one interval has passed: for example, 2000 s with 3 stamina adds 1 to
                // make 4 and restarts the timer without carrying the extra 200 s. After the bulk
                // branch above the elapsed time is near zero, so this branch does not also fire.
                if (TimeSpan_BonusTime.TotalSeconds >= 1800)//告诉玩家加了一点体力
                {
                    bonusTimeStart = DateTime.Now;
                    MelraRel.Android.GameFramework.StateManager.Shared.Set<DateTime>("BonusTimeStart", bonusTimeStart);
                    MelraRel.Android.GameFramework.StateManager.Shared.Set<int>("PhysicalValues", MelraRel.Android.GameFramework.StateManager.Shared.Get<int>("PhysicalValues") + 1);
                }
                else
                {
                    NextGetTime = 1800f - (float)TimeSpan_BonusTime.TotalSeconds;
                }
            }
            else
            {
                if (MelraRel.Android.GameFramework.StateManager.Shared.Get<Boolean>("SetStartRecordTime"))
                {
                    MelraRel.Android.GameFramework.StateManager.Shared.Set<Boolean>("SetStartRecordTime", false);
                }

            }
        }
        /// <summary>
        /// Each goods amount is truncated to int and summed; for example, goods of 100 and 50 give
        /// 150 coins.
        /// </summary>
        public override void OnPropertyUsed(MelraRel.Android.GameFramework.XNA.GameServiceModels.PurchasedProperty property)
        {
            coins = 0;
            foreach (Goods goods in property.GoodsList)
                coins += (int)goods.Amount;

            // When saveMeUseCoin is set, the dialog is skipped and the flag is reset, so the flag
            // applies to one purchase only.
            if (!variableBank.saveMeUseCoin)
            {
                // The dialog language follows Config.needChinese, which is set from the UI culture
                // at launch. The two branches take the closing text and the button label from
                // different resource entries.
                if (Config.needChinese)
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(Microsoft.Xna.Framework.Game.Activity);
                    builder.SetTitle(Resource_zh_CN.BuySuccess_1);
                    builder.SetMessage(string.Format("{0} {1} {2}", AndroidBubble.Bubble.Resource.Resource_zh_CN.BuySuccess_2,
                        coins, AndroidBubble.Bubble.Resource.Resource_zh_CN.Tips_MoreCoins));
                    builder.SetPositiveButton(AndroidBubble.Bubble.Resource.Resource_zh_CN.BuySuccess_3, OkClicked);
                    builder.Show();
                }
                else
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(Microsoft.Xna.Framework.Game.Activity);
                    builder.SetTitle(Resource_en_US.BuySuccess_1);
                    builder.SetMessage(string.Format("{0} {1} {2}", AndroidBubble.Bubble.Resource.Resource_en_US.BuySuccess_2,
                        coins, AndroidBubble.Bubble.Resource.Resource_en_US.BuySuccess_3));
                    builder.SetPositiveButton(AndroidBubble.Bubble.Resource.Resource_en_US.BuySuccess_4, OkClicked);
                    builder.Show();
                }
            }
            else
            {
                variableBank.saveMeUseCoin = false;
            }
            // Coins are added and saved in both branches, whether or not a dialog was shown.
            MelraRel.Android.GameFramework.StateManager.Shared.Set<int>("GetMoney", MelraRel.Android.GameFramework.StateManager.Shared.Get<int>("GetMoney") + coins);
            MelraRel.Android.GameFramework.StateManager.Shared.Save();

            base.OnPropertyUsed(property);
        }

        /// <summary>
        /// The positive button needs no action; the dialog simply closes.
        /// </summary>
        void OkClicked(object sender, DialogClickEventArgs e)
        {
        }

        /// <summary>
        /// Walks the scenes in order and returns the first whose total stars are below 120, or
        /// SenceName[4] when the first four all reach 120. For example, 130 stars in scene 0 and 90
        /// in scene 1 give SenceName[1].
        /// </summary>
        private string GetLastUnlockName()
        {
            string lastUnlockName = Config.SenceName[0];
            if (MelraRel.Android.GameFramework.StateManager.Shared.Get<int>(Config.SenceName[0] + "_TotalStarNum") >= 120)
            {
                lastUnlockName = Config.SenceName[1];
                if (MelraRel.Android.GameFramework.StateManager.Shared.Get<int>(Config.SenceName[1] + "_TotalStarNum") >= 120)
                {
                    lastUnlockName = Config.SenceName[2];
                    if (MelraRel.Android.GameFramework.StateManager.Shared.Get<int>(Config.SenceName[2] + "_TotalStarNum") >= 120)
                    {
                        lastUnlockName = Config.SenceName[3];
                        if (MelraRel.Android.GameFramework.StateManager.Shared.Get<int>(Config.SenceName[3] + "_TotalStarNum") >= 120)
                        {
                            lastUnlockName = Config.SenceName[4];
                        }
                    }
                }
            }
            return lastUnlockName;
        }
    }
}
