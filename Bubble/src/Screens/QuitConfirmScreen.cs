/*
 * Shows a portrait confirmation screen with exit, try and cancel buttons plus a recommended-game
 * banner. LoadContent builds two layers from textures in a ContentManager that the screen owns,
 * wires each button's Released event, and subscribes to RecommendGameManager.Current.Refreshed
 * before asking for the next recommendation. UnloadContent removes that subscription and unloads
 * the manager, so the two methods must stay paired. The exit button closes the game, while cancel
 * and the back key close only this screen. The try and banner buttons share one handler that opens
 * a store page or a recommended app's download.
 */
using System;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.XNA.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;
using MelraRel.Android.GameFramework.UI.Control;
using System.IO;
using Microsoft.Xna.Framework;
using Android.Content;

namespace Bubble.Screens
{
    class QuitConfirmScreen : GameScreenObj
    {
        private Button button_yes;
        private Button button_download;
        private Button button_no;
        /// <summary>
        /// Banner button whose background starts as a bundled image and is replaced each time the
        /// recommendation manager refreshes.
        /// </summary>
        private Button button_recommend;
        
        private bool refreshed;

        /// <summary>
        /// Created in LoadContent and unloaded in UnloadContent, so every texture loaded through it
        /// lives only as long as the screen's content.
        /// </summary>
        private Microsoft.Xna.Framework.Content.ContentManager contentManager;

        public QuitConfirmScreen()
        {
            this.Name = "QuitConfirmScreen";
            this.Orientation = Microsoft.Xna.Framework.DisplayOrientation.Portrait;
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (refreshed)
            {
                refreshed = true;
                button_recommend.Background = RecommendGameManager.Current.Recommend.Icon346x200Texture;
            }

            base.Update(elapsedTime, totalTime);
        }

        public override void UnloadContent()
        {
            // Detaches the handler attached in LoadContent; otherwise the manager would keep
            // calling Current_Refreshed on this screen after its content is gone.
            RecommendGameManager.Current.Refreshed -= Current_Refreshed;
            this.contentManager.Unload();
            base.UnloadContent();
        }

        protected override void LoadContent()
        {
            contentManager = new ContentManager((this.Context as AEGame).Services, "Content");
            BackKeyPressed += new EventHandler<System.ComponentModel.CancelEventArgs>(QuitConfirmScreen_BackKeyPressed);
            Layer backgroundLayer;
            Layer ButtonLayer;

            backgroundLayer = CreateLayer();
            backgroundLayer.ZIndex = 1;
            ButtonLayer = this.CreateLayer();
            // The button layer gets ZIndex 2 against the background's 1, keeping the buttons above
            // the background image.
            ButtonLayer.ZIndex = 2;
            Background background = new Background();
            background.Name = "background";
            // Every asset name on this screen has Config.isChinese appended, so all of its
            // textures switch variant together with that setting.
            background.Image = contentManager.Load<Texture2D>("Textures\\QuitScreen\\bg_quit" + Config.isChinese);
            backgroundLayer.AddChild(background);

            // 退出按钮
            button_yes = new Button();
            button_yes.Background = contentManager.Load<Texture2D>("Textures\\QuitScreen\\button_exit" + Config.isChinese);
            button_yes.BackgroundOn = contentManager.Load<Texture2D>("Textures\\QuitScreen\\button_exit_on" + Config.isChinese);
            button_yes.Position = new Vector2(188, 524);
            button_yes.Released += new EventHandler<TouchEventArgs>(button_yes_Released);
            ButtonLayer.AddChild(button_yes);

            // 试玩按钮
            button_download = new Button();
            button_download.Background = contentManager.Load<Texture2D>("Textures\\QuitScreen\\button_try" + Config.isChinese);
            button_download.BackgroundOn = contentManager.Load<Texture2D>("Textures\\QuitScreen\\button_try_on" + Config.isChinese);
            // The three buttons share y 524 and differ only in x (60 try, 188 exit, 324 cancel),
            // which places them in one row.
            button_download.Position = new Vector2(60, 524);
            button_download.Released += new EventHandler<TouchEventArgs>(button_download_Released);
            ButtonLayer.AddChild(button_download);

            // 取消按钮
            button_no = new Button();
            button_no.Background = contentManager.Load<Texture2D>("Textures\\QuitScreen\\button_cancel" + Config.isChinese);
            button_no.BackgroundOn = contentManager.Load<Texture2D>("Textures\\QuitScreen\\button_cancel_on" + Config.isChinese);
            button_no.Position = new Vector2(324, 524);
            button_no.Released += new EventHandler<TouchEventArgs>(button_no_Released);
            ButtonLayer.AddChild(button_no);

            button_recommend = new Button();
            // The first banner image comes from a PNG bundled with the title and is decoded
            // directly on the game's graphics device rather than through contentManager.
            Stream stream = TitleContainer.OpenStream("Recommend/luckyfishing346x200.png");
            button_recommend.Background = GraphicUtility.LoadTextureStream((this.Context as AEGame).Graphics.GraphicsDevice, stream);
            button_recommend.Position = new Vector2(65, 300);
            // Reuses the try button's handler, so tapping the banner does the same as tapping try.
            button_recommend.Released += new EventHandler<TouchEventArgs>(button_download_Released);
            ButtonLayer.AddChild(button_recommend);


            // Subscribing before NextRecommend means that a Refreshed event raised by that call
            // still reaches Current_Refreshed.
            RecommendGameManager.Current.Refreshed += new RecommendGameManager.RefreshHandle(Current_Refreshed);
            RecommendGameManager.Current.NextRecommend();

            base.LoadContent();
            intInitScreen();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Ignores its argument and reads the manager's current Recommend instead, using its
        /// 346x200 icon as the banner texture.
        /// </summary>
        void Current_Refreshed(RecommendApp recommend)
        {
            button_recommend.Background = RecommendGameManager.Current.Recommend.Icon346x200Texture;
        }

        void button_yes_Released(object sender, EventArgs e)
        {
            (this.Context as BubbleGame).Exit();
        }

        /// <summary>
        /// When no recommendation is loaded, this falls back to an Android intent for a fixed store
        /// details page, started from the XNA activity. Otherwise the current recommendation
        /// handles its own download.
        /// </summary>
        void button_download_Released(object sender, EventArgs e)
        {
            if (RecommendGameManager.Current.Recommend == null)
            {
                Intent marketIntent = Intent.ParseUri("market://details?id=com.example.games.coinmania", IntentUriType.None);
                Microsoft.Xna.Framework.Game.Activity.StartActivity(marketIntent);
            }
            else
            {
                RecommendGameManager.Current.Recommend.AppDownload(null, null);
            }

        }

        void button_no_Released(object sender, EventArgs e)
        {
            // The IsLoaded check skips ExitScreen when the screen is not loaded.
            if (this.IsLoaded)
            {
                this.ExitScreen();
            }
        }

        void QuitConfirmScreen_BackKeyPressed(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the event stops the default back-key handling, so pressing back only
            // dismisses this dialog.
            e.Cancel = true;
            if (this.IsLoaded)
            {
                this.ExitScreen();
            }
        }
    }
}
