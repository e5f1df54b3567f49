/*
 * Builds a scrollable level-select grid for the scene stored under "SelectSence", then turns
 * touches into scrolling or a level choice. InitScreen reads this scene's progress from
 * StateManager using keys prefixed with the scene name. It lays out 80 buttons four per row, each
 * with a number, earned stars, a glow for perfect clears and a hidden highlight, and adds a fixed
 * header showing the star total and the power value. HandleInput passes drag deltas to
 * moveListView, which moves ButtonLayer and ButtonBackLayer together within bounds that allow some
 * overscroll, and records a fling speed or a spring-back distance that Update then plays out frame
 * by frame. A tap goes through CheckInputPos, which stores the chosen level and sets goNextPage so
 * that Update navigates to PropertyChooseScreen after a short delay. Update also pulses the
 * perfect-clear glow and keeps the power display and its add button in step with the stored value.
 */
using System;
using System.ComponentModel;
using MelraRel.Android.GameFramework.UI;
using Microsoft.Xna.Framework;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.Sprite;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework.XNA;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using MelraRel.Android.GameFramework.Input;

namespace Bubble.Screens
{
    public class ChooseLevelScreen : GameScreenObj
    {
        Layer BackgroundLayer;
        Layer ButtonLayer;
        Layer ButtonBackLayer;
        Layer MaskLayer;
        /// <summary>
        /// Indexed by level number minus one; InitScreen fills every slot, whether the level is
        /// unlocked or locked.
        /// </summary>
        Button[] btn_Back = new Button[80];
        Background background;
        Label[] level = new Label[80];
		/// <summary>
		/// A slot is filled only for a level with three stars and stays null otherwise, so Update
		/// checks for null before pulsing the glow.
		/// </summary>
		Label[] levelPerfect = new Label[80];
        Label totalStar = new Label();
        Label totalNum = new Label();
        Label starNumLabel;
        Label topLabel = new Label();
        Label PhysincValuesLabel;
        Label PowerLabel;
        Label UpPowerLabel;
        Button AddButton;

        string textureBackground;
        string backgroundName;
        /// <summary>
        /// Highest unlocked level for this scene, never below 1 after InitScreen. Levels up to this
        /// number get the tappable texture, and they are the only ones CheckInputPos hit-tests.
        /// </summary>
        int maxpassedlevel;
        MultipleAutomaticSprite buttonSprite;
        AEContentManager contentManager;
        /// <summary>
        /// One highlight frame per level, hidden until CheckInputPos shows the tapped one.
        /// </summary>
        private Label[] upLabel = new Label[80];
		/// <summary>
		/// Gestures are switched on only after Update has counted more than 100 ms on this screen;
		/// passedTimeInMili holds that count.
		/// </summary>
		bool isEnabledGestures;
		int passedTimeInMili;

		/// <summary>
		/// True while Update is playing out a fling (dragCompleteSpeedY) or a spring-back
		/// (dragCompleteY); a new touch press clears it.
		/// </summary>
		bool isDraged;
		float actionMovedY;
		/// <summary>
		/// Vertical scroll offset of the grid: 0 at the top and negative when scrolled down. It
		/// changes together with the Y position of ButtonLayer and ButtonBackLayer so that
		/// hit-testing and drawing agree.
		/// </summary>
		float listPostionY;
		Vector2 prePosition = Vector2.Zero;
		/// <summary>
		/// Fling speed in pixels per frame; Update decays it toward zero.
		/// </summary>
		float dragCompleteSpeedY;
		/// <summary>
		/// Remaining distance needed to pull the grid back inside its strict bounds after a drag
		/// ends beyond them.
		/// </summary>
		float dragCompleteY;
		float lastMovedY = 0;
		Vector2 itemMoveSpeed = Vector2.Zero;
		/// <summary>
		/// Grid height: 20 rows 150 px apart starting at y 87, so the last row starts at 2937. At
		/// rest the grid scrolls from 0 down to -2400, because -2400 + 3100 + 20 = 720. During a
		/// finger drag LIST_SCROLL_LIMIT allows 80 px more in each direction.
		/// </summary>
		int listHigh = 3100;
		int LIST_SCREEN_HEIGHT = 720;
		int LIST_SCROLL_LIMIT = 80;
		int LIST_SCROLL_DOWN_HEIGHT = 20;
		bool goNextPage = false;
		/// <summary>
		/// Seconds since the zero-power glow last toggled.
		/// </summary>
		float showtime = 0.0f;
		/// <summary>
		/// Seconds since a level was tapped.
		/// </summary>
		float delayTime = 0f;
        /// <summary>
        /// Records whether the add button was last given its enabled textures, so Update reloads
        /// textures only when the power value crosses 5.
        /// </summary>
        bool setBackground=true;
		public ChooseLevelScreen()
			: base()
		{
            Orientation = DisplayOrientation.Portrait;
		}

