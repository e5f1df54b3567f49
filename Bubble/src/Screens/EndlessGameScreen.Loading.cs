/*
 * Builds the endless-mode play screen in one pass. It creates eight layers, loads every texture
 * through a screen-owned ContentManager, and places backgrounds, labels, buttons and effect
 * objects onto those layers. It then reads level data from XML and writes the endless tuning
 * values into StateManager.Shared. One of those values sizes the bubble grid, which
 * HandEndlessBubble fills, and the items in variableBank.endlessTakePro decide which power-up
 * sprites and counters appear. It ends with base.LoadContent and then intInitScreen, so both run
 * after every object here exists.
 */
#region 引用

using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Bubble.Sprites;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.Sprite;
using MelraRel.Android.GameFramework.XNA.Graphics;
using BubbleData;
using Bubble;
using Microsoft.Xna.Framework.Audio;

#endregion

namespace Bubble.Screens
{
    /// <summary>
    /// 模拟游戏界面
    /// </summary>
    public partial class EndlessGameScreen : GameScreenObj
    {
        /// <summary>
        /// 内容管理器加载相关内容
        /// </summary>
        protected override void LoadContent()
        {
            #region 层的级别

            // The ZIndex ranks run from 0 (FirstBackLayer) to 7 (TipsLayer) with no two layers
            // sharing a value; the AddLayer calls below follow a different order than these ranks.
            BackgroundLayer = new Layer { ZIndex = 1, Visible = true };
            BubbleLayer = new Layer { ZIndex = 3, Visible = true };
            MessageLayer = new Layer { ZIndex = 4, Visible = true };
            BatteryLayer = new Layer { ZIndex = 2, Visible = true };
            ButtonLayer = new Layer { ZIndex = 6, Visible = true };
            MaskLayer = new Layer { ZIndex = 5, Visible = true };
            TipsLayer = new Layer { ZIndex = 7, Visible = true };

            FirstBackLayer = new Layer { ZIndex = 0, Visible = true };

            base.AddLayer(ButtonLayer);
            base.AddLayer(BatteryLayer);

            base.AddLayer(BackgroundLayer);

            base.AddLayer(BubbleLayer);
            base.AddLayer(MessageLayer);
            base.AddLayer(MaskLayer);
            base.AddLayer(TipsLayer);
            base.AddLayer(FirstBackLayer);
            #endregion

            #region 内容管理器初始化

            // Every Load call below goes through this ContentManager rooted at "Content"; the
            // shared fonts instead come from base.Get with the "Shared" key.
            contentManager = new ContentManager((Context as AEGame).Services, "Content");

            // Context is cast with "as" to both AEGame and BubbleGame; if it is neither type the
            // cast yields null and the member access throws NullReferenceException.
            gd = (Context as BubbleGame).Graphics.GraphicsDevice;
            spriteBatch = new AESpriteBatch(gd);

            #endregion

            #region 背景初始化
            // The array is allocated with 40 null slots; nothing in this method fills them.
            scoreSprite = new ScoreSprite[40];
            // Three stacked background images: bg_1_1 on the rank-0 layer, bg_5_1 on
            // BackgroundLayer, and bg_5_2 on MaskLayer with ZIndex 3 inside that layer.
            background_Down = new Background();
            background_Down.Image = contentManager.Load<Texture2D>("Textures/Background/bg_1_1");
            background_Down.Opacity = 1;
            FirstBackLayer.AddChild(background_Down);

            background = new Background();
            background.Image = contentManager.Load<Texture2D>("Textures/Background/bg_5_1");
            background.ZIndex = 1;
            BackgroundLayer.AddChild(background);

            backgroundUp = new Background();
            backgroundUp.Image = contentManager.Load<Texture2D>("Textures/Background/bg_5_2");
            backgroundUp.ZIndex = 3;
            MaskLayer.AddChild(backgroundUp);
            ScoreLabel = new Label();
            // The value of Config.isChinese is appended to the asset name, so the loaded texture
            // depends on it; the "go" texture below uses the same pattern.
            ScoreLabel.Background = contentManager.Load<Texture2D>("Textures/PlayScreen/Button/score_endless" + Config.isChinese);
            ScoreLabel.Position =new Vector2(0,0);
            ButtonLayer.AddChild(ScoreLabel);
            #endregion
            #region 画面和触摸事件
            // Each call of LoadContent adds another subscription to these four events, so running
            // it twice on one screen would fire each handler twice.
            BackKeyPressed += new EventHandler<CancelEventArgs>(GamePlayScreen_BackKeyPressed);
            Moved += new EventHandler<TouchEventArgs>(GamePlayScreen_Moved);
            Released += new EventHandler<TouchEventArgs>(GamePlayScreen_Released);
            Pressed += new EventHandler<TouchEventArgs>(GameScreen_Pressed);

            #endregion
            #region 射线初始化

            // The loop runs for iLoop = 1, 2, 3, loading ElectricPoint1 to ElectricPoint3. They
            // are appended to textureEle, the list every electric[] effect below shares.
            for (int iLoop = 1; iLoop < 4; iLoop++)
                textureEle.Add(contentManager.Load<Texture2D>("Textures/ElectricPoint" + iLoop));

            // lineEle draws from textureLine with EffectType Null, and is kept apart from the
            // electric[] effects that use textureEle.
            textureLine.Add(contentManager.Load<Texture2D>("Textures/xuxian"));
            lineEle = new ElectricEffect(gd, spriteBatch, textureLine);
            lineEle.EffectType = ElectricEffectType.Null;
            #endregion
            #region 电压机器初始化
            #region 开始显示
            roundySprite = new RoundySprite(contentManager);
            // Y positions here are written as 742 minus an offset: 742-175 = 567 for this sprite
            // and for handSprite.
            roundySprite.Position = new Vector2(0, 742-175);
            MessageLayer.AddChild(roundySprite);

            ReadyGo = new Label();
            ReadyGo.Background = contentManager.Load<Texture2D>("Textures/go" + Config.isChinese);
            // The origin sits at the texture centre so scaling happens about the middle; with
            // Scale 0 the label starts at zero size until other code raises it. X 240 is half of
            // the 480 width used for GameOverLabel below.
            ReadyGo.Origin = new Vector2(ReadyGo.Background.Width / 2, ReadyGo.Background.Height / 2);
            ReadyGo.Position = new Vector2(240f, 300f);
            ReadyGo.Scale = 0f;
            TipsLayer.AddChild(ReadyGo);

            handSprite = new HandSprite(contentManager);
            handSprite.Position = new Vector2(0, 742-175);
            TipsLayer.AddChild(handSprite);
            // batter_2 and batter_1 share position (191, 665) but sit on different layers,
            // TipsLayer (rank 7) and BatteryLayer (rank 2).
            batter_2 = new Label();
            batter_2.Background = contentManager.Load<Texture2D>("Textures/bow_2");
            batter_2.Position = new Vector2(191f, 665F);
            TipsLayer.AddChild(batter_2);


            batter_1 = new Label();
            batter_1.Background = contentManager.Load<Texture2D>("Textures/bow_1");
            batter_1.Position = new Vector2(191f, 665F);
            BatteryLayer.AddChild(batter_1);

            batterSprite = new BatterySprite(contentManager);
            // batterSprite gets ZIndex 1 within BatteryLayer, where batter_1 keeps its default.
            batterSprite.Position = new Vector2(245f, 665F);
            batterSprite.ZIndex = 1;
            BatteryLayer.AddChild(batterSprite);
            #endregion
            #region lioneffect
            // The length of electric is fixed where the field is declared. Each effect gets
            // Density 10 and the Line type, and all of them share one spriteBatch and the
            // textureEle list.
            for (int iLoop = 0; iLoop < electric.Length; iLoop++)
            {
                electric[iLoop] = new ElectricEffect(gd, spriteBatch, textureEle);
                electric[iLoop].Density = 10;
                electric[iLoop].EffectType = ElectricEffectType.Line;
            }
            #endregion
            #region 电极
            // Both labels start hidden at ZIndex 2 in BackgroundLayer: one at y = 742-692 = 50,
            // the other at y = 742-154 = 588.
            linelabel = new Label[2];
            linelabel[0] = new Label();
            linelabel[0].ZIndex = 2;
            linelabel[0].Visible = false;
            linelabel[0].Background = contentManager.Load<Texture2D>("Textures/shengzi1");
            linelabel[1] = new Label();
            linelabel[1].Background = contentManager.Load<Texture2D>("Textures/jiguang");
            linelabel[1].ZIndex = 2;
            linelabel[0].Position = new Vector2(0f, 742-692);
            linelabel[1].Position = new Vector2(0f, 742-154);
            linelabel[1].Visible = false;

            BackgroundLayer.AddChild(linelabel[0]);
            BackgroundLayer.AddChild(linelabel[1]);
            #endregion
            #endregion
            #region 加载关卡数据
            #region 默认关卡数据
            // The finally block disposes the stream even when Deserialize throws. That exception
            // then leaves LoadContent, and nothing after this point gets built.
            System.IO.Stream titleStream = TitleContainer.OpenStream("Content/SenceIslandLevelData.xml");
            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(LevelList));

