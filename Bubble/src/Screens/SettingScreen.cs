/*
 * Settings screen that lets the player turn sound effects and background music on or off and pick
 * one of two bubble styles. Each choice is read and written through the shared StateManager keys
 * IsPlaySounds, IsPlayMusics and BubbleTypeContainsNum. InitScreen builds a background layer and a
 * button layer, choosing each button's texture from the currently stored value. The Released
 * handlers later flip the stored value and swap the texture to match. Pressed handlers only play a
 * click, so a setting changes when the finger lifts. The OK button and the back key both leave
 * through ExitScreen.
 */
using System;
using System.ComponentModel;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.XNA.Graphics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Media;

namespace Bubble.Screens
{
    public class SettingScreen : GameScreenObj
    {
        Button ButtonOK;
        Layer BackgroundLayer;
        Layer ButtonLayer;
        Button Button_Music;
        Button Button_Sound;
        Button Button_Choose_1;
        Button Button_Choose_2;
        Button btn_recommend;
        Background background;
        /// <summary>
        /// Owns every texture this screen loads. It is created in InitScreen and emptied in
        /// UnloadContent, and repeated loads of the same asset name from it return the texture it
        /// already holds.
        /// </summary>
        ContentManager contentManager;
		// Add for IOS
		private int iosPositionYAdjust = 0;
        
        public SettingScreen()
        {
            Name = "SettingScreen";
            Orientation = DisplayOrientation.LandscapeRight;
        }

        protected override void LoadContent()
        {           
            // The back key is hooked before base.LoadContent and leads to the same ExitScreen call
            // as the OK button.
            BackKeyPressed += new EventHandler<CancelEventArgs>(SettingScreen_BackKeyPressed);
            base.LoadContent();
            intInitScreen();
        }

