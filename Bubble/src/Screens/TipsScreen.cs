/*
 * Builds a modal pop-up whose widgets, sounds and per-frame behaviour are chosen once in
 * InitScreen from an integer variant passed as a navigation parameter. Button handlers mostly just
 * set exitScreen, and Update closes the screen on a later frame once the pressed button is back at
 * scale 1; other paths, such as the countdown, the back key and a paid continue, call ExitScreen
 * directly. Coins and energy live in StateManager.Shared under "GetMoney" and "PhysicalValues",
 * while save-me counters, store flags and the purchase retry timer live on the BubbleGame context
 * and its variableBank, so other screens share that state. The -4 and -5 variants work as a pair:
 * -4 disables itself and pops -5 with itself as "LastScreen", and -5 calls back into -4's
 * SaveMeButton_Released once coins suffice, then re-enables -4 when it unloads.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using MelraRel.Android.GameFramework.XNA;

using static AndroidBubble.Bubble.Resource;
using System.ComponentModel;

namespace Bubble.Screens
{
    /// <summary>
    /// Pop-up dialog whose content and behaviour depend on tipsIndex: 0 offers an energy refill for
    /// coins, 1 to 4 announce an unlocked area, -2 celebrates clearing everything, -3 warns of too
    /// few coins with a store link, -4 is the timed "save me" continue, and -5 warns of too few
    /// coins for that continue. The purchase retry timing lives on BubbleGame and is shared with
    /// other screens.
    /// </summary>
    public class TipsScreen:GameScreenObj
    {

        /// <summary>
        /// Selects the dialog variant. It stays 0, the energy dialog, when no "tipsIndex" parameter
        /// is passed.
        /// </summary>
        int tipsIndex = 0;
        
        //上一个界面传来的gamescreen对象
        GameScreen gameScreen;

        /// <summary>
        /// Each button is created only by the variants that show it, and Update null-checks these
        /// fields, so an unused one stays null and its deferred-exit check is skipped.
        /// </summary>
        Button Button_OK;
        Button Button_Cancel;

        /// <summary>
        /// These labels change role by variant. In the energy dialog Label_Tips3 shows current
        /// energy and Label_Tips4 the time to the next point. In -5, Label_Tips4 shows the coin
        /// shortfall and Label_Tips5 follows it.
        /// </summary>
        Label Label_Tips;
        Label Label_Tips2;
        Label Label_Tips3;
        Label Label_Tips4;
        Label Label_Tips5;
        Label Label_Tips6;
        Background background;  //背景
        /// <summary>
        /// Whenever it is created it sits at ZIndex 0 in BackgroundLayer, under background. The -2
        /// variant does not create it.
        /// </summary>
        Background blackground; //遮罩

        /// <summary>
        /// All labels and buttons go into ButtonLayer rather than BackgroundLayer, so text always
        /// draws over the dialog images.
        /// </summary>
        Layer BackgroundLayer;
        Layer ButtonLayer;

        /// <summary>
        /// SaveMeButton has no Pressed handler, so unlike the other buttons it never shrinks on
        /// touch.
        /// </summary>
        Button SaveMeButton;    //保命按钮
        /// <summary>
        /// Exists only in the energy dialog. Its non-null value is what enables its deferred-exit
        /// check in Update.
        /// </summary>
        Button PayCoinButton;   //购买元宝按钮
        /// <summary>
        /// Created only in the -5 variant. Releasing it sets goToStore and opens the payment
        /// screen.
        /// </summary>
        Button BuyMoreButton;   //购买元宝
        Label SaveCostMoney;    //保命消费
        /// <summary>
        /// Non-null only in the -4 variant. Being non-null is what makes Update run the one-second
        /// countdown.
        /// </summary>
        Label SaveShowTime;     //保命显示的倒计时时间

        /// <summary>
        /// Loads only textures. Fonts come from Get&lt;SpriteFont&gt;("Shared", ...) and do not
        /// pass through this manager.
        /// </summary>
        AEContentManager contentMananger;

        /// <summary>
        /// Never read or written in this class.
        /// </summary>
        private int nowProCount;

        /// <summary>
        /// 是否发送用保命事件
        /// </summary>
        bool useSavMe = false;

        /// <summary>
        /// 是否退出界面
        /// </summary>
        bool exitScreen = false;

        /// <summary>
        /// 时间计时
        /// </summary>
        float showTime_SaveMe = 0f;

        /// <summary>
        /// 激活是否完成付款
        /// </summary>
        bool hasGetPur = false;

        /// <summary>
        /// 检查是否激活一次
        /// </summary>
        bool checkOneTime = false;

        /// <summary>
        /// Sets only the orientation. Everything else waits for InitScreen, which reads the
        /// navigation parameters.
        /// </summary>
        public TipsScreen()
        {
            Orientation = Microsoft.Xna.Framework.DisplayOrientation.Portrait;
        }

        protected override void LoadContent()
        {
            // Subscribed before base.LoadContent so the back key is handled from the first frame.
            BackKeyPressed += TipsScreen_BackKeyPressed;
            base.LoadContent();
            // Called by name here, so screen building relies on that call reaching InitScreen.
            intInitScreen();
        }

        /// <summary>
        /// Reads the parameters, then builds exactly one variant in a chain of branches. A
        /// tipsIndex of -1, or below -5, matches no branch, so such a screen gets two empty layers
        /// and only publishes TipsIndex.
        /// </summary>
        protected override void InitScreen()
        {
            if (HasParameter("tipsIndex"))
            {
                // Any positive value takes the unlock branch, but only 1 to 4 match its switch. A
                // larger value leaves background.Image unassigned.
                tipsIndex = GetParameter<int>("tipsIndex");
            }

            // For -5, this is the -4 dialog that opened it. It is disabled while this one is open,
            // re-enabled in UnloadContent, and its continue is triggered from Update.
            if (HasParameter("LastScreen"))
            {
                // When tipsIndex is -5, Update casts this to TipsScreen to call
                // SaveMeButton_Released, so the caller must pass the -4 TipsScreen here.
                gameScreen = GetParameter<GameScreen>("LastScreen");
            }

            BackgroundLayer = new Layer() { ZIndex = 1 };
            ButtonLayer = new Layer() { ZIndex = 2 };

            // Own content manager, so UnloadContent frees only this dialog's textures.
            contentMananger = new AEContentManager((Context as BubbleGame).Services, "Content");

            // Energy dialog. Paying 100 coins sets energy to 5. The current energy and the
            // countdown to the next point are refreshed every frame in Update.
            if (tipsIndex == 0)
            {
                PayCoinButton = new Button();
                PayCoinButton.Background = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Unlock\btn_sure");
                // Origin is half of Width and Height, so Position names the button's centre and
                // the 0.8 press scale shrinks about that centre.
                PayCoinButton.Origin = new Vector2(PayCoinButton.Width / 2, PayCoinButton.Height / 2);
                PayCoinButton.Position = new Vector2(240 + 8, 380 + 14);
                // Pressed shrinks the button and Released restores scale 1. Update closes the
                // dialog only when exitScreen is set and this button is back at scale 1.
                PayCoinButton.Pressed += PayCoinButton_Pressed;
                PayCoinButton.Released += PayCoinButton_Released;
                ButtonLayer.AddChild(PayCoinButton);

                Button_Cancel = new Button();
                Button_Cancel.Background = contentMananger.Load<Texture2D>(@"Textures\RateScreen\btn_cancel");
                Button_Cancel.Origin = new Vector2(Button_Cancel.Width / 2, Button_Cancel.Height / 2);
                Button_Cancel.Scale = 0.7f;
                Button_Cancel.Position = new Vector2(453, 180 + 13);
                Button_Cancel.Pressed += Button_Cancel_Pressed;
                Button_Cancel.Released += Button_Cancel_Released;
                ButtonLayer.AddChild(Button_Cancel);

                background = new Background();
                background.Image = contentMananger.Load<Texture2D>(@"Textures\Protack\tili");
                background.Position = new Vector2(480 - 466, 190 - 8);
                background.ZIndex = 1;
                BackgroundLayer.AddChild(background);

                Label_Tips = new Label();
                Label_Tips.Font = Get<SpriteFont>("Shared", "TipFont");
                Label_Tips.Color = Color.White;
                // Config.needChinese chooses between the zh_CN and en_US resource classes for
                // every string shown by this screen.
                Label_Tips.Text = Config.needChinese ? Resource_zh_CN.Tips_Energy : Resource_en_US.Tips_Energy;
                Label_Tips.Position = new Vector2(601 - 466 - 25, 190);
                ButtonLayer.AddChild(Label_Tips);

                Label_Tips2 = new Label();
                Label_Tips2.Font = Get<SpriteFont>("Shared", "TipFont2");
                Label_Tips2.Color = Color.White;
                Label_Tips2.Text = Config.needChinese ? Resource_zh_CN.Tips_HaveEnergy : Resource_en_US.Tips_HaveEnergy;
                Label_Tips2.Position = new Vector2(331 - 281, 245);
                ButtonLayer.AddChild(Label_Tips2);

                Label_Tips3 = new Label();
                Label_Tips3.Font = Get<SpriteFont>("Shared", "TipFont2");
                Label_Tips3.Color = Color.White;
                // No text is set here. Update writes the current PhysicalValues into it every
                // frame.
                Label_Tips3.Position = new Vector2(503 - 281, 245);
                ButtonLayer.AddChild(Label_Tips3);

                Label_Tips4 = new Label();
                Label_Tips4.Font = Get<SpriteFont>("Shared", "TipFont2");
                Label_Tips4.Color = Color.White;
                // No text or position is set here. Update fills in both each frame and places it
                // 20 px after the measured width of Label_Tips3.
                ButtonLayer.AddChild(Label_Tips4);

                Label_Tips5 = new Label();
                Label_Tips5.Font = Get<SpriteFont>("Shared", "TipFont3");
                Label_Tips5.Color = Color.White;
                Label_Tips5.Text = Config.needChinese ? Resource_zh_CN.Tips_AddEnergy : Resource_en_US.Tips_AddEnergy;
                Label_Tips5.Position = new Vector2(594 - 466 + 12, 325 - 25);
                ButtonLayer.AddChild(Label_Tips5);

                Label_Tips6 = new Label();
                Label_Tips6.Font = Get<SpriteFont>("Shared", "TipFont4");
                Label_Tips6.Color = Color.Yellow;
                // Price of the refill. PayCoinButton_Released parses this text as the coin amount
                // still needed, so it must stay a plain integer.
                Label_Tips6.Text = "100";
                Label_Tips6.Position = new Vector2(594 - 466 + 244, 325 - 25);
                ButtonLayer.AddChild(Label_Tips6);

                blackground = new Background();
                blackground.Image = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Unlock\black50");
                // ZIndex 0 keeps this under background, which has ZIndex 1 in the same layer.
                blackground.ZIndex = 0;
                BackgroundLayer.AddChild(blackground);
            }
            else if (tipsIndex > 0)
            {
                // Plays during InitScreen, so the sound starts while the dialog is being built.
                AudioManager.Current.PlaySoundEffect("UnlockSence_Sound");
                Button_OK = new Button();
                Button_OK.Background = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Unlock\btn_sure");
                Button_OK.Origin = new Vector2(Button_OK.Width / 2, Button_OK.Height / 2);
                Button_OK.Position = new Vector2(327 - 88, 510 - 37);
                Button_OK.Pressed += Button_OK_Pressed;
                Button_OK.Released += Button_OK_Released;
                ButtonLayer.AddChild(Button_OK);

                background = new Background();
                switch (tipsIndex)
                {
                    case 1:
                        // Config.isChinese is appended to the asset name as text, so its value
                        // selects a language-specific unlock image.
                        background.Image = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Unlock\unlock_island" + Config.isChinese);
                        break;
                    case 2:
                        background.Image = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Unlock\unlock_volcanic" + Config.isChinese);
                        break;
                    case 3:
                        background.Image = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Unlock\unlock_sea" + Config.isChinese);
                        break;
                    case 4:
                        background.Image = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Unlock\unlock_forest" + Config.isChinese);
                        break;
                }
                background.Position = new Vector2(60 - 20, 204 - 50);
                background.ZIndex = 1;
                BackgroundLayer.AddChild(background);

                blackground = new Background();
                blackground.Image = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Unlock\black50");
                blackground.ZIndex = 0;
                BackgroundLayer.AddChild(blackground);

                Label_Tips = new Label();
                Label_Tips.Font = Get<SpriteFont>("Shared", "SenceunlockFont");
                Label_Tips.Color = Color.White;
                Label_Tips.Text = Config.needChinese ? Resource_zh_CN.TipsCongratulations1 : Resource_en_US.TipsCongratulations1;
                // Origin comes from the measured text, so Text and Font must be set before it.
                Label_Tips.Origin = new Vector2(Label_Tips.Width / 2, Label_Tips.Height / 2);
                Label_Tips.Position = (Config.needChinese ? new Vector2(325 - 85, 450 - 50) : new Vector2(355 - 95, 430 - 50));
                ButtonLayer.AddChild(Label_Tips);

                Label_Tips2 = new Label();
                Label_Tips2.Font = Get<SpriteFont>("Shared", "SenceunlockFont");
                Label_Tips2.Color = Color.White;
                Label_Tips2.Text = Config.needChinese ? Resource_zh_CN.TipsCongratulations2 : Resource_en_US.TipsCongratulations2;
                // In Chinese the second line is anchored at its top-left corner. In English it is
                // centred on its origin and its position is also moved left by half its width, so
                // the two shifts together move it by its full width.
                Label_Tips2.Origin = Config.needChinese ? Vector2.Zero : new Vector2(Label_Tips2.Width / 2, Label_Tips2.Height / 2);
                Label_Tips2.Position = Config.needChinese ? new Vector2(100 - 60, 460 - 50) : new Vector2(400 - 130 - Label_Tips2.Width / 2, 460 - 50);
                ButtonLayer.AddChild(Label_Tips2);
            }
            else if (tipsIndex == -2)
            {
                AudioManager.Current.PlaySoundEffect("AllPass_Sound");
                Button_OK = new Button();
                Button_OK.Background = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Unlock\btn_sure");
                Button_OK.Origin = new Vector2(Button_OK.Width / 2, Button_OK.Height / 2);
                Button_OK.Position = new Vector2(335 - 95, 506 - 100);
                Button_OK.Pressed += Button_OK_Pressed;
                Button_OK.Released += Button_OK_Released;
                ButtonLayer.AddChild(Button_OK);

                background = new Background();
                // No Position is set, so the image keeps the Background default, and this variant
                // creates no mask behind it.
                background.Image = contentMananger.Load<Texture2D>(@"Textures\Gameover\wow" + Config.isChinese);
                background.ZIndex = 1;
                BackgroundLayer.AddChild(background);
            }
            else if (tipsIndex == -3)
            {
                (Context as BubbleGame).isNeedGetPurchase = true;
                (Context as BubbleGame).timePastSinceLastGet = TimeSpan.Zero;
                (Context as BubbleGame).timeDatio = 5;
                (Context as BubbleGame).currentDatio = 0;
                (Context as BubbleGame).timeDelayToGet = TimeSpan.FromSeconds((Context as BubbleGame).timeDatio * Math.Pow(2, (Context as BubbleGame).currentDatio));

                blackground = new Background();
                blackground.Image = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Unlock\black50");
                blackground.ZIndex = 0;
                BackgroundLayer.AddChild(blackground);

                background = new Background();
                background.Image = contentMananger.Load<Texture2D>(@"Textures\nocoins");
                background.Position = new Vector2(20 - 10, 190 - 12);
                BackgroundLayer.AddChild(background);

                Button_Cancel = new Button();
                Button_Cancel.Background = contentMananger.Load<Texture2D>(@"Textures\RateScreen\btn_cancel");
                Button_Cancel.Origin = new Vector2(Button_Cancel.Width / 2, Button_Cancel.Height / 2);
                Button_Cancel.Position = new Vector2(453, 180 + 6);
                Button_Cancel.Scale = 0.7f;
                Button_Cancel.Pressed += Button_Cancel_Pressed;
                Button_Cancel.Released += Button_Cancel_Released;
                ButtonLayer.AddChild(Button_Cancel);

                Label_Tips = new Label();
                Label_Tips.Font = Get<SpriteFont>("Shared", "TipFont");
                Label_Tips.Color = Color.White;
                Label_Tips.Text = Config.needChinese ? Resource_zh_CN.Tips_Coin : Resource_en_US.Tips_Coin;
                Label_Tips.Position = Config.needChinese ? new Vector2(280 - 140, 225 - 22) : new Vector2(280 - 164, 225 - 22);
                ButtonLayer.AddChild(Label_Tips);

                Label_Tips2 = new Label();
                Label_Tips2.Font = Get<SpriteFont>("Shared", "TipFont2");
                Label_Tips2.Color = Color.White;
                Label_Tips2.Text = Config.needChinese ? Resource_zh_CN.Tips_NotEnough : Resource_en_US.Tips_NotEnough;
                Label_Tips2.Position = Config.needChinese ? new Vector2(400 - 320, 290 - 29) : new Vector2(430 - 383, 290 - 29);
                ButtonLayer.AddChild(Label_Tips2);

                // Kept only as a local. Its handlers reach it through sender, which is why they
                // cast sender to Button.
                Button shopButton = new Button();
                shopButton.Background = contentMananger.Load<Texture2D>(@"Textures\Protack\btn_aestore");
                shopButton.Origin = new Vector2(shopButton.Background.Width / 2, shopButton.Background.Height / 2);
                shopButton.Position = new Vector2(480 - 240, 361 - 0);
                shopButton.Pressed += ShopButton_Pressed;
                shopButton.Released += ShopButton_Released;
                ButtonLayer.AddChild(shopButton);

                // A local caption under the shop button. Nothing updates it after InitScreen.
                Label label = new Label();
                label.Font = Get<SpriteFont>("Shared", "ShopFont");
                label.Color = new Color(0xa0, 0x95, 0x33);
                label.Text = Config.needChinese ? Resource_zh_CN.Tips_Store : Resource_en_US.Tips_Store;
                label.Position = new Vector2(480 - 240, 360 + 39);
                label.Origin = new Vector2(label.Width / 2, label.Height / 2);
                ButtonLayer.AddChild(label);
            }
            else if (tipsIndex == -4)
            {
                blackground = new Background();
                blackground.Image = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Unlock\black50");
                blackground.ZIndex = 0;
                BackgroundLayer.AddChild(blackground);

                // No Origin is set, unlike the other buttons, so Position refers to the unscaled
                // texture's default anchor.
                SaveMeButton = new Button();
                SaveMeButton.Background = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\btn_saveme" + Config.isChinese);
                SaveMeButton.Position = new Vector2(122 - 19, 430 - 40);
                SaveMeButton.Released += SaveMeButton_Released;
                ButtonLayer.AddChild(SaveMeButton);

                // Its text is the only source of the price. SaveMeButton_Released parses it both
                // for the coin check and for the debit.
                SaveCostMoney = new Label();
                SaveCostMoney.Font = Get<SpriteFont>("Shared", "TipFont4");
                SaveCostMoney.Color = Color.Yellow;
                // Cost grows with useSaveTime, which doubles after each paid continue. For
                // example, 1 gives 100, then 2 gives 200, then 4 gives 400.
                SaveCostMoney.Text = (100 * ((Context as BubbleGame).variableBank.useSaveTime)).ToString();
                SaveCostMoney.Position = new Vector2(602 - 402, 495 - 35);
                ButtonLayer.AddChild(SaveCostMoney);

                SaveShowTime = new Label();
                SaveShowTime.Font = Get<SpriteFont>("Shared", "TimeFont");
                SaveShowTime.Color = Color.White;
                // Countdown start in whole seconds. Update parses this text back to an int each
                // tick.
                SaveShowTime.Text = "5";
                // Centred on its origin, so when the digit count changes the countdown stays
                // around the same point. Update recomputes this after each tick.
                SaveShowTime.Origin = new Vector2(SaveShowTime.Width / 2, SaveShowTime.Height / 2);
                SaveShowTime.Position = new Vector2(398 - 103, 532 - 52);
                ButtonLayer.AddChild(SaveShowTime);
            }
            else if (tipsIndex == -5)
            {
                // Clearing these on entry means no failedBack or goToStore value left from earlier
                // can trigger the -4 retry or the purchase check while this dialog runs.
                if ((Context as BubbleGame).variableBank.failedBack)
                {
                    (Context as BubbleGame).variableBank.failedBack = false;
                }
                (Context as BubbleGame).variableBank.goToStore = false;

                blackground = new Background();
                blackground.Image = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Unlock\black50");
                blackground.ZIndex = 0;
                BackgroundLayer.AddChild(blackground);

                background = new Background();
                background.Image = contentMananger.Load<Texture2D>(@"Textures\nocoins");
                background.Position = new Vector2(20 - 10, 190 - 12);
                BackgroundLayer.AddChild(background);

                Button_Cancel = new Button();
                Button_Cancel.Background = contentMananger.Load<Texture2D>(@"Textures\RateScreen\btn_cancel");
                Button_Cancel.Origin = new Vector2(Button_Cancel.Width / 2, Button_Cancel.Height / 2);
                Button_Cancel.Scale = 0.7f;
                Button_Cancel.Position = new Vector2(453, 180 + 6);
                Button_Cancel.Pressed += Button_Cancel_Pressed;
                Button_Cancel.Released += Button_Cancel_Released;
                ButtonLayer.AddChild(Button_Cancel);

                Label_Tips = new Label();
                Label_Tips.Font = Get<SpriteFont>("Shared", "TipFont");
                Label_Tips.Color = Color.White;
                Label_Tips.Text = Config.needChinese ? Resource_zh_CN.Tips_MoreCoin : Resource_en_US.Tips_MoreCoin;
                Label_Tips.Position = Config.needChinese ? new Vector2(290 - 180, 225 - 22) : new Vector2(288 - 227, 225 - 22);
                ButtonLayer.AddChild(Label_Tips);

                Label_Tips2 = new Label();
                Label_Tips2.Font = Get<SpriteFont>("Shared", "TipFont2");
                Label_Tips2.Color = Color.White;
                Label_Tips2.Text = Config.needChinese ? Resource_zh_CN.Tips_NotEnough : Resource_en_US.Tips_NotEnough;
                Label_Tips2.Position = Config.needChinese ? new Vector2(407 - 320, 310 - 45) : new Vector2(434 - 387, 310 - 45);
                ButtonLayer.AddChild(Label_Tips2);

                Label_Tips3 = new Label();
                Label_Tips3.Font = Get<SpriteFont>("Shared", "TipFont2");
                Label_Tips3.Color = Color.White;
                Label_Tips3.Text = Config.needChinese ? Resource_zh_CN.Tips_Need : Resource_en_US.Tips_Need;
                Label_Tips3.Position = Config.needChinese ? new Vector2(407 - 320, 350 - 50) : new Vector2(434 - 387, 350 - 50);
                ButtonLayer.AddChild(Label_Tips3);

                Label_Tips4 = new Label();
                Label_Tips4.Font = Get<SpriteFont>("Shared", "TipFont2");
                Label_Tips4.Color = new Color(255, 230, 0);
                // Placed 10 px after the measured width of Label_Tips3, so the number follows the
                // text in either language.
                Label_Tips4.Position = Label_Tips3.Position + new Vector2(Get<SpriteFont>("Shared", "TipFont2").MeasureString(Label_Tips3.Text).X + 10, 0);
                ButtonLayer.AddChild(Label_Tips4);

                Label_Tips5 = new Label();
                Label_Tips5.Font = Get<SpriteFont>("Shared", "TipFont2");
                Label_Tips5.Color = Color.White;
                Label_Tips5.Text = Config.needChinese ? Resource_zh_CN.Tips_MoreCoins : Resource_en_US.Tips_MoreCoins;
                // Position is set every frame in Update, right after the shortfall number, because
                // that number's width changes.
                ButtonLayer.AddChild(Label_Tips5);

                BuyMoreButton = new Button();
                BuyMoreButton.Background = contentMananger.Load<Texture2D>(@"Textures\PlayScreen\Button\btn_buy");
                BuyMoreButton.Origin = new Vector2(BuyMoreButton.Width / 2, BuyMoreButton.Height / 2);
                BuyMoreButton.Position = new Vector2(240 + 2, 360 + 26);
                // Unlike the other buttons, this one draws a caption over its texture. The caption
                // font, text and left padding depend on the language.
                BuyMoreButton.Font = Get<SpriteFont>("Shared", "ButtonFont");
                BuyMoreButton.Text = Config.needChinese ? Resource_zh_CN.Button_BuyMore : Resource_en_US.Button_BuyMore;
                BuyMoreButton.PaddingLeft = Config.needChinese ? 45 : 17;
                BuyMoreButton.Color = Color.White;
                BuyMoreButton.Pressed += BuyMoreButton_Pressed;
                BuyMoreButton.Released += BuyMoreButton_Released;
                ButtonLayer.AddChild(BuyMoreButton);

                //购买功能
                (Context as BubbleGame).timePastSinceLastGet = TimeSpan.Zero;
                (Context as BubbleGame).timeDatio = 5;
                (Context as BubbleGame).currentDatio = 0;
                (Context as BubbleGame).timeDelayToGet = TimeSpan.FromSeconds((Context as BubbleGame).timeDatio * Math.Pow(2, (Context as BubbleGame).currentDatio));
            }

            // Publishes the active dialog variant for other screens.
            StateManager.Shared.Set<int>("TipsIndex", tipsIndex);

            // Added after every branch, so even a variant that matched no branch still gets both
            // layers.
            AddLayer(BackgroundLayer);
            AddLayer(ButtonLayer);
            // Layers are added before base.InitScreen, with background at ZIndex 1 under buttons
            // at 2.
            base.InitScreen();
        }

        /// <summary>
        /// Opens the payment screen and re-arms the one-time purchase check, so each trip to the
        /// store is picked up once by Update.
        /// </summary>
        private void BuyMoreButton_Released(object sender, TouchEventArgs e)
        {
            BuyMoreButton.Scale = 1f;
            // Re-arms the one-time store return check for this trip.
            checkOneTime = false;

            (Context as BubbleGame).variableBank.goToStore = true;
            Popup(new IAPPaymentScreen());
        }

        private void BuyMoreButton_Pressed(object sender, TouchEventArgs e)
        {
            BuyMoreButton.Scale = 0.8f;
        }

        void PayCoinButton_Released(object sender, TouchEventArgs e)
        {
            PayCoinButton.Scale = 1f;

            // Coins are checked and debited together. Energy is set to 5, not added, so any
            // current energy is replaced.
            if (StateManager.Shared.Get<int>("GetMoney") >= 100)
            {
                StateManager.Shared.Set<int>("GetMoney", StateManager.Shared.Get<int>("GetMoney") - 100);
                StateManager.Shared.Set<int>("PhysicalValues", 5);
                // The close waits for Update, which sees the scale of 1 set above and exitScreen
                // together. For example, 250 coins become 150 and energy becomes 5.
                exitScreen = true;
            }
            else
            {
                (Context as BubbleGame).variableBank.needCoins = Convert.ToInt32(Label_Tips6.Text);
                // needCoins is set just before this from Label_Tips6, so the -3 dialog closes
                // itself once GetMoney reaches 100. exitScreen stays false, so the energy dialog
                // remains underneath.
                Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -3));
            }
        }

        void PayCoinButton_Pressed(object sender, TouchEventArgs e)
        {
            PayCoinButton.Scale = 0.8f;
        }

        /// <summary>
        /// Public so the -5 dialog can trigger the continue on this -4 dialog after coins are
        /// bought.
        /// </summary>
        public void SaveMeButton_Released(object sender, TouchEventArgs e)
        {
            // Cost is read back from the label, so it matches what the player saw.
            if (StateManager.Shared.Get<int>("GetMoney") >= Convert.ToInt32(SaveCostMoney.Text))
            {
                // The cost is read from SaveCostMoney.Text both here and at the debit, and
                // useSaveTime is doubled in between without refreshing the label. For example, a
                // label of "100" with useSaveTime 1 charges 100, and the next -4 dialog shows 200.
                StateManager.Shared.Set<bool>("ChooseLifePro", true);
                (Context as BubbleGame).variableBank.useSaveTime *= 2;
                StateManager.Shared.Set<GameState>("GameState", GameState.Playing);
                (Context as BubbleGame).variableBank.usingSaveMe = true;
                (Context as BubbleGame).variableBank.willOver = false;
                (Context as BubbleGame).variableBank.popupSaveTip = false;
                (Context as BubbleGame).variableBank.hasUsedSaveMe = true;
                StateManager.Shared.Set<int>("GetMoney", StateManager.Shared.Get<int>("GetMoney") - Convert.ToInt32(SaveCostMoney.Text));
                // Closes directly rather than through exitScreen, because the deferred-exit checks
                // in Update look only at PayCoinButton, Button_OK and Button_Cancel.
                ExitScreen();
            }
            else
            {
                // Disabled so this dialog's countdown and checks pause while the -5 dialog is on
                // top. The -5 dialog re-enables it when it unloads.
                Enabled = false;
                Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -5), new NavigationParameter("LastScreen", this));
            }
        }

        void Button_Cancel_Released(object sender, TouchEventArgs e)
        {
            Button_Cancel.Scale = 1f;
            // In the -5 variant, closing hands control back to the -4 dialog through
            // UnloadContent. showTime_SaveMe kept its value while -4 was disabled, so its
            // countdown resumes where it stopped.
            exitScreen = true;
        }

        void Button_Cancel_Pressed(object sender, TouchEventArgs e)
        {
            Button_Cancel.Scale = 0.8f;
        }

        void Button_OK_Pressed(object sender, TouchEventArgs e)
        {
            Button_OK.Scale = 0.8f;
        }

        void Button_OK_Released(object sender, TouchEventArgs e)
        {
            Button_OK.Scale = 1f;
            exitScreen = true;
        }

        /// <summary>
        /// Runs every frame. While enabled, it handles, in order, the refresh flag, the -3
        /// auto-close, the deferred button exits, label refreshes, the save-me countdown, and the
        /// store and purchase checks.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Nothing in Update runs while the screen is disabled, including the countdown.
            // base.Update still runs.
            if (Enabled)
            {
                // refreshPage is cleared while the dialog is active and set again once it leaves
                // the stack.
                if ((Context as BubbleGame).variableBank.refreshPage && ScreenState == ScreenState.Active)
                {
                    (Context as BubbleGame).variableBank.refreshPage = false;
                }
                if (ScreenState == ScreenState.RemovedFromStack && !(Context as BubbleGame).variableBank.refreshPage)
                {
                    (Context as BubbleGame).variableBank.refreshPage = true;
                }
                // Only -3 closes itself on coins. needCoins is the amount PayCoinButton_Released
                // recorded, so a purchase made on the payment screen that lifts GetMoney to that
                // amount ends this dialog on the next enabled frame.
                if (tipsIndex == -3 && (Context as BubbleGame).variableBank.needCoins <= StateManager.Shared.Get<int>("GetMoney"))
                {
                    ExitScreen();
                }
                // The first block whose button is back at scale 1 clears exitScreen, so a single
                // request leads to only one ExitScreen call even in the energy dialog, which has
                // two buttons.
                if (PayCoinButton != null)
                {
                    if (PayCoinButton.Scale == 1f && exitScreen)
                    {
                        exitScreen = false;
                        ExitScreen();
                    }
                }
                if (Button_OK != null)
                {
                    if (Button_OK.Scale == 1f && exitScreen)
                    {
                        exitScreen = false;
                        ExitScreen();
                    }
                }
                if (Button_Cancel != null)
                {
                    if (Button_Cancel.Scale == 1f && exitScreen)
                    {
                        exitScreen = false;
                        ExitScreen();
                    }
                }
                // Refreshed every frame so a refill or an energy tick shows at once. The countdown
                // label is then moved to sit 20 px after the new number's measured width.
                if (Label_Tips3 != null && tipsIndex == 0)
                {
                    Label_Tips3.Text = StateManager.Shared.Get<int>("PhysicalValues").ToString();
                    Label_Tips4.Position = Label_Tips3.Position + new Vector2(Get<SpriteFont>("Shared", "TipFont2").MeasureString(Label_Tips3.Text).X + 20, 0);
                }
                if (Label_Tips4 != null)
                {
                    if (tipsIndex == 0)
                    {
                        // Time until the next energy point, as m:ss with the seconds zero-padded.
                        // For example, NextGetTime 65 shows "1:05".
                        Label_Tips4.Text = (!Config.needChinese ? string.Format(Resource_en_US.Tips_NextEnergy + " {0}:{1}", ((int)((Context as BubbleGame).NextGetTime / 60)).ToString(), ((int)((Context as BubbleGame).NextGetTime % 60)).ToString().Length < 2 ? "0" + ((int)((Context as BubbleGame).NextGetTime % 60)).ToString() : ((int)((Context as BubbleGame).NextGetTime % 60)).ToString()) : string.Format("{0}:{1} " + Resource_zh_CN.Tips_NextEnergy, ((int)((Context as BubbleGame).NextGetTime / 60)).ToString(), ((int)((Context as BubbleGame).NextGetTime % 60)).ToString().Length < 2 ? "0" + ((int)((Context as BubbleGame).NextGetTime % 60)).ToString() : ((int)((Context as BubbleGame).NextGetTime % 60)).ToString()));
                    }
                    else if (tipsIndex == -5)
                    {
                        // Coins still missing for the continue. For example, useSaveTime 2 with
                        // 130 coins shows 200 - 130 = 70.
                        Label_Tips4.Text = (100 * (Context as BubbleGame).variableBank.useSaveTime - StateManager.Shared.Get<int>("GetMoney")).ToString();
                        // Once coins reach the cost, the shown shortfall is 0 or negative for a
                        // frame. In that same Update, useSavMe is set and the dialog closes on the
                        // next frame.
                        Label_Tips5.Position = Label_Tips4.Position + new Vector2(Get<SpriteFont>("Shared", "TipFont2").MeasureString(Label_Tips4.Text).X + 10, 0);
                    }
                }
                if (SaveShowTime != null)
                {
                    // Only the millisecond component is added, 0 to 999, so a single frame longer
                    // than a second is counted short.
                    showTime_SaveMe += elapsedTime.Milliseconds * 0.001f;
                    // Reset to 0 rather than reduced by 1, so any fraction past the full second is
                    // dropped.
                    if (showTime_SaveMe >= 1f)
                    {
                        showTime_SaveMe = 0f;

                        // One second has passed, so the displayed value drops by 1. The origin is
                        // recomputed because the text width can change.
                        SaveShowTime.Text = (Convert.ToInt32(SaveShowTime.Text) - 1).ToString();
                        SaveShowTime.Origin = new Vector2(SaveShowTime.Width / 2, SaveShowTime.Height / 2);
                        SaveShowTime.Position = new Vector2(398 - 103, 532 - 52);

                        // When the countdown runs out, play resumes without the continue.
                        if (SaveShowTime.Text.Equals("0"))
                        {
                            StateManager.Shared.Set<GameState>("GameState", GameState.Playing);
                            ExitScreen();
                        }
                    }
                }
                //购买激活
                if ((Context as BubbleGame).variableBank.goToStore && !(Context as BubbleGame).hasDeactivated && !checkOneTime)
                {
                    // This clears variableBank.hasDeactivated, a different field from the
                    // BubbleGame.hasDeactivated tested in the condition above.
                    if ((Context as BubbleGame).variableBank.hasDeactivated)
                    {
                        (Context as BubbleGame).variableBank.hasDeactivated = false;
                    }

                    // checkOneTime stops this block from running again until
                    // BuyMoreButton_Released clears it. hasGetPur starts the backoff timer below
                    // and nothing in this class sets it back to false.
                    checkOneTime = true;
                    hasGetPur = true;
                }

                //购买功能
                if (useSavMe)
                {
                    // useSavMe is set by the else branch on an earlier frame. The disabled -4
                    // dialog's handler then finds enough coins, pays, marks the continue and exits
                    // itself, and this -5 dialog exits right after.
                    if (tipsIndex == -5)
                    {
                        if (gameScreen != null)
                        {
                            (gameScreen as TipsScreen).SaveMeButton_Released(null, TouchEventArgs.Empty);
                        }
                    }
                    // This runs for any variant with useSavMe set, but only the -5 check below
                    // ever sets it.
                    ExitScreen();
                }
                else
                {
                    // Uses the same 100 * useSaveTime formula the -4 dialog used for its label.
                    // For example, useSaveTime 2 needs 200 coins.
                    if (tipsIndex == -5 && StateManager.Shared.Get<int>("GetMoney") >= 100 * (Context as BubbleGame).variableBank.useSaveTime)
                    {
                        useSavMe = true;
                    }
                    // Purchase retry backoff. Each time the delay passes, the exponent goes up,
                    // giving 5, 10, 20, 40 s and so on.
                    if (hasGetPur)
                    {
                        // Elapsed time is added only while it is below the delay. The frame that
                        // reaches the delay instead raises the exponent and restarts from zero,
                        // with the base fixed at 5 rather than read from timeDatio. The -3 and -5
                        // variants reset these fields on entry.
                        if ((Context as BubbleGame).timePastSinceLastGet < (Context as BubbleGame).timeDelayToGet)
                        {
                            (Context as BubbleGame).timePastSinceLastGet += elapsedTime;
                        }
                        else
                        {
                            (Context as BubbleGame).currentDatio++;
                            (Context as BubbleGame).timePastSinceLastGet = TimeSpan.Zero;
                            (Context as BubbleGame).timeDelayToGet = TimeSpan.FromSeconds(5 * Math.Pow(2, (Context as BubbleGame).currentDatio));
                        }
                    }
                }

                // Cleared on every enabled frame, whatever the variant.
                if ((Context as BubbleGame).variableBank.hasDeactivated)
                {
                    (Context as BubbleGame).variableBank.hasDeactivated = false;
                }
                // A failedBack flag on the -4 dialog retries the continue, which either pays or
                // reopens the -5 dialog. The flag is used up here, so the level's next start is a
                // fresh one.
                if ((Context as BubbleGame).variableBank.failedBack && tipsIndex == -4)
                {
                    (Context as BubbleGame).variableBank.failedBack = false;
                    // The handler does not use sender or e, so passing this and an empty
                    // TouchEventArgs only triggers the same coin check as a real tap.
                    SaveMeButton_Released(this, TouchEventArgs.Empty);
                }
            }

            base.Update(elapsedTime, totalTime);
        }

        /// <summary>
        /// Opens the payment screen without setting goToStore or re-arming checkOneTime, unlike
        /// BuyMoreButton_Released, so the purchase check in Update is not started from here.
        /// </summary>
        private void ShopButton_Released(object sender, TouchEventArgs e)
        {
            (sender as Button).Scale = 1f;
            Popup(new IAPPaymentScreen());
        }

        private void ShopButton_Pressed(object sender, TouchEventArgs e)
        {
            // In this screen, only this button plays the click sound on press.
            AudioManager.Current.PlaySoundEffect("Button_Click");
            (sender as Button).Scale = 0.8f;
        }

        /// <summary>
        /// The back key closes every variant at once, without the exitScreen deferral. For -4 it
        /// also sets Playing, matching what happens when the countdown reaches zero.
        /// </summary>
        void TipsScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            // Closing the save-me dialog with the back key gives up the continue and resumes play.
            if (tipsIndex == -4)
            {
                StateManager.Shared.Set<GameState>("GameState", GameState.Playing);
                ExitScreen();
            }
            else
            {
                ExitScreen();
            }
        }

        /// <summary>
        /// Releases this dialog's textures first, then re-enables the screen passed as LastScreen,
        /// if any, so its Update logic resumes.
        /// </summary>
        public override void UnloadContent()
        {
            contentMananger.Unload();
            // Non-null only when a "LastScreen" parameter was passed, which in this class happens
            // only when the -4 dialog opens the -5 one.
            if (gameScreen != null)
            {
                gameScreen.Enabled = true;
            }
            // Marks the current delay as already elapsed when the -3 dialog closes.
            if (tipsIndex == -3)
            {
                (Context as BubbleGame).timePastSinceLastGet = (Context as BubbleGame).timeDelayToGet;
            }
            base.UnloadContent();
        }
    }
}
