/*
 * Builds a small store panel inside the layer: a button centred at (158, 27) and a localized
 * caption centred at (158, 65), 38 pixels below it. The constructor only records position, z-order
 * and the content manager, and LoadContent does all loading later. LoadContent also resets several
 * timing fields on the BubbleGame context and sets its isNeedGetPurchase flag. Pressing the button
 * plays a click sound and shrinks it to 0.8 scale, and releasing it restores full size. No other
 * action is attached here.
 */
using System;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Sprite;

namespace Bubble
{
    /// <summary>
    /// 商店页面
    /// </summary>
    public class ShopLayer:Layer
    {
        /// <summary>
        ///  店铺按钮
        /// </summary>
        Button ShopButton;

        /// <summary>
        ///  赚外快按钮
        /// </summary>
        Button EarMoneyButton;

        /// <summary>
        ///  查看所有按钮
        /// </summary>
        Button CheckButton;

        /// <summary>
        ///  已经购买的应用数量
        /// </summary>
        Label PurchasedCountLabel;
        AEContentManager contentManager;

        /// <summary>
        /// Only stores values here. The button textures are loaded through contentManager once
        /// LoadContent runs, so contentManager must be non-null by then.
        /// </summary>
        public ShopLayer(AEContentManager contentMnager_,int zindex,Vector2 position){
            Position = position;
            ZIndex = zindex;
           
            contentManager = contentMnager_;
        }

        protected override void LoadContent()
        {
            ShopButton = new Button();
            ShopButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_aestore");
            // The origin sits at the texture centre, so Position (158, 27) is the button's centre
            // and the press and release scaling shrinks and grows it around that point.
            ShopButton.Origin = new Vector2(ShopButton.Background.Width / 2, ShopButton.Background.Height / 2);
            ShopButton.Position = new Vector2(158, 27);
            ShopButton.Pressed += new EventHandler<TouchEventArgs>(ShopButton_Pressed);
            ShopButton.Released += new EventHandler<TouchEventArgs>(ShopButton_Released);
            AddChild(ShopButton);

            Label textLable = new Label();
            // The font comes from the layer's shared "Shared"/"ShopFont" asset rather than from
            // contentManager.
            textLable.Font = Get<SpriteFont>("Shared", "ShopFont");
            textLable.Color = new Color(160, 149, 51);
            // Config.needChinese chooses between the Chinese and English resource classes for the
            // caption text.
            textLable.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.Tips_Store : AndroidBubble.Bubble.Resource.Resource_en_US.Tips_Store;
            textLable.Position = new Vector2(158, 65);
            // The origin is set after Font and Text and is taken from the label's Width and
            // Height, which centres the caption on (158, 65).
            textLable.Origin = new Vector2(textLable.Width / 2, textLable.Height / 2);
            AddChild(textLable);



          
            (this.Context as BubbleGame).timePastSinceLastGet =  TimeSpan.Zero;
            (this.Context as BubbleGame).timeDatio = 5;
            (this.Context as BubbleGame).currentDatio = 0;
            (this.Context as BubbleGame).timeDelayToGet = TimeSpan.FromSeconds(5 * Math.Pow(2, 0));
            (this.Context as BubbleGame).isNeedGetPurchase = true;

            // The context fields above are reached through an "as BubbleGame" cast, so LoadContent
            // throws a NullReferenceException if Context is not a BubbleGame. The delay 5 * 2^0
            // works out to 5 seconds.
            base.LoadContent();
        }

        /// <summary>
        /// Restores the scale that ShopButton_Pressed reduced, ending the press feedback.
        /// </summary>
        void ShopButton_Released(object sender, TouchEventArgs e)
        {
            ShopButton.Scale = 1f;
        }

        void ShopButton_Pressed(object sender, TouchEventArgs e)
        {
            
            // The sound plays on press rather than release, so it is heard even if the touch is
            // later dragged off.
            AudioManager.Current.PlaySoundEffect("Button_Click");
            ShopButton.Scale = 0.8f;
        }
    }
}
