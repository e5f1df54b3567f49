/*
 * Startup screen that shows a background, plays a sound and two sprite-sheet animations, and loads
 * the shared fonts. LoadContent builds the layer and calls Preload, which registers 21 fonts under
 * fixed keys in the Shared group, using the zh-CN folder when Config.needChinese is set. Update
 * stops each animation on its last frame. Once both have stopped and the game's BackgroundContent
 * is not loading, it navigates to the level screen or the home page, depending on the stored
 * FocusScreen and TipsIndex values. The back key exits the whole game.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.XNA.Graphics;
using MelraRel.Android.GameFramework.Sprite;

namespace Bubble.Screens
{
    public class SplashScreen : GameScreenObj
    {
        /// <summary>
        /// Holds only the splash textures loaded in LoadContent and is emptied in UnloadContent.
        /// </summary>
        ContentManager contentManager;
        /// <summary>
        /// Both sprites' frame and loop state are read in Update to decide when the splash ends.
        /// </summary>
        UserSprite logoSprite, urlSprite;

        public SplashScreen()
        {
            Orientation = DisplayOrientation.LandscapeRight;
        }

        protected override void LoadContent()
        {
            var layer = new Layer() { ZIndex = 1 };

            contentManager = new ContentManager((Context as BubbleGame).Services,"Content");

            BackKeyPressed += new EventHandler<CancelEventArgs>(SplashScreen_BackKeyPressed);

            layer.AddChild(new Background()
            {
                Image = contentManager.Load<Texture2D>("Textures\\Homepage\\splash_background")
            });

            //添加线8个英文的公司动画
            logoSprite = new UserSprite();
            logoSprite.Texture = contentManager.Load<Texture2D>("Textures\\Homepage\\aeLogo");
            // The logo sheet is 7 columns by 3 rows, so 21 frames, each a seventh of the texture
            // wide and a third high. The origin of width/14 and height/6 is half a frame, so the
            // position (240, 320) is the frame's centre.
            logoSprite.SheetSize = new Point(7, 3);
            logoSprite.CurrentFrame = new Point(0, 0);
            logoSprite.FrameSize = new Point(logoSprite.Texture.Width / 7, logoSprite.Texture.Height / 3);
            logoSprite.Origin = new Vector2(logoSprite.Texture.Width / 14, logoSprite.Texture.Height / 6);
            // 1111111 ticks at 100 ns each is about 0.111 s per frame, so the 21 frames take about
            // 2.3 s.
            logoSprite.TimeSpanPerFrame = TimeSpan.FromTicks(1111111);
            // Looping starts on. Update turns it off at frame (6, 2), and that off state is one of
            // the conditions for leaving the screen.
            logoSprite.IsFrameLoop = true;
            logoSprite.Position = new Vector2(240, 320);
            layer.AddChild(logoSprite);

            //添加网址的动画
            urlSprite = new UserSprite();
            urlSprite.Texture = contentManager.Load<Texture2D>("Textures\\Homepage\\aeUrl");
            // One column of 7 rows: each frame is the full texture width and a seventh of its
            // height. The origin is half a frame, so (240, 440) is the frame's centre.
            urlSprite.SheetSize = new Point(1, 7);
            urlSprite.CurrentFrame = new Point(0, 0);
            urlSprite.FrameSize = new Point(urlSprite.Texture.Width, urlSprite.Texture.Height/ 7);
            urlSprite.Origin = new Vector2(urlSprite.Texture.Width / 2, urlSprite.Texture.Height / 14);
            // 5000000 ticks is 0.5 s per frame, about 3.5 s for all 7 frames, longer than the
            // logo's 21 frames at about 0.111 s each.
            urlSprite.TimeSpanPerFrame = TimeSpan.FromTicks(5000000);
            urlSprite.IsFrameLoop = true;
            urlSprite.Position = new Vector2(240, 440);
            layer.AddChild(urlSprite);
            
            //播放公司的声音
            AudioManager.Current.PlaySoundEffect("Splash");
            AddLayer(layer);

            // Fonts are requested after the layer is added and before base.LoadContent runs.
            Preload();              

            base.LoadContent();
        }

        /// <summary>
        /// Thin wrapper that passes group, key and asset path straight to LoadSync for each Preload
        /// line.
        /// </summary>
        private void Load<T>(string group, string key, string path)
        {
            LoadSync<T>(group, key, path);
        }

        private void Preload()
        {
            // Both branches register the same 21 keys and differ only by the zh-CN folder, so
            // other code can fetch a font by key without knowing the language.
            if (!Config.needChinese)
            {
                Load<SpriteFont>("Shared", "LevelFont", "Fonts\\levelfont");
                Load<SpriteFont>("Shared", "ProTipsFont", "Fonts\\protipsfont");
                Load<SpriteFont>("Shared", "LargeMoneyFont", "Fonts\\money_large_font");
                Load<SpriteFont>("Shared", "SmallMoneyFont", "Fonts\\money_small_font");
                Load<SpriteFont>("Shared", "MiddleMoneyFont", "Fonts\\money_middle_font");
                Load<SpriteFont>("Shared", "ComboFont", "Fonts\\combofont");
                Load<SpriteFont>("Shared", "ComboSmallFont", "Fonts\\combosmallfont");
                Load<SpriteFont>("Shared", "ScoreFont", "Fonts\\scorefont");
                Load<SpriteFont>("Shared", "ScoreSmallFont", "Fonts\\scoresmallfont");
                Load<SpriteFont>("Shared", "ShopFont", "Fonts\\shopfont");
                Load<SpriteFont>("Shared", "TimeFont", "Fonts\\timefont");
                Load<SpriteFont>("Shared", "CheckFont", "Fonts\\checkfont");
                Load<SpriteFont>("Shared", "ButtonPlayFont", "Fonts\\btnplayfont");
                Load<SpriteFont>("Shared", "ButtonFont", "Fonts\\buttonfont");
                Load<SpriteFont>("Shared", "TipFont", "Fonts\\tipfont");
                Load<SpriteFont>("Shared", "TipFont2", "Fonts\\tipfont2");
                Load<SpriteFont>("Shared", "TipFont3", "Fonts\\tipfont3");
                Load<SpriteFont>("Shared", "TipFont4", "Fonts\\tipfont4");

                Load<SpriteFont>("Shared", "SenceunlockFont", "Fonts\\senceunlockfont");
                Load<SpriteFont>("Shared", "SenceTipsFont", "Fonts\\sencetipsfont");
                Load<SpriteFont>("Shared", "SenceTipSmallFont", "Fonts\\sencetipsmallfont");

            }
            else
            {
                Load<SpriteFont>("Shared", "LevelFont", "Fonts\\zh-CN\\levelfont");
                Load<SpriteFont>("Shared", "ProTipsFont", "Fonts\\zh-CN\\protipsfont");
                Load<SpriteFont>("Shared", "LargeMoneyFont", "Fonts\\zh-CN\\money_large_font");
                Load<SpriteFont>("Shared", "SmallMoneyFont", "Fonts\\zh-CN\\money_small_font");
                Load<SpriteFont>("Shared", "MiddleMoneyFont", "Fonts\\zh-CN\\money_middle_font");
                Load<SpriteFont>("Shared", "ComboFont", "Fonts\\zh-CN\\combofont");
                Load<SpriteFont>("Shared", "ComboSmallFont", "Fonts\\zh-CN\\combosmallfont");
                Load<SpriteFont>("Shared", "ScoreFont", "Fonts\\zh-CN\\scorefont");
                Load<SpriteFont>("Shared", "ScoreSmallFont", "Fonts\\zh-CN\\scoresmallfont");
                Load<SpriteFont>("Shared", "ShopFont", "Fonts\\zh-CN\\shopfont");
                Load<SpriteFont>("Shared", "TimeFont", "Fonts\\zh-CN\\timefont");
                Load<SpriteFont>("Shared", "CheckFont", "Fonts\\zh-CN\\checkfont");
                Load<SpriteFont>("Shared", "ButtonPlayFont", "Fonts\\zh-CN\\btnplayfont");
                Load<SpriteFont>("Shared", "ButtonFont", "Fonts\\zh-CN\\buttonfont");
                Load<SpriteFont>("Shared", "TipFont", "Fonts\\zh-CN\\tipfont");
                Load<SpriteFont>("Shared", "TipFont2", "Fonts\\zh-CN\\tipfont2");
                Load<SpriteFont>("Shared", "TipFont3", "Fonts\\zh-CN\\tipfont3");
                Load<SpriteFont>("Shared", "TipFont4", "Fonts\\zh-CN\\tipfont4");

                Load<SpriteFont>("Shared", "SenceunlockFont", "Fonts\\zh-CN\\senceunlockfont");
                Load<SpriteFont>("Shared", "SenceTipsFont", "Fonts\\zh-CN\\sencetipsfont");
                Load<SpriteFont>("Shared", "SenceTipSmallFont", "Fonts\\zh-CN\\sencetipsmallfont");
            }           
        }

        /// <summary>
        /// The back key on this screen ends the game through the game's Exit instead of leaving the
        /// screen.
        /// </summary>
        void SplashScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            (Context as BubbleGame).Exit();
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Navigation waits for three conditions: background content not loading, and neither
            // sprite still looping. The loop flags are cleared further down, so the move happens
            // on an Update after the last flag has been turned off.
            if (!(Context as BubbleGame).BackgroundContent.IsLoading&&(!logoSprite.IsFrameLoop)&&!urlSprite.IsFrameLoop)
            {
                //此处的跳转判断是为了控制从提示界面进入闯关场景
                switch (StateManager.Shared.Get<string>("FocusScreen"))
                {
                    case "TipsScreen":
                        // Coming from TipsScreen with TipsIndex equal to -5 sets failedBack on the
                        // game's variableBank and opens LevelGameScreen. Any other TipsIndex, or
                        // any other FocusScreen value, leads to HomePageScreen.
                        if(StateManager.Shared.Get<int>("TipsIndex")==-5)
                        {
                        (Context as BubbleGame).variableBank.failedBack = true;
                        Navigate(new LevelGameScreen());
                        }else
                        {
                        Navigate(new HomePageScreen());                        
                        }
                        break;
                    default:
                        Navigate(new HomePageScreen());
                        break;
                }
            }

            //播放到最后一帧就停止
            if ((logoSprite.CurrentFrame.X == 6) && (logoSprite.CurrentFrame.Y == 2) && logoSprite.IsFrameLoop)
            {
                // (6, 2) is the last cell of the 7 by 3 logo sheet, counting columns and rows from
                // zero. Clearing IsFrameLoop here is what the navigation check above waits for.
                logoSprite.IsFrameLoop = false;
            }
            // (0, 6) is the last cell of the one-column, seven-row url sheet. Like the logo, it
            // stops looping only once, since the check also requires IsFrameLoop to still be set.
            if ((urlSprite.CurrentFrame.X == 0) && (urlSprite.CurrentFrame.Y == 6) && urlSprite.IsFrameLoop)
            {
                urlSprite.IsFrameLoop = false;
            }
            base.Update(elapsedTime, totalTime);
        }

        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Adds nothing to the base drawing of the layer.
            base.Draw(spriteBatch, elapsedTime, totalTime);
        }

        public override void UnloadContent()
        {
            // Releases the splash textures held by this screen's ContentManager before the base
            // class cleans up.
            contentManager.Unload();
            base.UnloadContent();
        }                
    }    
}
