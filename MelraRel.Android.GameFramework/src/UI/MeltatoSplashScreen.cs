/*
 * Shows a two-stage splash and then navigates to a game screen passed in as a parameter.
 * Initialize reads the asset paths and the target type and rejects missing required ones.
 * LoadContent loads textures and an opening sound, then builds a full-screen background, a layer
 * asking whether to play audio, and a hidden slot-machine layer. Either audio button sets the
 * AudioManager flags and calls ShowSlots, which chains delay effects that start and stop three
 * reels. Update scrolls each reel whose shared spin flag is set, and the target screen opens about
 * 3.5 seconds after the tap.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.XNA.Graphics;
using MelraRel.Android.GameFramework.XNA.Effects;
using MelraRel.Android.GameFramework.XNA;

namespace MelraRel.Android.GameFramework.UI
{
    public class MeltatoSplashScreen : GameScreen
    {
        /// <summary>
        /// Pixels per second along Y; negative so spinning reels move upward. At 1/60 s per frame
        /// that is 50 pixels.
        /// </summary>
        private const int SLOT_MOVE_SPEED = -3000;

        private string gameIconPath;
        private string gameSnapshotPath;
        private string aeLogoPath;
        private string backgroundPath;

        /// <summary>
        /// Instantiated through its parameterless constructor when the splash ends, then cast to
        /// GameScreen.
        /// </summary>
        private Type targetScreen;
        private NavigationParameter[] targetScreenParameters;

        private Texture2D gameIcon;
        private Texture2D gameSnapshot;
        private Texture2D aeLogo;
        private Texture2D background;
        private Texture2D cmIcon;
        private Texture2D slotBlurIcon;

        private Layer audioLayer;
        private Label gameSnapshotBackground;
        private Label white10086;
        private Label audioSwitchTip;
        private Button yes;
        private Button no;

        private Layer slotsLayer;
        private Label slotsBackground;
        private Label black10086;
        private Label slot1;
        private Label slot2;
        private Label slot3;
        /// <summary>
        /// Where each reel returns when it stops; recorded at layout time.
        /// </summary>
        private Vector2 slot1StandPosition;
        private Vector2 slot2StandPosition;
        private Vector2 slot3StandPosition;

        bool adVisible;
        /// <summary>
        /// One flag per reel, set and cleared by the effect callbacks in ShowSlots and read by
        /// Update to move that reel.
        /// </summary>
        bool[] spin = new bool[3];

        public MeltatoSplashScreen()
        {
        }

        public MeltatoSplashScreen(DisplayOrientation orientation)
        {
            Orientation = orientation;
        }

        public override void Initialize()
        {
            // Parameters are read before validation, so a missing one stays null and is caught
            // below. BackgroundPath and TargetScreenParameters are optional.
            if (HasParameter("GameIconPath"))
                gameIconPath = GetParameter<String>("GameIconPath");

            if (HasParameter("GameSnapshotPath"))
                gameSnapshotPath = GetParameter<String>("GameSnapshotPath");

            if (HasParameter("AELogoPath"))
                aeLogoPath = GetParameter<String>("AELogoPath");

            if (HasParameter("BackgroundPath"))
                backgroundPath = GetParameter<String>("BackgroundPath");

            if (HasParameter("TargetScreen"))
                targetScreen = GetParameter<Type>("TargetScreen");

            if (HasParameter("TargetScreenParameters"))
                targetScreenParameters = GetParameter<NavigationParameter[]>("TargetScreenParameters");

            if (string.IsNullOrEmpty(gameIconPath))
                throw new ArgumentException("Parameter \"GameIconPath\" is missing.");

            if (string.IsNullOrEmpty(gameSnapshotPath))
                throw new ArgumentException("Parameter \"GameSnapshotPath\" is missing.");

            if (string.IsNullOrEmpty(aeLogoPath))
                throw new ArgumentException("Parameter \"AELogoPath\" is missing.");

            if (targetScreen == null)
                throw new ArgumentException("Parameter \"TargetScreen\" is missing or it's not type of GameScreen.");

            // Pressing back during the splash exits the game.
            BackKeyPressed += MeltatoSplashScreen_BackKeyPressed;

            base.Initialize();
        }

        void MeltatoSplashScreen_BackKeyPressed(object sender, System.ComponentModel.CancelEventArgs e)
        {
            (Context as AEGame).Exit();
        }

        protected override void LoadContent()
        {
            // Built-in assets come from an embedded content manager, while the caller's paths go
            // through LoadSync. The opening sound is registered under the key that ShowSlots later
            // plays.
            EmbeddedContentManager ecm = new EmbeddedContentManager(Context as AEGame, new System.Globalization.CultureInfo("zh-CN"));
            SoundEffect speedoGolfOpeningSound = ecm.Load<SoundEffect>("cms_opening_sound");
            AudioManager.Current.AddSoundEffect("MeltaToSplashOpeningSound", speedoGolfOpeningSound);

            if (!String.IsNullOrEmpty(backgroundPath))
                background = LoadSync<Texture2D>("Background", backgroundPath);

            gameIcon = LoadSync<Texture2D>("GameIcon", gameIconPath);
            gameSnapshot = LoadSync<Texture2D>("GameSnapshot", gameSnapshotPath);
            aeLogo = LoadSync<Texture2D>("AELogo", aeLogoPath);

            cmIcon = ecm.Load<Texture2D>("cms_02");
            slotBlurIcon = ecm.Load<Texture2D>("cms_10");

            Background backgroundLabel = new Background();

            // Without a BackgroundPath the screen falls back to a black color fill.
            if (background != null)
                backgroundLabel.Image = background;
            else
                backgroundLabel.Color = Color.Black;

            // Sized to the whole screen; with zero Speed it draws a single copy at its Position.
            backgroundLabel.Width = width;
            backgroundLabel.Height = height;

            AddChild(backgroundLabel);

            #region 音乐播放切换界面精灵
            // First stage: the game snapshot, a tip and the two audio choice buttons.
            audioLayer = CreateLayer();

            //游戏图片背景
            gameSnapshotBackground = new Label()
            {
                Background = gameSnapshot,
                Width = 384,
                Height = 195
            };

            //白色 10086
            white10086 = new Label()
            {
                Background = ecm.Load<Texture2D>("cms_04"),
            };

            //音乐播放切换提示语
            audioSwitchTip = new Label()
            {
                Background = ecm.Load<Texture2D>("cms_13")
            };

            //播放音乐按钮
            yes = new Button()
            {
                Background = ecm.Load<Texture2D>("cms_14"),
                BackgroundOn = ecm.Load<Texture2D>("cms_15"),
            };
            // Either button leads to ShowSlots; the two differ only in the audio flags they set.
            yes.Released += yes_Released;

            //不播放音乐按钮
            no = new Button()
            {
                Background = ecm.Load<Texture2D>("cms_07"),
                BackgroundOn = ecm.Load<Texture2D>("cms_08"),
            };
            no.Released += no_Released;

            // Wider than tall is treated as landscape, with tighter vertical offsets. Each centred
            // element uses (screen width - element width) / 2; for example, an 800-wide screen and
            // the 384-wide snapshot give x = 208.
            if (width > height)
            {
                gameSnapshotBackground.Position = new Vector2((width - gameSnapshotBackground.Width) / 2, 20);
                white10086.Position = new Vector2((width - white10086.Width) / 2, 235);
                audioSwitchTip.Position = new Vector2((width - audioSwitchTip.Width) / 2, height - audioSwitchTip.Height - 20);
                yes.Position = new Vector2(20, height - yes.Height - 10);
                no.Position = new Vector2(width - no.Width - 20, height - no.Height - 10);
            }
            else
            {
                gameSnapshotBackground.Position = new Vector2((width - gameSnapshotBackground.Width) / 2, 80);
                white10086.Position = new Vector2((width - white10086.Width) / 2, 295);
                audioSwitchTip.Position = new Vector2((width - audioSwitchTip.Width) / 2, height - white10086.Height - 90);
                yes.Position = new Vector2(20, height - yes.Height - 80);
                no.Position = new Vector2(width - no.Width - 20, height - no.Height - 80);
            }

            audioLayer.AddChild(gameSnapshotBackground);
            audioLayer.AddChild(white10086);
            audioLayer.AddChild(audioSwitchTip);
            audioLayer.AddChild(yes);
            audioLayer.AddChild(no);
            #endregion

            #region 老虎机界面精灵
            // Second stage, built now but hidden until ShowSlots swaps the layers.
            slotsLayer = CreateLayer();
            slotsLayer.Visible = false;

            //老虎机背景
            slotsBackground = new Label()
            {
                Background = ecm.Load<Texture2D>("cms_09"),
            };

            //黑 10086
            black10086 = new Label()
            {
                Background = ecm.Load<Texture2D>("cms_03"),
            };

            slot1 = new Label()
            {
                Background = slotBlurIcon,
            };
            // The origin sits at the texture centre, so the positions set below place the reel's
            // centre. It is recomputed whenever the reel's size changes.
            slot1.Origin = new Vector2(slot1.Width / 2, slot1.Height / 2);
            // Reels stay hidden until the first delay in ShowSlots ends.
            slot1.Visible = false;

            slot2 = new Label()
            {
                Background = slotBlurIcon,
            };
            slot2.Origin = new Vector2(slot2.Width / 2, slot2.Height / 2);
            slot2.Visible = false;

            slot3 = new Label()
            {
                Background = slotBlurIcon,
            };
            slot3.Origin = new Vector2(slot3.Width / 2, slot3.Height / 2);
            slot3.Visible = false;

            //遮罩
            Label slotMask = new Label()
            {
                Background = ecm.Load<Texture2D>("cms_slots_mask"),
            };

            // The slot frame and black10086 are centred on the screen.
            slotsBackground.Position = new Vector2((width - slotsBackground.Width) / 2, (height - slotsBackground.Height) / 2);
            black10086.Position = new Vector2((width - black10086.Width) / 2, (height - black10086.Height) / 2);
            // All reels sit on the vertical middle of the screen: slot2 is at the screen centre,
            // and slot1 and slot3 are offset inward from the frame's left and right edges. The
            // same values are stored as stand positions for when each reel stops.
            slot1.Position = slot1StandPosition = new Vector2(slotsBackground.Position.X + 8 + 73, height / 2);
            slot2.Position = slot2StandPosition = new Vector2(width / 2, height / 2);
            slot3.Position = slot3StandPosition = new Vector2(slotsBackground.Position.X + slotsBackground.Width - 8 - 77, height / 2);

            slotMask.Position = slotsBackground.Position;

            //遮住游戏图标的方块
            Background maskBg1 = new Background()
            {
                Color = Color.Black,
                Width = (int)slotsBackground.Width,
                Height = (int)slotsBackground.Position.Y,
                Position = new Vector2(slotsBackground.Position.X, 0)
            };

            // Together with the block above, these black fills cover the frame's column above and
            // below it. For a frame at Y 100 that is 300 high, the first block spans y 0 to 100
            // and this one starts at y 400 and runs to the screen bottom, hiding reels that scroll
            // outside the frame.
            Background maskBg2 = new Background()
            {
                Color = Color.Black,
                Width = (int)slotsBackground.Width,
                Height = height - (int)slotsBackground.Position.Y - slotsBackground.Height,
                Position = slotsBackground.Position + new Vector2(0, slotsBackground.Height)
            };

            slotsLayer.AddChild(slotsBackground);
            slotsLayer.AddChild(black10086);
            slotsLayer.AddChild(slot1);
            slotsLayer.AddChild(slot2);
            slotsLayer.AddChild(slot3);
            slotsLayer.AddChild(slotMask);

            slotsLayer.AddChild(maskBg1);
            slotsLayer.AddChild(maskBg2);
            #endregion

            base.LoadContent();
        }

        void no_Released(object sender, TouchEventArgs e)
        {
            AudioManager.Current.IsPlayMusic = false;
            AudioManager.Current.IsPlaySounds = false;

            ShowSlots();
        }

        void yes_Released(object sender, TouchEventArgs e)
        {
            AudioManager.Current.IsPlayMusic = true;
            AudioManager.Current.IsPlaySounds = true;

            ShowSlots();
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Distance for this frame, negative so the reels climb; the three blocks below do the
            // same for each reel.
            float speed = (float)(SLOT_MOVE_SPEED * elapsedTime.TotalSeconds);

            if (spin[0])
            {
                slot1.Position += new Vector2(0, speed);

                // Once a reel's centre rises to 80 pixels below the frame top minus its own
                // height, it wraps to 80 pixels above the frame bottom, which makes an endless
                // loop. Example: a frame at Y 100, 300 high, with a reel 120 high wraps at Y <= 60
                // and restarts at Y 320.
                if (slot1.Position.Y <= slotsBackground.Position.Y + 80 - slot1.Height)
                    slot1.Position = new Vector2(slot1.Position.X, slotsBackground.Position.Y + slotsBackground.Height - 80);
            }

            if (spin[1])
            {
                slot2.Position += new Vector2(0, speed);

                if (slot2.Position.Y <= slotsBackground.Position.Y + 80 - slot2.Height)
                    slot2.Position = new Vector2(slot2.Position.X, slotsBackground.Position.Y + slotsBackground.Height - 80);
            }

            if (spin[2])
            {
                slot3.Position += new Vector2(0, speed);

                if (slot3.Position.Y <= slotsBackground.Position.Y + 80 - slot3.Height)
                    slot3.Position = new Vector2(slot3.Position.X, slotsBackground.Position.Y + slotsBackground.Height - 80);
            }

            base.Update(elapsedTime, totalTime);
        }

        
        //音乐播放切换界面消失，显示老虎机界面，并开始动画
        void ShowSlots()
        {
            // The audio choice disappears, and for the first 0.5 seconds only the slot frame and
            // black10086 show.
            audioLayer.Visible = false;
            slotsLayer.Visible = true;

            // Every timing hangs off this first 0.5 second delay. Its completion reveals the reels
            // and starts their timers and the 3 second navigation timer together.
            black10086.ApplyEffects(
                new AEDelayEffect(TimeSpan.FromSeconds(0.5))
                {
                    Completed = () =>
                    {
                        black10086.Visible = false;

                        // Played under the key registered in LoadContent.
                        AudioManager.Current.PlaySoundEffect("MeltaToSplashOpeningSound");

                        slot1.Visible = true;
                        // Each reel waits a random 0.20 to 0.59 seconds (Next(20, 60) returns 20
                        // to 59, then divided by 100) and spins for 1 second. The last reel
                        // therefore stops at most 1.59 seconds after the reveal, before navigation
                        // at 3 seconds.
                        slot1.ApplyEffects(
                            new AEDelayEffect(TimeSpan.FromSeconds((RandomManager.Current.Next(20, 60)) / 100f))
                            {
                                Completed = () =>
                                {
                                    spin[0] = true;

                                    slot1.ApplyEffects(new AEDelayEffect(TimeSpan.FromSeconds(1))
                                    {
                                        Completed = () =>
                                        {
                                            // Stopping swaps the blurred texture for the final
                                            // picture. The size is set explicitly and the origin
                                            // recomputed so the centred stand position stays
                                            // correct.
                                            spin[0] = false;
                                            slot1.Background = aeLogo;
                                            slot1.Width = 85;
                                            slot1.Height = 85;
                                            slot1.Origin = new Vector2(slot1.Width / 2, slot1.Height / 2);
                                            slot1.Position = slot1StandPosition;
                                        }
                                    });
                                }
                            }
                        );

                        // Same sequence as slot1; this reel stops on the embedded icon.
                        slot2.Visible = true;
                        slot2.ApplyEffects(
                            new AEDelayEffect(TimeSpan.FromSeconds((RandomManager.Current.Next(20, 60)) / 100f))
                            {
                                Completed = () =>
                                {
                                    spin[1] = true;

                                    slot2.ApplyEffects(new AEDelayEffect(TimeSpan.FromSeconds(1))
                                    {
                                        Completed = () =>
                                        {
                                            spin[1] = false;
                                            slot2.Background = cmIcon;
                                            slot2.Width = 96;
                                            slot2.Height = 118;
                                            slot2.Origin = new Vector2(slot2.Width / 2, slot2.Height / 2);
                                            slot2.Position = slot2StandPosition;
                                        }
                                    });
                                }
                            }
                        );

                        // Same sequence again; this reel stops on the caller's game icon.
                        slot3.Visible = true;
                        slot3.ApplyEffects(
                            new AEDelayEffect(TimeSpan.FromSeconds((RandomManager.Current.Next(20, 60)) / 100f))
                            {
                                Completed = () =>
                                {
                                    spin[2] = true;

                                    slot3.ApplyEffects(new AEDelayEffect(TimeSpan.FromSeconds(1))
                                    {
                                        Completed = () =>
                                        {
                                            spin[2] = false;
                                            slot3.Background = gameIcon;
                                            slot3.Width = 85;
                                            slot3.Height = 85;
                                            slot3.Origin = new Vector2(slot3.Width / 2, slot3.Height / 2);
                                            slot3.Position = slot3StandPosition;
                                        }
                                    });
                                }
                            }
                        );

                        // Attached to the frame so it runs alongside the reels. The target screen
                        // is created and opened 0.5 + 3 seconds after the tap.
                        slotsBackground.ApplyEffects(new AEDelayEffect(TimeSpan.FromSeconds(3))
                        {
                            Completed = () =>
                            {
                                // A null parameter list is replaced by an empty array, so the
                                // target always receives an array.
                                if (targetScreenParameters == null)
                                    Navigate((GameScreen)Activator.CreateInstance(targetScreen), new NavigationParameter[0]);
                                else
                                    Navigate((GameScreen)Activator.CreateInstance(targetScreen), targetScreenParameters);
                            }
                        });
                    }
                }
            );
        }
    }
}