        protected override void InitScreen()
        {
            // Every Y coordinate below adds iosPositionYAdjust, which is 0 in this class, so all
            // positions shift together if that offset changes. For example, the panel sits at y 41
            // and the OK button at y 604.
            BackgroundLayer = new Layer(){ZIndex = 1};
            ButtonLayer = new Layer() { ZIndex = 2 };
            // A fresh ContentManager rooted at Content is built from the game's services on each
            // InitScreen call, and its textures are released in UnloadContent.
            contentManager = new ContentManager((Context as BubbleGame).Services,"Content");

            //背景
            Background background = new Background();
            // This local shadows the background field. It holds the full-screen base image, while
            // the field below holds the settings panel, which is added to the same layer after it.
            background.Image = contentManager.Load<Texture2D>("Textures\\Gameover\\di");
            BackgroundLayer.AddChild(background);

            //背景
            this.background = new Background();
            // The value of Config.isChinese is appended to the asset name, so which panel texture
            // loads depends on that setting.
            this.background.Image = contentManager.Load<Texture2D>("Textures\\SettingScreen\\setting" + Config.isChinese);
            this.background.Position = new Vector2(0, 41 + iosPositionYAdjust);
            BackgroundLayer.AddChild(this.background);

            ButtonOK = new Button();
            ButtonOK.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\btn_menu");
            // Putting the origin at the texture centre makes (241, 604) the button's centre, and
            // the 0.9 scale set on press shrinks it around that point.
            ButtonOK.Origin = new Vector2(ButtonOK.Width / 2, ButtonOK.Height / 2);
            ButtonOK.Position = new Vector2(241, 604 + iosPositionYAdjust);
            ButtonOK.Pressed += new EventHandler<TouchEventArgs>(ButtonOK_Pressed);
            ButtonOK.Released += new EventHandler<TouchEventArgs>(ButtonOK_Released);
            ButtonLayer.AddChild(ButtonOK);

            Button_Music = new Button();
            Button_Music.Position = new Vector2(285, 195 + iosPositionYAdjust);
            // A stored true loads btn_music and a stored false loads btn_music_on.
            // Button_Music_Released keeps this same mapping when it flips the value.
            if (StateManager.Shared.Get<bool>("IsPlayMusics"))
            {
                Button_Music.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_music");
            }
            else
            {
                Button_Music.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_music_on");
            }
            Button_Music.Pressed += new EventHandler<TouchEventArgs>(Button_Music_Pressed);
            Button_Music.Released += new EventHandler<TouchEventArgs>(Button_Music_Released);
            ButtonLayer.AddChild(Button_Music);

            Button_Sound = new Button();
            // Same mapping as music: true loads btn_sound and false loads btn_sound_on, matching
            // Button_Sound_Released.
            if (StateManager.Shared.Get<bool>("IsPlaySounds"))
            {
                Button_Sound.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_sound");
            }
            else
            {
                Button_Sound.Background =contentManager.Load<Texture2D>("Textures\\Pause\\btn_sound_on");
            }
            Button_Sound.Position = new Vector2(114, 195 + iosPositionYAdjust);
            Button_Sound.Pressed += new EventHandler<TouchEventArgs>(Button_Sound_Pressed);
            Button_Sound.Released += new EventHandler<TouchEventArgs>(Button_Sound_Released);
            ButtonLayer.AddChild(Button_Sound);

            Button_Choose_1 = new Button();
            // The two style buttons always show opposite textures. When BubbleTypeContainsNum is
            // true, Button_Choose_1 gets btn_chose and Button_Choose_2 gets btn_chose_on, and the
            // reverse when it is false.
            if (StateManager.Shared.Get<bool>("BubbleTypeContainsNum"))
            {
                Button_Choose_1.Background = contentManager.Load<Texture2D>("Textures\\SettingScreen\\btn_chose");
            }
            else
            {
                Button_Choose_1.Background = contentManager.Load<Texture2D>("Textures\\SettingScreen\\btn_chose_on");
            }
            Button_Choose_1.Position = new Vector2(353, 385 + iosPositionYAdjust);
            // ClickBounds spans the full 480-pixel width in a 60-pixel band starting at y 370, so
            // a touch anywhere on that row hits this button. The second row's band starts at y
            // 440, leaving a 10-pixel gap with no overlap.
            Button_Choose_1.ClickBounds = new Rectangle(0, 370 + iosPositionYAdjust, 480, 60);
            Button_Choose_1.Pressed += new EventHandler<TouchEventArgs>(Button_Choose_1_Pressed);
            Button_Choose_1.Released += new EventHandler<TouchEventArgs>(Button_Choose_1_Released);
            ButtonLayer.AddChild(Button_Choose_1);

            Button_Choose_2 = new Button();
            if (!StateManager.Shared.Get<bool>("BubbleTypeContainsNum"))
            {
                Button_Choose_2.Background =contentManager.Load<Texture2D>("Textures\\SettingScreen\\btn_chose");
            }
            else
            {
                Button_Choose_2.Background = contentManager.Load<Texture2D>("Textures\\SettingScreen\\btn_chose_on");
            }
            Button_Choose_2.Position = new Vector2(353, 459 + iosPositionYAdjust);
            Button_Choose_2.ClickBounds = new Rectangle(0, 440 + iosPositionYAdjust, 480, 60);
            Button_Choose_2.Pressed += new EventHandler<TouchEventArgs>(Button_Choose_2_Pressed);
            Button_Choose_2.Released += new EventHandler<TouchEventArgs>(Button_Choose_2_Released);
            ButtonLayer.AddChild(Button_Choose_2);

            // Both layers are registered before base.InitScreen runs.
            AddLayer(BackgroundLayer);
            AddLayer(ButtonLayer);
            base.InitScreen();
        }

        /// <summary>
        /// Choosing option 1 stores false. When the stored value is already false nothing happens,
        /// so tapping the selected row reloads no textures.
        /// </summary>
        void Button_Choose_1_Released(object sender, TouchEventArgs e)
        {
            if(StateManager.Shared.Get<bool>("BubbleTypeContainsNum"))
            {
                StateManager.Shared.Set<bool>("BubbleTypeContainsNum", false);
                Button_Choose_1.Background =contentManager.Load<Texture2D>("Textures\\SettingScreen\\btn_chose_on");
                Button_Choose_2.Background =contentManager.Load<Texture2D>("Textures\\SettingScreen\\btn_chose");

            }
        }