                #region 反序列化将XML数据转化成对象

                levelList = (LevelList)serializer.Deserialize(titleStream);

                #endregion
            }
            finally
            {
                if (titleStream != null) titleStream.Dispose();
            }
            #region 连击
            // The combo counter is reset to 0 every time the screen loads.
            StateManager.Shared.Set<int>("Combo", 0);
            #endregion
            #region 选项
            // These tuning values are stored under string keys for other code to read back;
            // EndLessMaxRow is read again right below to size the grid.
            StateManager.Shared.Set<int>("Difficult", 1);
            StateManager.Shared.Set<int>("ProbabilityNoBubble", 35);
            StateManager.Shared.Set<int>("EndLessMaxRow", 30);
            StateManager.Shared.Set<int>("ProbabilitySameBubble", 40);
            StateManager.Shared.Set<int>("BubbleTypeColor", 5);
            StateManager.Shared.Set<int>("ProbabilityHandWood", 1);
            StateManager.Shared.Set<int>("ProbabilityElePro", 1);
            StateManager.Shared.Set<int>("ProbabilityBubblePro", 90);
            StateManager.Shared.Set<int>("OneLineHandWoodMaxNum", 2);
            StateManager.Shared.Set<int>("ProbabilityAirPro", 5);
            StateManager.Shared.Set<int>("ProbabilityCoinPro", 5);
            #endregion
            #region 无尽下降泡泡时间
            (Context as BubbleGame).variableBank.endlessMoveTime = 0;
            #endregion
            // 742-1152 = -410, so the bubble layer starts 410 units above the top of the screen.
            BubbleLayer.Position = new Vector2(0f, 742-1152);
            // rowMun equals the 30 stored just above. GRID_Y_SIZE takes that value, and the jagged
            // grid becomes 30 rows of GRID_X_SIZE cells, all null at first.
            int rowMun = StateManager.Shared.Get<int>("EndLessMaxRow");
            this.GRID_Y_SIZE = rowMun;
            ExsitBubble = new EndBubbleSprite[rowMun][];

