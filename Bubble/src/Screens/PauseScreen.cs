/*
 * Pauses whichever game screen it is given, either a level game or an endless game, and shows a
 * portrait pause overlay that resumes that same game when the overlay is unloaded. The constructor
 * pauses the game, and LoadContent builds a background layer and a button layer from textures
 * loaded through a ContentManager that this screen owns. The toggle handlers write music, sound
 * and shooting-mode settings to StateManager.Shared and swap button textures to match. Continue
 * exits on the next Update after its release, while Menu and Replay navigate elsewhere.
 * UnloadContent unpauses the game, detaches from RecommendGameManager and unloads the textures.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.UI;
using System.ComponentModel;
namespace Bubble.Screens
{
    public class PauseScreen : GameScreenObj
    {
        // 背景图片层
        Layer BackgrounLayer;
        // 按钮层
        Layer ButtonLayer;

        // 菜单项按纽
        Button Button_Play;
        Button Button_Menu;
        Button Button_Replay;
        Button Button_Music;
        Button Button_Sound;

        Button Button_Shoot1;
        Button Button_Shoot2;

        Button btn_recommend;
        // 标题
        Label TitleLabel;

        Label ShootTipsLabel;
        Background background;
        /// <summary>
        /// The constructor assigns only one of these two fields. Whichever is non-null decides
        /// where Menu navigates and which game UnloadContent resumes.
        /// </summary>
        LevelGameScreen Lg;
        EndlessGameScreen Eg;

        /// <summary>
        /// Created in LoadContent and unloaded in UnloadContent, so every texture loaded through it
        /// lives only as long as this screen. The recommendation icon comes from RecommendApp, not
        /// from this manager.
        /// </summary>
        ContentManager contentManager;

        /// <summary>
        /// Both offsets start at 0 and nothing in this class changes them, so the Y positions below
        /// take effect exactly as written. This one shifts the bottom row of buttons, and the
        /// second one shifts the upper controls.
        /// </summary>
        int iosPositionYAdjust = 0;
        int iosPositionYAdjust2 = 0;
        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseScreen(LevelGameScreen lg, EndlessGameScreen eg)
        {
            Name = "PauseScreen";
            // When lg is non-null, eg is ignored even if it is also supplied.
            if (lg != null)
            {
                Lg = lg;
                Lg.Pause(true);
            }
            else
            {
                Eg = eg;
                Eg.Pause(true);
            }
            Orientation = DisplayOrientation.Portrait;
        }



        protected override void LoadContent()
        {
            // Built on the game's service provider with "Content" as its root. Because of this,
            // Unload in UnloadContent frees only the assets of this overlay.
            contentManager = new ContentManager((Context as BubbleGame).Services, "Content");

            // The background layer has ZIndex 0 and the button layer has ZIndex 1, which keeps
            // every control drawn above the backdrop.
            BackgrounLayer = CreateLayer();
            BackgrounLayer.ZIndex = 0;
            ButtonLayer = CreateLayer();
            ButtonLayer.ZIndex = 1;
            BackKeyPressed += PauseScreen_BackKeyPressed;

            background = new Background();
            background.Image = contentManager.Load<Texture2D>("Textures\\Gameover\\di");
            BackgrounLayer.AddChild(background);

            //第一个按纽
            Button_Play = new Button();
            Button_Play.Background = contentManager.Load<Texture2D>(@"Textures\Pause\btn_continue");
            Button_Play.Position = new Vector2(396, 643 + iosPositionYAdjust);
            // Centering the origin makes Position the button's center, so the 0.9 press scale
            // shrinks the button around that point.
            Button_Play.Origin = new Vector2(Button_Play.Width / 2, Button_Play.Height / 2);
            Button_Play.Pressed += Button_Play_Pressed;
            Button_Play.Released += Button_Play_Released;
            ButtonLayer.AddChild(Button_Play);

            Button_Menu = new Button();
            Button_Menu.Background = contentManager.Load<Texture2D>(@"Textures\Gameover\btn_menu");
            Button_Menu.Position = new Vector2(240, 643 + iosPositionYAdjust);
            Button_Menu.Origin = new Vector2(Button_Menu.Width / 2, Button_Menu.Height / 2);
            Button_Menu.Pressed += Button_Menu_Pressed;
            Button_Menu.Released += Button_Menu_Released;
            ButtonLayer.AddChild(Button_Menu);

            Button_Replay = new Button();
            Button_Replay.Background = contentManager.Load<Texture2D>(@"Textures\Gameover\btn_replay");
            Button_Replay.Position = new Vector2(83, 643 + iosPositionYAdjust);
            Button_Replay.Origin = new Vector2(Button_Replay.Width / 2, Button_Replay.Height / 2);
            Button_Replay.Pressed += Button_Replay_Pressed;
            Button_Replay.Released += Button_Replay_Released;
            ButtonLayer.AddChild(Button_Replay);

            btn_recommend = new Button();
            btn_recommend.Name = "Recommend";
            btn_recommend.Background = contentManager.Load<Texture2D>("Textures\\Homepage\\btn_newgame_black");
            btn_recommend.ZIndex = 30;
            btn_recommend.Released += new EventHandler<TouchEventArgs>(recommendMenuEntry_Released);
            ButtonLayer.AddChild(btn_recommend);

            // The handler is attached before NextRecommend is called, so a refresh caused by this
            // request can update the icon. UnloadContent detaches it again.
            RecommendGameManager.Current.Refreshed += new RecommendGameManager.RefreshHandle(Current_Refreshed);
            RecommendGameManager.Current.NextRecommend();


            Button_Music = new Button();
            // A true setting shows btn_music and a false setting shows btn_music_on.
            // Button_Music_Released swaps the two textures with the same mapping.
            if (StateManager.Shared.Get<Boolean>("IsPlayMusics")) {
                Button_Music.Background = contentManager.Load<Texture2D>(@"Textures\Pause\btn_music");
            } else {
                Button_Music.Background = contentManager.Load<Texture2D>(@"Textures\Pause\btn_music_on");
            }
            Button_Music.Position = new Vector2(285, 195 + iosPositionYAdjust2);
            Button_Music.Pressed += Button_Music_Pressed;
            Button_Music.Released += Button_Music_Released;
            ButtonLayer.AddChild(Button_Music);

            Button_Sound = new Button();
            if (StateManager.Shared.Get<Boolean>("IsPlaySounds")) {
                Button_Sound.Background = contentManager.Load<Texture2D>(@"Textures\Pause\btn_sound");
            } else {
                Button_Sound.Background = contentManager.Load<Texture2D>(@"Textures\Pause\btn_sound_on");
            }
            Button_Sound.Position = new Vector2(114, 195 + iosPositionYAdjust2);
            Button_Sound.Pressed += Button_Sound_Pressed;
            Button_Sound.Released += Button_Sound_Released;
            ButtonLayer.AddChild(Button_Sound);

            TitleLabel = new Label();
            // Config.isChinese is appended to the asset name as a suffix, and that suffix selects
            // which variant of the texture is loaded.
            TitleLabel.Background = contentManager.Load<Texture2D>("Textures\\Pause\\pause" + Config.isChinese);
            TitleLabel.Position = new Vector2(0, 56 + iosPositionYAdjust2);
            ButtonLayer.AddChild(TitleLabel);

            ShootTipsLabel = new Label();
            ShootTipsLabel.Background = contentManager.Load<Texture2D>("Textures\\Pause\\shoot" + Config.isChinese);
            ShootTipsLabel.Position = new Vector2(10, 319 + iosPositionYAdjust2);
            ButtonLayer.AddChild(ShootTipsLabel);


            Button_Shoot1 = new Button();
            Button_Shoot1.Position = new Vector2(15, 355 + iosPositionYAdjust2);
            Button_Shoot1.Pressed += Button_Shoot1_Pressed;
            ButtonLayer.AddChild(Button_Shoot1);
            
            Button_Shoot2 = new Button();
            Button_Shoot2.Position = new Vector2(250, 355 + iosPositionYAdjust2);
            Button_Shoot2.Pressed += Button_Shoot2_Pressed;
            ButtonLayer.AddChild(Button_Shoot2);

            // ShootType 1 highlights the first shooting-mode button. Any other stored value
            // highlights the second one.
            if (StateManager.Shared.Get<Int32>("ShootType") == 1) {
                Button_Shoot1.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_shoot1_on" + Config.isChinese);
                Button_Shoot2.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_shoot2" + Config.isChinese);
            } else {
                Button_Shoot1.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_shoot1" + Config.isChinese);
                Button_Shoot2.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_shoot2_on" + Config.isChinese);
            }

            base.LoadContent();
            intInitScreen();
        }

        /// <summary>
        /// Each refresh replaces the button's texture with the icon of the current recommendation.
        /// </summary>
        void Current_Refreshed(RecommendApp recommend)
        {
            btn_recommend.Background = recommend.IconTexture;
        }

        void recommendMenuEntry_Released(object sender, TouchEventArgs e)
        {
            // Without a current recommendation, the tap does nothing.
            if (RecommendGameManager.Current.Recommend == null)
            {
                return;
            }
            RecommendGameManager.Current.Recommend.AppDownload(null, null);
        }

        /// <summary>
        /// The switch happens only when the stored type is 1 and is set to 2. If the type is
        /// already 2, or holds any other value, only the click sound plays and nothing changes.
        /// </summary>
        private void Button_Shoot2_Pressed(object sender, TouchEventArgs e) {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            if (StateManager.Shared.Get<Int32>("ShootType") == 1) {
                StateManager.Shared.Set<Int32>("ShootType", 2);
                Button_Shoot1.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_shoot1" + Config.isChinese);
                Button_Shoot2.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_shoot2_on" + Config.isChinese);
            }
        }

        /// <summary>
        /// If the type is already 1, the method returns after the click sound. Any other value is
        /// replaced by 1, and the highlight moves to this button.
        /// </summary>
        private void Button_Shoot1_Pressed(object sender, TouchEventArgs e) {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            if (StateManager.Shared.Get<Int32>("ShootType") == 1) {
                return;
            }
            StateManager.Shared.Set<Int32>("ShootType", 1);
            Button_Shoot1.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_shoot1_on" + Config.isChinese);
            Button_Shoot2.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_shoot2" + Config.isChinese);
        }


        /// <summary>
        /// The back key closes the overlay at once, unlike Continue, which defers its exit to
        /// Update.
        /// </summary>
        private void PauseScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            ExitScreen();
        }

        /// <summary>
        /// The stored setting is flipped and the same value is mirrored into AudioManager, so new
        /// effects follow it right away. The click from the Pressed handler has already played
        /// under the old setting.
        /// </summary>
        private void Button_Sound_Released(object sender, TouchEventArgs e)
        {
            if (StateManager.Shared.Get<Boolean>("IsPlaySounds"))
            {
                StateManager.Shared.Set<Boolean>("IsPlaySounds", false);
                AudioManager.Current.IsPlaySounds = false;
                Button_Sound.Background = contentManager.Load<Texture2D>(@"Textures\Pause\btn_sound_on");
            }
            else
            {
                StateManager.Shared.Set<Boolean>("IsPlaySounds", true);
                AudioManager.Current.IsPlaySounds = true;
                Button_Sound.Background = contentManager.Load<Texture2D>(@"Textures\Pause\btn_sound");
            }
        }

        private void Button_Sound_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
        }

        /// <summary>
        /// Turning music off also stops MediaPlayer. Turning it on starts the game's groundSong
        /// from the beginning and sets it to loop.
        /// </summary>
        private void Button_Music_Released(object sender, TouchEventArgs e)
        {
            if (StateManager.Shared.Get<Boolean>("IsPlayMusics"))
            {
                StateManager.Shared.Set<Boolean>("IsPlayMusics", false);
                AudioManager.Current.IsPlayMusic = false;
                MediaPlayer.Stop();
                Button_Music.Background = contentManager.Load<Texture2D>(@"Textures\Pause\btn_music_on");
            }
            else
            {
                StateManager.Shared.Set<Boolean>("IsPlayMusics", true);
                AudioManager.Current.IsPlayMusic = true;
                MediaPlayer.Play((Context as BubbleGame).groundSong);
                MediaPlayer.IsRepeating = true;
                Button_Music.Background = contentManager.Load<Texture2D>(@"Textures\Pause\btn_music");
            }
        }

        private void Button_Music_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
        }

        private void Button_Replay_Released(object sender, TouchEventArgs e)
        {
            // Resetting the scale to 1 undoes the 0.9 shrink applied in Button_Replay_Pressed.
            Button_Replay.Scale = 1f;
            // Both branches navigate to PropertyChooseScreen, so level games and endless games
            // behave the same here.
            if (Lg != null)
            {
                Navigate(new PropertyChooseScreen());
            }
            else
            {
                Navigate(new PropertyChooseScreen());
            }
        }
        private void Button_Replay_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            Button_Replay.Scale = 0.9f;
        }

        private void Button_Menu_Released(object sender, TouchEventArgs e)
        {
            Button_Menu.Scale = 1f;
            // An endless game returns to HomePageScreen, and a level game returns to
            // ChooseLevelScreen.
            if (Lg == null)
            {
                Navigate(new HomePageScreen());
            }
            else
            {
                Navigate(new ChooseLevelScreen());
            }

        }
        private void Button_Menu_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            Button_Menu.Scale = 0.9f;
        }

        /// <summary>
        /// This flag moves the exit out of the touch handler and into Update.
        /// </summary>
        bool exitScreen = false;
        private void Button_Play_Released(object sender, TouchEventArgs e)
        {
            exitScreen = true;
            Button_Play.Scale = 1f;
        }

        private void Button_Play_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            Button_Play.Scale = 0.9f;
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Button_Play_Released sets both the flag and a scale of 1, so the exit happens on the
            // first Update after the release. Example: a press sets the scale to 0.9. The release
            // sets the flag to true and the scale back to 1. The next Update clears the flag and
            // calls ExitScreen once.
            if (exitScreen && Button_Play.Scale == 1f)
            {
                exitScreen = false;
                ExitScreen();
            }
            base.Update(elapsedTime, totalTime);
        }

        /// <summary>
        /// UnloadContent mirrors the constructor by resuming, with Pause(false), the same game that
        /// was paused.
        /// </summary>
        public override void UnloadContent()
        {
            if (Lg != null)
            {
                Lg.Pause(false);
            }
            else
            {
                Eg.Pause(false);
            }
            // A new delegate removes the earlier one because C# delegates compare equal when they
            // share target and method. Without this removal, later refreshes would still reach
            // this screen's button.
            RecommendGameManager.Current.Refreshed -= new RecommendGameManager.RefreshHandle(Current_Refreshed);
            // Unload releases every texture loaded through this manager, so the controls of this
            // overlay must not be drawn after this call.
            contentManager.Unload();
            base.UnloadContent();
        }

    }
}