		protected override void InitScreen()
		{
            int ALevel = 1;

            // ButtonBackLayer has a higher ZIndex than ButtonLayer, so numbers and stars are drawn
            // over the buttons, and MaskLayer is above both. Only ButtonLayer and ButtonBackLayer
            // are ever moved, so the MaskLayer header stays fixed while the grid scrolls.
            BackgroundLayer = new Layer { ZIndex = 0 };
            ButtonLayer = new Layer { ZIndex = 1 };
            ButtonBackLayer = new Layer { ZIndex = 2 };

            MaskLayer = new Layer { ZIndex = 3 };

            backgroundName = string.Empty;
            background = new Background();
            MovedDetectionDisabled = true;

            // The screen's own content manager loads every texture used here, and UnloadContent
            // releases them together.
            contentManager = new AEContentManager((Context as BubbleGame).Services, "Content");
           //绘制背景
            switch (StateManager.Shared.Get<Sence>("SelectSence"))
            {
				// Each scene sets three linked values: the background texture, the prefix for the
				// button texture names, and backgroundName. backgroundName prefixes every
				// per-scene StateManager key read below; a scene with no case leaves it as set
				// above.
				case Sence.Farm:
                    {
                        background.Image = contentManager.Load<Texture2D>("Textures\\Choose_level\\nongchang");
                        textureBackground = "nongchang";
                        backgroundName = Config.SenceName[0];
                    }
				break;
				case Sence.IsLand:
                    {
                        background.Image = contentManager.Load<Texture2D>("Textures\\Choose_level\\xiaodao");
                        textureBackground = "xiaodao";
                        backgroundName = Config.SenceName[1];
                    }
                    break;
				case Sence.YanShi:
                    {
                        background.Image = contentManager.Load<Texture2D>("Textures\\Choose_level\\yanshi");
                        textureBackground = "yanshi";
                        backgroundName = Config.SenceName[2];
                    }
                    break;
				case Sence.Sea:
                    {
                        background.Image = contentManager.Load<Texture2D>("Textures\\Choose_level\\haidi");
                        textureBackground = "haidi";
                        backgroundName = Config.SenceName[3];
                    }
                        break;
                case Sence.Forest:
                    {
                        background.Image = contentManager.Load<Texture2D>("Textures\\Choose_level\\senlin");
                        textureBackground = "senlin";
                        backgroundName = Config.SenceName[4];
                    }
                    break;
            }
           
            //绘制背景
            BackgroundLayer.AddChild(background);

            MaskLayer.AddChild(topLabel);
         
            //绘制按钮
            if (StateManager.Shared.Get<int>(backgroundName + "PassMaxLevel") == 0)
            {
                // A stored 0 means there is no progress yet; storing 1 keeps the first level
                // unlocked.
                StateManager.Shared.Set<int>(backgroundName + "PassMaxLevel", 1);
            }
            maxpassedlevel = (int)StateManager.Shared.Get<int>(backgroundName + "PassMaxLevel");
            buttonSprite = new MultipleAutomaticSprite();
            buttonSprite.Texture = contentManager.Load<Texture2D>(string.Format("Textures\\Choose_level\\{0}_{1}",textureBackground, ALevel));
            buttonSprite.SheetSize = new Point(1, 1);
            buttonSprite.FrameSize = new Point(buttonSprite.Texture.Width, buttonSprite.Texture.Height);
            buttonSprite.CurrentFrame = new Point(0, 0);
            
            //绘制可启用的按钮
            if (maxpassedlevel < 80)
            {
				for (int i = 0; i < maxpassedlevel; i++)
				{
					btn_Back[i] = new Button();
					btn_Back[i].Name = "Button_" + (i + 1);
					btn_Back[i].Background = contentManager.Load<Texture2D>(string.Format("Textures\\Choose_level\\{0}_{1}", 
					                                                                      textureBackground, 1));
					btn_Back[i].Origin = new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2);
				
					// Progress for level i+1 is stored under the scene name plus "_Level" and the
					// level number; missing data counts as zero stars.
					SenceLevelData levelData = StateManager.Shared.Get<SenceLevelData>(backgroundName + "_Level" + (i + 1));
					int starNum = 0;
					if (levelData != null) { 
						//获取拥有的星星数
						starNum = levelData.MaxStarNum;
					} 

					// Four buttons per row. The first button in a row sits at x 21, y 87 +
					// row*150, and each next one is 115 px to the right of the previous one. Half
					// the size is added because Origin is the centre. Example: i = 5 is row 1,
					// column 1, so its top-left corner is (136, 237).
					if (i % 4 == 0)
					{
						btn_Back[i].Position = new Vector2(21, 87 + (i / 4) * 150) + new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2) ;
					}
					else
					{
						btn_Back[i].Position = btn_Back[i-1].Position + new Vector2(115, 0);
					}
					btn_Back[i].Pressed += new EventHandler<TouchEventArgs>(ChooseLevelScreen_Pressed);
					ButtonLayer.AddChild(btn_Back[i]);
				
					//添加数字
					level[i] = new Label();
					level[i].Font = Get<SpriteFont>("Shared", "LevelFont");
					level[i].Text = (i +1).ToString();
					level[i].Color = Color.White;
					level[i].Origin = new Vector2(level[i].Width / 2, level[i].Height / 2);
					// Position minus half the size is the button's top-left corner, so the number
					// is centred at that corner plus (50, 40).
					level[i].Position = btn_Back[i].Position -
						new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2) +
							new Vector2(50, 40);
					ButtonBackLayer.AddChild(level[i]);

