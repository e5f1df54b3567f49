/*
 * Runs an in-app purchase store: a fixed header shows the coin balance, a title image and a
 * refresh button, and a scrollable list layer below is filled from an asynchronous GameService
 * catalogue request. Vertical drag and flick gestures scroll the list. HandleInput applies drag
 * deltas directly and turns a flick into momentum, Update decays that momentum,
 * LimitScrollBoundary clamps the list with a 20 px overshoot, and SpringBackAnimation eases it
 * back. Each buy button carries its product's description in Name and hands it to the activity's
 * buyItem. While a catalogue request is pending, the refresh button is disabled and spins.
 */
using System;
using System.Linq;
using System.ComponentModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.XNA.Effects;

using Android.App;
using Android.Content;
using Android.OS;
using static AndroidBubble.Bubble.Resource;
using GameServiceModels = MelraRel.Android.GameFramework.XNA.GameServiceModels;

namespace Bubble.Screens
{
    public class IAPPaymentScreen : GameScreen
    {

        public static bool TestMode = false;

        const string STORAGE = "__IAP";
        const string ICON_PREFIX = "icon_";

        private SpriteFont font48bold, font36, font36bold, font28, fontMiddle;

        Texture2D buttonBuyTexture;
        Texture2D buttonBuyOnTexture;
        Layer productListLayer;

        Label lblCoin;
        Button buttonRefresh;
        /// <summary>
        /// One shared effect instance, a full backward turn per second; keeping the same object
        /// lets RemoveEffects stop the exact effect that ApplyEffects started.
        /// </summary>
        AERotationLoopEffect refreshEffect = new AERotationLoopEffect(TimeSpan.FromSeconds(1), -MathHelper.TwoPi);

        /// <summary>
        /// Stays 0 until the first successful catalogue load sets it to 90; it is the list's
        /// resting top and the base of both scroll limits.
        /// </summary>
        int headerHeight = 0;
        ContentManager contentManager;
        /// <summary>
        /// Holds the drag sum while HandleInput runs, then the flick momentum that Update decays
        /// each frame.
        /// </summary>
        float deltaY;
        bool hasGesture;
        /// <summary>
        /// Set when the list has scrolled above headerHeight; ShowProducts and the completion of
        /// the top spring-back clear it.
        /// </summary>
        bool overTop;

        public IAPPaymentScreen()
            : base()
        {
            Name = "IAPPaymentScreen";
            this.Orientation = DisplayOrientation.LandscapeLeft;
            this.MovedDetectionDisabled = true;
            // These are the only gesture types HandleInput inspects.
            this.EnabledGestures = GestureType.VerticalDrag | GestureType.Flick;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            contentManager = new ContentManager((Context as BubbleGame).Services, "Content");

            this.Released += new EventHandler<TouchEventArgs>(IAPPaymentScreen_Released);
            this.BackKeyPressed += new EventHandler<CancelEventArgs>(Screen_BackKeyPressed);

            GraphicsDevice graphicsDevice = (Context as AEGame).GraphicsDevice;

            Texture2D buttonRefun = contentManager.Load<Texture2D>("Textures\\IAPPaymentScreen\\iap_btn_refresh");
            Texture2D buttonRefunTexture = contentManager.Load<Texture2D>("Textures\\IAPPaymentScreen\\iap_btn_refresh_on");

            buttonBuyTexture = contentManager.Load<Texture2D>("Textures\\Store\\btn_buy");
            buttonBuyOnTexture = contentManager.Load<Texture2D>("Textures\\Store\\btn_buy_on");

            SpriteFont font30 = contentManager.Load<SpriteFont>("Fonts\\money_large_font");

            font28 = contentManager.Load<SpriteFont>("Fonts\\iap_font_arial_28");
            // Characters missing from a font draw as this default; the 28 pt font uses a space and
            // the others an asterisk.
            font28.DefaultCharacter = ' ';
            font48bold = contentManager.Load<SpriteFont>("Fonts\\iap_font_arial_48_bold");
            font48bold.DefaultCharacter = '*';
            font36 = contentManager.Load<SpriteFont>("Fonts\\iap_font_arial_36");
            font36.DefaultCharacter = '*';
            font36bold = contentManager.Load<SpriteFont>("Fonts\\iap_font_arial_36_bold");
            font36bold.DefaultCharacter = '*';
            // Comes from the shared "Shared" content rather than this screen's manager, so Unload
            // below does not release it.
            fontMiddle = Get<SpriteFont>("Shared", "MiddleMoneyFont");
            fontMiddle.DefaultCharacter = '*';

            //背景层
            Layer backgroundLayer = CreateLayer();
            backgroundLayer.ZIndex = 0;
            backgroundLayer.AddChild(new Background()
            {
                Image = contentManager.Load<Texture2D>("Textures\\Gameover\\di")
            });

            Layer headerLayer = CreateLayer();
            headerLayer.ZIndex = 2;

            headerLayer.AddChild(new Label()
            {
                Position = new Vector2(298, 5),
                Background = contentManager.Load<Texture2D>("Textures\\Store\\coin")
            });

            // Starts from the shared "GetMoney" value; Update rewrites it every frame so purchases
            // show up while the screen is open.
            lblCoin = new Label()
            {
                Text = StateManager.Shared.Get<int>("GetMoney").ToString(),
                Font = font36bold,
                Color = Color.Yellow,
                Position = new Vector2(343, 6)
            };
            headerLayer.AddChild(lblCoin);
            headerLayer.AddChild(new Label()
            {
                Position = new Vector2(143, 45),
                Background = contentManager.Load<Texture2D>("Textures\\Store\\store" + Config.isChinese)
            });

            // The origin at the texture centre plus the same offset on Position keeps the image's
            // top-left at 389,30 while the spin effect rotates it about its middle.
            buttonRefresh = new Button()
            {
                Background = buttonRefun,
                BackgroundOn = buttonRefunTexture,
                Origin = buttonRefun.Bounds.Center.ToVector2(),
                Position = new Vector2(389, 30) + buttonRefun.Bounds.Center.ToVector2()
            };
            buttonRefresh.Released += new EventHandler<TouchEventArgs>(buttonRefresh_Released);
            headerLayer.AddChild(buttonRefresh);

            // ZIndex 1 sits between the background (0) and the header (2), so scrolled rows pass
            // under the header.
            productListLayer = CreateLayer();
            productListLayer.ZIndex = 1;

            ShowProducts();

            // The refresh button stays disabled and spinning until the catalogue callback
            // re-enables it and removes the effect.
            buttonRefresh.Enabled = false;
            buttonRefresh.ApplyEffects(refreshEffect);

            base.LoadContent();
        }

