/*
 * Lets the player pick up to three boosts before a puzzle or endless game, pay for them in coins
 * and, in puzzle mode, spend one stamina point to start. InitScreen builds the layers, buttons and
 * labels, decides from modeNo and the saved MaxChooseProNum how many slots are unlocked, and
 * restores the boosts stored in variableBank when the player holds more coins than they cost.
 * Tapping a boost button runs ProButtonPressed, which fills the next free slot and raises
 * totalCost; tapping a filled slot empties it and lowers the cost. Play either sets exitScreen at
 * once or, in puzzle mode, starts a Bezier flight that PlayRedusePowerEffect drives from Update,
 * which takes one stamina point and then sets exitScreen. Update then subtracts the displayed cost
 * from the saved coins, hands chooseProType to variableBank and navigates to the game screen.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;

namespace Bubble.Screens
{
    public class PropertyChooseScreen : GameScreenObj
    {
        /// <summary>
        /// Price per boost type, indexed by type minus one: bomb (type 1) costs 40, line (type 2)
        /// costs 30 and baida (type 3) costs 10. ProButtonPressed adds from this table and the slot
        /// release handlers subtract from it, while the restored total in InitScreen and the price
        /// labels use Config.proTakePrice instead.
        /// </summary>
        private static  int[] costMoney = { 40, 30, 10, 20};
        Button LineButton;
        Button BomboButton;
        Button BaidaButton;
        Button PlayButton;
        Button ComingSoonButton;
        Background background;
        Layer BackGroundLayer;
        Layer ButtonLayer;
        Layer LabelLayer;
        Button ProLabel1;
        Button ProLabel2;
        Button ProLabel3;
        Label TotalMoneyLabel;
        Label CostMoneyLabel;
        Label PhysincValueLabel;
        /// <summary>
        /// Two plus buttons: index 0 beside the coin total opens the purchase popup, and index 1
        /// beside the stamina value opens the stamina tip; Update greys index 1 out at 5 stamina or
        /// more.
        /// </summary>
        Button[] AddButton;

        Label ProMoneyLabel1;
        Label ProMoneyLabel2;
        Label ProMoneyLabel3;
        Label ProMoneyLabel4;
        Label TipsLabel, TipsLabel2;
        /// <summary>
        /// Stamina warning glow, created only in puzzle mode, so it stays null in other modes and
        /// Update checks for that.
        /// </summary>
        Label UpPowLowLabel;
        /// <summary>
        /// Stamina icon that flies along the Bezier curve after Play is accepted in puzzle mode; it
        /// is hidden before and after the flight.
        /// </summary>
        Label PowflyLabel;

        /// <summary>
        /// Mode taken from CurrentGameMode; 1 selects the puzzle flow (slot locks, stamina, level
        /// screens), and any other value selects the endless flow.
        /// </summary>
        int modeNo;
        /// <summary>
        /// Number of boosts that may be chosen; it also selects the branch in ProButtonPressed,
        /// which only handles 1, 2 and 3.
        /// </summary>
        int canUseMaxPro;
        /// <summary>
        /// Vertical offset added to every layout y coordinate of this screen, including the flight
        /// curve.
        /// </summary>
        int iosPositionYAdjust;

        /// <summary>
        /// Content manager owned by this screen, so UnloadContent can release everything it loaded
        /// in one call.
        /// </summary>
        AEContentManager contentManager;

        /// <summary>
        /// Set when the screen should leave for the game; Update acts on it only after the Play
        /// button is released and the flight icon is hidden.
        /// </summary>
        bool exitScreen;
        /// <summary>
        /// Running coin cost of the chosen boosts, kept in step with CostMoneyLabel, whose text is
        /// what Update finally deducts.
        /// </summary>
        int totalCost;

        /// <summary>
        /// Seconds accumulated toward the 0.4 s blink of UpPowLowLabel.
        /// </summary>
        float showtime;
        /// <summary>
        /// Seconds waited after exitScreen before navigating; Update leaves once this reaches 0.1
        /// s.
        /// </summary>
        float delayTime;

        /// <summary>
        /// True while AddButton[1] shows its normal textures; Update flips it so textures load only
        /// when stamina crosses 5, not on every frame.
        /// </summary>
        bool setBackground = true;
        /// <summary>
        /// Stops PlayRedusePowerEffect after the flight ends, because Vector2s stays filled and
        /// Update keeps calling it.
        /// </summary>
        bool effectPlayOver;

        /// <summary>
        /// Fixes the screen to portrait and names it; all content is built later in InitScreen.
        /// </summary>
        public PropertyChooseScreen()
        {
            this.Orientation = DisplayOrientation.Portrait;
            this.Name = "PropertyChooseScreen";
        }
        /// <summary>
        /// Boost type held by each slot, 0 when empty. Index 0 is the middle frame ProLabel2, index
        /// 1 the left frame ProLabel1 and index 2 the right frame ProLabel3, which is also the
        /// order slots are filled.
        /// </summary>
        int[] chooseThisPro = new int[3];
        /// <summary>
        /// Which frames can be used, indexed by screen position rather than like chooseThisPro: 0
        /// is ProLabel1 (left), 1 is ProLabel2 (middle), 2 is ProLabel3 (right).
        /// </summary>
        bool[] unlock = new bool[3];
        /// <summary>
        /// Types of the chosen boosts in the order chosen; its Count is compared with canUseMaxPro,
        /// and the list is handed to variableBank on exit. Types 1 and 3 may appear more than once.
        /// </summary>
        List<int> chooseProType = new List<int>();

        /// <summary>
        /// Bezier parameter of the stamina flight, running from 0 toward 1.
        /// </summary>
        float t;

        /// <summary>
        /// Seconds since the flight began; it is added into t every frame, so t advances faster as
        /// time passes.
        /// </summary>
        float riseTime;

        /// <summary>
        /// Scale applied to riseTime when advancing t; a larger value shortens the flight.
        /// </summary>
        float AddSpeed = 0.05f;

        /// <summary>
        /// Ensures the flight deducts only one stamina point.
        /// </summary>
        bool setPow;
        /// <summary>
        /// Control points of the flight curve; empty until Play is accepted in puzzle mode, and a
        /// non-empty list is what makes Update run the animation.
        /// </summary>
        List<Vector2> Vector2s = new List<Vector2>();

        /// <summary>
        /// Builds the whole screen. Order matters where later steps read earlier results: modeNo
        /// must be known before the Play texture and slot locks are chosen, TipsLabel2 must exist
        /// before SetTipsLabelPosition(0) runs, and CostMoneyLabel must exist before saved boosts
        /// are restored.
        /// </summary>
        protected override void InitScreen()
        {
            contentManager = new AEContentManager(
                (Context as BubbleGame).Services, "Content");

            modeNo = (Context as BubbleGame).CurrentGameMode.ModeNo;

            // Restarts the background track as a loop only when music is switched on in the saved
            // state.
            if(StateManager.Shared.Get<bool>("IsPlayMusics"))
            {
               MediaPlayer.Stop();
               MediaPlayer.Play((Context as BubbleGame).groundSong);
               MediaPlayer.IsRepeating = true;
            }

            this.AddButton = new Button[2];

            // Higher ZIndex draws on top: background first, then labels, then buttons.
            this.BackGroundLayer = new Layer() { ZIndex = 0 };
            this.LabelLayer = new Layer() { ZIndex = 1 };
            this.ButtonLayer = new Layer() { ZIndex = 2 };

            this.background = new Background();
            // Config.isChinese is appended to localized asset names to pick the matching texture
            // variant.
            this.background.Image = contentManager.Load<Texture2D>("Textures\\Protack\\takeyourboosts" + Config.isChinese);
            this.BackGroundLayer.AddChild(this.background);

            this.BomboButton = new Button();
            this.BomboButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_boom1");
            // Origin at the texture centre makes Position the button centre, so the 0.9 press
            // scale shrinks it in place.
            this.BomboButton.Position = new Vector2(76, 513 + iosPositionYAdjust);
            this.BomboButton.Origin = new Vector2(BomboButton.Width / 2, BomboButton.Height / 2);
            this.BomboButton.Pressed += BomboButton_Pressed;
            this.BomboButton.Released += BomboButton_Released;
            this.ButtonLayer.AddChild(this.BomboButton);

            this.LineButton = new Button();
            this.LineButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_line1");
            this.LineButton.Pressed += LineButton_Pressed;
            this.LineButton.Origin = new Vector2(LineButton.Width / 2, LineButton.Height / 2);
            this.LineButton.Position = new Vector2(184, 513 + iosPositionYAdjust);
            this.LineButton.Released += LineButton_Released;
            this.ButtonLayer.AddChild(this.LineButton);

            this.BaidaButton = new Button();
            this.BaidaButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_baida1");
            this.BaidaButton.Pressed += BaidaButton_Pressed;
            this.BaidaButton.Origin = new Vector2(BaidaButton.Width / 2, BaidaButton.Height / 2);
            this.BaidaButton.Position = new Vector2(297, 513 + iosPositionYAdjust);
            this.BaidaButton.Released += BaidaButton_Released;
            this.ButtonLayer.AddChild(this.BaidaButton);

            this.ComingSoonButton = new Button();
            this.ComingSoonButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_comingsoon1" + Config.isChinese);
            this.ComingSoonButton.Pressed += ComingSoonButton_Pressed;
            this.ComingSoonButton.Position = new Vector2(410, 513 + iosPositionYAdjust);
            // The coming-soon button starts disabled; its handlers only change its scale.
            this.ComingSoonButton.Enabled = false;
            this.ComingSoonButton.Origin = new Vector2(ComingSoonButton.Width / 2, ComingSoonButton.Height / 2);
            this.ComingSoonButton.Released += ComingSoonButton_Released;
            this.ButtonLayer.AddChild(this.ComingSoonButton);

            this.PlayButton = new Button();
            // Puzzle mode and the other modes load different Play textures; PlayRedusePowerEffect
            // later swaps in btn_play2.
            if (modeNo == 1)
            {
                this.PlayButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_play1" + Config.isChinese);
            }
            else
            {
                this.PlayButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_play3" + Config.isChinese);
            }
            this.PlayButton.Pressed += PlayButton_Pressed;
            this.PlayButton.Released += PlayButton_Released;
            this.PlayButton.Origin = new Vector2(PlayButton.Width / 2, PlayButton.Height / 2);
            this.PlayButton.Position = new Vector2(240, 660 + iosPositionYAdjust);
            this.ButtonLayer.AddChild(this.PlayButton);

            // The frames are buttons named ProLabel1 to ProLabel3 so the restore loop below can
            // look them up by name.
            this.ProLabel1 = new Button();
            this.ProLabel1.Name = "ProLabel1";
            this.ProLabel1.Background = contentManager.Load<Texture2D>("Textures\\Protack\\kuang");
            this.ProLabel1.Position = new Vector2(96, 241 + iosPositionYAdjust);
            this.ProLabel1.Origin = new Vector2(ProLabel1.Width / 2, ProLabel1.Height / 2);
            this.ProLabel1.Pressed += ProLabel1_Pressed;
            this.ProLabel1.Released += ProLabel1_Released;
            this.ButtonLayer.AddChild(this.ProLabel1);

            this.ProLabel2 = new Button();
            this.ProLabel2.Name = "ProLabel2";
            this.ProLabel2.Background = contentManager.Load<Texture2D>("Textures\\Protack\\kuang");
            this.ProLabel2.Position = new Vector2(237, 241 + iosPositionYAdjust);
            this.ProLabel2.Pressed += ProLabel2_Pressed;
            this.ProLabel2.Released += ProLabel2_Released;
            this.ProLabel2.Origin = new Vector2(ProLabel2.Width / 2, ProLabel2.Height / 2);
            this.ButtonLayer.AddChild(this.ProLabel2);

            this.ProLabel3 = new Button();
            this.ProLabel3.Name = "ProLabel3";
            this.ProLabel3.Background = contentManager.Load<Texture2D>("Textures\\Protack\\kuang");
            this.ProLabel3.Position = new Vector2(378, 241 + iosPositionYAdjust);
            this.ProLabel3.Pressed += ProLabel3_Pressed;
            this.ProLabel3.Released += ProLabel3_Released;
            this.ProLabel3.Origin = new Vector2(ProLabel3.Width / 2, ProLabel3.Height / 2);
            this.ButtonLayer.AddChild(this.ProLabel3);

            // In puzzle mode the saved MaxChooseProNum limits the slots. Example: 1 locks the left
            // and right frames and unlocks only the middle; 2 also unlocks the left; 3 or more
            // unlocks all three. Other modes get three slots.
            if (modeNo == 1)
            {
                canUseMaxPro = StateManager.Shared.Get<int>("MaxChooseProNum");
                if (StateManager.Shared.Get<int>("MaxChooseProNum") <= 1)
                {
                    this.ProLabel1.Background = contentManager.Load<Texture2D>("Textures\\Protack\\kuang_lock");
                    this.ProLabel3.Background = contentManager.Load<Texture2D>("Textures\\Protack\\kuang_lock");
                    unlock[1] = true;
                }
                else if (StateManager.Shared.Get<int>("MaxChooseProNum") <= 2)
                {
                    this.ProLabel3.Background = contentManager.Load<Texture2D>("Textures\\Protack\\kuang_lock");
                    unlock[0] = true;
                    unlock[1] = true;
                }
                else
                {
                    unlock[0] = true;
                    unlock[1] = true;
                    unlock[2] = true;
                }
            }
            else
            {
                canUseMaxPro = 3;
                unlock[0] = true;
                unlock[1] = true;
                unlock[2] = true;
            }

            this.TipsLabel = new Label();
            this.TipsLabel.Font = this.Get<SpriteFont>("Shared", "ProTipsFont");
            // Config.needChinese chooses between the two resource tables for every text on this
            // screen.
            this.TipsLabel.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.Tips_ChoosePro :
                                                   AndroidBubble.Bubble.Resource.Resource_en_US.Tips_ChoosePro;
            // Origin at the horizontal centre and top keeps the tip centred on x = 240 whatever
            // its length.
            this.TipsLabel.Origin = new Vector2(TipsLabel.Width / 2, 0);
            this.TipsLabel.Position = new Vector2(240, 394 + iosPositionYAdjust);
            this.TipsLabel.Color = Color.White;
            this.ButtonLayer.AddChild(this.TipsLabel);

            // Second tip line, made visible only for the English line-boost tip, which is split in
            // two.
            this.TipsLabel2 = new Label();
            this.TipsLabel2.Font = this.Get<SpriteFont>("Shared", "ProTipsFont");
            this.TipsLabel2.Visible = false;
            this.TipsLabel2.Color = Color.White;
            this.ButtonLayer.AddChild(this.TipsLabel2);

            this.TotalMoneyLabel = new Label();
            this.TotalMoneyLabel.Font = this.Get<SpriteFont>("Shared", "LargeMoneyFont");
            this.TotalMoneyLabel.Color = new Color(255, 230, 0);
            this.TotalMoneyLabel.TextStrokeColor = Color.Black;
            this.TotalMoneyLabel.TextStrokeWidth = 1;
            this.ButtonLayer.AddChild(this.TotalMoneyLabel);

            // Both plus buttons share one Released handler, which tells them apart by the Name set
            // here.
            for (int i = 0; i < AddButton.Length; i++)
            {
                this.AddButton[i] = new Button();
                this.AddButton[i].Name = "AddButton" + i;
                this.AddButton[i].Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add");
                this.AddButton[i].BackgroundOn = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add_on");
                if (i == 0)
                {
                    this.AddButton[i].Position = new Vector2(186, 110 + iosPositionYAdjust);
                }
                else
                {
                    this.AddButton[i].Position = new Vector2(389, 110 + iosPositionYAdjust);
                }
                this.AddButton[i].Released += AddButton_Released;
                this.ButtonLayer.AddChild(this.AddButton[i]);
            }

            this.PhysincValueLabel = new Label();
            this.PhysincValueLabel.Font = this.Get<SpriteFont>("Shared", "LargeMoneyFont");
            this.PhysincValueLabel.Color = new Color(255, 230, 0);
            this.PhysincValueLabel.TextStrokeColor = Color.Black;
            this.PhysincValueLabel.TextStrokeWidth = 1;
            this.ButtonLayer.AddChild(this.PhysincValueLabel);
            // Shows the general prompt; it hides TipsLabel2, so TipsLabel2 must already exist.
            SetTipsLabelPosition(0);

            this.ProMoneyLabel1 = new Label();
            this.ProMoneyLabel1.Font = this.Get<SpriteFont>("Shared", "SmallMoneyFont");
            this.ProMoneyLabel1.Color = new Color(255, 230, 0);
            // These price labels show Config.proTakePrice, the same prices the restore step below
            // sums.
            this.ProMoneyLabel1.Text = Config.proTakePrice[0].ToString();
            this.ProMoneyLabel1.Position = new Vector2(82, 577 + iosPositionYAdjust);
            this.ProMoneyLabel1.Origin = new Vector2(ProMoneyLabel1.Width / 2, ProMoneyLabel1.Height / 2);
            this.ProMoneyLabel1.TextStrokeColor = Color.Black;
            this.ProMoneyLabel1.TextStrokeWidth = 1;
            this.ButtonLayer.AddChild(this.ProMoneyLabel1);

            this.ProMoneyLabel2 = new Label();
            this.ProMoneyLabel2.Font = this.Get<SpriteFont>("Shared", "SmallMoneyFont");
            this.ProMoneyLabel2.Color = new Color(255, 230, 0);
            this.ProMoneyLabel2.Text = Config.proTakePrice[1].ToString();
            this.ProMoneyLabel2.Position = new Vector2(194, 577 + iosPositionYAdjust);
            this.ProMoneyLabel2.Origin = new Vector2(ProMoneyLabel2.Width / 2, ProMoneyLabel2.Height / 2);
            this.ProMoneyLabel2.TextStrokeColor = Color.Black;
            this.ProMoneyLabel2.TextStrokeWidth = 1;
            this.ButtonLayer.AddChild(this.ProMoneyLabel2);

            this.ProMoneyLabel3 = new Label();
            this.ProMoneyLabel3.Font = this.Get<SpriteFont>("Shared", "SmallMoneyFont");
            this.ProMoneyLabel3.Color = new Color(255, 230, 0);
            this.ProMoneyLabel3.Text = Config.proTakePrice[2].ToString();
            this.ProMoneyLabel3.Position = new Vector2(313, 577 + iosPositionYAdjust);
            this.ProMoneyLabel3.Origin = new Vector2(ProMoneyLabel3.Width / 2, ProMoneyLabel3.Height / 2);
            this.ProMoneyLabel3.TextStrokeColor = Color.Black;
            this.ProMoneyLabel3.TextStrokeWidth = 1;
            this.ButtonLayer.AddChild(this.ProMoneyLabel3);

            this.ProMoneyLabel4 = new Label();
            this.ProMoneyLabel4.Font = this.Get<SpriteFont>("Shared", "SmallMoneyFont");
            this.ProMoneyLabel4.Color = new Color(255, 230, 0);
            this.ProMoneyLabel4.Text = "20";
            this.ProMoneyLabel4.TextStrokeColor = Color.Black;
            this.ProMoneyLabel4.TextStrokeWidth = 1;
            this.ProMoneyLabel4.Position = new Vector2(423, 597 + iosPositionYAdjust);
            this.ProMoneyLabel4.Origin = new Vector2(ProMoneyLabel4.Width / 2, ProMoneyLabel4.Height / 2);

            // The glow is created only in puzzle mode; Update checks it for null before blinking
            // it.
            if (modeNo == 1)
            {
                this.UpPowLowLabel = new Label();
                this.UpPowLowLabel.Background = contentManager.Load<Texture2D>("Textures\\power_glow");
                // Visible from the first frame only when stamina is already zero; Update then
                // handles the blinking.
                this.UpPowLowLabel.Visible = StateManager.Shared.Get<int>("PhysicalValues") == 0 ? true : false;
                this.UpPowLowLabel.Position = new Vector2(280, 102 + iosPositionYAdjust);
                this.ButtonLayer.AddChild(this.UpPowLowLabel);
            }

            this.PowflyLabel = new Label();
            this.PowflyLabel.Background = contentManager.Load<Texture2D>("Textures\\Protack\\tili_1");
            this.PowflyLabel.Visible = false;
            this.PowflyLabel.Origin = new Vector2(PowflyLabel.Width / 2, PowflyLabel.Height / 2);
            this.PowflyLabel.Scale = 0.8f;
            // Starts at the same point as the first control point of the flight curve.
            this.PowflyLabel.Position = new Vector2(312, 134 + iosPositionYAdjust);
            this.ButtonLayer.AddChild(this.PowflyLabel);

            this.AddLayer(BackGroundLayer);
            this.AddLayer(ButtonLayer);
            this.AddChild(LabelLayer);

            // Boosts saved by Update when this mode's game was last entered; null means nothing to
            // restore.
            var proList = modeNo == 1 ? (Context as BubbleGame).variableBank.puzzleTakePro
                : (Context as BubbleGame).variableBank.endlessTakePro;

            // proNum counts restored boosts from 1; proIndex is the frame number each one maps to.
            int proNum = 1;
            int proIndex = 0;

            this.CostMoneyLabel = new Label();
            this.CostMoneyLabel.Font = this.Get<SpriteFont>("Shared", "LargeMoneyFont");
            this.CostMoneyLabel.Color = new Color(255, 230, 0);
            this.CostMoneyLabel.Position = new Vector2(409, 342 + iosPositionYAdjust);
            this.CostMoneyLabel.Text = "0";
            // Origin at half the measured text size centres the number on its Position; this is
            // redone after every change of the text.
            this.CostMoneyLabel.Origin = new Vector2(this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).X/2, this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).Y / 2);
            this.CostMoneyLabel.TextStrokeColor = Color.Black;
            this.CostMoneyLabel.TextStrokeWidth = 1;
            this.ButtonLayer.AddChild(this.CostMoneyLabel);

            // Restores the saved boosts only when the player holds strictly more coins than their
            // total price. Example: saved types {1, 3} cost proTakePrice[0] + proTakePrice[2]; if
            // GetMoney equals that sum, nothing is restored and the cost stays 0.
            if (proList != null)
            {
                int moneyCount = 0;
                foreach (int type in proList)
                {
                    switch (type)
                    {
                        case 1:
                            moneyCount += Config.proTakePrice[0];
                            break;
                        case 2:
                            moneyCount += Config.proTakePrice[1];
                            break;
                        case 3:
                            moneyCount += Config.proTakePrice[2];
                            break;
                    }
                }
                if (StateManager.Shared.Get<int>("GetMoney") > moneyCount)
                {
                    foreach (int type in proList)
                    {
                        // Maps restore order to frames the same way ProButtonPressed fills them:
                        // proNum 1 → frame 2 (middle), 2 → frame 1 (left), 3 → frame 3 (right).
                        // For proNum 2 the first line gives 3 and the second overrides it with 1.
                        proIndex = proNum == 1 ? 2 : 3;
                        proIndex = proNum == 2 ? 1 : proIndex;
                        switch (type)
                        {
                            case 1:
                                this.ButtonLayer.GetChild<Button>("ProLabel" + proIndex).Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_boom2");
                                break;
                            case 2:
                                this.ButtonLayer.GetChild<Button>("ProLabel" + proIndex).Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_line2");
                                break;
                            case 3:
                                this.ButtonLayer.GetChild<Button>("ProLabel" + proIndex).Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_baida2");
                                break;
                        }
                        // The slot array and the chosen list are filled together so a later tap on
                        // the frame can find and remove the type.
                        chooseProType.Add(type);
                        chooseThisPro[proNum - 1] = type;
                        proNum++;
                    }
                    // totalCost starts at the restored sum rather than 0 so later additions and
                    // removals build on it.
                    totalCost = moneyCount;
                    this.CostMoneyLabel.Text = moneyCount.ToString();
                    this.CostMoneyLabel.Origin = new Vector2(this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).X / 2, this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).Y / 2);
                }
            }
           
            base.InitScreen();
        }

        /// <summary>
        /// AddButton0 opens the purchase screen as a popup; AddButton1 opens the tip popup with
        /// index 0, the same one Play shows when stamina runs out.
        /// </summary>
        void AddButton_Released(object sender, TouchEventArgs e)
        {
            if ((sender as Button).Name.Equals("AddButton0"))
            {
                this.Popup(new IAPPaymentScreen());
            }
            else
            {
                this.Popup(new TipsScreen(), new NavigationParameter("tipsIndex", 0));
            }
        }

        /// <summary>
        /// Shows the tip for a boost type: 0 is the general prompt and 1 to 3 match the boost
        /// types. Each text is re-centred after it changes, and only the English line tip uses two
        /// left-aligned lines. Any other index leaves the labels unchanged.
        /// </summary>
        private void SetTipsLabelPosition(int proIndex)
        {
            switch (proIndex)
            {
                case 0:
                    {
                        this.TipsLabel.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.Tips_ChoosePro :
                                                                   AndroidBubble.Bubble.Resource.Resource_en_US.Tips_ChoosePro;
                        this.TipsLabel.Origin = new Vector2(TipsLabel.Width / 2, 0);
                        this.TipsLabel.Position = new Vector2(240, 394 + iosPositionYAdjust);
                        this.TipsLabel2.Visible = false;
                        break;
                    }
                case 1:
                    {
                        this.TipsLabel.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.Tips_Zhadan :
                                                                   AndroidBubble.Bubble.Resource.Resource_en_US.Tips_Zhadan;
                        this.TipsLabel.Origin = new Vector2(TipsLabel.Width / 2, 0);
                        this.TipsLabel.Position = new Vector2(240, 394 + iosPositionYAdjust);
                        this.TipsLabel2.Visible = false;

                        break;
                    }
                case 2:
                    {
                        if (Config.needChinese)
                        {
                            this.TipsLabel.Text = AndroidBubble.Bubble.Resource.Resource_zh_CN.Tips_Line;
                            this.TipsLabel.Origin = new Vector2(TipsLabel.Width / 2, 0);
                            this.TipsLabel.Position = new Vector2(240, 394 + iosPositionYAdjust);
                        }
                        else
                        {
                            // The English line tip spreads over TipsLabel and TipsLabel2, both
                            // anchored at their top-left corner at x = 20 and 28 pixels apart.
                            this.TipsLabel.Text = AndroidBubble.Bubble.Resource.Resource_en_US.Tips_Line1;
                            this.TipsLabel.Origin = Vector2.Zero;
                            this.TipsLabel.Position = new Vector2(20, 379 + iosPositionYAdjust);
                            this.TipsLabel2.Visible = true;
                            this.TipsLabel2.Text = AndroidBubble.Bubble.Resource.Resource_en_US.Tips_Line2;
                            this.TipsLabel2.Origin = Vector2.Zero;
                            this.TipsLabel2.Position = new Vector2(20, 407 + iosPositionYAdjust);
                        }
                        break;
                    }
                case 3:
                    {
                        this.TipsLabel.Text = Config.needChinese ? AndroidBubble.Bubble.Resource.Resource_zh_CN.Tips_Baida :
                                                                   AndroidBubble.Bubble.Resource.Resource_en_US.Tips_Baida;
                        this.TipsLabel.Origin = new Vector2(TipsLabel.Width / 2, 0);
                        this.TipsLabel.Position = new Vector2(240, 394 + iosPositionYAdjust);
                        this.TipsLabel2.Visible = false;

                        break;
                    }
            }

        }

        /// <summary>
        /// Each Pressed handler shrinks its button to 0.9 as touch feedback; the matching Released
        /// handler restores scale 1.
        /// </summary>
        void ComingSoonButton_Pressed(object sender, TouchEventArgs e)
        {
            this.ComingSoonButton.Scale = 0.9f;
        }

        void BaidaButton_Pressed(object sender, TouchEventArgs e)
        {
            this.BaidaButton.Scale = 0.9f;
        }

        void LineButton_Pressed(object sender, TouchEventArgs e)
        {
            this.LineButton.Scale = 0.9f;
        }

        void BomboButton_Pressed(object sender, TouchEventArgs e)
        {
            this.BomboButton.Scale = 0.9f;
        }
        /// <summary>
        /// Empties the right frame: it removes one occurrence of the type from chooseProType,
        /// restores the empty frame texture, subtracts the costMoney price and clears the slot.
        /// Locked or empty frames only reset the scale. Example: a bomb here with totalCost 50
        /// drops the total to 10.
        /// </summary>
        void ProLabel3_Released(object sender, TouchEventArgs e)
        {
            ProLabel3.Scale = 1;
            if (chooseThisPro[2] != 0 && unlock[2])
            {
                chooseProType.Remove(chooseThisPro[2]);
                ProLabel3.Background = contentManager.Load<Texture2D>("Textures\\Protack\\kuang");
                totalCost -= costMoney[(chooseThisPro[2] - 1)];
                this.CostMoneyLabel.Text = totalCost.ToString();
                this.CostMoneyLabel.Origin = new Vector2(this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).X / 2, this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).Y / 2);
                chooseThisPro[2] = 0;
            }

        }

        /// <summary>
        /// Locked frames give no press feedback.
        /// </summary>
        void ProLabel3_Pressed(object sender, TouchEventArgs e)
        {
            if (unlock[2])
            {
                ProLabel3.Scale = 0.9f;
            }
        }

        /// <summary>
        /// Same as ProLabel3_Released for the middle frame, which is slot 0 of chooseThisPro but
        /// unlock index 1.
        /// </summary>
        void ProLabel2_Released(object sender, TouchEventArgs e)
        {
            ProLabel2.Scale = 1;
            if (chooseThisPro[0] != 0 && unlock[1])
            {
                chooseProType.Remove(chooseThisPro[0]);
                ProLabel2.Background = contentManager.Load<Texture2D>("Textures\\Protack\\kuang");
                totalCost -= costMoney[chooseThisPro[0] - 1];
                this.CostMoneyLabel.Text = totalCost.ToString();
                this.CostMoneyLabel.Origin = new Vector2(this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).X / 2, this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).Y / 2);
                chooseThisPro[0] = 0;
            }
        }

        void ProLabel2_Pressed(object sender, TouchEventArgs e)
        {
            if (unlock[1])
            {
                ProLabel2.Scale = 0.9f;
            }
        }

        /// <summary>
        /// Same for the left frame, which is slot 1 of chooseThisPro but unlock index 0.
        /// </summary>
        void ProLabel1_Released(object sender, TouchEventArgs e)
        {
            ProLabel1.Scale = 1;
            if (chooseThisPro[1] != 0 && unlock[0])
            {
                chooseProType.Remove(chooseThisPro[1]);
                ProLabel1.Background = contentManager.Load<Texture2D>("Textures\\Protack\\kuang");
                totalCost -= costMoney[chooseThisPro[1] - 1];
                this.CostMoneyLabel.Text = totalCost.ToString();
                this.CostMoneyLabel.Origin = new Vector2(this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).X / 2, this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).Y / 2);
                chooseThisPro[1] = 0;
            }
        }

        void ProLabel1_Pressed(object sender, TouchEventArgs e)
        {
            if (unlock[0])
            {
                ProLabel1.Scale = 0.9f;
            }

        }

        /// <summary>
        /// The click sounds on press because the release may lead to a popup or the flight instead
        /// of leaving.
        /// </summary>
        void PlayButton_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            this.PlayButton.Scale = 0.9f;

        }

        void ComingSoonButton_Released(object sender, TouchEventArgs e)
        {
            this.ComingSoonButton.Scale = 1;
        }

        /// <summary>
        /// Decides how to leave. Puzzle mode needs stamina: with none, the stamina tip pops up;
        /// otherwise the flight curve's control points are loaded, Update starts the animation, and
        /// the animation sets exitScreen when it ends. Other modes set exitScreen directly.
        /// </summary>
        void PlayButton_Released(object sender, TouchEventArgs e)
        {
            this.PlayButton.Scale = 1;
            if (modeNo == 1)
            {
                if (StateManager.Shared.Get<int>("PhysicalValues") <= 0)
                {
                    this.Popup(new TipsScreen(), new NavigationParameter("tipsIndex", 0));
                }
                else
                {
                    // Loading the points only into an empty list keeps repeated taps from adding
                    // more points to the curve.
                    if (Vector2s.Count == 0)
                    {
                        this.PowflyLabel.Visible = true;
                        // The curve runs from the stamina icon down to near the Play button; these
                        // y values omit iosPositionYAdjust, which PlayRedusePowerEffect adds once.
                        Vector2s.Add(new Vector2(312, 134));
                        Vector2s.Add(new Vector2(220, 278));
                        Vector2s.Add(new Vector2(170, 463));
                        Vector2s.Add(new Vector2(307, 662));
                    }
                }
            }
            else
            {
                exitScreen = true;
  
            }
        }

        /// <summary>
        /// Each boost button's release shows that boost's tip, resets the scale and tries to add
        /// its type using the filled-frame texture.
        /// </summary>
        void BaidaButton_Released(object sender, TouchEventArgs e)
        {
            SetTipsLabelPosition(3);
            this.BaidaButton.Scale = 1;
            ProButtonPressed(3, contentManager.Load<Texture2D>("Textures\\Protack\\btn_baida2"));
        }

        void LineButton_Released(object sender, TouchEventArgs e)
        {
            SetTipsLabelPosition(2);
            this.LineButton.Scale = 1;
            ProButtonPressed(2, contentManager.Load<Texture2D>("Textures\\Protack\\btn_line2"));
        }

        void BomboButton_Released(object sender, TouchEventArgs e)
        {
            SetTipsLabelPosition(1);
            this.BomboButton.Scale = 1;
            ProButtonPressed(1, contentManager.Load<Texture2D>("Textures\\Protack\\btn_boom2"));
        }
        /// <summary>
        /// Hooks the back key before the base load, then calls intInitScreen once the base content
        /// is loaded.
        /// </summary>
        protected override void LoadContent()
        {
            this.BackKeyPressed += PropertyChooseScreen_BackKeyPressed;
            base.LoadContent();
            intInitScreen();
        }

        /// <summary>
        /// Back leaves without charging anything: it goes to level selection in puzzle mode and to
        /// the home page otherwise.
        /// </summary>
        void PropertyChooseScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            
            if (modeNo == 1)
            {
                this.Navigate(new ChooseLevelScreen());
            }
            else
            {
                this.Navigate(new HomePageScreen());
            }
        }

        /// <summary>
        /// Tries to add one boost of type proIndex to the next free slot. It refuses with a warning
        /// sound when the line boost is already chosen or the chosen count has reached
        /// canUseMaxPro. If totalCost plus the price exceeds GetMoney, it stores that sum in
        /// needCoins, disables this screen and pops up the coin tip with itself as LastScreen.
        /// Otherwise it fills the slot, raises totalCost and re-centres CostMoneyLabel. A break
        /// inside a branch leaves the whole switch.
        /// </summary>
        void ProButtonPressed(int proIndex,Texture2D proTexture)
        {
            // Only type 2 is refused as a duplicate; types 1 and 3 pass this check even when
            // already chosen.
            if (chooseProType.Contains(proIndex) && proIndex != 1 && proIndex != 3)
            {
                AudioManager.Current.PlaySoundEffect("Waring_Sound");
                return;
            }

            if (chooseProType.Count >= canUseMaxPro)
            {
                AudioManager.Current.PlaySoundEffect("Waring_Sound");
                return;
            }
            // The purchase sound plays before the coin check, so it also sounds when the coin
            // popup follows.
            AudioManager.Current.PlaySoundEffect("BuyPro_Sound");

            // Which frames get filled depends on how many are unlocked, not on how many are
            // already filled.
            switch (canUseMaxPro)
            {
                // With one slot only the middle frame is used; the cost of any earlier choice is
                // taken out of totalCost and that choice is replaced.
                case 1:
                    {
                        //金钱不够 弹窗提示
                        if ((totalCost + costMoney[proIndex - 1]) > StateManager.Shared.Get<int>("GetMoney"))
                        {
                            (this.Context as BubbleGame).variableBank.needCoins = (totalCost + costMoney[proIndex - 1]);

                            this.Enabled = false;
                            this.Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -3), new NavigationParameter("LastScreen", this));
                            break;

                        }
                        else
                        {
                            ProLabel2.Background = proTexture;
                            //替换以前已经选择道具
                            foreach (int proType in chooseProType)
                            {
                                totalCost -= costMoney[proType - 1];
                            }
                            chooseProType.Clear();
                            chooseThisPro[0] = proIndex;
                            chooseProType.Add(proIndex);
                            totalCost += costMoney[proIndex - 1];
                            this.CostMoneyLabel.Text = totalCost.ToString();
                            this.CostMoneyLabel.Origin = new Vector2(this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).X / 2, this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).Y / 2);
                        }

                        break;
                    }

                // Fills the middle frame first, then the left. Example with 100 coins and empty
                // slots: a bomb costs 0 + 40 ≤ 100, so slot 0 gets type 1 and totalCost becomes
                // 40; a baida then finds slot 0 filled, goes to the left frame, and totalCost
                // becomes 50.
                case 2:
                    {
                        //金钱不够 弹窗提示
                        if (chooseProType.Count == 0 || chooseThisPro[0] == 0)
                        {
                            if ((totalCost + costMoney[proIndex - 1]) > StateManager.Shared.Get<int>("GetMoney"))
                            {
                                (this.Context as BubbleGame).variableBank.needCoins = (totalCost + costMoney[proIndex - 1]);

                                this.Enabled = false;
                                this.Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -3), new NavigationParameter("LastScreen", this));
                                break;
                            }
                            else
                            {
                                ProLabel2.Background = proTexture;

                                chooseThisPro[0] = proIndex;
                                chooseProType.Add(proIndex);
                                totalCost += costMoney[proIndex - 1];
                                this.CostMoneyLabel.Text = totalCost.ToString();
                                this.CostMoneyLabel.Origin = new Vector2(this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).X / 2, this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).Y / 2);
                            }
                        }
                        else if (chooseProType.Count == 1 || chooseThisPro[1] == 0)
                        {
                            //金钱不够 弹窗提示
                            if ((totalCost + costMoney[proIndex - 1]) > StateManager.Shared.Get<int>("GetMoney"))
                            {
                                (this.Context as BubbleGame).variableBank.needCoins = (totalCost + costMoney[proIndex - 1]);

                                this.Enabled = false;
                                this.Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -3), new NavigationParameter("LastScreen", this));
                                break;
                            }
                            else
                            {
                                ProLabel1.Background = proTexture;
                                chooseThisPro[1] = proIndex;
                                chooseProType.Add(proIndex);
                                totalCost += costMoney[proIndex - 1];
                                this.CostMoneyLabel.Text = totalCost.ToString();
                                this.CostMoneyLabel.Origin = new Vector2(this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).X / 2, this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).Y / 2);
                            }
                        }

                        break;
                    }
                // Same order extended to the right frame: middle, left, right. Each test also
                // accepts a cleared slot, so a frame emptied by tapping it is refilled first.
                // Example: after the middle was cleared and the left still holds a bomb, Count is
                // 1, but chooseThisPro[0] == 0 sends the next boost to the middle.
                case 3:
                    {
                        //金钱不够 弹窗提示
                        if (chooseProType.Count == 0 || chooseThisPro[0] == 0)
                        {
                            if ((totalCost + costMoney[proIndex - 1]) > StateManager.Shared.Get<int>("GetMoney"))
                            {
                                (this.Context as BubbleGame).variableBank.needCoins = (totalCost + costMoney[proIndex - 1]);

                                this.Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -3), new NavigationParameter("LastScreen", this));
                                break;
                            }
                            else
                            {
                                ProLabel2.Background = proTexture;

                                chooseThisPro[0] = proIndex;
                                chooseProType.Add(proIndex);
                                totalCost += costMoney[proIndex - 1];
                                this.CostMoneyLabel.Text = totalCost.ToString();
                                this.CostMoneyLabel.Origin = new Vector2(this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).X / 2, this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).Y / 2);
                                break;
                            }
                        }
                        else if (chooseProType.Count == 1 || chooseThisPro[1] == 0)
                        {
                            //金钱不够 弹窗提示
                            if ((totalCost + costMoney[proIndex - 1]) > StateManager.Shared.Get<int>("GetMoney"))
                            {

                                (this.Context as BubbleGame).variableBank.needCoins = (totalCost + costMoney[proIndex - 1]);

                                this.Enabled = false;
                                this.Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -3), new NavigationParameter("LastScreen", this));
                                break;

                            }
                            else
                            {
                                ProLabel1.Background = proTexture;
                                chooseThisPro[1] = proIndex;
                                chooseProType.Add(proIndex);
                                totalCost += costMoney[proIndex - 1];
                                this.CostMoneyLabel.Text = totalCost.ToString();
                                this.CostMoneyLabel.Origin = new Vector2(this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).X / 2, this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).Y / 2);
                                break;
                            }
                        }
                        else if (chooseProType.Count == 2 || chooseThisPro[2] == 0)
                        {
                            //金钱不够 弹窗提示
                            if ((totalCost + costMoney[proIndex - 1]) > StateManager.Shared.Get<int>("GetMoney"))
                            {

                                (this.Context as BubbleGame).variableBank.needCoins = (totalCost + costMoney[proIndex - 1]);

                                this.Enabled = false;
                                this.Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -3), new NavigationParameter("LastScreen", this));
                                break;
                            }
                            else
                            {
                                ProLabel3.Background = proTexture;
                                chooseThisPro[2] = proIndex;
                                chooseProType.Add(proIndex);
                                totalCost += costMoney[proIndex - 1];
                                this.CostMoneyLabel.Text = totalCost.ToString();
                                this.CostMoneyLabel.Origin = new Vector2(this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).X / 2, this.CostMoneyLabel.Font.MeasureString(this.CostMoneyLabel.Text).Y / 2);
                                break;
                            }
                        }
                        break;
                    }
            }


        }

        /// <summary>
        /// Runs each frame: it tracks refreshPage, performs the delayed exit, drives the stamina
        /// flight, and refreshes the stamina button, the coin and stamina numbers and the
        /// low-stamina blink from saved state.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // refreshPage is cleared while this screen is active and set while it is suspended;
            // each write happens only when the flag would change.
            if ((this.Context as BubbleGame).variableBank.refreshPage && this.ScreenState == ScreenState.Active)
            {
                (this.Context as BubbleGame).variableBank.refreshPage = false;
            }
            if (this.ScreenState == ScreenState.Suspended && !(this.Context as BubbleGame).variableBank.refreshPage)
            {
                (this.Context as BubbleGame).variableBank.refreshPage = true;
            }
            // Leaves only once the Play button is back at scale 1 and the flight icon is hidden,
            // then waits 0.1 s. elapsedTime.Milliseconds is only the millisecond component, which
            // is enough for frame times under a second.
            if (exitScreen && this.PlayButton.Scale == 1 && !this.PowflyLabel.Visible)
            {
                delayTime += elapsedTime.Milliseconds * 0.001f;
                if (delayTime >= 0.1f)
                {
                    exitScreen = false;
                    // The coins deducted are parsed from CostMoneyLabel's text, so that text must
                    // match totalCost whenever the screen exits.
                    StateManager.Shared.Set<int>("GetMoney", StateManager.Shared.Get<int>("GetMoney") - Convert.ToInt32(this.CostMoneyLabel.Text));
                    if (modeNo == 1)
                    {
                        (this.Context as BubbleGame).variableBank.puzzleTakePro = chooseProType;
                        // chooseProType is stored by reference, not copied, and the game screen is
                        // entered from here.
                        this.Navigate(new LevelGameScreen());
                    }
                    else
                    {
                        (this.Context as BubbleGame).variableBank.endlessTakePro = chooseProType;
                        this.Navigate(new EndlessGameScreen());
                    }
                }
            }

            // A filled Vector2s means Play was accepted in puzzle mode; the effect stops itself
            // through effectPlayOver.
            if (Vector2s.Count != 0)
            {
                PlayRedusePowerEffect(elapsedTime);
            }
            // Below 5 stamina AddButton[1] is enabled with its normal textures; at 5 or more it is
            // greyed and disabled. setBackground starts true, so the first frame only acts when
            // stamina is already 5 or more.
            if (this.AddButton[1] != null)
            {
                if (StateManager.Shared.Get<int>("PhysicalValues") < 5)
                {
                    if (!setBackground)
                    {
                        this.AddButton[1].Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add");
                        this.AddButton[1].BackgroundOn = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add_on");
                        this.AddButton[1].Enabled = true;
                        setBackground = true;
                    }
                }
                else if (setBackground)
                {
                    this.AddButton[1].Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add_grey");
                    this.AddButton[1].BackgroundOn = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add_grey");
                    this.AddButton[1].Enabled = false;
                    setBackground = false;
                }
            }

            // Both numbers are re-read from StateManager each frame, so changes made by popups
            // appear without an explicit refresh.
            if (this.PhysincValueLabel != null)
            {
                this.PhysincValueLabel.Text = StateManager.Shared.Get<int>("PhysicalValues").ToString();
                this.PhysincValueLabel.Origin = new Vector2(this.PhysincValueLabel.Width / 2, this.PhysincValueLabel.Height / 2);
                this.PhysincValueLabel.Position = new Vector2(359, 135 + iosPositionYAdjust);
            }
            if (this.TotalMoneyLabel != null)
            {
                this.TotalMoneyLabel.Text = StateManager.Shared.Get<int>("GetMoney").ToString();
                this.TotalMoneyLabel.Origin = new Vector2(this.TotalMoneyLabel.Font.MeasureString(this.TotalMoneyLabel.Text).X / 2, this.TotalMoneyLabel.Font.MeasureString(this.TotalMoneyLabel.Text).Y / 2);
                this.TotalMoneyLabel.Position = new Vector2(131, 134 + iosPositionYAdjust);
            }
            // At zero stamina the glow toggles every 0.4 s; at any other value it stays hidden.
            if (this.UpPowLowLabel != null)
            {
                if (StateManager.Shared.Get<int>("PhysicalValues") == 0)
                {
                    showtime += elapsedTime.Milliseconds * 0.001f;
                    if (showtime >= 0.4f)
                    {
                        showtime = 0;
                        if (this.UpPowLowLabel.Visible)
                        {
                            this.UpPowLowLabel.Visible = false;
                        }
                        else
                        {
                            this.UpPowLowLabel.Visible = true;
                        }
                    }
                }
                else
                {
                    this.UpPowLowLabel.Visible = false;
                }

            }

            base.Update(elapsedTime, totalTime);
        }

        /// <summary>
        /// Moves the stamina icon along a cubic Bezier curve through the four points: position = Σ
        /// B(i, 3, t)·P[i] plus the y offset. The weights sum to 1, so adding the offset once
        /// shifts the whole curve. t grows by riseTime·AddSpeed each frame, and riseTime is the
        /// total elapsed time, so the icon speeds up. Example at about 16 ms per frame: after k
        /// frames t ≈ 0.0004·k·(k+1), which reaches 1 after about 50 frames, roughly 0.8 s.
        /// </summary>
        private void PlayRedusePowerEffect(TimeSpan elapsedTime)
        {
            if (!effectPlayOver)
            {
                riseTime += elapsedTime.Milliseconds * 0.001f;

                PowflyLabel.Position = Vector2.Zero + new Vector2(0, iosPositionYAdjust);
                for (int i = 0; i < Vector2s.Count; i++)
                {
                    // The position uses t from before this frame's increment.
                    PowflyLabel.Position += Bezier_Aim(i, Vector2s.Count - 1, (float)t) * Vector2s[i];
                }
                t = (float)(t + riseTime * AddSpeed);

                // At the end the icon is hidden and exitScreen is set; Update's exit check needs
                // the hidden icon, so leaving starts only from here in puzzle mode.
                if (t >= 1)
                {
                    this.PowflyLabel.Visible = false;
                    effectPlayOver = true;
                    this.exitScreen = true;
                    this.PlayButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_play2" + Config.isChinese);
                }
                // One stamina point is deducted early in the flight, once t reaches 0.1; setPow
                // keeps later frames from deducting again.
                if (t >= 0.1f && !setPow)
                {
                    setPow = true;
                    StateManager.Shared.Set<int>("PhysicalValues", StateManager.Shared.Get<int>("PhysicalValues") - 1);

                }
            }
        }

        /// <summary>
        /// Releases every asset loaded through this screen's content manager before the base
        /// cleanup.
        /// </summary>
        public override void UnloadContent()
        {
            contentManager.Unload();
            base.UnloadContent();
        }
        /// <summary>
        /// Bernstein basis weight of control point n on a degree-m curve at t: C(n,
        /// m)·tⁿ·(1−t)^(m−n). Example with m = 3 and t = 0.5: the weights for n = 0 to 3 are 0.125,
        /// 0.375, 0.375 and 0.125.
        /// </summary>
        static float Bezier_Aim(int n, int m, float t)
        {
            return (float)(C(n, m) * Math.Pow(t, n) * Math.Pow(1 - t, m - n));
        }
        /// <summary>
        /// Binomial coefficient "m choose n", built as m·(m−1)…(m−n+1) divided by n!; the division
        /// is exact because a product of n consecutive integers is divisible by n!. Example C(2,
        /// 3): n1 = 3·2 = 6 and n2 = 1·2 = 2, giving 3. With n = 0 both products stay 1. Large m
        /// overflows int, but the flight curve only uses m = 3.
        /// </summary>
        static int C(int n, int m)
        {
            int n1 = 1; int n2 = 1;
            for (int i = 0; i < n; i++)
            {
                n1 = n1 * (m - i);
                n2 = n2 * (i + 1);
            }
            return n1 / n2;
        }
    }
}