        /// <summary>
        /// Mirrors option 1: it stores true only when the value is currently false, then swaps both
        /// textures so the two rows stay opposite.
        /// </summary>
        void Button_Choose_2_Released(object sender, TouchEventArgs e)
        {
            if (!StateManager.Shared.Get<bool>("BubbleTypeContainsNum"))
            {
                StateManager.Shared.Set<bool>("BubbleTypeContainsNum", true);
                Button_Choose_1.Background = contentManager.Load<Texture2D>("Textures\\SettingScreen\\btn_chose");
                Button_Choose_2.Background = contentManager.Load<Texture2D>("Textures\\SettingScreen\\btn_chose_on");
            }
        }

        /// <summary>
        /// Pressed handlers only play the click; the stored setting changes in the matching
        /// Released handler.
        /// </summary>
        void Button_Choose_2_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
        }

        void Button_Choose_1_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
        }

        /// <summary>
        /// Scale goes back to 1 before leaving, undoing the 0.9 shrink from ButtonOK_Pressed.
        /// </summary>
        void ButtonOK_Released(object sender, TouchEventArgs e)
        {
            ButtonOK.Scale = 1;      
            ExitScreen();
        }

        void ButtonOK_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            ButtonOK.Scale = 0.9f;
        }

        /// <summary>
        /// The back key skips the click sound and the press scaling and exits directly.
        /// </summary>
        void SettingScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            ExitScreen();
        }

        /// <summary>
        /// Flips the stored flag and AudioManager.IsPlaySounds together so the saved value and the
        /// live audio setting agree. The texture follows the same mapping used in InitScreen.
        /// </summary>
        void Button_Sound_Released(object sender, TouchEventArgs e)
        {
            if (StateManager.Shared.Get<bool>("IsPlaySounds"))
            {
                StateManager.Shared.Set<bool>("IsPlaySounds", false);
                AudioManager.Current.IsPlaySounds = false;
                Button_Sound.Background =contentManager.Load<Texture2D>("Textures\\Pause\\btn_sound_on");
            }
            else
            {
                StateManager.Shared.Set<bool>("IsPlaySounds", true);
                AudioManager.Current.IsPlaySounds = true;
                Button_Sound.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_sound");
            }
        }

        void Button_Sound_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
        }

        /// <summary>
        /// Turning music off pauses only when MediaPlayer is currently playing. Turning it on calls
        /// Play with the game's backgroundSong rather than Resume, and sets IsRepeating so the song
        /// loops.
        /// </summary>
        void Button_Music_Released(object sender, TouchEventArgs e)
        {
            if (StateManager.Shared.Get<bool>("IsPlayMusics"))
            {
                StateManager.Shared.Set<bool>("IsPlayMusics", false);
                AudioManager.Current.IsPlayMusic = false;
                if (MediaPlayer.State == MediaState.Playing)
                {
                    MediaPlayer.Pause();
                }
                Button_Music.Background =contentManager.Load< Texture2D>("Textures\\Pause\\btn_music_on");
            }
            else
            {
                StateManager.Shared.Set<bool>("IsPlayMusics", true);
                AudioManager.Current.IsPlayMusic = true;
                MediaPlayer.Play((Context as BubbleGame).backgroundSong);
                MediaPlayer.IsRepeating = true;
                Button_Music.Background = contentManager.Load<Texture2D>("Textures\\Pause\\btn_music");
            }
        }

        void Button_Music_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
        }

        public override void UnloadContent()
        {
            // Unloading this screen's own ContentManager releases every texture loaded above,
            // including those swapped in by the toggle handlers, before the base class cleans up.
            contentManager.Unload();            
            base.UnloadContent();
        }
    }
}