        /// <summary>
        /// Lifting the finger springs the list back if it is resting at an overshoot limit, and
        /// ends the gesture flag.
        /// </summary>
        private void IAPPaymentScreen_Released(object sender, TouchEventArgs e)
        {
            SpringBackAnimation();
            hasGesture = false;
        }

        /// <summary>
        /// Swaps to the pressed back-button image and plays the click sound; release restores the
        /// image and closes the screen.
        /// </summary>
        private void back_Pressed(object sender, TouchEventArgs e)
        {
            (sender as Button).Background = contentManager.Load<Texture2D>("Textures\\btn_back_on");
            AudioManager.Current.PlaySoundEffect("Button_Click");
        }

        private void back_Released(object sender, TouchEventArgs e)
        {
            (sender as Button).Background = contentManager.Load<Texture2D>("Textures\\btn_back");
            ExitScreen();
        }

        /// <summary>
        /// Pressed tints the button white; release sets the purple tint 132,65,129.
        /// </summary>
        private void buttonOtherPayment_Pressed(object sender, TouchEventArgs e)
        {
            (sender as Button).Color = Color.White;
        }

        private void buttonOtherPayment_Released(object sender, TouchEventArgs e)
        {
            (sender as Button).Color = new Color(132, 65, 129);
        }

        /// <summary>
        /// Issues a new catalogue request and shows the busy state until its callback arrives.
        /// </summary>
        void buttonRefresh_Released(object sender, TouchEventArgs e)
        {
            ShowProducts();
            buttonRefresh.Enabled = false;
            buttonRefresh.ApplyEffects(refreshEffect);
        }

        /// <summary>
        /// Clears the activity's isInAppHandling flag set by a purchase, detaches the release
        /// handler (a new delegate for the same target and method compares equal, so it removes it)
        /// and frees this screen's content.
        /// </summary>
        public override void UnloadContent()
        {
            (Microsoft.Xna.Framework.Game.Activity as BubbleActivity).isInAppHandling = false;
            this.Released -= new EventHandler<TouchEventArgs>(IAPPaymentScreen_Released);
            contentManager.Unload();
            base.UnloadContent();
        }

        /// <summary>
        /// The base result is returned unless a flick occurs. Each drag gesture's delta is applied
        /// and clamped at once, so drags move the list one by one. At a flick the pending delta is
        /// applied first, and the flick's velocity then becomes momentum. For example, a flick with
        /// Delta.Y of 1000 leaves deltaY at 50 for Update to decay.
        /// </summary>
        public override bool HandleInput(MelraRel.Android.GameFramework.Input.InputState input)
        {
            bool result = base.HandleInput(input);

            if (input.Gestures.Count > 0)
            {
                hasGesture = true;
                deltaY = 0f;

                foreach (var gesture in input.Gestures)
                {
                    if (gesture.GestureType == GestureType.VerticalDrag)
                    {
                        deltaY += gesture.Delta.Y;
                    }
                    if (gesture.GestureType == GestureType.Flick)
                    {
                        productListLayer.Position += new Vector2(0, deltaY);
                        LimitScrollBoundary();
                        deltaY = 0f;

                        // A flick applies the pending drag, then keeps 5% of its velocity as momentum
                        // that Update decays; the remaining gestures in the batch are ignored.
                        deltaY = gesture.Delta.Y * 0.05f;

                        return base.HandleInput(input);
                    }

                    productListLayer.Position += new Vector2(0, deltaY);
                    LimitScrollBoundary();
                    deltaY = 0f;
                }
            }

            return result;
        }

