/*
 * Shows a portrait rating prompt over a black background at 0.7 opacity, with ok and cancel
 * buttons and a message image chosen by the index passed to the constructor. LoadContent builds
 * the layers and textures through a ContentManager owned by the screen, and UnloadContent releases
 * it. Cancel and the back key only close the screen. The ok button also closes it, records a coin
 * reward in shared state and navigates to a store page.
 */
using System;
using MelraRel.Android.GameFramework.UI;
using Microsoft.Xna.Framework.Content;
using MelraRel.Android.GameFramework.UI.Control;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MelraRel.Android.GameFramework;

namespace Bubble.Screens
{
    public class RatingScreen:GameScreenObj
    {
        Label backLabel;
        Label title;
        Layer ButtonLayer;
        Layer BackgroundLayer;
        Button button_yes;
        Button button_no;
        Background background;
        /// <summary>
        /// Set once in the constructor. Only its comparison with 0 is used, to pick the message
        /// texture.
        /// </summary>
        int thisIndex;

        private Microsoft.Xna.Framework.Content.ContentManager contentManager;


        public RatingScreen(int index)
        {
            this.thisIndex = index;
            this.Name = "RatingScreen";
            this.Orientation = Microsoft.Xna.Framework.DisplayOrientation.Portrait;
        }

        protected override void LoadContent()
        {
            ButtonLayer = this.CreateLayer();
            ButtonLayer.ZIndex = 1;
            BackgroundLayer = this.CreateLayer();
            // The background sits at ZIndex 0 and the buttons at 1, so the controls are layered
            // above the dimming image.
            BackgroundLayer.ZIndex = 0;

            BackKeyPressed += new EventHandler<System.ComponentModel.CancelEventArgs>(RatingScreen_BackKeyPressed);

            contentManager = new ContentManager((this.Context as BubbleGame).Services, "Content");

            background = new Background();
            background.Image = contentManager.Load<Texture2D>("Textures\\RateScreen\\black");
            background.Opacity = 0.7f;
            BackgroundLayer.AddChild(background);

            //提示文字
            backLabel = new Label();
            // Index 0 loads rating_3, and any other value, negatives included, loads rating_4.
            // Both names have Config.isChinese appended.
            if (thisIndex == 0)
            {
                backLabel.Background = contentManager.Load<Texture2D>("Textures\\RateScreen\\rating_3" + Config.isChinese);
            }
            else
            {
                backLabel.Background = contentManager.Load<Texture2D>("Textures\\RateScreen\\rating_4" + Config.isChinese);
            }
            
            backLabel.Position = new Vector2(40, 183);
            ButtonLayer.AddChild(backLabel);

            //确认键
            button_yes = new Button();
            button_yes.Background = contentManager.Load<Texture2D>("Textures\\RateScreen\\btn_ok");
            button_yes.Position = new Vector2(357, 438);
            button_yes.Released += new EventHandler<MelraRel.Android.GameFramework.TouchEventArgs>(button_yes_Released);
            ButtonLayer.AddChild(button_yes);

            //取消键
            button_no = new Button();
            button_no.Background = contentManager.Load<Texture2D>("Textures\\RateScreen\\btn_cancel");
            button_no.Position = new Vector2(54, 438);
            button_no.Released += new EventHandler<MelraRel.Android.GameFramework.TouchEventArgs>(button_no_Released);
            ButtonLayer.AddChild(button_no);

            base.LoadContent();
            intInitScreen();
        }

        void RatingScreen_BackKeyPressed(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unlike QuitConfirmScreen, this handler leaves e.Cancel unchanged and does not check
            // IsLoaded.
            this.ExitScreen();
        }

        void button_no_Released(object sender, MelraRel.Android.GameFramework.TouchEventArgs e)
        {
            this.ExitScreen();
        }

        void button_yes_Released(object sender, MelraRel.Android.GameFramework.TouchEventArgs e)
        {
            this.ExitScreen();

            // Sets the GiveCoinTips flag and adds 30 to the stored GetMoney; for example, a stored
            // 100 becomes 130. Navigate then receives a store details URI for the game.
            StateManager.Shared.Set<bool>("GiveCoinTips", true);
            StateManager.Shared.Set<int>("GetMoney", StateManager.Shared.Get<int>("GetMoney") + 30);
            this.Navigate("market://details?id=com.example.bubblegame");
        }

        /// <summary>
        /// 卸载所有资源
        /// </summary>
        public override void UnloadContent()
        {
            // Releases every texture loaded through this screen's manager before the base unload
            // runs.
            this.contentManager.Unload();
            base.UnloadContent();
        }
    }
}