					//完美通关
					if (starNum == 3) {
						levelPerfect[i] = new Label();
						levelPerfect[i].Background = contentManager.Load<Texture2D>("Textures\\Choose_level\\light");
						levelPerfect[i].Origin = new Vector2(levelPerfect[i].Width / 2, levelPerfect[i].Height / 2);
						levelPerfect[i].Position = btn_Back[i].Position;
						levelPerfect[i].Opacity = 1f;
						ButtonBackLayer.AddChild(levelPerfect[i]);
					}

					//添加星星
					if (starNum > 0) {
						// Stars run left to right below the number. The first is at the button's
						// top-left plus (5, 62), shifted by half its own size because its origin
						// is centred; each following star is 30 px to the right.
						Label[] starLabel = new Label[starNum];
						for (int j = 0; j < starNum; j++) {
							starLabel[j] = new Label();
							starLabel[j].Background = contentManager.Load<Texture2D>("Textures\\Choose_level\\star");
							starLabel[j].Origin = new Vector2(starLabel[j].Width / 2, starLabel[j].Height / 2);
							
							if (j == 0) {
								starLabel[j].Position = (btn_Back[i].Position -
								    new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2) +
								    new Vector2(5, 62)) + new Vector2(starLabel[j].Width / 2, starLabel[j].Height / 2);
							} else {
								starLabel[j].Position = starLabel[j-1].Position + new Vector2(30, 0);
							}
							ButtonBackLayer.AddChild(starLabel[j]);
						}
					}