            for (int i = 0; i < rowMun; i++)
            {
                ExsitBubble[i] = new EndBubbleSprite[GRID_X_SIZE];
            }
            // HandEndlessBubble is called only after every row is allocated, so all ExsitBubble
            // rows are non-null when it runs.
            HandEndlessBubble();

            bombo_Sprite = new UserSprite();
            bombo_Sprite.Texture = contentManager.Load<Texture2D>("Textures/bz");
            // The texture is a 3 by 3 sheet, so each frame is a third of it. A 300 by 300 texture
            // gives 100 by 100 frames, and Width/6 = 50 puts the origin at the frame centre.
            bombo_Sprite.FrameSize = new Point(bombo_Sprite.Texture.Width / 3,
                bombo_Sprite.Texture.Height / 3);
            bombo_Sprite.SheetSize = new Point(3, 3);
            bombo_Sprite.CurrentFrame = new Point(0, 0);
            bombo_Sprite.Origin = new Vector2(bombo_Sprite.Texture.Width / 6, bombo_Sprite.Texture.Height / 6);
            bombo_Sprite.Visible = false;
            bombo_Sprite.Scale = 2;
            // 625000 ticks of 100 ns each is 62.5 ms per frame, so one loop through the nine
            // frames lasts 562.5 ms; the sprite stays hidden until shown elsewhere.
            bombo_Sprite.TimeSpanPerFrame = TimeSpan.FromTicks(625000);
            bombo_Sprite.IsFrameLoop = true;
            TipsLayer.AddChild(bombo_Sprite);

            #endregion


            // The current kind is drawn first and the next kind second, both from GetBubbleKind.
            currentKind = GetBubbleKind();
            nextKind = GetBubbleKind();
            #endregion
            #region 遮罩层设置


            // The starting angle is PI/2 radians, which is 90 degrees.
            angle = Math.PI / 2;
            maskBg = new Background();
            maskBg.Image = contentManager.Load<Texture2D>("Textures/Background/bg_5_3");
            maskBg.Position = Vector2.Zero;
            MaskLayer.AddChild(maskBg);

