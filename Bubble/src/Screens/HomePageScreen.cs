/*
 * The home screen of the bubble game, built from three layers (background, floating bubbles,
 * buttons) whose textures come from a content manager that LoadContent creates and UnloadContent
 * releases. Touch handlers play click sounds on press and act on release: they open popups, toggle
 * music and sound in StateManager.Shared, or navigate out. Releasing the puzzle or endless button
 * starts three particle systems at the button and fades it out; Update waits until all three
 * particle effects finish, then sets the current game mode and navigates to the next screen. Each
 * frame also bobs the bubbles and five buttons up and down around their start heights.
 */
using System;
using System.IO;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.XNA.Graphics;

using Android.Content;


using Bubble.Effects;


namespace Bubble.Screens
{
    /// <summary>
    /// HomePage: user can choose game mode and enter other screen
    /// </summary>
    public class HomePageScreen : GameScreenObj
    {
        /// <summary>
        /// ZIndex values set in InitScreen: background 0, bubbles 1, buttons 2.
        /// </summary>
        private Layer BackgroundLayer;
        private Layer ButtonLayer;
        private Layer PaoPaoLayer;

        Button btn_endless;
        Button btn_help;
        Button btn_more;
        Button btn_puzzle;
        Button btn_rate;
        Button btn_setting;
        Button btn_music;
        Button btn_sound;

        Button btn_recommend;

        Button ShopButton;
        Button CheckButton;

        Background background;
        Label[] paoLabel;

        ContentManager contentManager;

        /// <summary>
        /// Gates the grow or shrink animation of the music and sound buttons in Update;
        /// ShowSettingContent chooses the direction, and both are cleared when the animation ends.
        /// </summary>
        bool inputSetting;
        /// <summary>
        /// Set when the puzzle button is released; Update then lowers its opacity each frame until
        /// the button is hidden.
        /// </summary>
        bool pressedBtnPuzzle;
        bool pressedBtnEndless;

        float turnTime = 0;
        /// <summary>
        /// Recomputed in Update while a mode button is hidden: true only when all three entries of
        /// ps exist and report EffectOver.
        /// </summary>
        bool liziDea = false;
        /// <summary>
        /// Seconds accumulated by PlayPaoPaoEffect; it is never reset, so once a bubble group's
        /// threshold is passed that group keeps floating every frame.
        /// </summary>
        float delayTime = 0;

        /// <summary>
        /// Three particle systems, null until a mode button is released; each release replaces all
        /// three with new instances.
        /// </summary>
        ParticleSystem[] ps = new ParticleSystem[3];

        /// <summary>
        /// Per-bubble float state: the rest Y, the rise distance (from
        /// RandomManager.Current.Next(10,30)) and the direction flag, where true means moving down
        /// toward the rest Y.
        /// </summary>
        float[] paoPositionY = new float[8];
        float[] redusePositionY = new float[8];
        bool[] addPositionY = new bool[8];

        /// <summary>
        /// The same float state for buttons. Update drives indices 0, 1, 2, 4 and 5 (shop, help,
        /// setting, puzzle, endless); index 3 gets a base Y but no button.
        /// </summary>
        float[] buttonPositionY = new float[6];
        float[] buttonRedusePositionY = new float[6];
        bool[] buttonAddPositionY = new bool[6];

        public HomePageScreen()
        {
            this.Name = "HomePageScreen";
            this.Orientation = DisplayOrientation.Portrait;
        }