        /// <summary>
        /// Decay is per call and ignores elapsedTime: SmoothStep with amount 0.2 moves 0.2²×(3−0.4)
        /// = 10.4% toward 0, so each frame keeps 89.6%; 50 becomes 44.8, then about 40.1. Momentum
        /// stops and the spring-back runs once the step falls to 1 px or less, or as soon as a
        /// clamp occurs.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (Math.Abs(deltaY) > 0f)
            {
                deltaY = MathHelper.SmoothStep(deltaY, 0, 0.2f);

                if (Math.Abs(deltaY) > 1f)
                {
                    productListLayer.Position += new Vector2(0, deltaY);

                    if (LimitScrollBoundary())
                    {
                        deltaY = 0f;
                        SpringBackAnimation();
                    }
                }
                else
                {
                    deltaY = 0f;
                    SpringBackAnimation();
                }
            }

            lblCoin.Text = StateManager.Shared.Get<int>("GetMoney").ToString();

            base.Update(elapsedTime, totalTime);
        }

        /// <summary>
        /// Returns true when it had to clamp. The bottom check runs first and returns, so when the
        /// list is short enough that its bottom sits above 780 even at the top, it is pinned by its
        /// bottom. For example, with headerHeight 90 a 500 px list is pinned at Y 280. Otherwise Y
        /// may range up to headerHeight + 20, 20 px below its resting top.
        /// </summary>
        private bool LimitScrollBoundary()
        {
            //[强制底部]
            if (productListLayer.Position.Y + productListLayer.Height < 780)
            {
                productListLayer.Position = new Vector2(0, 780 - productListLayer.Height);
                return true;
            }

            if (productListLayer.Position.Y > headerHeight + 20)
            {
                productListLayer.Position = new Vector2(0, headerHeight + 20);
                return true;
            }

            if (productListLayer.Position.Y < headerHeight)
            {
                this.overTop = true;
            }

            return false;
        }

        /// <summary>
        /// Acts only when the list sits exactly on a clamp position set by LimitScrollBoundary;
        /// anywhere else it does nothing. At the bottom limit it eases the list 20 px down in 100
        /// ms so its bottom meets 800. At the top limit it eases the list up to headerHeight and
        /// clears overTop when done.
        /// </summary>
        private void SpringBackAnimation()
        {
            if (productListLayer.Position.Y + productListLayer.Height == 780) //800 - 20
            {
                productListLayer.ApplyEffects(
                    new AEMoveToEffect(TimeSpan.FromMilliseconds(100d), new Vector2(0, 800 - productListLayer.Height))
                );
            }
            else if (productListLayer.Position.Y == headerHeight + 20)
            {
                productListLayer.ApplyEffects(
                    new AEMoveToEffect(TimeSpan.FromMilliseconds(100d), new Vector2(0, headerHeight))
                    {
                        Completed = () =>
                        {
                            this.overTop = false;
                        }
                    });
            }
        }

        /// <summary>
        /// The dialog buttons need no action beyond Android's own dismissal of the dialog.
        /// </summary>
        void OkClicked(object sender, DialogClickEventArgs e)
        {
        }