            #endregion
            #region 按钮设置
            #region 暂停
            // The pause button sits at (421, 1) on ButtonLayer, with handlers for both press and
            // release.
            PauseButton = new Button();
            PauseButton.Background = contentManager.Load<Texture2D>("Textures/PlayScreen/Button/btn_pause");
            PauseButton.Position = new Vector2(421, 1);
            PauseButton.Pressed += new EventHandler<TouchEventArgs>(PauseButton_Pressed);
            PauseButton.Released += new EventHandler<TouchEventArgs>(PauseButton_Released);
            ButtonLayer.AddChild(PauseButton);

            #endregion

            #endregion
            #region 金币显示
            comboLabel = new Label();
            yourScoreLabel = new Label();
            highScoreLabel = new Label();
            moneyLabel = new Label();
            comboLabel.Visible = false;
            TipsLayer.AddChild(comboLabel);
            TipsLayer.AddChild(comboNumLabel);
            TipsLayer.AddChild(comboScoreLabel);
            // The origin is computed after Text is set, so it uses the size of "0". It sits at
            // bottom centre and is not recomputed here when the text changes.
            yourScoreLabel.Font = base.Get<SpriteFont>("Shared", "SmallMoneyFont");
            yourScoreLabel.Position = new Vector2(275, 53);
            yourScoreLabel.Text = "0";
            yourScoreLabel.Origin = new Vector2(yourScoreLabel.Width / 2, yourScoreLabel.Height);
            yourScoreLabel.Color = new Color(244, 244, 246);
            TipsLayer.AddChild(yourScoreLabel);
            moneyLabel.Font = base.Get<SpriteFont>("Shared", "SmallMoneyFont");
            moneyLabel.Color = new Color(255, 230, 0);
            // The money text comes from the "GetMoney" shared value, and the origin is computed
            // afterwards so the label is centred on that string.
            moneyLabel.Text = StateManager.Shared.Get<int>("GetMoney").ToString();
            moneyLabel.Origin = new Vector2(moneyLabel.Width / 2, moneyLabel.Height / 2);
            moneyLabel.Position = new Vector2(85f, 36f);
            TipsLayer.AddChild(moneyLabel);

            shootSprite = new UserSprite();
            #region 设定射击按钮
            // The shoot button is visible only when the stored ShootType equals ShootType.Next.
            // Its texture and handlers are still set up in every case.
            if (StateManager.Shared.Get<int>("ShootType") == (int)ShootType.Next)
            {
                shootSprite.Visible = true;
            }
            else
            {
                shootSprite.Visible = false;
            }
            #endregion
            shootSprite.Texture = contentManager.Load<Texture2D>("Textures/PlayScreen/Button/btn_shoot");
            // With a 1 by 1 sheet the single frame covers the whole texture.
            shootSprite.FrameSize = new Point(shootSprite.Texture.Width, shootSprite.Texture.Height);
            shootSprite.SheetSize = new Point(1, 1);
            shootSprite.CurrentFrame = new Point(0, 0);
            shootSprite.Pressed += new EventHandler<TouchEventArgs>(Button_Shoot_Pressed);
            shootSprite.Released += new EventHandler<TouchEventArgs>(Button_Shoot_Released);
            shootSprite.Position = new Vector2(308, 600);
            ButtonLayer.AddChild(shootSprite);
            #endregion
            #region 游戏结束显示
            GameOverLabel = new Label();
            GameOverLabel.Visible = false;
            GameOverLabel.ZIndex = 100;
            GameOverLabel.Text = "Game Over";
            GameOverLabel.Font = contentManager.Load<SpriteFont>("Fonts/gameover");
            // The label is centred within 480 by 600: a label 200 wide and 60 high lands at x =
            // 140, y = 270.
            GameOverLabel.Position = new Vector2((480 - GameOverLabel.Width) / 2, (600 - GameOverLabel.Height) / 2);
            GameOverLabel.Color = Color.White;
            MessageLayer.AddChild(GameOverLabel);
            #endregion
            #region 变换射击泡泡
            // Both change sprites share position (177, 658), half scale, and start hidden.
            changeBubbleLabel_1 = new ChangeSprite(contentManager, "change_1");
            changeBubbleLabel_1.Position = new Vector2(177, 658);
            changeBubbleLabel_1.Scale = 0.5f;
            changeBubbleLabel_1.Visible = false;
            TipsLayer.AddChild(changeBubbleLabel_1);