        #region Screen common function
        /// <summary>
        /// Textures load through contentManager, so this depends on LoadContent having created it
        /// before the screen is initialised.
        /// </summary>
        protected override void InitScreen()
        {
            #region Layer Init

            BackgroundLayer = new Layer()
            {
                ZIndex = 0
            };
            ButtonLayer = new Layer()
            {
                ZIndex = 2
            };

            PaoPaoLayer = new Layer()
            {
                ZIndex = 1
            };

            // Stop before Play restarts the background song from the start. Passing the
            // "isNoPlayMusic" parameter keeps whatever is already playing.
            if (StateManager.Shared.Get<bool>("IsPlayMusics") && !HasParameter("isNoPlayMusic"))
            {
                MediaPlayer.Stop();
                MediaPlayer.Play((base.Context as BubbleGame).backgroundSong);
                MediaPlayer.IsRepeating = true;
            }

            #endregion

            #region create all elements

            background = new Background();
            // Config.needChinese switches every localized texture to the zh-CN folder, here and
            // for both mode buttons.
            background.Image = Config.needChinese ? contentManager.Load<Texture2D>(@"Textures\Homepage\zh-CN\homepage") : contentManager.Load<Texture2D>(@"Textures\Homepage\homepage");
            BackgroundLayer.AddChild(background);


            #region 大按钮

            btn_endless = new Button();
            btn_endless.Background = Config.needChinese ? contentManager.Load<Texture2D>(@"Textures\Homepage\zh-CN\btn_endless") : contentManager.Load<Texture2D>(@"Textures\Homepage\btn_endless");
            btn_endless.BackgroundOn = Config.needChinese ? contentManager.Load<Texture2D>(@"Textures\Homepage\zh-CN\btn_endless_on") : contentManager.Load<Texture2D>(@"Textures\Homepage\btn_endless_on");
            // Shared vertical offset added to the positions of the mode, help, setting and shop
            // buttons; at 0 they sit at their listed coordinates.
            int addY = 0;

            btn_endless.Position = new Vector2(238, 570 + addY);
            // Centering the origin makes Position the button's centre, which is also where the
            // release handlers spawn particles.
            btn_endless.Origin = new Vector2(btn_endless.Background.Width / 2, btn_endless.Background.Height / 2);
            btn_endless.Pressed += new EventHandler<TouchEventArgs>(btn_endless_Pressed);
            btn_endless.Released += new EventHandler<TouchEventArgs>(btn_endless_Released);
            ButtonLayer.AddChild(btn_endless);


            btn_puzzle = new Button();
            btn_puzzle.Background = Config.needChinese ? contentManager.Load<Texture2D>(@"Textures\Homepage\zh-CN\btn_puzzle") : contentManager.Load<Texture2D>(@"Textures\Homepage\btn_puzzle");
            btn_puzzle.BackgroundOn = Config.needChinese ? contentManager.Load<Texture2D>(@"Textures\Homepage\zh-CN\btn_puzzle_on") : contentManager.Load<Texture2D>(@"Textures\Homepage\btn_puzzle_on");

            btn_puzzle.Position = new Vector2(238, 482 + addY);
            btn_puzzle.Origin = new Vector2(btn_puzzle.Background.Width / 2, btn_puzzle.Background.Height / 2);
            btn_puzzle.Pressed += new EventHandler<TouchEventArgs>(btn_puzzle_Pressed);
            btn_puzzle.Released += new EventHandler<TouchEventArgs>(btn_puzzle_Released);
            ButtonLayer.AddChild(btn_puzzle);

            #endregion

            // 右上角继续开发的游戏
            btn_more = new Button();
            btn_more.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_more");
            btn_more.Origin = new Vector2(btn_more.Background.Width / 2, btn_more.Background.Height / 2);
            btn_more.Position = new Vector2(377, 24);
            btn_more.Pressed += new EventHandler<TouchEventArgs>(btn_more_Pressed);
            btn_more.Released += new EventHandler<TouchEventArgs>(btn_more_Released);
            ButtonLayer.AddChild(btn_more);

            #region help show setting

            btn_help = new Button();
            btn_help.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_help");
            btn_help.Position = new Vector2(220-16, 626 + addY);
            btn_help.Pressed += new EventHandler<TouchEventArgs>(btn_help_Pressed);
            btn_help.Released += new EventHandler<TouchEventArgs>(btn_help_Released);
            ButtonLayer.AddChild(btn_help);

            btn_setting = new Button();
            btn_setting.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_setting");
            btn_setting.Position = new Vector2(376, 626 + addY);
            btn_setting.Pressed += new EventHandler<TouchEventArgs>(btn_setting_Pressed);
            btn_setting.Released += new EventHandler<TouchEventArgs>(btn_setting_Released);
            ButtonLayer.AddChild(btn_setting);
            #endregion

            #region Free Coin Button

            ShopButton = new Button();
            ShopButton.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_aestore");
            ShopButton.BackgroundOn = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_aestore_on");
            ShopButton.Position = new Vector2(35, 625 + addY);

            ShopButton.Pressed += new EventHandler<TouchEventArgs>(ShopButton_Pressed);
            ShopButton.Released += new EventHandler<TouchEventArgs>(ShopButton_Released);
            ButtonLayer.AddChild(ShopButton);
            #endregion

            #region music & sound

            btn_music = new Button();
            // The "_on" texture marks music as off: btn_music when enabled, btn_music_on when
            // disabled. btn_music_Released swaps them the same way.
            if (StateManager.Shared.Get<bool>("IsPlayMusics"))
                btn_music.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_music");
            else
                btn_music.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_music_on");
            btn_music.Position = new Vector2(413, 591);
            btn_music.Pressed += new EventHandler<TouchEventArgs>(btn_music_Pressed);
            btn_music.Released += new EventHandler<TouchEventArgs>(btn_music_Released);
            // Hidden at start; only the scale animation in Update changes its scale, and that
            // branch hides it again at scale 0.
            btn_music.Visible = false;
            btn_music.Origin = new Vector2(btn_music.Background.Width / 2, btn_music.Background.Height / 2);
            ButtonLayer.AddChild(btn_music);

            btn_sound = new Button();
            if (StateManager.Shared.Get<bool>("IsPlaySounds"))
                btn_sound.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_sound");
            else
                btn_sound.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_sound_on");
            btn_sound.Position = new Vector2(413, 527);
            btn_sound.Visible = false;
            btn_sound.Origin = new Vector2(btn_sound.Background.Width / 2, btn_sound.Background.Height / 2);
            btn_sound.Pressed += new EventHandler<TouchEventArgs>(btn_sound_Pressed);
            btn_sound.Released += new EventHandler<TouchEventArgs>(btn_sound_Released);
            ButtonLayer.AddChild(btn_sound);

            #endregion


            #region Rate us

            btn_rate = new Button();

            // The asset name ends with the string form of Config.isChinese, so a btn_rate texture
            // must exist for each value it can take.
            btn_rate.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_rate" + Config.isChinese);

            btn_rate.Origin = new Vector2(btn_rate.Background.Width / 2, btn_rate.Background.Height / 2);
            btn_rate.Position = new Vector2(414, 543);

            btn_rate.Pressed += new EventHandler<TouchEventArgs>(btn_rate_Pressed);
            btn_rate.Released += new EventHandler<TouchEventArgs>(btn_rate_Released);
            ButtonLayer.AddChild(btn_rate);

            #endregion


            // Starts with an image bundled with the app. Refreshed is then subscribed before
            // NextRecommend is called, so Current_Refreshed can swap in the recommended app's
            // icon. UnloadContent removes the handler.
            btn_recommend = new Button();
            {
                btn_recommend.Name = "Recommend";

                // Recommendation button image
                Stream imageStream = TitleContainer.OpenStream("Recommend/luckyfishing.png");
                btn_recommend.Background = GraphicUtility.LoadTextureStream((Context as AEGame).Graphics.GraphicsDevice, imageStream);
                btn_recommend.Released += new EventHandler<TouchEventArgs>(recommendMenuEntry_Released);
                ButtonLayer.AddChild(btn_recommend);

                RecommendGameManager.Current.Refreshed += new RecommendGameManager.RefreshHandle(Current_Refreshed);
                RecommendGameManager.Current.NextRecommend();
            }


            #region paopao bg

            // Eight bubbles at 0.7 opacity. Indices 2 and 3 use the paopao1 texture at default
            // scale; the others use paopao at their own scales.
            paoLabel = new Label[8];
            for (int i = 0; i < paoLabel.Length; i++)
            {
                paoLabel[i] = new Label();
                if (i == 2 || i == 3)
                    paoLabel[i].Background = contentManager.Load<Texture2D>(@"Textures\Homepage\paopao1");
                else
                    paoLabel[i].Background = contentManager.Load<Texture2D>(@"Textures\Homepage\paopao");
                paoLabel[i].Opacity = 0.7f;
                switch (i)
                {
                    case 0:
                        paoLabel[i].Position = new Vector2(8, 414);
                        paoLabel[i].Scale = 0.3f;
                        break;
                    case 1:
                        paoLabel[i].Position = new Vector2(24, 244);
                        paoLabel[i].Scale = 0.5f;
                        break;
                    case 2:
                        paoLabel[i].Position = new Vector2(113, 170);
                        break;
                    case 3:
                        paoLabel[i].Position = new Vector2(229, 77);
                        break;
                    case 4:
                        paoLabel[i].Position = new Vector2(139, 329);
                        paoLabel[i].Scale = 0.7f;
                        break;
                    case 5:
                        paoLabel[i].Position = new Vector2(316, 179);
                        paoLabel[i].Scale = 0.8f;
                        break;
                    case 6:
                        paoLabel[i].Position = new Vector2(422, 43);
                        paoLabel[i].Scale = 0.4f;
                        break;
                    default:
                        paoLabel[i].Position = new Vector2(387, 380);
                        paoLabel[i].Scale = 0.3f;
                        break;
                }
                // The starting Y becomes the lowest point of the bob, and each bubble gets its own
                // random rise distance.
                paoPositionY[i] = paoLabel[i].Position.Y;
                redusePositionY[i] = RandomManager.Current.Next(10,30);
                PaoPaoLayer.AddChild(paoLabel[i]);
            }

            #endregion

            #region button anim

            // One random distance is shared by all buttons, so they move by the same amount, while
            // bubbles each get their own.
            int MaxValue = RandomManager.Current.Next(5,10);
            for (int i = 0; i < buttonPositionY.Length; i++)
            {

                buttonRedusePositionY[i] = MaxValue;
                // Base heights match the buttons' starting Y at addY 0: puzzle 482, endless 570,
                // help and setting 626. The shop starts at 625, one pixel above its base.
                if (i == 4)
                    buttonPositionY[i] = 482;
                else if (i == 5)
                    buttonPositionY[i] = 570;
                else
                    buttonPositionY[i] = 626;
            }

            #endregion

            #endregion

            #region Add all layer to screen
            this.AddLayer(BackgroundLayer);
            this.AddLayer(ButtonLayer);
            this.AddLayer(PaoPaoLayer);
            #endregion

            #region RateScreen
            // The rating popup appears at most once: the flag is saved before showing it, and only
            // once LaunchCount reaches 5. The RatingScreen argument is 0 when GiveCoinTips is
            // false and 1 otherwise.
            if (!StateManager.Shared.Get<bool>("RateScreenShown") &&
                StateManager.Shared.Get<int>("LaunchCount") >= 5)
            {
                StateManager.Shared.Set<bool>("RateScreenShown", true);
                if (!StateManager.Shared.Get<bool>("GiveCoinTips"))
                {
                    Popup(new RatingScreen(0));
                }
                else
                {
                    Popup(new RatingScreen(1));
                }
            }
            #endregion


            base.InitScreen();
        }
        private void CheckButton_Released(object sender, TouchEventArgs e)
        {
        }
        private void CheckButton_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
        }
        void ShopButton_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
        }
        /// <summary>
        /// The purchase popup opens on release; the press handler only plays the click sound.
        /// </summary>
        void ShopButton_Released(object sender, TouchEventArgs e)
        {
            Popup(new IAPPaymentScreen());
        }
        /// <summary>
        /// The mode buttons only play a sound on press; the particles, fade and navigation start in
        /// their release handlers.
        /// </summary>
        private void btn_puzzle_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("ModeClick_Sound");
        }

        private void btn_endless_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("ModeClick_Sound");
        }

        protected override void LoadContent()
        {
            // The refreshPage flag is cleared while the screen is Active and set while it is
            // transitioning on; Update repeats the same check every frame.
            if ((Context as BubbleGame).variableBank.refreshPage && ScreenState == ScreenState.Active)
            {
                (Context as BubbleGame).variableBank.refreshPage = false;
            }
            if (ScreenState == ScreenState.TransitionOn && !(Context as BubbleGame).variableBank.refreshPage)
            {
                (Context as BubbleGame).variableBank.refreshPage = true;
            }

            // A private content manager rooted at "Content", so UnloadContent can release this
            // screen's textures together.
            contentManager = new ContentManager((Context as BubbleGame).Services, @"Content");

            // Back key opens a quit confirmation popup.
            this.BackKeyPressed += new EventHandler<CancelEventArgs>(HomePageScreen_BackKeyPressed);

            base.LoadContent();
            intInitScreen();
        }


        /// <summary>
        /// Assembly full names have the form "Name, Version=…, Culture=…, PublicKeyToken=…". The
        /// second comma-separated segment is " Version=…", and the text after its '=' is returned.
        /// </summary>
        private string GetVersionNumber()
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            string[] values = asm.FullName.Split(',');
            return values[1].Split('=')[1];
        }

        private void HomePageScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            Popup(new QuitConfirmScreen());
        }
        private void btn_music_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
        }
        /// <summary>
        /// Turning music off stops the player only if it is playing. Turning it on restarts the
        /// background song on repeat. The texture follows the same "_on means off" choice as in
        /// InitScreen.
        /// </summary>
        private void btn_music_Released(object sender, TouchEventArgs e)
        {
            if (StateManager.Shared.Get<bool>("IsPlayMusics"))
            {
                StateManager.Shared.Set<bool>("IsPlayMusics", false);
                AudioManager.Current.IsPlayMusic = false;

                if (MediaPlayer.State == MediaState.Playing)
                {
                    MediaPlayer.Stop();
                }
                btn_music.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_music_on");

            }
            else
            {
                StateManager.Shared.Set<bool>("IsPlayMusics", true);
                AudioManager.Current.IsPlayMusic = true;
                MediaPlayer.Stop();
                MediaPlayer.Play((Context as BubbleGame).backgroundSong);
                MediaPlayer.IsRepeating = true;
                btn_music.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_music");
            }
        }

        private void btn_sound_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
        }

        /// <summary>
        /// Updates the saved flag and AudioManager together so the setting lasts beyond this
        /// screen, then swaps the icon the same way as the music toggle.
        /// </summary>
        private void btn_sound_Released(object sender, TouchEventArgs e)
        {
            if (StateManager.Shared.Get<bool>("IsPlaySounds"))
            {
                StateManager.Shared.Set<bool>("IsPlaySounds", false);
                AudioManager.Current.IsPlaySounds = false;
                btn_sound.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_sound_on");
            }
            else
            {
                StateManager.Shared.Set<bool>("IsPlaySounds", true);
                AudioManager.Current.IsPlaySounds = true;

                btn_sound.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_sound");
            }
        }

        /// <summary>
        /// Fired by RecommendGameManager after a NextRecommend call; replaces the bundled image
        /// with the recommended app's icon.
        /// </summary>
        void Current_Refreshed(RecommendApp recommend)
        {
            // If the recommended application is found in the market, the image button will be updated.
            btn_recommend.Background = recommend.IconTexture;
        }

        /// <summary>
        /// With no recommendation loaded, a market intent for a fixed package is started through
        /// the Android activity; otherwise the recommended app's download is started.
        /// </summary>
        private void recommendMenuEntry_Released(object sender, TouchEventArgs e)
        {
            if (RecommendGameManager.Current.Recommend == null)
            {
                Intent intent = Intent.ParseUri("market://details?id=com.example.coinmania", IntentUriType.None);
                Game.Activity.StartActivity(intent);
            }
            else
            {
                // download recommend application
                RecommendGameManager.Current.Recommend.AppDownload(null, null);
            }

        }

        /// <summary>
        /// Restores the 0.8 scale set on press. Without GiveCoinTips it shows RatingScreen(0), the
        /// same screen the launch-count prompt uses; with it, it navigates straight to the market
        /// page.
        /// </summary>
        private void btn_rate_Released(object sender, TouchEventArgs e)
        {
            btn_rate.Scale = 1;
            if (!StateManager.Shared.Get<bool>("GiveCoinTips"))
                Popup(new RatingScreen(0));
            else
                Navigate("market://details?id=com.example.bubble");
        }

        private void btn_rate_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click", false);
            btn_rate.Scale = 0.8f;
        }

        /// <summary>
        /// Press swaps in the "_on" texture and release restores the normal one before opening the
        /// settings popup; the help button works the same way.
        /// </summary>
        private void btn_setting_Released(object sender, TouchEventArgs e)
        {
            btn_setting.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_setting");

            Popup(new SettingScreen());
        }

        void btn_setting_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            btn_setting.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_setting_on");
        }

        private void btn_help_Released(object sender, TouchEventArgs e)
        {
            btn_help.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_help");
            Popup(new HelpScreen());
        }

        void btn_help_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            btn_help.Background = contentManager.Load<Texture2D>(@"Textures\Homepage\btn_help_on");
        }

        /// <summary>
        /// Restores the pressed scale, then navigates with a random number from
        /// RandomManager.Current.Next(10000) in the query string. Any exception from Navigate is
        /// caught and ignored.
        /// </summary>
        private void btn_more_Released(object sender, TouchEventArgs e)
        {
            btn_more.Scale = 1;
            try
            {
                Navigate("http://www.games.example/moregames/?b=" + RandomManager.Current.Next(10000));
            }
            catch
            {
            }
        }

        void btn_more_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            btn_more.Scale = 0.8f;
        }

        /// <summary>
        /// The three systems are offset by (i - 1) × (30, 10) from the button centre: i = 0 at
        /// (-30, -10), i = 1 at the centre, i = 2 at (+30, +10). Setting the flag starts the fade
        /// in Update.
        /// </summary>
        private void btn_puzzle_Released(object sender, TouchEventArgs e)
        {
            for (int i = 0; i < ps.Length; i++)
            {
                ps[i] = new ParticleSystem(contentManager, 1,
                                       (Context as BubbleGame).el.BulletEffectList[1], @"lizi");
                ps[i].AddParticles(btn_puzzle.Position + (i - 1) * new Vector2(30, 10));
            }

            pressedBtnPuzzle = true;
        }

        /// <summary>
        /// Same as the puzzle release, but around the endless button; the endless block in Update
        /// then picks GameModes[1].
        /// </summary>
        private void btn_endless_Released(object sender, TouchEventArgs e)
        {
            for (int i = 0; i < ps.Length; i++)
            {
                ps[i] = new ParticleSystem(contentManager, 1,
                                       (Context as BubbleGame).el.BulletEffectList[1], @"lizi");
                ps[i].AddParticles(btn_endless.Position + (i - 1) * new Vector2(30, 10));
            }

            pressedBtnEndless = true;
        }

        /// <summary>
        /// Removes the handler from the RecommendGameManager singleton so it stops calling into
        /// this screen, then unloads every texture loaded through contentManager.
        /// </summary>
        public override void UnloadContent()
        {
            RecommendGameManager.Current.Refreshed -= Current_Refreshed;

            contentManager.Unload();
            base.UnloadContent();
        }

        /// <summary>
        /// Runs once per frame. Bubble and button floating always run first. The refresh flag, the settings
        /// animation, the mode-button fades and the particle updates come after it, in that order.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            PlayPaoPaoEffect(elapsedTime);
            PlayButtonFloatEffect(ShopButton, 0);
            PlayButtonFloatEffect(btn_help, 1);
            PlayButtonFloatEffect(btn_setting, 2);
            PlayButtonFloatEffect(btn_puzzle, 4);
            PlayButtonFloatEffect(btn_endless, 5);

            if ((Context as BubbleGame).variableBank.refreshPage && ScreenState == ScreenState.Active)
            {
                (Context as BubbleGame).variableBank.refreshPage = false;
            }
            if (ScreenState == ScreenState.TransitionOn && !(Context as BubbleGame).variableBank.refreshPage)
            {
                (Context as BubbleGame).variableBank.refreshPage = true;
            }

            // Growing: music scale rises 0.05 per frame and is clamped at 1; sound starts growing
            // once music reaches 0.2. Shrinking: music falls by 0.05 and sound follows once music
            // is at or below 0.8. Each side ends only after its clamp sets both scales to exactly
            // 1 or 0.
            if (inputSetting)
            {
                if (StateManager.Shared.Get<bool>("ShowSettingContent"))
                {
                    if (btn_music.Scale >= 1.0f)
                        btn_music.Scale = 1.0f;
                    else
                    {
                        btn_music.Scale += 0.05f;
                    }

                    if (btn_music.Scale >= 0.2f)
                    {
                        if (btn_sound.Scale >= 1.0f)
                            btn_sound.Scale = 1.0f;
                        else
                        {
                            btn_sound.Scale += 0.05f;
                        }
                    }

                    if (btn_music.Scale == 1.0f && btn_sound.Scale == 1.0f)
                    {
                        inputSetting = false;
                        StateManager.Shared.Set<bool>("ShowSettingContent", false);
                    }
                }
                else
                {
                    if (btn_music.Scale <= 0.0f)
                    {
                        btn_music.Visible = false;
                        btn_music.Scale = 0.0f;
                    }
                    else
                    {
                        btn_music.Scale -= 0.05f;
                    }

                    if (btn_music.Scale <= 0.8f)
                    {
                        if (btn_sound.Scale <= 0.0f)
                        {
                            btn_sound.Visible = false;
                            btn_sound.Scale = 0.0f;
                        }
                        else
                        {
                            btn_sound.Scale -= 0.05f;
                        }
                    }

                    if (btn_music.Scale == 0.0f && btn_sound.Scale == 0.0f)
                    {
                        inputSetting = false;
                        btn_music.Visible = false;
                        StateManager.Shared.Set<bool>("ShowSettingContent", false);
                    }
                }

            }

            // From full opacity the 0.1 steps hide the button after about ten frames. Hiding is
            // what the completion check below waits for.
            if (pressedBtnPuzzle)
            {

                if (btn_puzzle.Opacity <= 0)
                {
                    pressedBtnPuzzle = false;
                    btn_puzzle.Visible = false;
                    btn_puzzle.Opacity = 0.0f;
                }
                else
                {
                    btn_puzzle.Opacity -= 0.1f;
                }

            }

            if (pressedBtnEndless)
            {

                if (btn_endless.Opacity <= 0)
                {
                    pressedBtnEndless = false;
                    btn_endless.Visible = false;
                    btn_endless.Opacity = 0.0f;
                }
                else
                {
                    btn_endless.Opacity -= 0.1f;
                }
            }

            #region btn_puzzle
            // A hidden puzzle button waits until all three particle systems exist and have
            // finished. Then it is made visible again, GameModes[0] becomes the current mode, and
            // SceneChooseScreen opens.
            if (btn_puzzle != null)
            {
                if (!btn_puzzle.Visible)
                {
                    liziDea = true;
                    for (int i = 0; i < ps.Length; i++)
                    {

                        if (ps[i] != null && !ps[i].EffectOver())
                        {
                            liziDea = false;
                            break;
                        }
                        else if (ps[i] == null)
                        {
                            liziDea = false;
                            break;
                        }

                    }
                    if (liziDea)
                    {
                        btn_puzzle.Visible = true;
                        (Context as BubbleGame).CurrentGameMode = (Context as BubbleGame).GameModes[0];
                        Navigate(new SceneChooseScreen());
                    }
                }
            }
            #endregion

            #region btn_endless

            // Same wait for the endless button, then GameModes[1] and PropertyChooseScreen. Both
            // blocks write the shared liziDea field.
            if (btn_endless != null)
            {
                if (!btn_endless.Visible)
                {
                    liziDea = true;
                    for (int i = 0; i < ps.Length; i++)
                    {

                        if (ps[i] != null && !ps[i].EffectOver())
                        {
                            liziDea = false;
                            break;
                        }
                        else if (ps[i] == null)
                        {
                            liziDea = false;
                            break;
                        }

                    }
                    if (liziDea)
                    {
                        btn_endless.Visible = true;
                        (Context as BubbleGame).CurrentGameMode = (Context as BubbleGame).GameModes[1];
                        Navigate(new PropertyChooseScreen());
                    }
                }
            }

            #endregion

            #region part

            // Particles update after the completion checks, so those checks see EffectOver as of
            // the previous frame.
            for (int i = 0; i < ps.Length; i++)
            {
                if (ps[i] != null)
                    ps[i].Update(elapsedTime, totalTime);
            }

            #endregion

            base.Update(elapsedTime, totalTime);
        }

        /// <summary>
        /// delayTime adds TimeSpan.Milliseconds, the 0–999 component, scaled to seconds. Bubbles 1,
        /// 4 and 7 start at 0.1 s, bubbles 0, 3 and 5 at 0.2 s, and bubbles 2 and 6 at 0.3 s,
        /// staggering the bobbing.
        /// </summary>
        private void PlayPaoPaoEffect(TimeSpan elapsedTime)
        {
            delayTime += elapsedTime.Milliseconds * 0.001f;
            if (delayTime >= 0.1f && paoLabel[1] != null && paoLabel[4] != null && paoLabel[7] != null)
            {
                PlayFloatEffect(paoLabel[1], 1);
                PlayFloatEffect(paoLabel[4], 4);
                PlayFloatEffect(paoLabel[7], 7);
            }
            if (delayTime >= 0.2f && paoLabel[0] != null && paoLabel[3] != null && paoLabel[5] != null)
            {
                PlayFloatEffect(paoLabel[0], 0);
                PlayFloatEffect(paoLabel[3], 3);
                PlayFloatEffect(paoLabel[5], 5);
            }
            if (delayTime >= 0.3f && paoLabel[2] != null && paoLabel[6] != null)
            {
                PlayFloatEffect(paoLabel[2], 2);
                PlayFloatEffect(paoLabel[6], 6);
            }
        }

        /// <summary>
        /// Moves a bubble 0.4 px per frame between its rest Y and rest Y minus its rise distance.
        /// With rest 244 and distance 20, it starts with the flag false, rises to 224 in about 50
        /// frames, flips the flag, and sinks back to 244.
        /// </summary>
        private void PlayFloatEffect(Element label,int index)
        {
            if (label.Position.Y <= paoPositionY[index] - redusePositionY[index])
                addPositionY[index] = true;
            if (label.Position.Y >= paoPositionY[index])
                addPositionY[index] = false;

            if (label.Position.Y > (paoPositionY[index] - redusePositionY[index]) && !addPositionY[index])
                label.Position -= new Vector2(0, 0.4f);
            if (label.Position.Y < paoPositionY[index] && addPositionY[index])
                label.Position += new Vector2(0, 0.4f);
        }

        /// <summary>
        /// Same bob as PlayFloatEffect at 0.1 px per frame. For the shop (Y 625, base 626, distance
        /// 7): 625 is above 619 and the flag is false, so it rises to 619, then sinks to 626, and
        /// repeats.
        /// </summary>
        private void PlayButtonFloatEffect(Element label, int index)
        {
            if (label.Position.Y <= buttonPositionY[index] - buttonRedusePositionY[index])
                buttonAddPositionY[index] = true;
            if (label.Position.Y >= buttonPositionY[index])
                buttonAddPositionY[index] = false;

            if (label.Position.Y > (buttonPositionY[index] - buttonRedusePositionY[index]) && !buttonAddPositionY[index])
                label.Position -= new Vector2(0, 0.1f);
            if (label.Position.Y < buttonPositionY[index] && buttonAddPositionY[index])
                label.Position += new Vector2(0, 0.1f);
        }

        /// <summary>
        /// Layers draw first in base.Draw, then the particles in their own Begin/End batch, so they
        /// appear over the buttons.
        /// </summary>
        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);

            spriteBatch.Begin();

            for (int i = 0; i < ps.Length; i++)
            {
                if (ps[i] != null)
                    ps[i].Draw(spriteBatch, elapsedTime, totalTime);
            }

            spriteBatch.End();
        }
        #endregion

        /// <summary>
        /// Requests another recommendation; the Refreshed event then updates btn_recommend through
        /// Current_Refreshed.
        /// </summary>
        public void nextRecommand()
        {
            RecommendGameManager.Current.NextRecommend();
        }
    }
}