        /// <summary>
        /// Both callback branches re-enable refresh and stop its spin. On success the list is
        /// rebuilt from result.State, walking the items from last to first, so the last item lands
        /// in row 0. Row r is drawn at y 143 + 114r and uses the icon texture store_0(r+1). With
        /// three items, i = 2 gives row 0 at y 143 with store_01, and i = 0 gives row 2 at y 371
        /// with store_03. On error a single localized text fills the title, message and button of
        /// an alert.
        /// </summary>
        void ShowProducts()
        {
            overTop = false;
            GameService.GetItems(103, "en-US", result =>
            {
                if (result.Error == null)
                {
                    // Set before the rows are built so the scroll limits start using the 90 px
                    // header from this load on.
                    headerHeight = 90;
                    productListLayer.Clear();
                    GameServiceModels.Item[] items = result.State as GameServiceModels.Item[];
                    int index = items.Count() - 1;
                    for (int i = index; i >= 0; i--)
                    {
                        var item = items[i];

                        productListLayer.AddChild(new Background()
                        {
                            Image = contentManager.Load<Texture2D>("Textures\\Store\\store_bg"),
                            Position = new Vector2(12, 143 + 114 * (index - i))
                        });
                        productListLayer.AddChild(new Background()
                        {
                            Image = contentManager.Load<Texture2D>(string.Format("Textures\\Store\\store_0{0}", index - i + 1)),
                            Position = new Vector2(18, 149 + 114 * (index - i))
                        });
                        productListLayer.AddChild(new Label()
                        {
                            Font = font48bold,
                            Text = item.Name,
                            Scale = 0.7f,
                            Color = new Color(58, 151, 1),
                            Position = new Vector2(118, 149 + 114 * (index - i)),
                            Height = 103,
                            Alignment = AlignmentType.VerticalCenter
                        });

                        // The button's Name holds the item description, which buttonBuy_Released
                        // passes to buyItem as the product to buy; the label shows the price with
                        // a dollar sign.
                        Button button = new Button()
                        {
                            Name = item.Description,
                            Background = buttonBuyTexture,
                            BackgroundOn = buttonBuyOnTexture,
                            Font = font28,
                            Color = Color.White,
                            Text = item.Price + "$",
                            Alignment = AlignmentType.VerticalCenter,
                            Position = new Vector2(355, 143 + 114 * (index - i))
                        };

                        button.Pressed += new EventHandler<TouchEventArgs>(buttonBuy_Pressed);
                        button.Released += new EventHandler<TouchEventArgs>(buttonBuy_Released);
                        productListLayer.AddChild(button);
                    }
                    buttonRefresh.Enabled = true;
                    buttonRefresh.RemoveEffects(refreshEffect);
                }
                else
                {
                    // Config.needChinese picks the zh_CN resources, otherwise en_US.
                    if (Config.needChinese)
                    {
                        Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(Microsoft.Xna.Framework.Game.Activity);
                        builder.SetTitle(Resource_zh_CN.Failure_Get_Catalogue);
                        builder.SetMessage(Resource_zh_CN.Failure_Get_Catalogue);
                        builder.SetPositiveButton(Resource_zh_CN.Failure_Get_Catalogue, OkClicked);
                        builder.Show();
                    }
                    else
                    {
                        Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(Microsoft.Xna.Framework.Game.Activity);
                        builder.SetTitle(Resource_en_US.Failure_Get_Catalogue);
                        builder.SetMessage(Resource_en_US.Failure_Get_Catalogue);
                        builder.SetPositiveButton(Resource_en_US.Failure_Get_Catalogue, OkClicked);
                        builder.Show();
                    }
                    buttonRefresh.Enabled = true;
                    buttonRefresh.RemoveEffects(refreshEffect);
                }
            });
        }

        void buttonBuy_Pressed(object sender, TouchEventArgs e)
        {
            (sender as Button).Color = Color.White;
        }
        /// <summary>
        /// When the activity reports in-app support, it marks a purchase as in progress and buys
        /// the product named by the button. Otherwise it shows a localized advisory dialog, whose
        /// button text is BuySuccess_3 in Chinese and BuySuccess_4 in English.
        /// </summary>
        void buttonBuy_Released(object sender, TouchEventArgs e)
        {
            if ((Microsoft.Xna.Framework.Game.Activity as BubbleActivity).inAppsSupported)
            {
                (Microsoft.Xna.Framework.Game.Activity as BubbleActivity).isInAppHandling = true;
                (Microsoft.Xna.Framework.Game.Activity as BubbleActivity).buyItem((sender as Button).Name);
            }
            else
            {
                if (Config.needChinese)
                {
                    Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(Microsoft.Xna.Framework.Game.Activity);
                    dialog.SetTitle(AndroidBubble.Bubble.Resource.Resource_zh_CN.PaymentAdviseTitle);
                    dialog.SetMessage(AndroidBubble.Bubble.Resource.Resource_zh_CN.PaymentAdviseContent);
                    dialog.SetPositiveButton(AndroidBubble.Bubble.Resource.Resource_zh_CN.BuySuccess_3, OkClicked);
                    dialog.Show();
                }
                else
                {
                    Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(Microsoft.Xna.Framework.Game.Activity);
                    dialog.SetTitle(AndroidBubble.Bubble.Resource.Resource_en_US.PaymentAdviseTitle);
                    dialog.SetMessage(AndroidBubble.Bubble.Resource.Resource_en_US.PaymentAdviseContent);
                    dialog.SetPositiveButton(AndroidBubble.Bubble.Resource.Resource_en_US.BuySuccess_4, OkClicked);
                    dialog.Show();
                }
            }
        }

        /// <summary>
        /// The back key closes only this store screen.
        /// </summary>
        private void Screen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            ExitScreen();
        }
    }
}
