/*
 * Builds the whole level screen when its content loads. It creates eight layers, loads the
 * textures and level list for the chosen scene, places the HUD, tutorial and prop controls, and
 * then either starts a new level or rebuilds a saved board. Scene choice, progress and one-time
 * flags are read from and written to StateManager.Shared under keys built from backgroundName, so
 * the scene switch has to run before any of those keys are formed. The variableBank.failedBack
 * flag on the BubbleGame context chooses between resetting run state for a fresh start and
 * restoring grid, props and layer position from bubbleVar; bubbleVar is then replaced, so saved
 * data is used once. base.LoadContent and intInitScreen run last, after every layer and child
 * exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.Sprite;
using MelraRel.Android.GameFramework.XNA.Graphics;

using BubbleData;
using Bubble.Sprites;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework.Media;
using static AndroidBubble.Bubble.Resource;

namespace Bubble.Screens
{
	public partial class LevelGameScreen : GameScreenObj
	{
		/// <summary>
		/// Everything is created here in one pass, and later steps read fields assigned by earlier
		/// ones (contentManager, gd, spriteBatch, ExsitBubble, backgroundName). Moving a block
		/// above the one that assigns what it reads makes it use the field before it is set.
		/// </summary>
		protected override void LoadContent()
		{
			// Each layer gets its own ZIndex, 0 to 7. StudyLayer starts hidden and is only made
			// visible by the tutorial branch further down.
			BackgroundLayer = new Layer{ ZIndex = 0};
			BubbleLayer  = new Layer{ ZIndex = 2, Name = "BubbleLayer"};
			MessageLayer = new Layer{ ZIndex = 3 };
			BatteryLayer = new Layer{ ZIndex = 1 };
			ButtonLayer = new Layer{ ZIndex = 5 };
			MaskLayer = new Layer{ ZIndex = 4 };
			TipsLayer = new Layer{ ZIndex = 6 };
            StudyLayer = new Layer{ ZIndex = 7, Visible = false};

			// The AddLayer calls follow a different order from the ZIndex values: ButtonLayer,
			// with 5, is added first and BackgroundLayer, with 0, third. Keep both in mind when
			// inserting a new layer.
			AddLayer(ButtonLayer);
			AddLayer(BatteryLayer);
			AddLayer(BackgroundLayer);
			AddLayer(BubbleLayer);
			AddLayer(MessageLayer);
			AddLayer(MaskLayer);
			AddLayer(TipsLayer);
            AddLayer(StudyLayer);

			// This screen has its own ContentManager, rooted at the Content folder and built on
			// the AEGame services, and it loads every texture below. If Context is not an AEGame,
			// the as-cast yields null and this line throws.
			contentManager = new ContentManager((Context as AEGame).Services, "Content");

            // Four effect textures are loaded in the order blue1, blue2, red, yellow. Any index
            // into imgList picks a texture by this order.
            imgList = new List<Texture2D>() { contentManager.Load<Texture2D>("Textures\\effect_bubble_blue1"), 
                                              contentManager.Load<Texture2D>("Textures\\effect_bubble_blue2"),
                                              contentManager.Load<Texture2D>("Textures\\effect_bubble_red"),
                                              contentManager.Load<Texture2D>("Textures\\effect_bubble_yellow") };

            // The graphics device comes from BubbleGame, so Context must also be a BubbleGame. gd
            // and spriteBatch are handed to every ElectricEffect made below, so they must exist
            // before those constructors run.
            gd = (Context as BubbleGame).Graphics.GraphicsDevice;
            spriteBatch = new AESpriteBatch(gd);
            // Only the array of 40 slots is allocated here. Every entry stays null until a score
            // sprite is stored in it.
            scoreSprite = new ScoreSprite[40];

            // The screen's back-key and touch events (pressed, moved, released) are routed to
            // handlers of this class.
            BackKeyPressed += new EventHandler<CancelEventArgs>(GamePlayScreen_BackKeyPressed);
            Moved += new EventHandler<TouchEventArgs>(GamePlayScreen_Moved);
            Released += new EventHandler<TouchEventArgs>(GamePlayScreen_Released);
            Pressed += new EventHandler<TouchEventArgs>(LevelGameScreen_Pressed);

            // The outer array holds GRID_Y_SIZE rows. The rows are allocated in the loop a few
            // lines down, before anything reads a cell.
            ExsitBubble = new BubbleSprite[GRID_Y_SIZE][];

			// i runs from 1 to 3, so the frames ElectricPoint1, ElectricPoint2 and ElectricPoint3
			// are appended to textureEle in that order. The per-row electric effects draw from
			// them later.
			for (int i = 1; i < 4; i++)
			{
				textureEle.Add(contentManager.Load<Texture2D>("Textures\\ElectricPoint" + i));
			}
			textureLine.Add(contentManager.Load<Texture2D>("Textures\\xuxian"));
			// lineEle draws from the single texture in textureLine and shares gd and spriteBatch
			// with the other effects. Its EffectType starts as Null.
			lineEle = new ElectricEffect(gd, spriteBatch, textureLine);
			lineEle.EffectType = ElectricEffectType.Null;

            //初始化
            for (int i = 0; i < GRID_Y_SIZE; i++)
            {
                // Each row is a GRID_X_SIZE array of nulls. A null cell means no bubble, which the
                // counting and layering loops further down rely on.
                ExsitBubble[i] = new BubbleSprite[GRID_X_SIZE];
            }

            //背景
            background = new Background();
            // background goes into BackgroundLayer with ZIndex 1, and backgroundUp goes into
            // MaskLayer. Both get their images in the scene switch below.
            background.ZIndex = 1;
			BackgroundLayer.AddChild(background);

            backgroundUp = new Background();
			MaskLayer.AddChild(backgroundUp);

            yourScoreLabel = new Label();   //分数
            comboLabel = new Label();
            highScoreLabel = new Label();
			moneyLabel = new Label();

            // There are two line labels. Index 0 gets a scene-specific texture and vertical offset
            // in the switch; index 1 is set up after the switch with a fixed texture.
            linelabel = new Label[2];
            linelabel[0] = new Label();
            int tipsIndex = 0;
            // The selected scene decides five things at once: both background images,
            // backgroundName (taken from Config.SenceName at indices 0 to 4), the texture and
            // offset of linelabel[0], the LevelList deserialized into levelList, and tipsIndex
            // from 1 to 5. The default case sets none of them, so tipsIndex stays 0 and
            // backgroundName keeps its earlier value.
            switch (StateManager.Shared.Get<Sence>("SelectSence"))
            {
                case Sence.Farm:
                    background.Image = contentManager.Load<Texture2D>("Textures\\Background\\bg_5_1");
                    backgroundUp.Image = contentManager.Load<Texture2D>("Textures\\Background\\bg_5_2");
                    backgroundName = Config.SenceName[0];
                    linelabel[0].Background = contentManager.Load<Texture2D>("Textures\\Background\\bg_5_4");
                    // The negative y moves this label up from its layer's origin. The offset
                    // depends on the scene: -28 for Farm and IsLand, -39 for YanShi and Sea, -29
                    // for Forest.
                    linelabel[0].Position = new Vector2(0, -28);
                    // The using block disposes the stream once the LevelList has been read. A
                    // missing file or malformed XML throws here, and the rest of loading never
                    // runs.
                    using (Stream s = TitleContainer.OpenStream("Content/SenceFarmLevelData.xml"))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(LevelList));
                        levelList = (LevelList)serializer.Deserialize(s);
                    }
					// tipsIndex is passed to TipsScreen later and also gates the unlock check;
					// Farm uses 1.
					tipsIndex = 1;
                    break;
                case Sence.IsLand:
                    background.Image = contentManager.Load<Texture2D>("Textures\\Background\\bg_1_1");
                    backgroundUp.Image = contentManager.Load<Texture2D>("Textures\\Background\\bg_1_2");
                    backgroundName = Config.SenceName[1];
                    linelabel[0].Background = contentManager.Load<Texture2D>("Textures\\shengzi1");
                    linelabel[0].Position = new Vector2(0, -28);
                    using (Stream s = TitleContainer.OpenStream("Content/SenceIslandLevelData.xml"))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(LevelList));
                        levelList = (LevelList)serializer.Deserialize(s);
                    }
                    tipsIndex = 2;
                    break;
                case Sence.YanShi:
                    background.Image = contentManager.Load<Texture2D>("Textures\\Background\\bg_4_1");
                    backgroundUp.Image = contentManager.Load<Texture2D>("Textures\\Background\\bg_4_2");
                    backgroundName = Config.SenceName[2];
                    linelabel[0].Background = contentManager.Load<Texture2D>("Textures\\Background\\bg_4_4");
                    linelabel[0].Position = new Vector2(0, -39);
                    using (Stream s = TitleContainer.OpenStream("Content/SenceYanShiLevelData.xml"))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(LevelList));
                        levelList = (LevelList)serializer.Deserialize(s);
                    }
                    tipsIndex = 3;
                    break;
                case Sence.Sea:
                    background.Image = contentManager.Load<Texture2D>("Textures\\Background\\bg_3_1");
                    backgroundUp.Image = contentManager.Load<Texture2D>("Textures\\Background\\bg_3_2");
                    backgroundName = Config.SenceName[3];
                    linelabel[0].Background = contentManager.Load<Texture2D>("Textures\\Background\\bg_3_4");
                    linelabel[0].Position = new Vector2(0, -39);
                    using (Stream s = TitleContainer.OpenStream("Content/SenceSeaLevelData.xml"))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(LevelList));
                        levelList = (LevelList)serializer.Deserialize(s);
                    }
                    tipsIndex = 4;
                    break;
                // Forest sets tipsIndex to 5, which the unlock check below excludes through its
                // tipsIndex <= 4 test, so this scene never shows that popup.
                case Sence.Forest:
                    background.Image = contentManager.Load<Texture2D>("Textures\\Background\\bg_2_1");
                    backgroundUp.Image = contentManager.Load<Texture2D>("Textures\\Background\\bg_2_2");
                    backgroundName = Config.SenceName[4];
                    linelabel[0].Background = contentManager.Load<Texture2D>("Textures\\Background\\bg_2_4");
                    linelabel[0].Position = new Vector2(0, -29);
                    using (Stream s = TitleContainer.OpenStream("Content/SenceForestLevelData.xml"))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(LevelList));
                        levelList = (LevelList)serializer.Deserialize(s);
                    }
                    tipsIndex = 5;
                    break;
                default:
                    {
                        break;
                    }
            }

            //加载解锁图片
			if (StateManager.Shared.Get<int>(backgroundName + "_TotalStarNum") >= 120 && !StateManager.Shared.Get<bool>(backgroundName + "_UnLoackTipsShow") && tipsIndex <= 4)
            {
                // Reached when the scene's _TotalStarNum is at least 120, its _UnLoackTipsShow
                // flag is still false, and tipsIndex is 4 or less. The flag is set before anything
                // else, so the bonus and the popup happen once per scene.
                StateManager.Shared.Set<bool>(backgroundName + "_UnLoackTipsShow", true);
                // MaxChooseProNum rises by one but never past 3: 2 becomes 3, while 3 stays 3.
                if (StateManager.Shared.Get<int>("MaxChooseProNum") < 3)
                {
                    StateManager.Shared.Set<int>("MaxChooseProNum", StateManager.Shared.Get<int>("MaxChooseProNum") + 1);
                }
                // TipsScreen receives tipsIndex as a navigation parameter and is popped up over
                // this screen while loading continues.
                Popup(new TipsScreen(), new NavigationParameter("tipsIndex", tipsIndex));
            }

            //外射龙初始化
            shootSprite = new UserSprite();
            // shootSprite is always created, wired and added to ButtonLayer, but it is visible
            // only when ShootType equals 2. Any other value, including 0, leaves it hidden.
            if (StateManager.Shared.Get<int>("ShootType") == 2)
            {
                shootSprite.Visible = true;
            }
            else
            {
                shootSprite.Visible = false;
            }

            // The asset name ends with Config.isChinese, so which texture loads depends on that
            // value. The frame size is the whole texture, which makes a one-frame sheet at (0, 0).
            shootSprite.Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Button\\btn_shoot" + Config.isChinese);
            shootSprite.FrameSize = new Point(shootSprite.Texture.Width, shootSprite.Texture.Height);
            shootSprite.SheetSize = new Point(1, 1);
            shootSprite.CurrentFrame = new Point(0, 0);
            shootSprite.Pressed += new EventHandler<TouchEventArgs>(Button_Shoot_Pressed);
            shootSprite.Released += new EventHandler<TouchEventArgs>(Button_Shoot_Released);
            shootSprite.Position = new Vector2(308f, 600f);
            ButtonLayer.AddChild(shootSprite);

            bombo_Sprite = new UserSprite();
            bombo_Sprite.Texture = contentManager.Load<Texture2D>("Textures\\bz");
            // The sheet is a 3 by 3 grid, so each frame is a third of the texture each way. With
            // integer division, a 300 by 300 texture gives 100 by 100 frames.
            bombo_Sprite.FrameSize = new Point(bombo_Sprite.Texture.Width / 3, bombo_Sprite.Texture.Height / 3);      //网格大小
            bombo_Sprite.SheetSize = new Point(3, 3);
            bombo_Sprite.CurrentFrame = new Point(0, 0);
            // Width/6 and Height/6 are half a frame, so the origin is each frame's centre: (50,
            // 50) for the 300 by 300 case. Scale 2 then doubles the frame around that point.
            bombo_Sprite.Origin = new Vector2(bombo_Sprite.Texture.Width / 6, bombo_Sprite.Texture.Height / 6);
            bombo_Sprite.Visible = false;
            bombo_Sprite.Scale = 2;
            // 625000 ticks of 100 nanoseconds each is 62.5 milliseconds per frame. The sprite
            // starts hidden and, with IsFrameLoop set, repeats its frames once shown.
            bombo_Sprite.TimeSpanPerFrame = TimeSpan.FromTicks(625000);
            bombo_Sprite.IsFrameLoop = true;
            TipsLayer.AddChild(bombo_Sprite);


            // linelabel[1] goes into BackgroundLayer with ZIndex 2, while linelabel[0] joins
            // BubbleLayer. It is placed at (0, 588) and hidden further down.
            linelabel[1] = new Label();
            linelabel[1].Background = contentManager.Load<Texture2D>("Textures\\jiguang");

			linelabel[1].ZIndex = 2;
			BubbleLayer.AddChild(linelabel[0]);
			BackgroundLayer.AddChild(linelabel[1]);

            //highScoreLabel
            int levelIndex = StateManager.Shared.Get<int>(backgroundName + "_Level");
            // levelIndex comes from the scene's _Level key, and the level record is fetched with
            // that number appended, so level 7 reads backgroundName + "_Level7". A null record is
            // handled by the high-score label below.
            SenceLevelData senceLevelData = StateManager.Shared.Get<SenceLevelData>(backgroundName + "_Level" + levelIndex.ToString());
            // comboNumLabel and comboScoreLabel are used here without being assigned in this
            // method, so they must already hold labels when it runs.
            comboLabel.Visible = false;
            comboNumLabel.Visible = false;

            TipsLayer.AddChild(comboLabel);
            TipsLayer.AddChild(comboNumLabel);
            TipsLayer.AddChild(comboScoreLabel);

            //发射界面
            changeBubbleLabel_1 = new ChangeSprite(contentManager, "change_1");
            // Both change sprites share the position (177, 658), half scale and a hidden start.
            // Only the frame name passed to ChangeSprite differs between them.
            changeBubbleLabel_1.Position = new Vector2(177f, 658f);
            changeBubbleLabel_1.Scale = 0.5f;
            changeBubbleLabel_1.Visible = false;
            TipsLayer.AddChild(changeBubbleLabel_1);
            changeBubbleLabel_2 = new ChangeSprite(contentManager, "change_2");
            changeBubbleLabel_2.Position = new Vector2(177f, 658f);
            changeBubbleLabel_2.Visible = false;
            changeBubbleLabel_2.Scale = 0.5f;
            TipsLayer.AddChild(changeBubbleLabel_2);

            // The battery sprite sits at (245, 665) in BatteryLayer. Further down, batter_1 joins
            // the same layer at (191, 665), while batter_2 at that same spot goes to TipsLayer.
            batterSprite = new BatterySprite(contentManager);
            batterSprite.Position = new Vector2(245f, 665f);
            batterSprite.ZIndex = 1;
            BatteryLayer.AddChild(batterSprite);

            roundySprite = new RoundySprite(contentManager);
            // roundySprite and handSprite share the position (0, 567) but live in different
            // layers, MessageLayer and TipsLayer.
            roundySprite.Position = new Vector2(0, 567);

            MessageLayer.AddChild(roundySprite);


            handSprite = new HandSprite(contentManager);
            handSprite.Position = new Vector2(0, 567);

            TipsLayer.AddChild(handSprite);


            batter_2 = new Label();//炸弹容器
            batter_2.Background = contentManager.Load<Texture2D>("Textures\\bow_2");
            batter_2.Position = new Vector2(191f, 665f);
            TipsLayer.AddChild(batter_2);

            batter_1 = new Label();//炸弹容器
            batter_1.Background = contentManager.Load<Texture2D>("Textures\\bow_1");
            batter_1.Position = new Vector2(191f, 665f);
            BatteryLayer.AddChild(batter_1);

            // Every slot of electric gets its own ElectricEffect drawing from the three
            // ElectricPoint frames, with Density equal to GRID_X_SIZE and Line type. The array's
            // length decides how many are made.
            for (int i = 0; i < electric.Length; i++)
            {
                electric[i] = new ElectricEffect(gd, spriteBatch, textureEle);
                electric[i].Density = GRID_X_SIZE * 1;
                electric[i].EffectType = ElectricEffectType.Line;
            }

            // linelabel[1] starts hidden at y 588.
            linelabel[1].Position = new Vector2(0, 588);
            linelabel[1].Visible = false;
            // angle starts at Math.PI / 2, which is 90 degrees expressed in radians.
            angle = Math.PI / 2;

            //暂停
            PauseButton = new Button();
            // The pause button sits at (421, 1) in ButtonLayer, with separate handlers for press
            // and release.
            PauseButton.Background = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Button\\btn_pause");
            PauseButton.Position = new Vector2(421, 1);
            PauseButton.Pressed += new EventHandler<TouchEventArgs>(PauseButton_Pressed);
            PauseButton.Released += new EventHandler<TouchEventArgs>(PauseButton_Released);

            ButtonLayer.AddChild(PauseButton);

            //分数统计
            ScoreLabel = new Label();
            // As with the shoot button, the asset name ends with Config.isChinese, so the texture
            // loaded depends on that value.
            ScoreLabel.Background = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Button\\score_puzzle" + Config.isChinese);
            ScoreLabel.Position = new Vector2(0f, 0f);
            ButtonLayer.AddChild(ScoreLabel);
            //星级统计
            starBack = new Label();
            // starBack (ZIndex 1), bar (ZIndex 2) and starFont (ZIndex 3) all share MaskLayer and
            // the same x near 0. Ordered by ZIndex, the bar falls between the back and front star
            // images.
            starBack.Background = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Star\\star_1");
            starBack.Position = new Vector2(0f, 49f);
            starBack.ZIndex = 1;
            MaskLayer.AddChild(starBack);

            starFont = new Label();
            starFont.Background = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Star\\star_1_1");
            starFont.Position = new Vector2(0, 49);
            starFont.ZIndex = 3;
            MaskLayer.AddChild(starFont);

            bar = new BarSprite();
            // The bar grows along BarDirection.Top from a Proportion of 0 and uses three textures
            // in the order star_2_1, star_2_2, star_2_3.
            bar.BarDirection = BarDirection.Top;

            List<Texture2D> list = new List<Texture2D>() { contentManager.Load<Texture2D>("Textures\\PlayScreen\\Star\\star_2_1"),
                                                           contentManager.Load<Texture2D>("Textures\\PlayScreen\\Star\\star_2_2"),
                                                           contentManager.Load<Texture2D>("Textures\\PlayScreen\\Star\\star_2_3")};
            bar.TextureBack = list;
            bar.Proportion = 0f;
            bar.Position = new Vector2(4, 190);
            bar.ZIndex = 2;
            MaskLayer.AddChild(bar);

			// texturelist holds a single texture.
			texturelist = new List<Texture2D>() { contentManager.Load<Texture2D>("Textures\\star") };
			yourScoreLabel.Font = Get<SpriteFont>("Shared", "SmallMoneyFont");
			yourScoreLabel.Position = new Vector2(319, 36);
			yourScoreLabel.Text = "0";
			// Origin is set after Font and Text, halving Width and Height, so the score is
			// anchored at its centre for the text "0".
			yourScoreLabel.Origin = new Vector2(yourScoreLabel.Width / 2, yourScoreLabel.Height / 2);
			yourScoreLabel.Color = new Color(244,244,246);
			TipsLayer.AddChild(yourScoreLabel);
            //分数
            highScoreLabel.Font = Get<SpriteFont>("Shared", "SmallMoneyFont");
            highScoreLabel.Position = new Vector2(220, 53);
            highScoreLabel.Color = new Color(244, 244, 246);
            // A null level record shows 0; otherwise the label shows its stored HighScore.
            highScoreLabel.Text = senceLevelData == null ? "0" : senceLevelData.HighScore.ToString();
            // This origin uses the full Height, not half, so the label hangs from its
            // bottom-centre instead of its centre like the other labels.
            highScoreLabel.Origin = new Vector2(highScoreLabel.Width / 2, highScoreLabel.Height);

            moneyLabel.Font = Get<SpriteFont>("Shared", "SmallMoneyFont");
			moneyLabel.Color = new Color(255,230,0);
            // moneyLabel shows the stored GetMoney value. Its position (180, 35), set after the
            // origin, is reused by coinAddLabel below.
            moneyLabel.Text = StateManager.Shared.Get<int>("GetMoney").ToString();
            moneyLabel.Origin = new Vector2(moneyLabel.Width / 2, moneyLabel.Height / 2);
			moneyLabel.Position = new Vector2(180,35);
            TipsLayer.AddChild(moneyLabel);

            LevelLabel = new Label();
            LevelLabel.Font = Get<SpriteFont>("Shared", "SmallMoneyFont");
            LevelLabel.Position = new Vector2(61, 35);
            // LevelLabel shows the same _Level value that levelIndex read above, as text.
            LevelLabel.Text = StateManager.Shared.Get<int>(backgroundName+"_Level").ToString();
            LevelLabel.Origin = new Vector2(LevelLabel.Width/2, LevelLabel.Height/2);
            LevelLabel.Color = new Color(244,244,246);
            TipsLayer.AddChild(LevelLabel);


            //金币获取+1
            coinAddLabel = new Label();
            // coinAddLabel starts hidden at full scale and opacity, 30 pixels right of moneyLabel,
            // which puts it at (210, 35). moneyLabel's position must be set before this line for
            // that offset to be right.
            coinAddLabel.Visible = false;
            coinAddLabel.Scale = 1f;
            coinAddLabel.Opacity = 1f;
			coinAddLabel.Text = "+1";
			coinAddLabel.Font = Get<SpriteFont>("Shared", "SmallMoneyFont");
			coinAddLabel.Color = new Color(255,230,0);
			coinAddLabel.Position = moneyLabel.Position + new Vector2(30, 0);
			TipsLayer.AddChild(coinAddLabel);

            //第一关出现游戏操作界面
            if (StateManager.Shared.Get<int>(backgroundName + "_Level") == 1 
                && backgroundName.Equals(Config.SenceName[0])
                && !StateManager.Shared.Get<bool>("HasShowHelpScreen")
                && !StateManager.Shared.Get<bool>("ShowHelpScreen"))
            {
                // Reached only on level 1 of the scene at Config.SenceName[0], when neither
                // HasShowHelpScreen nor ShowHelpScreen is set. GameState becomes Start instead of
                // Playing and the level-begin sound is skipped. Both flags end up true, so this
                // help screen appears at most once.
                StateManager.Shared.Set<bool>("ShowHelpScreen", true);
                StateManager.Shared.Set<GameState>("GameState", GameState.Start);
                Popup(new HelpScreen());
                StateManager.Shared.Set<bool>("HasShowHelpScreen", true);
            }
            else
            {
				// Every other load plays the level-begin sound and sets GameState straight to
				// Playing.
				AudioManager.Current.PlaySoundEffect("LevelBegin_Sound");
                StateManager.Shared.Set<GameState>("GameState", GameState.Playing);
            }

            // levelIndexF reads the same key as levelIndex. The tutorial branch runs for levels up
            // to 5 of the first scene, once per level, because TipsHelp followed by the level
            // number is set as soon as the branch is entered.
            int levelIndexF = StateManager.Shared.Get<int>(backgroundName + "_Level");
            if (backgroundName.Equals(Config.SenceName[0]) && levelIndexF <= 5 && !StateManager.Shared.Get<bool>("TipsHelp" + levelIndexF))
            {
                StateManager.Shared.Set<bool>("TipsHelp" + levelIndexF, true);
                // StudyLayer becomes visible with a backing image at (55, 270) and two white text
                // labels. Which texts and extra images follow depends on the level.
                StudyLayer.Visible = true;
                Label mask = new Label();
                mask.Background = contentManager.Load<Texture2D>("Textures\\tip_diban");
                mask.Position = new Vector2(55, 270);
                StudyLayer.AddChild(mask);
                tipsLabel_1 = new Label();
                tipsLabel_1.Font = Get<SpriteFont>("Shared", "SmallMoneyFont");
                tipsLabel_1.Color = Color.White;
                StudyLayer.AddChild(tipsLabel_1);
                tipsLabel_2 = new Label();
                tipsLabel_2.Font = Get<SpriteFont>("Shared", "SmallMoneyFont");
                tipsLabel_2.Color = Color.White;
                StudyLayer.AddChild(tipsLabel_2);
                // Level 1 sets showStudyLayer and adds a circle at (240, 440) with a finger at
                // (230, 430). Here levelIndexF - 1 is always 0, so the first case runs and picks
                // the _1 texts.
                if (levelIndexF == 1)
                {
                    showStudyLayer = true;
                    CircleLable = new Label();
                    CircleLable.Background = contentManager.Load<Texture2D>("Textures\\tip_circle");
                    CircleLable.Position = new Vector2(240, 440);
                    CircleLable.Scale = 0.6f;
                    // The origin is half the circle texture's size plus (10, 10), so a 100 by 100
                    // texture gives (60, 60). Scale 0.6 then shrinks the circle about that point.
                    CircleLable.Origin = new Vector2(CircleLable.Background.Width / 2, CircleLable.Background.Height / 2) + new Vector2(10, 10);
                    StudyLayer.AddChild(CircleLable);
                    HandLable = new Label();
                    HandLable.Background = contentManager.Load<Texture2D>("Textures\\tip_finger");

                    HandLable.Position = new Vector2(230, 430);
                    StudyLayer.AddChild(HandLable);
                    switch (levelIndexF - 1)   
                    {

                        case 0:
                            // Config.needChinese chooses between the zh_CN and en_US resource
                            // strings, separately for each of the two lines.
                            tipsLabel_1.Text = Config.needChinese ? Resource_zh_CN.TipsHelpUp_1 : Resource_en_US.TipsHelpUp_1;
                            tipsLabel_2.Text = Config.needChinese ? Resource_zh_CN.TipsHelpDown_1 : Resource_en_US.TipsHelpDown_1;
                            break;
                        case 1:
                            tipsLabel_1.Text = Config.needChinese ? Resource_zh_CN.TipsHelpUp_2 : Resource_en_US.TipsHelpUp_2;
                            tipsLabel_2.Text = Config.needChinese ? Resource_zh_CN.TipsHelpDown_2 : Resource_en_US.TipsHelpDown_2;
                            break;
                        case 2:
                            tipsLabel_1.Text = Config.needChinese ? Resource_zh_CN.TipsHelpUp_3 : Resource_en_US.TipsHelpUp_3;
                            tipsLabel_2.Text = Config.needChinese ? Resource_zh_CN.TipsHelpDown_3 : Resource_en_US.TipsHelpDown_3;
                            break;
                        case 3:
                            tipsLabel_1.Text = Config.needChinese ? Resource_zh_CN.TipsHelpUp_4 : Resource_en_US.TipsHelpUp_4;
                            tipsLabel_2.Text = Config.needChinese ? Resource_zh_CN.TipsHelpDown_4 : Resource_en_US.TipsHelpDown_4;
                            break;
                        case 4:
                            tipsLabel_1.Text = Config.needChinese ? Resource_zh_CN.TipsHelpUp_5 : Resource_en_US.TipsHelpUp_5;
                            tipsLabel_2.Text = Config.needChinese ? Resource_zh_CN.TipsHelpDown_5 : Resource_en_US.TipsHelpDown_5;
                            break;
                        default:
                            tipsLabel_1.Text = Config.needChinese ? Resource_zh_CN.TipsHelpUp_6 : Resource_en_US.TipsHelpUp_6;
                            tipsLabel_2.Text = Config.needChinese ? Resource_zh_CN.TipsHelpDown_6 : Resource_en_US.TipsHelpDown_6;
                            break;
                    }
                }
                else
                {
                    // Here the level number itself is the switch value. Level 2 gets the _3 texts,
                    // level 3 the _4 texts, level 4 the _5 texts, and level 5 falls to default
                    // with the _6 texts.
                    switch (levelIndexF)
                    {

                        case 0:
                            tipsLabel_1.Text = Config.needChinese ? Resource_zh_CN.TipsHelpUp_1 : Resource_en_US.TipsHelpUp_1;
                            tipsLabel_2.Text = Config.needChinese ? Resource_zh_CN.TipsHelpDown_1 : Resource_en_US.TipsHelpDown_1;
                            break;
                        case 1:
                            tipsLabel_1.Text = Config.needChinese ? Resource_zh_CN.TipsHelpUp_2 : Resource_en_US.TipsHelpUp_2;
                            tipsLabel_2.Text = Config.needChinese ? Resource_zh_CN.TipsHelpDown_2 : Resource_en_US.TipsHelpDown_2;
                            break;
                        case 2:
                            tipsLabel_1.Text = Config.needChinese ? Resource_zh_CN.TipsHelpUp_3 : Resource_en_US.TipsHelpUp_3;
                            tipsLabel_2.Text = Config.needChinese ? Resource_zh_CN.TipsHelpDown_3 : Resource_en_US.TipsHelpDown_3;
                            break;
                        case 3:
                            tipsLabel_1.Text = Config.needChinese ? Resource_zh_CN.TipsHelpUp_4 : Resource_en_US.TipsHelpUp_4;
                            tipsLabel_2.Text = Config.needChinese ? Resource_zh_CN.TipsHelpDown_4 : Resource_en_US.TipsHelpDown_4;
                            break;
                        case 4:
                            tipsLabel_1.Text = Config.needChinese ? Resource_zh_CN.TipsHelpUp_5 : Resource_en_US.TipsHelpUp_5;
                            tipsLabel_2.Text = Config.needChinese ? Resource_zh_CN.TipsHelpDown_5 : Resource_en_US.TipsHelpDown_5;
                            break;
                        default:
                            tipsLabel_1.Text = Config.needChinese ? Resource_zh_CN.TipsHelpUp_6 : Resource_en_US.TipsHelpUp_6;
                            tipsLabel_2.Text = Config.needChinese ? Resource_zh_CN.TipsHelpDown_6 : Resource_en_US.TipsHelpDown_6;
                            break;
                    }
                }
                // Level 2 sets playRoationHand and adds the same circle and finger as level 1, at
                // the same positions, but the circle starts hidden.
                if (levelIndexF == 2)
                {
                    playRoationHand = true;
                    CircleLable = new Label();
                    CircleLable.Background = contentManager.Load<Texture2D>("Textures\\tip_circle");
                    CircleLable.Position = new Vector2(240, 440);
                    CircleLable.Scale = 0.6f;
                    CircleLable.Visible = false;
                    CircleLable.Origin = new Vector2(CircleLable.Background.Width / 2, CircleLable.Background.Height / 2) + new Vector2(10, 10);
                    StudyLayer.AddChild(CircleLable);
                    HandLable = new Label();
                    HandLable.Background = contentManager.Load<Texture2D>("Textures\\tip_finger");
                    HandLable.Position = new Vector2(230, 430);
                    StudyLayer.AddChild(HandLable);
                }

                // tipsTexture is always added to StudyLayer, but only levels 3, 4 and 5 give it a
                // bubble image. On levels 1 and 2 it has no background.
                tipsTexture = new Label();
                if (levelIndexF == 3)
                {
                    tipsTexture.Background = contentManager.Load<Texture2D>("Textures\\Bubble\\bubbles_jinbi");
                }
                else if (levelIndexF == 4)
                {
                    tipsTexture.Background = contentManager.Load<Texture2D>("Textures\\Bubble\\bubbles_wood");
                }
                else if (levelIndexF == 5)
                {
                    tipsTexture.Background = contentManager.Load<Texture2D>("Textures\\Bubble\\bubbles_0");
                }
                StudyLayer.AddChild(tipsTexture);
                // Label positions depend on the level and on Config.needChinese. Levels 3 to 5
                // also place tipsTexture just left of the first line, a few pixels above it.
                switch (levelIndexF)
                {
                    case 1:
                        if (Config.needChinese)
                        {
                            tipsLabel_1.Position = new Vector2(130, 300);
                        }
                        else
                        {
                            tipsLabel_1.Position = new Vector2(80, 280);
                            tipsLabel_2.Position = new Vector2(60, 315);
                        }
                        break;
                    case 2:
                        if (Config.needChinese)
                        {
                            tipsLabel_1.Position = new Vector2(100, 280);
                            tipsLabel_2.Position = new Vector2(60, 320);
                        }
                        else
                        {
                            tipsLabel_1.Position = new Vector2(80, 280);
                            tipsLabel_2.Position = new Vector2(60, 320);
                        }
                        break;
                    case 3:
                        if (Config.needChinese)
                        {
                            tipsLabel_1.Position = new Vector2(130, 280);
                            tipsLabel_2.Position = new Vector2(80, 320);
                            tipsTexture.Position = new Vector2(80, 275);
                        }
                        else
                        {
                            tipsLabel_1.Position = new Vector2(130, 280);
                            tipsLabel_2.Position = new Vector2(80, 315);
                            tipsTexture.Position = new Vector2(80, 275);
                        }
                        break;
                    case 4:
                        if (Config.needChinese)
                        {
                            tipsLabel_1.Position = new Vector2(120, 280);
                            tipsLabel_2.Position = new Vector2(60, 320);
                            tipsTexture.Position = new Vector2(70, 275);
                        }
                        else
                        {
                            tipsLabel_1.Position = new Vector2(120, 280);
                            tipsLabel_2.Position = new Vector2(60, 315);
                            tipsTexture.Position = new Vector2(70, 275);
                        }
                        break;
                    case 5:
                        if (Config.needChinese)
                        {
                            tipsLabel_1.Position = new Vector2(120, 300);
                            tipsLabel_2.Position = new Vector2(60, 320);
                            tipsTexture.Position = new Vector2(70, 295);
                        }
                        else
                        {
                            tipsLabel_1.Position = new Vector2(120, 280);
                            tipsLabel_2.Position = new Vector2(60, 315);
                            tipsTexture.Position = new Vector2(70, 275);
                        }
                        break;
                    default:
                        break;
                }
            }


            // On level 40, the scene's _flurry flag is set once. Nothing else in this method reads
            // it.
            if (levelIndexF == 40 && !StateManager.Shared.Get<bool>(backgroundName + "_flurry"))
            {
                StateManager.Shared.Set<bool>(backgroundName + "_flurry", true);
            }

            // When failedBack is false, the load is a fresh start: run counters and save-me state
            // are reset and the board is built new. When it is true, the board, props and layer
            // position saved in bubbleVar are restored instead.
            if (!(Context as BubbleGame).variableBank.failedBack)
            {
                // A fresh run begins with Score 0, Combo -1, and both LevelUp and LevelComplete
                // false. useSaveTime is reset to 1.
                StateManager.Shared.Set<int>("Score", 0);
                StateManager.Shared.Set<int>("Combo", -1);
                StateManager.Shared.Set<bool>("LevelUp", false);
                StateManager.Shared.Set<bool>("LevelComplete", false);
                (Context as BubbleGame).variableBank.usingSaveMe = false;
                (Context as BubbleGame).variableBank.willOver = false;
                (Context as BubbleGame).variableBank.popupSaveTip = false;
                (Context as BubbleGame).variableBank.hasUsedSaveMe = false;
                (Context as BubbleGame).variableBank.useSaveTime = 1;
                // This key is backgroundName followed directly by LastPlayLevel, with no
                // underscore, unlike the _Level key whose value it copies.
                StateManager.Shared.Set<int>(backgroundName + "LastPlayLevel", StateManager.Shared.Get<int>(backgroundName + "_Level"));
                StateManager.Shared.Set<bool>("TurnToGameOver", false);

                // Scenes 2 and 3 place the bubble grid at y 88; the other scenes place it at y 78.
                if (backgroundName.Equals(Config.SenceName[2]) || backgroundName.Equals(Config.SenceName[3]))
                {
                    BubbleLayer.Position = new Vector2(0, 88);
                }
                else
                {
                    BubbleLayer.Position = new Vector2(0, 78);
                }

                // puzzleTakePro lists the chosen props and may repeat them: 1 counts a bobmo prop,
                // 2 turns on the line of sight, 3 counts a baida prop, and any other value is
                // ignored. A sprite for 1 or 3 is made only on that value's first occurrence, so
                // [1, 1, 3] gives bobmoNum 2, baidaNum 1 and one sprite each.
                List<int> topNs = (Context as BubbleGame).variableBank.puzzleTakePro;
                StateManager.Shared.Set<bool>("ChooseLifePro", false);
                bobmoNum = 0;
                baidaNum = 0;
                foreach (int n in topNs)
                {
                    switch (n)
                    {
                        case 1:
                            {
                                if (bobmoNum == 0)
                                {
                                    bomboSprite = new BubbleSprite(contentManager, BubbleKind.ProBom, -3, -3);
                                    bomboSprite.Released += new EventHandler<TouchEventArgs>(bomboSprite_Released);
                                    TipsLayer.AddChild(bomboSprite);
                                }
                                bobmoNum++;
                                break;
                            }
                        case 2:
                            {
                                drawLineOfSight = true;
                                break;
                            }
                        case 3:
                            {
                                if (baidaNum == 0)
                                {
                                    baidaSprite = new BubbleSprite(contentManager, BubbleKind.ProSep, -4, -4);
                                    baidaSprite.Released += new EventHandler<TouchEventArgs>(baidaSprite_Released);
                                    TipsLayer.AddChild(baidaSprite);
                                }
                                baidaNum++;
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                // bomboSprite always exists when bobmoNum is above 0, because the loop creates it
                // on the first 1. The count label is centred 15 pixels right and down from the
                // sprite's position.
                if (bobmoNum > 0)
                {
                    BomboNumLabel = new Label();
                    BomboNumLabel.Text = bobmoNum.ToString();
                    BomboNumLabel.Font = Get<SpriteFont>("Shared", "SmallMoneyFont");
                    BomboNumLabel.Position = bomboSprite.Position + new Vector2(15, 15);
                    BomboNumLabel.Color = new Color(0, 139, 243);
                    BomboNumLabel.TextStrokeColor = new Color(255, 255, 255);
                    BomboNumLabel.TextStrokeWidth = 1f;
                    BomboNumLabel.Origin = new Vector2(BomboNumLabel.Width / 2, BomboNumLabel.Height / 2);
                    TipsLayer.AddChild(BomboNumLabel);
                }
                // The same rule holds for baidaSprite and baidaNum, whose label uses the same
                // offset and colours.
                if (baidaNum > 0)
                {
                    BaidaNumLabel = new Label();
                    BaidaNumLabel.Text = baidaNum.ToString();
                    BaidaNumLabel.Font = Get<SpriteFont>("Shared", "SmallMoneyFont");
                    BaidaNumLabel.Position = baidaSprite.Position + new Vector2(15, 15);
                    BaidaNumLabel.Color = new Color(0, 139, 243);
                    BaidaNumLabel.TextStrokeColor = new Color(255, 255, 255);
                    BaidaNumLabel.TextStrokeWidth = 1f;
                    BaidaNumLabel.Origin = new Vector2(BaidaNumLabel.Width / 2, BaidaNumLabel.Height / 2);
                    TipsLayer.AddChild(BaidaNumLabel);
                }

                // HandExsitBubble runs before the counting loop, so the count covers whatever it
                // has placed in ExsitBubble.
                HandExsitBubble();

                //所有气泡
                int bubbleNum = 0;
                // Counts every occupied cell except Money bubbles; null cells are skipped by the
                // first test.
                for (int i = 0; i < GRID_Y_SIZE; i++)
                {
                    for (int j = 0; j < GRID_X_SIZE; j++)
                    {
                        if (ExsitBubble[i][j] != null && ExsitBubble[i][j].kind != BubbleKind.Money)
                        {
                            bubbleNum++;
                        }
                    }
                }

                // Each counted bubble adds 100 * 4 = 400 to totalBubbleScore, so 30 bubbles give
                // 12000.
                totalBubbleScore = bubbleNum * 100 * 4;
                // GetBubbleKind is called only after the grid is in place, first for currentKind
                // and then for nextKind.
                currentKind = GetBubbleKind();
                nextKind = GetBubbleKind();
            }
            else
            {
                // When music is on, the background song is stopped, started again from the
                // beginning, and set to repeat.
                if (StateManager.Shared.Get<bool>("IsPlayMusics"))
                {
					MediaPlayer.Stop();

					MediaPlayer.Play((Context as BubbleGame).backgroundSong);
					MediaPlayer.IsRepeating = true;//模式--是否连续播放
                }

                //所有气泡
                for (int i = 0; i < GRID_Y_SIZE; i++)
                {
                    for (int j = 0; j < GRID_X_SIZE; j++)
                    {
                        // Every cell is cleared first, so only bubbles from the saved lists remain
                        // on the board.
                        ExsitBubble[i][j] = null;
                    }
                }
                // The saved lists are parallel: entry i of bubbleBankX, bubbleBankY and
                // bubbleBankKind describes one bubble. bubbleBankKind.Count sets how many entries
                // are read, so the other two lists need at least that many. bankX indexes the
                // outer array of ExsitBubble.
                for (int i = 0; i < (Context as BubbleGame).bubbleVar.bubbleBankKind.Count; i++)
                {
                    int bankX = (Context as BubbleGame).bubbleVar.bubbleBankX[i];
                    int bankY = (Context as BubbleGame).bubbleVar.bubbleBankY[i];
                    BubbleKind kind = (Context as BubbleGame).bubbleVar.bubbleBankKind[i];

                    ExsitBubble[bankX][bankY] = new BubbleSprite(contentManager, kind, bankX, bankY);
                }
                // In this branch the total comes from GetLevleBubbleCount, still at 400 per
                // bubble.
                totalBubbleScore = GetLevleBubbleCount() * 100 * 4;

                currentKind = GetBubbleKind();
                nextKind = GetBubbleKind();

                // Unlike the fresh branch, this branch adds every rebuilt bubble to BubbleLayer
                // itself, row by row.
                for (int i = 0; i < GRID_Y_SIZE; i++)
                {
                    for (int j = 0; j < GRID_X_SIZE; j++)
                    {
                        if (ExsitBubble[i][j] != null)
                        {
                            BubbleLayer.AddChild(ExsitBubble[i][j]);
                        }
                    }
                }

                // The saved counts come back, so each use on the return counts down from them.
                bobmoNum = (int)(Context as BubbleGame).bubbleVar.bomboCount;
                baidaNum = (int)(Context as BubbleGame).bubbleVar.baidaCount;
                // A prop sprite and its count label are rebuilt only when the saved count is above
                // zero. The label shows the saved count.
                if ((Context as BubbleGame).bubbleVar.bomboCount > 0)
                {
                    bomboSprite = new BubbleSprite(contentManager, BubbleKind.ProBom, -3, -3);
                    bomboSprite.Released += new EventHandler<TouchEventArgs>(bomboSprite_Released);
                    TipsLayer.AddChild(bomboSprite);
                    BomboNumLabel = new Label();
                    BomboNumLabel.Text = (Context as BubbleGame).bubbleVar.bomboCount.ToString();
                    BomboNumLabel.Font = Get<SpriteFont>("Shared", "SmallMoneyFont");
                    // The label is placed from bomboSprite, created just above.
                    BomboNumLabel.Position = bomboSprite.Position + new Vector2(15, 15);
                    BomboNumLabel.Color = new Color(0, 139, 243);
                    BomboNumLabel.TextStrokeColor = new Color(255, 255, 255);
                    BomboNumLabel.TextStrokeWidth = 1f;
                    BomboNumLabel.Origin = new Vector2(BomboNumLabel.Width / 2, BomboNumLabel.Height / 2);
                    TipsLayer.AddChild(BomboNumLabel);
                }
                if ((Context as BubbleGame).bubbleVar.baidaCount > 0)
                {
                    baidaSprite = new BubbleSprite(contentManager, BubbleKind.ProSep, -4, -4);
                    baidaSprite.Released += new EventHandler<TouchEventArgs>(baidaSprite_Released);
                    TipsLayer.AddChild(baidaSprite);
                    BaidaNumLabel = new Label();
                    BaidaNumLabel.Text = (Context as BubbleGame).bubbleVar.baidaCount.ToString();
                    BaidaNumLabel.Font = Get<SpriteFont>("Shared", "SmallMoneyFont");
                    BaidaNumLabel.Position = baidaSprite.Position + new Vector2(15, 15);
                    BaidaNumLabel.Color = new Color(0, 139, 243);
                    BaidaNumLabel.TextStrokeColor = new Color(255, 255, 255);
                    BaidaNumLabel.TextStrokeWidth = 1f;
                    BaidaNumLabel.Origin = new Vector2(BaidaNumLabel.Width / 2, BaidaNumLabel.Height / 2);
                    TipsLayer.AddChild(BaidaNumLabel);
                    StateManager.Shared.Set<GameState>("GameState", GameState.Playing);
                }

                // The line of sight comes back only if it was saved as on; otherwise
                // drawLineOfSight keeps its current value.
                if ((Context as BubbleGame).bubbleVar.lineOfSight)
                {
                    drawLineOfSight = true;
                }

                // BubbleLayer returns to its saved position instead of taking the y 78 or 88 used
                // at a fresh start. useSaveTime is also taken from the saved value.
                BubbleLayer.Position = (Context as BubbleGame).bubbleVar.bubbleLayerPos;
                (Context as BubbleGame).variableBank.useSaveTime = (int)(Context as BubbleGame).bubbleVar.useSaveMeTime;
            }
            (Context as BubbleGame).bubbleVar = new BubbleVariable();

            (Context as BubbleGame).variableBank.hasDeactivated = false;

            // By this point bubbleVar has been replaced with a new BubbleVariable, so any later
            // restore needs freshly saved data. base.LoadContent runs only once all layers and
            // children exist, and intInitScreen runs after it.
            base.LoadContent();
			intInitScreen();
		}
	}
}