					//添加选中的框
					upLabel[i] = new Label();
					upLabel[i].Name = "UpLabel_" + (i+1);
					// Placed by its top-left corner with no centred Origin, so it lines up with
					// the button's top-left corner.
					upLabel[i].ZIndex = 3;
					upLabel[i].Background = contentManager.Load<Texture2D>(string.Format("Textures\\Choose_level\\{0}_{1}_on", 
					                                                                      textureBackground, 1));
					upLabel[i].Position = btn_Back[i].Position - 
						new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2);
					upLabel[i].Visible = false;
					ButtonLayer.AddChild(upLabel[i]);
				}
				//绘制不可启用的按钮
				for (int i = maxpassedlevel; i < 80; i++)
				{
					btn_Back[i] = new Button();
					// Texture suffix 2 marks a locked level; locked levels get no stars and no
					// glow.
					btn_Back[i].Background = contentManager.Load<Texture2D>(string.Format("Textures\\Choose_level\\{0}_{1}", textureBackground, 2));
					btn_Back[i].Origin = new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2);
					btn_Back[i].Name = "Button_" + (i + 1) + "_Locked";
					if (i % 4 == 0)
					{
						btn_Back[i].Position = new Vector2(21, 87 + (i / 4) * 150) + new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2) ;
					}
					else
					{
						// When maxpassedlevel is not a multiple of 4, the previous button for the
						// first locked slot was placed by the unlocked loop, which must therefore
						// run first.
						btn_Back[i].Position = btn_Back[i-1].Position + new Vector2(115, 0);
					}
					btn_Back[i].Pressed += new EventHandler<TouchEventArgs>(ChooseLevelScreen_Pressed);
					ButtonLayer.AddChild(btn_Back[i]);
					
					//添加数字
					level[i] = new Label();
					level[i].Font = Get<SpriteFont>("Shared", "LevelFont");
					level[i].Text = (i +1).ToString();
					level[i].Color = Color.White;
					level[i].Origin = new Vector2(level[i].Width / 2, level[i].Height / 2);
					level[i].Position = btn_Back[i].Position -
						new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2) +
							new Vector2(50, 40);
					ButtonBackLayer.AddChild(level[i]);

					//添加选中的框
					upLabel[i] = new Label();
					upLabel[i].Name = "UpLabel_" + (i+1);
					upLabel[i].ZIndex = 3;
					upLabel[i].Background = contentManager.Load<Texture2D>(string.Format("Textures\\Choose_level\\{0}_{1}_on", 
					                                                                      textureBackground, 1));
					upLabel[i].Position = btn_Back[i].Position - 
						new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2);
					upLabel[i].Visible = false;
					
					ButtonLayer.AddChild(upLabel[i]);
				}
				
            }
            else
            {
                // Every level is unlocked here, so all 80 use texture suffix 1.
                for (int i = 0; i < 80; i++)
                {
                    btn_Back[i] = new Button();
                    btn_Back[i].Name = "Button_" + (i + 1);
                    btn_Back[i].Background = contentManager.Load<Texture2D>(string.Format("Textures\\Choose_level\\{0}_{1}", textureBackground, 1));
                    btn_Back[i].Origin = new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2);
                    
                    //获取拥有的星星数
                    SenceLevelData levelData = StateManager.Shared.Get<SenceLevelData>(backgroundName + "_Level"+(i+1));
                    int starNum = 0;
                    if (levelData != null) { 
						starNum = levelData.MaxStarNum;
                    }

                    if (i % 4 == 0)
                    {
						btn_Back[i].Position = new Vector2(21, 87 + (i / 4) * 150) + new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2) ;
                    }
                    else
                    {
                        btn_Back[i].Position = btn_Back[i-1].Position + new Vector2(115, 0);
                    }
					btn_Back[i].Pressed += new EventHandler<TouchEventArgs>(ChooseLevelScreen_Pressed);
                    ButtonLayer.AddChild(btn_Back[i]);
				
					//添加数字
                    level[i] = new Label();
                    level[i].Font = Get<SpriteFont>("Shared", "LevelFont");
					level[i].Text = (i +1).ToString();
                    level[i].Color = Color.White;
                    level[i].Origin = new Vector2(level[i].Width / 2, level[i].Height / 2);
					level[i].Position = btn_Back[i].Position -
						new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2) +
							new Vector2(50, 40);
					ButtonBackLayer.AddChild(level[i]);
					
					//添加星星
					if (starNum > 0) {
						Label[] starLabel = new Label[starNum];
						for (int j = 0; j < starNum; j++) {
							starLabel[j] = new Label();
							starLabel[j].Background = contentManager.Load<Texture2D>("Textures\\Choose_level\\star");
							starLabel[j].Origin = new Vector2(starLabel[j].Width / 2, starLabel[j].Height / 2);
							
							if (j == 0) {
								starLabel[j].Position = (btn_Back[i].Position -
								    new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2) +
								    new Vector2(5, 62)) + new Vector2(starLabel[j].Width / 2, starLabel[j].Height / 2);
							} else {
								starLabel[j].Position = starLabel[j-1].Position + new Vector2(30, 0);
							}
							ButtonBackLayer.AddChild(starLabel[j]);
						}
					}

					//添加选中的框
					upLabel[i] = new Label();
					upLabel[i].Name = "UpLabel_" + (i+1);
					upLabel[i].ZIndex = 3;
					upLabel[i].Background = contentManager.Load<Texture2D>(string.Format("Textures\\Choose_level\\{0}_{1}_on", 
					                                                                      textureBackground, 1));
					upLabel[i].Position = btn_Back[i].Position - 
						new Vector2(btn_Back[i].Width / 2, btn_Back[i].Height / 2);
					upLabel[i].Visible = false;
					ButtonLayer.AddChild(upLabel[i]);
                }
            }
			// The grid starts at the top; the restore step below may then scroll it down.
			ButtonLayer.Position = Vector2.Zero;
            int lastLength = 0;

			//总获胜星星数
			totalStar.Background = contentManager.Load<Texture2D>("Textures\\Choose_bg\\xingshuliang");
			totalStar.Position = new Vector2(336, 24);
			totalStar.ZIndex = 2;
			MaskLayer.AddChild(totalStar);

			int starNums = StateManager.Shared.Get<int>(backgroundName + "_TotalStarNum");
			starNumLabel = new Label();
			starNumLabel.Font = Get<SpriteFont>("Shared", "ScoreFont");
			starNumLabel.Color = new Color(125, 208, 250);
			// The 240 matches 80 levels at three stars each.
			starNumLabel.Text = starNums + "/240";
			starNumLabel.Origin = new Vector2(starNumLabel.Width / 2, starNumLabel.Height / 2);
			starNumLabel.Position = totalStar.Position + new Vector2(70, 16);
			starNumLabel.ZIndex = 3;
			MaskLayer.AddChild(starNumLabel);

            // Scrolls so the last played level's row is in view. diffRow is the level number
            // divided by 4; above 2 it is reduced by 1, or by 4 from 20 on, and the grid moves up
            // 150 px per row. Example: level 30 gives 7, then 6, a shift of 900 px that brings the
            // row starting at 1137 to 237. Level 80 gives 20, then 16, which is -2400, exactly the
            // lowest rest position.
            int lastPlayLevel=StateManager.Shared.Get<int>(backgroundName + "LastPlayLevel");
            int diffRow = lastPlayLevel/4;
            if(diffRow!=0&&diffRow>2)
            {
                if(diffRow >= 20)
                {
                    diffRow = diffRow-4;
                    ButtonLayer.Position-=new Vector2(0, diffRow*150);
                    ButtonBackLayer.Position-=new Vector2(0, diffRow*150);
                    listPostionY = -diffRow * 150;
                }
                else
                {
                    diffRow=diffRow-1;
                    ButtonLayer.Position -=new Vector2(0, diffRow * 150);
                    ButtonBackLayer.Position -=new Vector2(0, diffRow * 150);
                    listPostionY = -diffRow * 150;
                }
            }

            //体力值面板----------------------------
            PowerLabel = new Label(); 
            PowerLabel.Background = contentManager.Load<Texture2D>("Textures\\Choose_level\\power");
            // lastLength stays 0, so the power panel sits at fixed coordinates.
            PowerLabel.Position = new Vector2(23 + lastLength, 5);
            MaskLayer.AddChild(PowerLabel);

            UpPowerLabel = new Label();
            UpPowerLabel.Background = contentManager.Load<Texture2D>("Textures\\power_glow");
            // The glow starts visible only at zero power; Update then makes it blink.
            UpPowerLabel.Visible = StateManager.Shared.Get<int>("PhysicalValues") == 0;
            UpPowerLabel.Position = new Vector2(23 + lastLength, 5);
            MaskLayer.AddChild(UpPowerLabel);

            PhysincValuesLabel = new Label();
            PhysincValuesLabel.Font = Get<SpriteFont>("Shared", "LargeMoneyFont");
			PhysincValuesLabel.Color = new Color(255, 230, 0);
            PhysincValuesLabel.Position = new Vector2(100 + lastLength, 40);
            PhysincValuesLabel.Text = StateManager.Shared.Get<int>("PhysicalValues").ToString();
            PhysincValuesLabel.Origin = new Vector2(PhysincValuesLabel.Width / 2, PhysincValuesLabel.Height / 2);
			PhysincValuesLabel.TextStrokeColor = Color.Black;
			PhysincValuesLabel.TextStrokeWidth = 1;
            MaskLayer.AddChild(PhysincValuesLabel);

            AddButton = new Button();
            AddButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add");
            AddButton.BackgroundOn = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add_on");
            AddButton.Position = PhysincValuesLabel.Position + new Vector2(30, -30);
            AddButton.Released += new EventHandler<TouchEventArgs>(AddButton_Released);
            MaskLayer.AddChild(AddButton);//增加体力值
            // The add button is enabled only below 5 power. Update repeats this check every frame
            // so the button follows later changes to the value.
            if (StateManager.Shared.Get<int>("PhysicalValues") < 5)
            {
                AddButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add");
                AddButton.BackgroundOn = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add_on");
                AddButton.Enabled=true;
            }
            else
            {
                AddButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add_grey");
                AddButton.BackgroundOn = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add_grey");   
                AddButton.Enabled=false;
            }

            AddLayer(BackgroundLayer);
            AddLayer(ButtonBackLayer);
            AddLayer(ButtonLayer);
            AddChild(MaskLayer);
			base.InitScreen();

		}

        /// <summary>
        /// Opens TipsScreen as a popup with tipsIndex 0 and keeps this screen underneath.
        /// </summary>
        void AddButton_Released(object sender, TouchEventArgs e)
        {
            Popup(new TipsScreen(), new NavigationParameter("tipsIndex", 0));
        }
        
        /// <summary>
        /// Level selection runs through the Tap gesture in CheckInputPos, so this handler does
        /// nothing.
        /// </summary>
        void ChooseLevelScreen_Pressed(object sender, TouchEventArgs e)
        {
        }

        protected override void LoadContent()
        {
            // When music is on, restarts the game's background song on a loop, unless the screen
            // was opened with isChooseLevelNoPlayMusic.
            if (StateManager.Shared.Get<bool>("IsPlayMusics")&&!HasParameter("isChooseLevelNoPlayMusic"))
            {
                MediaPlayer.Stop();
                MediaPlayer.Play(((BubbleGame)Context).backgroundSong);
                MediaPlayer.IsRepeating = true;
            }
             
            // The back key returns to SceneChooseScreen.
            BackKeyPressed+=new EventHandler<CancelEventArgs>(ChooseLevelScreen_BackKeyPressed);
            Released += new EventHandler<TouchEventArgs>(ChooseLevel_Released);
            base.LoadContent();
			intInitScreen();
		}

		public override bool HandleInput(InputState input)
		{
			int count = input.Gestures.Count;
			// Raw touch states are read first to capture the most recent per-frame movement, which
			// the Released case can turn into a fling.
			foreach (TouchLocation touch in input.TouchState) {
				switch (touch.State) {
				case TouchLocationState.Pressed:
					// A new press stops any fling or spring-back in progress.
					prePosition = touch.Position;
					actionMovedY = 0;
					lastMovedY = 0;
					dragCompleteSpeedY=0;
					isDraged=false;
					break;
				case TouchLocationState.Moved:
					lastMovedY = touch.Position.Y - prePosition.Y;
					prePosition = touch.Position;
					break;
				case TouchLocationState.Released:
					// A fling starts only on a release after a move of more than 10 px, and only
					// while the grid is inside its drag bounds. Its speed is half the last
					// movement, so a final move of -30 px gives -15.
					if (!isDraged&&Math.Abs(lastMovedY) > 10) {
						if(listPostionY>0 || (listPostionY+listHigh + LIST_SCROLL_DOWN_HEIGHT + LIST_SCROLL_LIMIT) < LIST_SCREEN_HEIGHT){
							dragCompleteSpeedY = 0;
						} else {
							isDraged = true;
							dragCompleteSpeedY = lastMovedY / 2;
						}
					}
					break;
				}
			}
			foreach (GestureSample gestureSample in input.Gestures) {
				GestureType gestureType = gestureSample.GestureType;
				switch (gestureType) {
				case GestureType.VerticalDrag:
				case GestureType.FreeDrag:
					// Drag deltas move the grid with the 80 px overscroll allowed (isUpdate
					// false). While the grid is in bounds the delta becomes the fling speed.
					// isDraged stays false, so Update animates nothing until the finger lifts.
					actionMovedY += gestureSample.Delta.Y;
					if (gestureSample.Delta.Y == 0) {
						continue;
					}
					moveListView (gestureSample.Delta.Y, false);
					if(listPostionY>0 || (listPostionY+listHigh + LIST_SCROLL_DOWN_HEIGHT + LIST_SCROLL_LIMIT) < LIST_SCREEN_HEIGHT){
						dragCompleteSpeedY = 0;
					} else {
						dragCompleteSpeedY = gestureSample.Delta.Y;
					}
					isDraged=false;
					continue;
				case GestureType.Tap:
					// The tap position is mapped through the inverse of TransformMatrix into the
					// coordinates the buttons use before hit-testing.
					CheckInputPos (Vector2.Transform (gestureSample.Position,
					                                Matrix.Invert (TransformMatrix)));
					continue;
				case GestureType.Flick:
				case GestureType.DragComplete:
					// When a drag ends beyond a bound, dragCompleteY gets the distance back to the
					// strict bound. Above the top it is -listPostionY, so 50 gives -50; below the
					// bottom it brings listPostionY + listHigh + 20 back to 720. A non-zero value
					// starts the spring-back in Update.
					if (listPostionY > 0) {
						dragCompleteY = -listPostionY;
					} else if ((listPostionY+listHigh + LIST_SCROLL_DOWN_HEIGHT + LIST_SCROLL_LIMIT) < LIST_SCREEN_HEIGHT) {
						dragCompleteY = LIST_SCREEN_HEIGHT - (listPostionY+listHigh + LIST_SCROLL_DOWN_HEIGHT);
					}
					if((dragCompleteY>0)||(dragCompleteY<0)){
						isDraged=true;
					}
					continue;
				}
			}
			return base.HandleInput(input);
		}

		void CheckInputPos (Vector2 position)
		{
			// Each rectangle is the button's top-left corner plus ButtonLayer.Position, so the
			// current scroll offset is taken into account.
			for (int i = 0; i < maxpassedlevel; i++) {
				Rectangle rect = ExtensionMethods.ToRectangle (btn_Back [i].Position - 
				                                               new Vector2(btn_Back [i].Width / 2, btn_Back [i].Height / 2) + ButtonLayer.Position,
				                                               btn_Back [i].Width, btn_Back [i].Height);
				
				if (rect.Contains (ExtensionMethods.ToRectangle (position, 1, 1))) {
					AudioManager.Current.PlaySoundEffect ("Button_Click");
					// The name built here is "Button_" plus the level number, so the split gives
					// two parts. Part 1, the level number, is stored as the scene's selected
					// level, selects which highlight to show, and is saved under "LastPlayLevel".
					string[] splitNames = ("Button_" + (i+1)).Split (new char[] { '_' });
					if (splitNames.Length >= 2) {
						if (splitNames.Length >= 3) {
							if (splitNames [2].Equals ("Locked")) {
								return;
							}
							StateManager.Shared.Set<int> (backgroundName + "_Level", Convert.ToInt32 (splitNames [1]));
						} else {
							StateManager.Shared.Set<int> (backgroundName + "_Level", Convert.ToInt32 (splitNames [1]));
						}
					} else {
						StateManager.Shared.Set<int> (backgroundName + "_Level", 0);
					}
					if (splitNames.Length >= 2) {
						upLabel [Convert.ToInt32 (splitNames [1]) - 1].Visible = true;
					}
					StateManager.Shared.Set<int> ("LastPlayLevel", Convert.ToInt32 (splitNames [1]));
					// Update performs the navigation after a 0.1 s delay, so the highlight is
					// drawn before the screen changes.
					goNextPage = true;
					break;
				}
			}
		}

		void moveListView (float movedY, bool isUpdate)
		{
			// isUpdate true (the fling and spring-back from Update) clamps to the strict range 0
			// to -2400; false (a finger drag) allows 80 px more in each direction. movedY is
			// trimmed to stop exactly at the bound, then added to listPostionY and to both layers.
			// Example: a drag down of 50 at 60 is trimmed to 20 and stops at 80; a fling of -30 at
			// -2390 is trimmed to -10 and stops at -2400.
			if (listHigh > LIST_SCREEN_HEIGHT) {
				if (movedY != 0) {
					bool isMove = false;
					if (movedY > 0) {
						if (isUpdate) {
							if (listPostionY < 0) {
								isMove = true;
								if ((listPostionY+movedY) > 0) {
									movedY = -listPostionY;
								}
							}
						} else {
							if (listPostionY - LIST_SCROLL_LIMIT < 0) {
								isMove = true;
								if ((listPostionY + movedY - LIST_SCROLL_LIMIT) > 0) {
									movedY = -listPostionY + LIST_SCROLL_LIMIT;
								}
							}
						}
					} else {
						if (isUpdate) {
							if ((listPostionY+listHigh + LIST_SCROLL_DOWN_HEIGHT) > LIST_SCREEN_HEIGHT) {
								isMove = true;
								if ((listPostionY + listHigh + movedY + LIST_SCROLL_DOWN_HEIGHT) < LIST_SCREEN_HEIGHT) {
									movedY = LIST_SCREEN_HEIGHT-(listPostionY + listHigh + LIST_SCROLL_DOWN_HEIGHT);
								}
							}
						} else if ((listPostionY+listHigh + LIST_SCROLL_DOWN_HEIGHT + LIST_SCROLL_LIMIT) > LIST_SCREEN_HEIGHT) {
							isMove = true;
							if ((listPostionY + listHigh + LIST_SCROLL_DOWN_HEIGHT + LIST_SCROLL_LIMIT) < LIST_SCREEN_HEIGHT) {
								movedY = LIST_SCREEN_HEIGHT -(listPostionY + listHigh + LIST_SCROLL_DOWN_HEIGHT) -LIST_SCROLL_LIMIT;
							}
						}
					}
					if (isMove) {
						listPostionY += movedY;
						resetListShow (0, movedY);
					}
				}
			}
		}

		void resetListShow (int nextIndex, float movedY)
		{
			// Both scrolling layers shift by the same amount so each button stays aligned with its
			// number and stars.
			ButtonBackLayer.Position += new Vector2(0, movedY);
			ButtonLayer.Position += new Vector2(0, movedY);
		}

        //点击back事件
        void ChooseLevelScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            // Leaves for SceneChooseScreen with empty navigation parameters.
            Navigate(new SceneChooseScreen(), new NavigationParameter());

        }
        
        void ChooseLevel_Released(object sender, TouchEventArgs e)
        {
        }
        
        public override void UnloadContent()
        {
            // Releases every texture loaded through this screen's own contentManager. Fonts
            // fetched with Get from "Shared" do not go through it.
            contentManager.Unload();
            base.UnloadContent();
        }
        
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (!isEnabledGestures)
            {
                // elapsedTime.Milliseconds is only the millisecond component of the frame time.
                // The sum must pass 100 before gestures are switched on, and this happens once.
                passedTimeInMili+=elapsedTime.Milliseconds;
                if (passedTimeInMili > 100)
                {
					
					isEnabledGestures = true;
					EnabledGestures = GestureType.FreeDrag | GestureType.Tap | GestureType.VerticalDrag | GestureType.DragComplete | GestureType.Flick;
                }

            }

            // Sets refreshPage on the game's variableBank once, when this screen starts
            // transitioning off.
            if (ScreenState == ScreenState.TransitionOff && !((BubbleGame)Context).variableBank.refreshPage)
            {
                ((BubbleGame)Context).variableBank.refreshPage = true;
            }

			//彩虹灯
			for (int i = 0; i < levelPerfect.Length; i++) {
				if(levelPerfect[i] != null){
					if(levelPerfect[i].Opacity >= 1f){
						levelPerfect[i].Name = "Reduse";
					}
					if(levelPerfect[i].Opacity <= 0f){
						levelPerfect[i].Name = "Add";
					}
					bool status = false;
					if(levelPerfect[i].Name.Equals("Reduse")){
						status = false;
					} else {
						status=true;
					}

					if(levelPerfect[i].Opacity >= 0f && !status){
						levelPerfect[i].Opacity -= 0.05f;
					}
					if(levelPerfect[i].Opacity <= 1f){
						if(status){
							levelPerfect[i].Opacity += 0.05f;
						}
					}
				}
			}
			//跳转下一页
			if (goNextPage) {
				// Counts seconds from the tap; once 0.1 s is reached the screen navigates to
				// PropertyChooseScreen.
				delayTime += elapsedTime.Milliseconds * 0.001f;
				if (delayTime >= 0.1f) {
					Navigate(new PropertyChooseScreen(), new NavigationParameter());
				}
			}
        	//体力页面
			if(PhysincValuesLabel!=null)
			{
			    // The text is refreshed every frame, so changes made elsewhere, such as from the
			    // TipsScreen popup, show up here.
			    PhysincValuesLabel.Text = StateManager.Shared.Get<int>("PhysicalValues").ToString();
            
			    if(StateManager.Shared.Get<int>("PhysicalValues") < 5)
			    {
			        // Textures are reloaded only when the value crosses 5. Because setBackground
			        // starts true, a value of 5 or more makes the first frame apply the grey
			        // textures again once.
			        if(!setBackground){
			            AddButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add");
			            AddButton.BackgroundOn = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add_on");
			            AddButton.Enabled=true;
			            setBackground=true;
			        }
			    }
			    else
			    {
			        if(setBackground){
			             AddButton.Background = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add_grey");
			             AddButton.BackgroundOn = contentManager.Load<Texture2D>("Textures\\Protack\\btn_add_grey");   
			             AddButton.Enabled=false;
			             setBackground=false;
			        }
			    }
			}
			if(UpPowerLabel!=null)
			{
			    // At zero power the glow toggles every 0.4 s. Any other value hides it and leaves
			    // showtime where it stopped.
			    if(StateManager.Shared.Get<int>("PhysicalValues") == 0)
			    {
			        showtime += elapsedTime.Milliseconds*0.001f;
			        if(showtime>=0.4f){
			            showtime=0f;
			            if(UpPowerLabel.Visible)
			            {
			                UpPowerLabel.Visible = false;
			            }
			            else
			            {
			                UpPowerLabel.Visible = true;
			            }
			        }
			    }
			    else
			    {
			        UpPowerLabel.Visible = false;
			    }
			}
			if (isDraged) {
				// The fling runs first. SmoothStep toward 0 with amount 0.2 removes 10.4% of the
				// speed per frame (20 becomes 17.92), and the grid moves by the new speed.
				if (Math.Abs (dragCompleteSpeedY) > 0) {
					dragCompleteSpeedY = MathHelper.SmoothStep (dragCompleteSpeedY, 0, 0.2f);
					moveListView (dragCompleteSpeedY, true);
				} else {
					// Once the speed is 0, the spring-back eases dragCompleteY toward 0 in the
					// same way and moves by the difference. Example: -50 becomes -44.8, so the
					// grid moves -5.2.
					float oldDragCompleteY = dragCompleteY;
					dragCompleteY = MathHelper.SmoothStep (dragCompleteY, 0, 0.2f);
					moveListView (oldDragCompleteY - dragCompleteY, true);
				}
			}
			base.Update(elapsedTime, totalTime);
		}
        
	}

}