            changeBubbleLabel_2 = new ChangeSprite(contentManager, "change_2");
            changeBubbleLabel_2.Position = new Vector2(177, 658);
            changeBubbleLabel_2.Visible = false;
            changeBubbleLabel_2.Scale = 0.5f;
            TipsLayer.AddChild(changeBubbleLabel_2);
            #endregion
            #region 增加金币显示
            coinAddLabel = new Label();
            coinAddLabel.Visible = false;
            coinAddLabel.Scale = 1f;
            coinAddLabel.Opacity = 1.0f;
            coinAddLabel.Text = "+1";
            coinAddLabel.Font = base.Get<SpriteFont>("Shared", "SmallMoneyFont");
            coinAddLabel.Color = new Color(255, 230, 0);
            coinAddLabel.Position = moneyLabel.Position + new Vector2(20, 0);
            TipsLayer.AddChild(coinAddLabel);
            #endregion
            #region 吃特道具
            // The counters are reset before the loop, so "== 0" marks the first time an item
            // appears. For {bomb, bomb, motion} this builds one bomb sprite with bobmoNum 2, turns
            // on drawLineOfSight, and builds no baida sprite; values not named in the switch are
            // ignored.
            var takePros = (Context as BubbleGame).variableBank.endlessTakePro;
            StateManager.Shared.Set<bool>("ChooseLifePro", false);
            bobmoNum = 0;
            baidaNum = 0;
            foreach (int takePro in takePros)
            {
                switch (takePro)
                {
                    case (int)ItemType.bomb:
                        if (bobmoNum == 0)
                        {
                            bomboSprite = new BubbleSprite(contentManager, BubbleKind.ProBom, -3, -3);
                            bomboSprite.Released += new EventHandler<TouchEventArgs>(bomboSprite_Released);
                            TipsLayer.AddChild(bomboSprite);
                        }
                        bobmoNum++;
                        break;
                    case (int)ItemType.motion:
                        drawLineOfSight = true;
                        break;
                    case (int)ItemType.jianxuan:
                        if (baidaNum == 0)
                        {
                            baidaSprite = new BubbleSprite(contentManager, BubbleKind.ProSep, -4, -4);
                            baidaSprite.Released += new EventHandler<TouchEventArgs>(baidaSprite_Released);
                            TipsLayer.AddChild(baidaSprite);
                        }
                        baidaNum++;
                        break;
                }
            }
            // A count of at least 1 means bomboSprite was created in this call, so its Position
            // can be read safely; the number sits 15 units right and down from it, centred on its
            // own text.
            if (bobmoNum > 0)
            {
                BomboNumLabel = new Label();
                BomboNumLabel.Text = bobmoNum.ToString();
                BomboNumLabel.Font = base.Get<SpriteFont>("Shared", "SmallMoneyFont");
                BomboNumLabel.Position = bomboSprite.Position + new Vector2(15, 15);
                BomboNumLabel.Color = new Color(0, 139, 243);
                BomboNumLabel.TextStrokeColor = new Color(255, 255, 255);
                BomboNumLabel.TextStrokeWidth = 1;//字符串文本细边的宽度
                BomboNumLabel.Origin = new Vector2(BomboNumLabel.Width / 2, BomboNumLabel.Height / 2);
                TipsLayer.AddChild(BomboNumLabel);
            }
            // This mirrors the bomb counter, using baidaSprite, which also exists whenever
            // baidaNum is at least 1.
            if (baidaNum > 0)
            {
                BaidaNumLabel = new Label();
                BaidaNumLabel.Text = baidaNum.ToString();
                BaidaNumLabel.Font = base.Get<SpriteFont>("Shared", "SmallMoneyFont");
                BaidaNumLabel.Position = baidaSprite.Position + new Vector2(15, 15);
                BaidaNumLabel.Color = new Color(0, 139, 243);
                BaidaNumLabel.TextStrokeColor = new Color(255, 255, 255);
                BaidaNumLabel.TextStrokeWidth = 1;//字符串文本细边的宽度
                BaidaNumLabel.Origin = new Vector2(BaidaNumLabel.Width / 2, BaidaNumLabel.Height / 2);
                TipsLayer.AddChild(BaidaNumLabel);
            }
            #endregion
            #region 游戏状态设置
            // Game state and score are set only after every object is built, just before the base
            // and intInitScreen calls.
            StateManager.Shared.Set<GameState>("GameState", GameState.Start);

            StateManager.Shared.Set<int>("Score", 0);
            #endregion
            (Context as BubbleGame).variableBank.hasDeactivated = false;

            // base.LoadContent runs before intInitScreen, and both run after all layers, sprites
            // and shared values above exist.
            base.LoadContent();
            intInitScreen();
        }

    }
}
