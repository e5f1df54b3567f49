/*
 * Shows a world-selection screen where five world buttons sit on one layer that turns like a
 * globe, and lets the player either pick an open world or buy a locked one with coins. InitScreen
 * builds every layer. It works out which worlds are open from saved star totals and coin-unlock
 * flags, and restores the last rotation and highlighted world from StateManager. Releasing an open
 * world's button sets a turnEarth flag, and Update consumes it. Update picks the shorter turn,
 * eases the layer toward layerEndRotation and fades the star badges meanwhile, then after about
 * 0.3 s saves the rotation and navigates to ChooseLevelScreen. Releasing a locked button fills in
 * and shows the unlock popup, whose Unlock button spends coins, saves a flag and calls RefreshPage
 * to open the world in place.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.XNA;
using Bubble;
using AndroidBubble.Bubble;
using static AndroidBubble.Bubble.Resource;

namespace Bubble.Screens
{
	public class SceneChooseScreen:GameScreenObj
	{
		Layer BackgroundLayer;
		Layer ButtonLayer;
		Layer StarLayer;
		Layer  EarthLayer;
		/// <summary>
		/// Unlock popup. It starts hidden and disabled, and every world button handler checks its
		/// Visible flag so the globe ignores taps while the popup is open.
		/// </summary>
		Layer UnlockLayer;

		Button btn_nongchang;
		Button btn_haidi;
		Button btn_senlin;
		Button btn_xiaodao;	
		Button btn_yanshi;

		Background background;
		Background background_DiQiu;
		Label tipsLabel;
	
		//解锁提示
		Background unlock_blackbg;
		Background unlock_bg;
		Label tipsLabel1;
		Label tipsLabel2;
		Label tipsLabel3;
		Label tipsLabel4;
		/// <summary>
		/// Holds a single star icon for the popup text, so the loop in InitScreen only ever takes
		/// its case 0.
		/// </summary>
		Label[] starLabel = new Label[1];
		Button UnlockButton;
		Button CancelButton;
		Label needCoin;
		
		//金币UI
		Label MoneyBgLabel;
		Button AddButton;
		Label TotalMoneyLabel;
		
		//每个按钮上关卡通关星星数
		Label[] starTotalLabel = new Label[5];
		Label[] starNumLabel = new Label[5];
		/// <summary>
		/// Angle by which the layer must turn back to bring each world (turnEarth order: farm,
		/// island, yanshi, sea, forest) to the spot the farm holds at rotation zero. Entries start
		/// as multiples of 2π/5 (72 degrees), are shifted by the restored rotation in InitScreen
		/// and are rebuilt in Update after each choice.
		/// </summary>
		private float[] setRotation = new float[5]{0,1.2566371f,2.5132742f,3.7699113f,5.0265484f};
		private Label senceUp = new Label();
		
		/// <summary>
		/// Entry k tells whether world k+1 is open (island, yanshi, sea, forest). The farm has no
		/// entry and is always open; entry k is set from the stars or the coin flag of world k.
		/// </summary>
		private bool[] hasUnlocked = new bool[4];
		/// <summary>
		/// One request per world, set by a button release and cleared by Update in the same frame
		/// it sets the rotation target.
		/// </summary>
		private bool[] turnEarth = new bool[5];
		/// <summary>
		/// Direction of the glow pulse: true while senceUp fades toward 0, false while it brightens
		/// toward 0.2.
		/// </summary>
		private bool reduseOp = true;
		/// <summary>
		/// World last released, in turnEarth order, and -1 until then. The popup is only shown
		/// after a locked button has set this to 1–4, so UnlockButton_Released can use pressedIndex
		/// − 1 as the index of the world whose stars were priced.
		/// </summary>
		private int pressedIndex = -1;
		/// <summary>
		/// Rotation that ButtonLayer eases toward each frame, equal to the current rotation when
		/// idle. Nothing here wraps it, so after several turns it can lie outside 0..2π.
		/// </summary>
		private float layerEndRotation;
		AEContentManager	contentMnager;
		
		/// <summary>
		/// Added to every y coordinate in the layout. It is 0 here, so changing it shifts the whole
		/// screen vertically from one place.
		/// </summary>
		int iosPositionYAdjust = 0;
		public SceneChooseScreen ()
		{
			this.Orientation = Microsoft.Xna.Framework.DisplayOrientation.Portrait;
			this.Name = "SceneChooseScreen";
			this.MovedDetectionDisabled = true;
		}
		
		/// <summary>
		/// Builds layers and controls first, then unlock state, star badges, the glow and the
		/// restored rotation. The rotation steps must run last because they read button positions
		/// and the badges created above.
		/// </summary>
		protected override void InitScreen ()
		{
			BackgroundLayer = new Layer()
			{
				ZIndex = 0					
			};
			EarthLayer= new Layer()
			{
				ZIndex = 4,		
			};
			// Position equals Origin, so rotating this layer spins its children about (250, 356)
			// without moving the pivot.
			ButtonLayer = new Layer()
			{
				Name = "ButtonLayer",
				ZIndex = 1,
				Position = new Vector2(250,356+iosPositionYAdjust),  
				Origin = new Vector2(250,356+iosPositionYAdjust),
				ParentMatrixDisabled = true
			};	
					
			StarLayer = new Layer()
			{
				ZIndex = 2,
			};

			ButtonLayer.isNotHandlePositionForChild = true;
			UnlockLayer = new Layer()
			{
				ZIndex = 3,
				Visible = false,
				Enabled = false
			};
			// Every texture of this screen is loaded through this manager, including each texture
			// swap on press and release, and UnloadContent unloads it.
			contentMnager = new AEContentManager ((Context as BubbleGame).Services, "Content");		
			
			background = new Background();
			background.Image = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\choose_bg" + Config.isChinese);
			BackgroundLayer.AddChild(background);
			
			background_DiQiu = new Background();
			background_DiQiu.Image = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\choose");
			background_DiQiu.Position = new Vector2 (104, 211 + iosPositionYAdjust);
			ButtonLayer.AddChild(background_DiQiu);
			
			btn_nongchang = new Button();
			btn_nongchang.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_nongchang");
			btn_nongchang.Position = new Vector2(226,216+iosPositionYAdjust);
			// A centred origin makes Position the button's centre, so the press scale and the
			// ButtonBreath pulse grow and shrink about the middle. ClickBounds is taken only after
			// Position and Origin are set.
			btn_nongchang.Origin = new Vector2(btn_nongchang.Width/2, btn_nongchang.Height/2);
			btn_nongchang.ClickBounds = btn_nongchang.Bounds;
			btn_nongchang.Pressed += btn_nongchang_Pressed;
			btn_nongchang.Released += btn_nongchang_Released;		
			ButtonLayer.AddChild (btn_nongchang);

			
			btn_haidi = new Button();
			btn_haidi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_haidi");
			btn_haidi.Position = new Vector2(221,464+iosPositionYAdjust);
			btn_haidi.Origin = new Vector2(btn_haidi.Width/2, btn_haidi.Height/2);
			btn_haidi.ClickBounds = btn_haidi.Bounds;
			btn_haidi.Pressed += btn_haidi_Pressed;
			btn_haidi.Released += btn_haidi_Released;	
			ButtonLayer.AddChild (btn_haidi);
			
			btn_senlin = new Button();
			btn_senlin.Name = "btn_senlin";
			btn_senlin.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_senlin");
			btn_senlin.Position = new Vector2(97,363+iosPositionYAdjust);
			btn_senlin.Origin = new Vector2(btn_senlin.Width/2, btn_senlin.Height/2);
			btn_senlin.ClickBounds = btn_senlin.Bounds;
			btn_senlin.Pressed += btn_senlin_Pressed;
			btn_senlin.Released += btn_senlin_Released;
			ButtonLayer.AddChild (btn_senlin);
				
			btn_xiaodao = new Button();
			btn_xiaodao.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_xiaodao");
			btn_xiaodao.Position = new Vector2(361,259+iosPositionYAdjust);
			btn_xiaodao.Origin = new Vector2(btn_xiaodao.Width/2, btn_xiaodao.Height/2);
			btn_xiaodao.ClickBounds = btn_xiaodao.Bounds;
			btn_xiaodao.Pressed += btn_xiaodao_Pressed;
			btn_xiaodao.Released += btn_xiaodao_Released;	
			ButtonLayer.AddChild (btn_xiaodao);
			
			btn_yanshi = new Button();
			btn_yanshi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_yanshi");
			btn_yanshi.Position = new Vector2(372,408+iosPositionYAdjust);
			btn_yanshi.Enabled = true;
			btn_yanshi.Origin = new Vector2(btn_yanshi.Width/2, btn_yanshi.Height/2);
			btn_yanshi.ClickBounds = btn_yanshi.Bounds;
			btn_yanshi.Released += btn_yanshi_Released;
			btn_yanshi.Pressed += btn_yanshi_Pressed;		
			ButtonLayer.AddChild (btn_yanshi);
			
			//修改提示图片换成文字
			tipsLabel = new Label();
			tipsLabel.Font = Get<SpriteFont>("Shared", "SenceTipsFont");
			tipsLabel.Text = Config.needChinese?Resource_zh_CN.Tips_SelectScene:Resource_en_US.Tips_SelectScene;
			tipsLabel.Color = new Color(160, 149, 51);
			tipsLabel.Alignment = AlignmentType.Default;	
			tipsLabel.Position = Config.needChinese?new Vector2(65, 560 + iosPositionYAdjust):new Vector2(48, 560 + iosPositionYAdjust);
			// Separate, unrotated 480×800 layer, so the hint text stays still while ButtonLayer
			// turns.
			Layer temp = new Layer(){
				Width = 480,
				Height = 800,
			};				
			temp.AddChild(tipsLabel);
			
			//提示解锁星星数
			unlock_blackbg = new Background();
			unlock_blackbg.Image = contentMnager.Load<Texture2D>("Textures\\PlayScreen\\Unlock\\black50");
			UnlockLayer.AddChild(unlock_blackbg);
			unlock_bg = new Background();
			unlock_bg.Image = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\unlock_bg");
			unlock_bg.Position = new Vector2(14, 162 + iosPositionYAdjust);
			UnlockLayer.AddChild(unlock_bg);
			tipsLabel1 = new Label();
			tipsLabel1.Font = Get<SpriteFont>("Shared", "SenceTipsFont");
			tipsLabel1.Text = Config.needChinese ? Resource_zh_CN.UnlockTips_1 : Resource_en_US.UnlockTips_1;
			tipsLabel1.Color = Color.White;
			tipsLabel1.Alignment = AlignmentType.Default;		
			UnlockLayer.AddChild(tipsLabel1);
			tipsLabel2 = new Label();
			tipsLabel2.Font = Get<SpriteFont>("Shared", "SenceTipsFont");
			tipsLabel2.Text = Config.needChinese ? Resource_zh_CN.UnlockTips_2 : Resource_en_US.UnlockTips_2;
			tipsLabel2.Color = Color.White;
			tipsLabel2.Alignment = AlignmentType.Default;		
			UnlockLayer.AddChild(tipsLabel2);
			needCoin = new Label(){
				Color = new Color(255, 230, 0),
				Alignment = AlignmentType.Default,						
				Font =  Get<SpriteFont>("Shared", "SenceTipsFont")
			};
			UnlockLayer.AddChild(needCoin);
			tipsLabel3 = new Label();
			tipsLabel3.Font = Get<SpriteFont>("Shared", "SenceTipsFont");
			tipsLabel3.Text = Config.needChinese ? Resource_zh_CN.UnlockTips_3 : Resource_en_US.UnlockTips_3;
			tipsLabel3.Color = Color.White;
			tipsLabel3.Alignment = AlignmentType.Default;		
			UnlockLayer.AddChild(tipsLabel3);
			tipsLabel4 = new Label();
			tipsLabel4.Font = Get<SpriteFont>("Shared", "SenceTipsFont");
			tipsLabel4.Text = Config.needChinese ? Resource_zh_CN.UnlockTips_4 : Resource_en_US.UnlockTips_4;
			tipsLabel4.Color = Color.White;
			tipsLabel4.Alignment = AlignmentType.Default;		
			UnlockLayer.AddChild(tipsLabel4);
			// The two languages lay out the popup text differently. Chinese puts the star icon and
			// the price on the second line, after tipsLabel2, and tipsLabel3 is placed later
			// beside the price. English puts the star icon between tipsLabel1 and tipsLabel2, the
			// price on a line below, and tipsLabel4 is placed later beside it.
			if(Config.needChinese)
			{
				tipsLabel1.Position = new Vector2(72,193 + iosPositionYAdjust);
				tipsLabel2.Position = new Vector2(80,240 + iosPositionYAdjust);
				// The price sits 10 pixels right of tipsLabel2, whose Width is read after its Text
				// and Font were set above.
				needCoin.Position = tipsLabel2.Position + new Vector2(tipsLabel2.Width + 10, 0);
				tipsLabel4.Position = new Vector2(44,287 + iosPositionYAdjust);
			}
			else
			{
				tipsLabel1.Position = new Vector2(72,193 + iosPositionYAdjust);		
				tipsLabel2.Position = new Vector2(270,193 + iosPositionYAdjust);
				tipsLabel3.Position = new Vector2(44,230 + iosPositionYAdjust);
				needCoin.Position = new Vector2(44,267 + iosPositionYAdjust);		
			}
			for(int k = 0; k< starLabel.Length; k++)
			{
				starLabel[k] = new Label ();				
				starLabel[k].Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\star2");
				switch(k)
				{
				case 0:
					if(Config.needChinese)
					{
						starLabel[k].Position = new Vector2(44,250 + iosPositionYAdjust);
					}
					else
					{
						starLabel[k].Position = new Vector2(227,198 + iosPositionYAdjust);
					}					
					break;
				default:
					break;
				}
				starLabel[k].Scale = 1;
				UnlockLayer.AddChild (starLabel[k]);
			}
			
			UnlockButton = new Button();
			UnlockButton.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_unlock");
			UnlockButton.Position = new Vector2(139,456 + iosPositionYAdjust);
			// The origin comes from the Background texture size, centring the button for the 0.8
			// press scale.
			UnlockButton.Origin = new Vector2(UnlockButton.Background.Width / 2, UnlockButton.Background.Height / 2);
		    UnlockButton.Pressed += UnlockButton_Pressed;
			UnlockButton.Released += UnlockButton_Released;
			UnlockLayer.AddChild(UnlockButton);
			
			CancelButton = new Button();
			CancelButton.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_no");
			CancelButton.Position = new Vector2(339,456 + iosPositionYAdjust);
			CancelButton.Origin = new Vector2(CancelButton.Background.Width / 2, CancelButton.Background.Height / 2);
			CancelButton.Pressed += CancelButton_Pressed;
			CancelButton.Released += CancelButton_Released;
			UnlockLayer.AddChild(CancelButton);
			MoneyBgLabel = new Label();
			MoneyBgLabel.Background = contentMnager.Load<Texture2D>("Textures\\coins");
			// The coin counter and the add button are chained off UnlockButton.Position, so moving
			// that button moves them too.
			MoneyBgLabel.Position = UnlockButton.Position + new Vector2(25, -140);
			UnlockLayer.AddChild(MoneyBgLabel);
			TotalMoneyLabel = new Label();
			TotalMoneyLabel.Font = Get<SpriteFont>("Shared", "LargeMoneyFont");
			TotalMoneyLabel.Color = new Color(255, 230, 0);
			TotalMoneyLabel.TextStrokeColor = Color.Black;
			TotalMoneyLabel.TextStrokeWidth = 1;
			TotalMoneyLabel.Text = "" +  StateManager.Shared.Get<int>("GetMoney");
			TotalMoneyLabel.Position = MoneyBgLabel.Position + new Vector2(MoneyBgLabel.Width / 2 - 10, MoneyBgLabel.Height / 2);
			// The origin is half the measured text, so the amount stays centred on the coin
			// background whatever its digit count. From the next frame, Update recomputes this
			// with a 5-pixel offset instead of 10.
			TotalMoneyLabel.Origin = new Vector2(TotalMoneyLabel.Font.MeasureString(TotalMoneyLabel.Text).X/2, TotalMoneyLabel.Font.MeasureString(TotalMoneyLabel.Text).Y/2);
			UnlockLayer.AddChild(TotalMoneyLabel);
			AddButton = new Button();
			AddButton.Background = contentMnager.Load<Texture2D>("Textures\\Protack\\btn_add");
			AddButton.BackgroundOn = contentMnager.Load<Texture2D>("Textures\\Protack\\btn_add_on");
			AddButton.Position = TotalMoneyLabel.Position + new Vector2(60, -(MoneyBgLabel.Height / 2 -5));
			AddButton.Released += AddButton_Released;
			UnlockLayer.AddChild(AddButton);
			
			AddLayer (BackgroundLayer);
			AddLayer (ButtonLayer);
			AddLayer (EarthLayer);
			AddLayer (StarLayer);
			AddLayer (temp);
			AddLayer (UnlockLayer);
			
			//关卡都通关 解锁下一个关卡
			// Each world opens with 120 stars in the one before, however that one was opened
			// (stars or coins), so a world still locked never asks a price of zero or less.
			if (StateManager.Shared.Get<int>(Config.SenceName[0] + "_TotalStarNum")>=120)
			{
				hasUnlocked[0] = true;
			}
			if (StateManager.Shared.Get<int>(Config.SenceName[1] + "_TotalStarNum")>=120)
			{
				hasUnlocked[1] = true;
			}
			if (StateManager.Shared.Get<int>(Config.SenceName[2] + "_TotalStarNum")>=120)
			{
				hasUnlocked[2] = true;
			}
			if (StateManager.Shared.Get<int>(Config.SenceName[3] + "_TotalStarNum")>=120)
			{
				hasUnlocked[3] = true;
			}
			
			//用星星钱都能用来解锁
			if(StateManager.Shared.Get<bool>(Config.SenceName[0] + "_CoinUnlock"))
			{
				// A purchased world counts as open even with fewer than 120 stars in the world
				// before it.
				hasUnlocked[0] = true;
			}
			if(StateManager.Shared.Get<bool>(Config.SenceName[1] + "_CoinUnlock"))
			{
				hasUnlocked[1] = true;
			}
			if(StateManager.Shared.Get<bool>(Config.SenceName[2] + "_CoinUnlock"))
			{
				hasUnlocked[2] = true;
			}
			if(StateManager.Shared.Get<bool>(Config.SenceName[3] + "_CoinUnlock"))
			{
				hasUnlocked[3] = true;
			}
			
			#region 每个关卡的通关星星数
			// One badge per world, in turnEarth order. These starting positions, including the
			// 200-pixel drop given to badge 0 here, are overwritten by RestStarLabelPos at the end
			// of InitScreen.
			for (int i = 0; i< starTotalLabel.Length; i++)
			{
				starTotalLabel[i] = new Label();
				starTotalLabel[i].Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\numberofstars");	
				
				switch(i)
				{
					case 0:
						starTotalLabel[i].Position = new Vector2(128,163 + iosPositionYAdjust + 200);
						break;
					case 1:
					    starTotalLabel[i].Position = new Vector2(367,223 + iosPositionYAdjust);
						break;
                    case 2:
					    starTotalLabel[i].Position = new Vector2(347,485 + iosPositionYAdjust);
						break;
                    case 3:
					    starTotalLabel[i].Position = new Vector2(87,513 + iosPositionYAdjust);
						break;
					default:
					    starTotalLabel[i].Position = new Vector2(17,266 + iosPositionYAdjust);
						break;
				}
				starTotalLabel[i].Visible = true;
				StarLayer.AddChild(starTotalLabel[i]);
			}		
			//农场当前总星数
			int totalandStarNum ;			
			// The farm's count label is always built. Labels 1–4 exist only for open worlds and
			// stay null otherwise, which RestStarLabelPos checks.
			totalandStarNum = StateManager.Shared.Get<int>(Config.SenceName[0] + "_TotalStarNum");
			this.starNumLabel[0] = new Label();
			starNumLabel[0].Font = Get<SpriteFont>("Shared", "ScoreSmallFont");
			starNumLabel[0].Color = new Color(125,208,250);
			starNumLabel[0].ParentMatrixDisabled = true;
		    starNumLabel[0].Text = totalandStarNum.ToString() + "/240";
			starNumLabel[0].Origin = new Vector2(starNumLabel[0].Width/2,starNumLabel[0].Height/2);
			starNumLabel[0].Position = starTotalLabel[0].Position + new Vector2(60,14);
			StarLayer.AddChild(starNumLabel[0]);	
			
			// Locked world: its badge is hidden and its button gets the locked texture, which the
			// press and release handlers keep choosing until RefreshPage opens it.
			if(!hasUnlocked[0])
			{
				starTotalLabel[1].Visible = false;
				btn_xiaodao.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_xiaodao_locked");			
			}
			else
			{
				totalandStarNum = StateManager.Shared.Get<int>(Config.SenceName[1] + "_TotalStarNum");
				starNumLabel[1] = new Label();
				starNumLabel[1].Font = Get<SpriteFont>("Shared", "ScoreSmallFont");
				starNumLabel[1].Color = new Color(125,208,250);
			    starNumLabel[1].Text = totalandStarNum.ToString() + "/240";	
				starNumLabel[1].ParentMatrixDisabled = true;
				starNumLabel[1].Origin = new Vector2(starNumLabel[0].Width/2,starNumLabel[0].Height/2);
				starNumLabel[1].Position = starTotalLabel[1].Position + new Vector2(60,14);
				StarLayer.AddChild(starNumLabel[1]);	
			}
			if(!hasUnlocked[1])
			{
				starTotalLabel[2].Visible = false;	
				btn_yanshi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_yanshi_locked");
			}
			else
			{
				totalandStarNum = StateManager.Shared.Get<int>(Config.SenceName[2] + "_TotalStarNum");
				starNumLabel[2] = new Label();
				starNumLabel[2].Font = Get<SpriteFont>("Shared", "ScoreSmallFont");
				starNumLabel[2].Color = new Color(125,208,250);
			    starNumLabel[2].Text = totalandStarNum.ToString() + "/240";
				starNumLabel[2].ParentMatrixDisabled = true;
				starNumLabel[2].Origin = new Vector2(starNumLabel[0].Width/2,starNumLabel[0].Height/2);
				starNumLabel[2].Position = starTotalLabel[2].Position + new Vector2(60,14);
				StarLayer.AddChild(starNumLabel[2]);	
			}
			if(!hasUnlocked[2])
			{
				starTotalLabel[3].Visible = false;
				btn_haidi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_haidi_locked");
			}
			else
			{
				totalandStarNum = StateManager.Shared.Get<int>(Config.SenceName[3] + "_TotalStarNum");
				starNumLabel[3] = new Label();
				starNumLabel[3].Font = Get<SpriteFont>("Shared", "ScoreSmallFont");
				starNumLabel[3].Color = new Color(125,208,250);
			    starNumLabel[3].Text = totalandStarNum.ToString() + "/240";	
				starNumLabel[3].ParentMatrixDisabled = true;
				starNumLabel[3].Origin = new Vector2(starNumLabel[0].Width/2,starNumLabel[0].Height/2);
				starNumLabel[3].Position = starTotalLabel[3].Position + new Vector2(60,14);
				StarLayer.AddChild(starNumLabel[3]);	
			}
			if(!hasUnlocked[3])
			{
				starTotalLabel[4].Visible = false;	
				btn_senlin.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_senlin_locked");
			}
			else
			{
				totalandStarNum = StateManager.Shared.Get<int>(Config.SenceName[4] + "_TotalStarNum");
				starNumLabel[4] = new Label();
				starNumLabel[4].Font = Get<SpriteFont>("Shared",  "ScoreSmallFont");
				starNumLabel[4].Color = new Color(125,208,250);
			    starNumLabel[4].Text = totalandStarNum.ToString() + "/240";
				starNumLabel[4].ParentMatrixDisabled = true;
				starNumLabel[4].Origin = new Vector2(starNumLabel[0].Width/2,starNumLabel[0].Height/2);
				starNumLabel[4].Position = starTotalLabel[4].Position + new Vector2(60,14);
				StarLayer.AddChild(starNumLabel[4]);
			}						
			#endregion
			// The glow overlay goes on the world chosen last time. Saved values other than 0–3
			// fall through to the forest.
			switch(StateManager.Shared.Get<int>("EarthPressdIndex"))
			{
				case 0:
					senceUp.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_nongchang_shine");
					senceUp.Position = btn_nongchang.Position ;
					break;
				case 1:
					senceUp.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_xiaodao_shine");
					senceUp.Position = btn_xiaodao.Position ;
					break;
				case 2:
					senceUp.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_yanshi_shine");
					senceUp.Position = btn_yanshi.Position ;
					break;
				case 3:
					senceUp.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_haidi_shine");
					senceUp.Position =btn_haidi.Position ;
					break;
				default:
					senceUp.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_senlin_shine");
					senceUp.Position = btn_senlin.Position ;
					break;
			}
			// Starts at the top of the pulse (opacity 0.2 with reduseOp true), so Update fades it
			// first.
			senceUp.Opacity = 0.2f;
			senceUp.Origin = new Vector2(senceUp.Width/2,senceUp.Height/2);
			senceUp.ParentMatrixDisabled = true;
			senceUp.ZIndex = 30;	
			senceUp.Scale = 1;
			ButtonLayer.AddChild(senceUp);

			// The target equals the restored rotation, so Update does not spin the globe on entry.
			ButtonLayer.Rotation = StateManager.Shared.Get<float>("EarthRotation");
			layerEndRotation = this.ButtonLayer.Rotation;
			RestStarLabelPos(StateManager.Shared.Get<int>("EarthPressdIndex"));
			
			// Shift each offset by the restored rotation, taking 2π off anything above 2π. With
			// rotation 2.5133, the forest's 5.0265 becomes 7.5398 − 6.2832 = 1.2566, so turning
			// back 1.2566 brings the forest round.
			for(int i=0;i<setRotation.Length;i++)
			{
				setRotation[i] = (setRotation[i] + layerEndRotation) > MathHelper.TwoPi ? (setRotation[i] + layerEndRotation - MathHelper.TwoPi) : (setRotation[i] + layerEndRotation);
			}
			
			base.InitScreen ();
		}
		/// <summary>
		/// Pressed handlers only swap in a pressed texture, using the locked variant for a closed
		/// world; the real action happens on release.
		/// </summary>
		void btn_yanshi_Pressed (object sender, TouchEventArgs e)
		{
			if(UnlockLayer.Visible)
			{
				return;
			}
			// Yanshi is world 2, gated by hasUnlocked[1].
			if(!hasUnlocked[1])
			{
				btn_yanshi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_yanshi_locked_on");
				return;
			}
			btn_yanshi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_yanshi_on");
			
		}

		void btn_xiaodao_Pressed (object sender, TouchEventArgs e)
		{
			if(UnlockLayer.Visible)
			{
				return;
			}
			if(!hasUnlocked[0])
			{
				btn_xiaodao.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_xiaodao_locked_on");
				return;
			}
			btn_xiaodao.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_xiaodao_on");
			
		}

		void btn_senlin_Pressed (object sender, TouchEventArgs e)
		{
			if(UnlockLayer.Visible)
			{
				return;
			}
			if(!hasUnlocked[3])
			{
				btn_senlin.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_senlin_locked_on");
				return;
			}
			btn_senlin.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_senlin_on");
			
		}

		void btn_haidi_Pressed (object sender, TouchEventArgs e)
		{
			if(UnlockLayer.Visible)
			{
				return;
			}
			if(!hasUnlocked[2])
			{
				btn_haidi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_haidi_locked_on");
				return;
			}
			btn_haidi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_haidi_on");
			
		}

		/// <summary>
		/// The farm has no lock check because it is always open.
		/// </summary>
		void btn_nongchang_Pressed (object sender, TouchEventArgs e)
		{
			if(UnlockLayer.Visible)
			{
				return;
			}
			btn_nongchang.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_nongchang_on");
		}
		void RefreshPage()
		{
			// Opens in place any world whose coin flag is now saved but which this screen still
			// shows as locked, then re-places the glow and refreshes the coin count. It reads only
			// coin flags, not star totals, and runs both after a purchase and whenever the popup
			// opens.
			int totalandStarNum;
			
			//星星钱都能用来解锁
			if(StateManager.Shared.Get<bool>(Config.SenceName[0] + "_CoinUnlock") && !hasUnlocked[0])
			{
				// The !hasUnlocked test guarding this block keeps a repeat call from adding a
				// second count label to StarLayer.
				hasUnlocked[0] = true;
				starTotalLabel[1].Visible = true;
				btn_xiaodao.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_xiaodao");
				totalandStarNum = StateManager.Shared.Get<int>(Config.SenceName[1] + "_TotalStarNum");
				starNumLabel[1] = new Label();
				starNumLabel[1].Font = Get<SpriteFont>("Shared", "ScoreSmallFont");
				starNumLabel[1].Color = new Color(125,208,250);
			    starNumLabel[1].Text = totalandStarNum.ToString() + "/240";	
				starNumLabel[1].ParentMatrixDisabled = true;
				starNumLabel[1].Origin = new Vector2(starNumLabel[0].Width/2,starNumLabel[0].Height/2);
				starNumLabel[1].Position = starTotalLabel[1].Position + new Vector2(60,14);
				StarLayer.AddChild(starNumLabel[1]);	
			}
			if(StateManager.Shared.Get<bool>(Config.SenceName[1] + "_CoinUnlock") && !hasUnlocked[1])
			{
				hasUnlocked[1] = true;
				starTotalLabel[2].Visible = true;
				btn_yanshi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_yanshi");
				totalandStarNum = StateManager.Shared.Get<int>(Config.SenceName[2] + "_TotalStarNum");
				starNumLabel[2] = new Label();
				starNumLabel[2].Font = Get<SpriteFont>("Shared", "ScoreSmallFont");
				starNumLabel[2].Color = new Color(125,208,250);
			    starNumLabel[2].Text = totalandStarNum.ToString() + "/240";
				starNumLabel[2].ParentMatrixDisabled = true;
				starNumLabel[2].Origin = new Vector2(starNumLabel[0].Width/2,starNumLabel[0].Height/2);
				starNumLabel[2].Position = starTotalLabel[2].Position + new Vector2(60,14);
				StarLayer.AddChild(starNumLabel[2]);	
			}
			if(StateManager.Shared.Get<bool>(Config.SenceName[2] + "_CoinUnlock") && !hasUnlocked[2])
			{
				hasUnlocked[2] = true;
				starTotalLabel[3].Visible = true;
				btn_haidi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_haidi");
				totalandStarNum = StateManager.Shared.Get<int>(Config.SenceName[3] + "_TotalStarNum");
				starNumLabel[3] = new Label();
				starNumLabel[3].Font = Get<SpriteFont>("Shared", "ScoreSmallFont");
				starNumLabel[3].Color = new Color(125,208,250);
			    starNumLabel[3].Text = totalandStarNum.ToString() + "/240";	
				starNumLabel[3].ParentMatrixDisabled = true;
				starNumLabel[3].Origin = new Vector2(starNumLabel[0].Width/2,starNumLabel[0].Height/2);
				starNumLabel[3].Position = starTotalLabel[3].Position + new Vector2(60,14);
				StarLayer.AddChild(starNumLabel[3]);	
			}
			if(StateManager.Shared.Get<bool>(Config.SenceName[3] + "_CoinUnlock") && !hasUnlocked[3])
			{
				hasUnlocked[3] = true;
				starTotalLabel[4].Visible = true;
				btn_senlin.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_senlin");
				totalandStarNum = StateManager.Shared.Get<int>(Config.SenceName[4] + "_TotalStarNum");
				starNumLabel[4] = new Label();
				starNumLabel[4].Font = Get<SpriteFont>("Shared",  "ScoreSmallFont");
				starNumLabel[4].Color = new Color(125,208,250);
			    starNumLabel[4].Text = totalandStarNum.ToString() + "/240";
				starNumLabel[4].ParentMatrixDisabled = true;
				starNumLabel[4].Origin = new Vector2(starNumLabel[0].Width/2,starNumLabel[0].Height/2);
				starNumLabel[4].Position = starTotalLabel[4].Position + new Vector2(60,14);
				StarLayer.AddChild(starNumLabel[4]);	
			}
			// The glow follows the saved choice, which a locked button's release leaves unchanged.
			int lastpressdIndex = StateManager.Shared.Get<int>("EarthPressdIndex");
			switch(lastpressdIndex)
			{
				case 0:
					senceUp.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_nongchang_shine");
					senceUp.Position = btn_nongchang.Position;
					break;
				case 1:
					senceUp.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_xiaodao_shine");
					senceUp.Position = btn_xiaodao.Position;
					break;
				case 2:
					senceUp.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_yanshi_shine");
					senceUp.Position =btn_yanshi.Position;
					break;
				case 3:
					senceUp.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_haidi_shine");
					senceUp.Position = btn_haidi.Position;
					break;
				default:
					senceUp.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_senlin_shine");
					senceUp.Position = btn_senlin.Position;
					break;
			}
				
			TotalMoneyLabel.Text = "" +  StateManager.Shared.Get<int>("GetMoney");
				
		}
		
		/// <summary>
		/// Opens the purchase screen as a popup over this one; the coin label picks up any change
		/// through Update.
		/// </summary>
		void AddButton_Released (object sender, TouchEventArgs e)
		{
			Popup(new IAPPaymentScreen());
		}

		void CancelButton_Released (object sender, TouchEventArgs e)
		{
			// Scale returns to 1 on release whether or not the popup was showing.
			CancelButton.Scale = 1.0f;
			if(UnlockLayer.Visible)
			{
				UnlockLayer.Visible = false;
				UnlockLayer.Enabled = false;
			}
		}

		void CancelButton_Pressed (object sender, TouchEventArgs e)
		{	
			// Press feedback: a click sound, then a shrink to 0.8 about the centred origin.
			MelraRel.Android.GameFramework.AudioManager.Current.PlaySoundEffect("Button_Click");
			CancelButton.Scale = 0.8f;	
		}

		/// <summary>
		/// Buys the world given by pressedIndex if the player has enough coins; otherwise it hands
		/// the price to TipsScreen.
		/// </summary>
		void UnlockButton_Released (object sender, TouchEventArgs e)
		{
			// The price is read back from the popup text set by HowManyCoin. With 95 stars in the
			// farm the text is 2500, and a balance of 3000 leaves 500 after buying.
			UnlockButton.Scale = 1.0f;
			//检查是否有这么多星星可以解锁
			if (StateManager.Shared.Get<int>("GetMoney")>=Convert.ToInt32(needCoin.Text))
			{
				// pressedIndex 1–4 means the flag saved belongs to the world before the one
				// tapped, which is the same key that InitScreen and RefreshPage read.
				StateManager.Shared.Set<bool>(Config.SenceName[pressedIndex-1] + "_CoinUnlock", true);
				StateManager.Shared.Set<int>("GetMoney", StateManager.Shared.Get<int>("GetMoney") - Convert.ToInt32(needCoin.Text));
				if(UnlockLayer.Visible)
				{
				  UnlockLayer.Visible = false;
				  UnlockLayer.Enabled = false;
				}
				// Buying the island raises MaxChooseProNum by one, up to 3; buying any later world
				// sets it straight to 3.
				if(pressedIndex == 1)
				{
					if(StateManager.Shared.Get<int>("MaxChooseProNum") < 3)
					{
						StateManager.Shared.Set<int>("MaxChooseProNum",StateManager.Shared.Get<int>("MaxChooseProNum") + 1);
					}
				}
				else
				{
					StateManager.Shared.Set<int>("MaxChooseProNum", 3);
				}
				// Opens the world on screen now rather than at the next InitScreen.
				RefreshPage ();
				return;
			}
			//解锁提示
			(Context as BubbleGame).variableBank.needCoins = Convert.ToInt32(needCoin.Text);
			// Not enough coins: the price goes to the shared variableBank and this screen is
			// disabled, which skips Update's selection logic until Enabled is set again. The
			// unlock popup is left open.
			this.Enabled = false;
			Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -3), new NavigationParameter("LastScreen", this));
		}

		void UnlockButton_Pressed (object sender, TouchEventArgs e)
		{
			MelraRel.Android.GameFramework.AudioManager.Current.PlaySoundEffect("Button_Click");
			UnlockButton.Scale = 0.8f;	
		}

		protected override void LoadContent ()
		{
			// The back-key handler is hooked here, once per load, before the base load runs.
			BackKeyPressed += SceneChooseScreen_BackKeyPressed;
			base.LoadContent ();
			intInitScreen();
		}

		void SceneChooseScreen_BackKeyPressed (object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Back closes the unlock popup first; only a second press leaves for HomePageScreen,
			// passing isNoPlayMusic.
			if(UnlockLayer.Visible)
			{
            	UnlockLayer.Visible = false;					 
				UnlockLayer.Enabled = false;				
				return;
			}
			Navigate(new HomePageScreen(), new NavigationParameter("isNoPlayMusic","1"));
		}

		/// <summary>
		/// Release handlers share one pattern. They restore the idle texture and ignore the tap
		/// while the popup is open. Then they either request a turn to an open world, or price a
		/// locked one and show the popup.
		/// </summary>
		void btn_yanshi_Released (object sender, TouchEventArgs e)
		{
			// The texture is restored before the popup check, so the button never keeps its
			// pressed look.
			if(hasUnlocked[1])
			{
				btn_yanshi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_yanshi");	
			}
			else
			{
				btn_yanshi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_yanshi_locked");	
			}
			
			if(UnlockLayer.Visible)
			{
				return;
			}
			MelraRel.Android.GameFramework.AudioManager.Current.PlaySoundEffect("Button_Click");
			if(hasUnlocked[1])
			{
				// Open world: hide the glow, request the turn that Update performs, and save the
				// choice so the glow and pulse follow it.
				this.senceUp.Visible = false;
				turnEarth[2] = true;
				pressedIndex = 2;
				StateManager.Shared.Set<int>("EarthPressdIndex",pressedIndex);
				return;
			}
			else
			{
				//如果未解锁，那么还需要什么
				needCoin.Text = HowManyCoin(1);
				// The follow-on text goes 10 pixels after the measured width of the price. English
				// uses tipsLabel4 and Chinese tipsLabel3, matching the layouts from InitScreen.
				if(!Config.needChinese)
				{
				  tipsLabel4.Position = needCoin.Position + new Vector2(tipsLabel4.Font.MeasureString(needCoin.Text).X + 10, 0);
				}
				else
				{
					tipsLabel3.Position = needCoin.Position + new Vector2(tipsLabel4.Font.MeasureString(needCoin.Text).X + 10, 0);
				}
				// Remembered so UnlockButton_Released knows which world is being bought.
				pressedIndex = 2;
				UnlockLayer.Visible = true;
				UnlockLayer.Enabled = true;
				// Brings hasUnlocked, the badges and the coin count up to date as the popup opens.
				this.RefreshPage ();
				return;
			}
		}

		void btn_xiaodao_Released (object sender, TouchEventArgs e)
		{
			if(hasUnlocked[0])
			{
				btn_xiaodao.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_xiaodao");	
			}
			else
			{
				btn_xiaodao.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_xiaodao_locked");	
			}
			
			if(UnlockLayer.Visible)
			{
				return;
			}
			MelraRel.Android.GameFramework.AudioManager.Current.PlaySoundEffect("Button_Click");
			if(hasUnlocked[0])
			{
				this.senceUp.Visible = false;
				turnEarth[1] = true;
				pressedIndex = 1;
				StateManager.Shared.Set<int>("EarthPressdIndex",pressedIndex);
				
				return;
			}
			else
			{
				//如果未解锁，那么还需要什么
				needCoin.Text = HowManyCoin(0);
				if(!Config.needChinese)
				{
					SpriteFont temp = Get<SpriteFont>("Shared", "SenceTipsFont");
				  tipsLabel4.Position = needCoin.Position + new Vector2(tipsLabel4.Font.MeasureString(needCoin.Text).X + 10, 0);
				}
				else
				{
					tipsLabel3.Position = needCoin.Position + new Vector2(tipsLabel4.Font.MeasureString(needCoin.Text).X + 10, 0);
				}
				pressedIndex = 1;
				UnlockLayer.Visible = true;
				UnlockLayer.Enabled = true;
				this.RefreshPage ();
				return;
			}
		} 
		/// <summary>
		/// The price is 100 coins for each star that world index still lacks toward 120, returned
		/// as text: 87 stars gives (120 − 87) × 100 = 3300. Callers pass the index of the world
		/// before the one tapped.
		/// </summary>
		private string HowManyCoin(int index)
		{
			return (120 - StateManager.Shared.Get<int>(Config.SenceName[index]+ "_TotalStarNum")) * 100 + "";
		}

		void btn_senlin_Released (object sender, TouchEventArgs e)
		{
			if(hasUnlocked[3])
			{
				btn_senlin.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_senlin");	
			}
			else
			{
				btn_senlin.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_senlin_locked");	
			}
			
			if(UnlockLayer.Visible)
			{
				return;
			}
			MelraRel.Android.GameFramework.AudioManager.Current.PlaySoundEffect("Button_Click");
			if(hasUnlocked[3])
			{
				this.senceUp.Visible = false;
				turnEarth[4] = true;
				pressedIndex = 4;
				StateManager.Shared.Set<int>("EarthPressdIndex",pressedIndex);
				return;
			}
			else
			{
				//如果未解锁，那么还需要什么
				needCoin.Text = HowManyCoin(3);
				if(!Config.needChinese)
				{
				  tipsLabel4.Position = needCoin.Position + new Vector2(tipsLabel4.Font.MeasureString(needCoin.Text).X + 10, 0);
				}
				else
				{
					tipsLabel3.Position = needCoin.Position + new Vector2(tipsLabel4.Font.MeasureString(needCoin.Text).X + 10, 0);
				}
				pressedIndex = 4;
				UnlockLayer.Visible = true;
				UnlockLayer.Enabled = true;
				this.RefreshPage ();
				return;
			}
		}

		void btn_haidi_Released (object sender, TouchEventArgs e)
		{
			if(hasUnlocked[2])
			{
				btn_haidi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_haidi");	
			}
			else
			{
				btn_haidi.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_haidi_locked");	
			}
			
			if(UnlockLayer.Visible)
			{
				return;
			}
			MelraRel.Android.GameFramework.AudioManager.Current.PlaySoundEffect("Button_Click");
			if(hasUnlocked[2])
			{
				this.senceUp.Visible = false;
				turnEarth[3] = true;
				pressedIndex = 3;
				StateManager.Shared.Set<int>("EarthPressdIndex",pressedIndex);
				return;
			}
			else
			{
				//如果未解锁，那么还需要什么
				needCoin.Text = HowManyCoin(2);
				if(!Config.needChinese)
				{
				  tipsLabel4.Position = needCoin.Position + new Vector2(tipsLabel4.Font.MeasureString(needCoin.Text).X + 10, 0);
				}
				else
				{
					tipsLabel3.Position = needCoin.Position + new Vector2(tipsLabel4.Font.MeasureString(needCoin.Text).X + 10, 0);
				}
				pressedIndex = 3;
				UnlockLayer.Visible = true;
				UnlockLayer.Enabled = true;
				this.RefreshPage ();
				return;
			}
		}

		void btn_nongchang_Released (object sender, TouchEventArgs e)
		{
			// The farm has no locked state, so its release restores a single texture. Here the
			// click plays before the popup check.
			MelraRel.Android.GameFramework.AudioManager.Current.PlaySoundEffect("Button_Click");
			btn_nongchang.Background = contentMnager.Load<Texture2D>("Textures\\Choose_bg\\btn_nongchang");
			
			if(UnlockLayer.Visible)
			{
				return;
			}
			
			this.senceUp.Visible = false;
			turnEarth[0] = true;
			pressedIndex = 0;
			StateManager.Shared.Set<int>("EarthPressdIndex",pressedIndex);
		}
		
		/// <summary>
		/// Each frame this consumes selection requests, pulses the glow, eases the globe, updates
		/// the coin label and fades the badges. Once a turn has finished, it navigates after a
		/// short delay. Only the first part is skipped while the screen is disabled.
		/// </summary>
		public override void Update (System.TimeSpan elapsedTime, System.TimeSpan totalTime)
		{
			if(Enabled)
			{
				// The shared refreshPage flag in variableBank is cleared while this screen
				// transitions on, and set once it is hidden.
				if((Context as BubbleGame).variableBank.refreshPage && this.ScreenState == ScreenState.TransitionOn)
				{
					(Context as BubbleGame).variableBank.refreshPage = false;
				}
				
				if(this.ScreenState == ScreenState.Hidden && !(Context as BubbleGame).variableBank.refreshPage)
				{
					(Context as BubbleGame).variableBank.refreshPage = true;
				}
				// A set turnEarth entry records the chosen world in SelectSence and becomes a
				// rotation target; the entry is cleared in the same frame.
				for(int i = 0; i < turnEarth.Length; i++)
				{
					if(turnEarth[i])
					{
						switch(i)
						{
						case 0:
							StateManager.Shared.Set<Sence>("SelectSence",Sence.Farm);
							break;
						case 1:
							StateManager.Shared.Set<Sence>("SelectSence",Sence.IsLand);
							break;
						case 2:
							StateManager.Shared.Set<Sence>("SelectSence",Sence.YanShi);
						    break;
						case 3:
							StateManager.Shared.Set<Sence>("SelectSence",Sence.Sea);
						    break;
						case 4:
							StateManager.Shared.Set<Sence>("SelectSence",Sence.Forest);
						    break;
					    default:
						break;
						}
						
					   // An offset of 0 or exactly 2π means the world is already in place, so no
					   // turn is needed.
					   if(setRotation[i] != MathHelper.TwoPi && setRotation[i] != 0)
					   {
							// Take the shorter way round: an offset of π or more turns forward by
							// 2π minus the offset. From rotation 0, the sea's 3.7699 gives a
							// target of 6.2832 − 3.7699 = 2.5133.
							if(setRotation[i] >= MathHelper.Pi)
							{
								layerEndRotation = layerEndRotation + MathHelper.TwoPi - setRotation[i];							
								setRotation[i] = 0;
								turnEarth[i] = false;
								// Rebuild the offsets so the chosen world is 0 and each following
								// one, wrapping from the forest to the farm, is 2π/5 more. After
								// choosing the island they read 5.0265, 0, 1.2566, 2.5133, 3.7699.
								for(int j = i; j < setRotation.Length; j++)
								{
									if(j!=i)
									{
									   setRotation[j] = setRotation[j-1] + 1.2566371f;
									}
								}
								for(int k = 0; k < i; k++)
								{
									if(k == 0)
									{
									   setRotation[k] = setRotation[setRotation.Length-1] + 1.2566371f;
									}
									else
									{
									   setRotation[k] = setRotation[k-1] + 1.2566371f;	
									}
								}	
								// Any offset above 2π is brought back into range.
								for(int j = 0; j < setRotation.Length; j++)
								{
									if(setRotation[j] > MathHelper.TwoPi)
									{
										setRotation[j] = setRotation[j] - MathHelper.TwoPi;
									}
								}
							}
							else
							{
								// An offset below π turns back: from rotation 0, the island's
								// 1.2566 gives a target of −1.2566.
								layerEndRotation = layerEndRotation - setRotation[i];
								setRotation[i] = 0;
								turnEarth[i] = false;
								for(int j = i; j < setRotation.Length; j++)
								{
									if(j!=i)
									{
									   setRotation[j] = setRotation[j-1] + 1.2566371f;
									}
								}
								for(int k = 0; k < i; k++)
								{
									if(k == 0)
									{
									   setRotation[k] = setRotation[setRotation.Length-1] + 1.2566371f;
									}
									else
									{
									   setRotation[k] = setRotation[k-1] + 1.2566371f;	
									}
								}	
								for(int j = 0; j < setRotation.Length; j++)
								{
									if(setRotation[j] > MathHelper.TwoPi)
									{
										setRotation[j] = setRotation[j] - MathHelper.TwoPi;
									}
								}
							}
					  }
						else
						{
					   // No turn is needed, so go straight to the delayed navigation.
					   goNextPage = true;
					   turnEarth[i] = false;
					  }
					}
				}
			}		
			
			//地球按钮上面的闪光效果
			
			if(senceUp.Opacity <= 0.2f && reduseOp)
			{
				// Fading half of the pulse: opacity drops 0.005 and scale 0.0005 per frame, so
				// going from 0.2 to 0 takes about 40 frames.
				senceUp.Scale -= 0.0005f;
				senceUp.Opacity -= 0.005f;
			}
			if(senceUp.Opacity >= 0 && !reduseOp)
			{

				senceUp.Scale += 0.0005f;
				senceUp.Opacity += 0.005f;
			}
			
			// At either end the values are pinned and the direction flips; scale snaps to 1 at the
			// dim end and to 1.02 at the bright end.
			if(senceUp.Opacity <= 0.0f)
			{
				senceUp.Scale = 1f;
				senceUp.Opacity = 0f;
				reduseOp = false;
			}
			if(senceUp.Opacity >= 0.2f)
			{
				senceUp.Scale = 1.02f;
				senceUp.Opacity = 0.2f;
				reduseOp = true;
			}
			// The highlighted button copies the glow's scale, so it pulses along with it.
			ButtonBreath();
			if (this.ButtonLayer != null)
			{
				// Eases toward the target by a tenth of the remaining gap per frame, so a gap of
				// 1.2566 shrinks to 1.1310, then 1.0179. It snaps once that tenth is 0.01 or less,
				// which is a gap of 0.1. While turning, playBreathOff fades the badges, and the
				// snap arms goNextPage.
				if (this.ButtonLayer.Rotation != layerEndRotation)
				{
					playBreathOff = true;
					if(layerEndRotation >= this.ButtonLayer.Rotation)
					{
						if((layerEndRotation - this.ButtonLayer.Rotation)/10 <= 0.01f)
						{
							this.ButtonLayer.Rotation = layerEndRotation;
							goNextPage = true;
							playBreathOff = false;
						}
						else 
						{
							this.ButtonLayer.Rotation = this.ButtonLayer.Rotation + (layerEndRotation - this.ButtonLayer.Rotation)/10;
						}
					}
					else
					{
						if((this.ButtonLayer.Rotation - layerEndRotation)/10 <= 0.01f)
						{
							this.ButtonLayer.Rotation = layerEndRotation;
							goNextPage = true;
							playBreathOff = false;
						}
						else 
						{
							this.ButtonLayer.Rotation = this.ButtonLayer.Rotation - (this.ButtonLayer.Rotation - layerEndRotation)/10;
						}
					}
				}	
			}
			// Coin text, position and centred origin are recomputed every frame, so purchases and
			// the payment popup show at once.
			if(TotalMoneyLabel != null)
			{
				TotalMoneyLabel.Text = "" +  StateManager.Shared.Get<int>("GetMoney");
				TotalMoneyLabel.Position = MoneyBgLabel.Position + new Vector2(MoneyBgLabel.Width / 2 - 5, MoneyBgLabel.Height / 2);
				TotalMoneyLabel.Origin = new Vector2(TotalMoneyLabel.Font.MeasureString(TotalMoneyLabel.Text).X/2, TotalMoneyLabel.Font.MeasureString(TotalMoneyLabel.Text).Y/2);
			}
			
			PlayBreathEffect(playBreathOff);
			// goNextPage waits about 0.3 s, then saves the final rotation for InitScreen to
			// restore and opens ChooseLevelScreen.
			if(goNextPage)
			{
				// Milliseconds is only the millisecond part of the TimeSpan, which equals the
				// frame time while frames last under a second.
				delayTime += elapsedTime.Milliseconds * 0.001f;
				if(delayTime > 0.3f)
				{
					delayTime = 0;
					goNextPage = false;	
					StateManager.Shared.Set<float>("EarthRotation", layerEndRotation);
					Navigate(new ChooseLevelScreen(),new NavigationParameter("isChooseLevelNoPlayMusic","1"));
				}
			}
			base.Update (elapsedTime, totalTime);
		}
		
		/// <summary>
		/// True while ButtonLayer is still turning; PlayBreathEffect fades the star badges during
		/// that time.
		/// </summary>
		bool playBreathOff = false;
		/// <summary>
		/// Set when a turn ends or none is needed, and cleared when the delay runs out; delayTime
		/// counts that delay in seconds.
		/// </summary>
		private bool goNextPage = false;
		 float delayTime = 0;
		/// <summary>
		/// Fades StarLayer out by 0.05 per frame while breathOff is true, and back in by 0.05 up to
		/// 1 otherwise. Once opacity has gone below zero, the badges are moved to the layout for
		/// pressedIndex and opacity is pinned to 0, so the move happens while they are hidden.
		/// </summary>
		private void PlayBreathEffect(bool breathOff)
		{
			if(breathOff)
			{
				if(StarLayer.Opacity != 0)
				{
					if(StarLayer.Opacity > 0){
					  StarLayer.Opacity -= 0.05f;
					}
					else{
					  RestStarLabelPos(pressedIndex);	
					  StarLayer.Opacity = 0;
					}
				}
			}
			else
			{
				if(StarLayer != null)
					if(StarLayer.Opacity != 1){
					  if(StarLayer.Opacity < 1){
					     StarLayer.Opacity += 0.05f;
					  }
					  else{
					  	 StarLayer.Opacity = 1;
					  }
				    }
			}
		}
		
		/// <summary>
		/// Maps EarthPressdIndex to a button the same way as the glow switch; values other than 0–3
		/// pick the forest.
		/// </summary>
		void ButtonBreath ()
		{
			switch(StateManager.Shared.Get<int>("EarthPressdIndex"))
			{
				case 0:
				    btn_nongchang.Scale = senceUp.Scale;				
					break;
				case 1:
				    btn_xiaodao.Scale = senceUp.Scale;					
					break;
				case 2:
				    btn_yanshi.Scale = senceUp.Scale;	
					break;
				case 3:
				    btn_haidi.Scale = senceUp.Scale;					
					break;
				default:
				    btn_senlin.Scale = senceUp.Scale;					 
					break;
			}
		}
		/// <summary>
		/// Places the five badges with a fixed screen-space layout for each chosen world, because
		/// StarLayer does not rotate with the buttons. Each existing count label then goes to its
		/// badge plus (60, 14), skipping the null labels of locked worlds. The parameter hides the
		/// field of the same name.
		/// </summary>
		private void RestStarLabelPos (int pressedIndex)
		{
			switch(pressedIndex)
			{
				case 0:
					for(int i = 0; i < starTotalLabel.Length; i++)
					{
						switch(i)
						{
							case 0:
								starTotalLabel[i].Position = new Vector2(128,163 + iosPositionYAdjust);
								break;
							case 1:
							    starTotalLabel[i].Position = new Vector2(367,223 + iosPositionYAdjust);
								break;
                            case 2:
							    starTotalLabel[i].Position = new Vector2(347,485 + iosPositionYAdjust);
								break;
                            case 3:
							    starTotalLabel[i].Position = new Vector2(87,513 + iosPositionYAdjust);
								break;
							default:
							    starTotalLabel[i].Position = new Vector2(17,266 + iosPositionYAdjust);
								break;
						}
					}
					break;
				case 1:
					for(int i = 0; i < starTotalLabel.Length; i++)
					{
						switch(i)
						{
							case 0:
								starTotalLabel[i].Position = new Vector2(5,238 + iosPositionYAdjust);
								break;
							case 1:
							    starTotalLabel[i].Position = new Vector2(101,165 + iosPositionYAdjust);
								break;
                            case 2:
							    starTotalLabel[i].Position = new Vector2(362,186 + iosPositionYAdjust);
								break;
                            case 3:
							    starTotalLabel[i].Position = new Vector2(374,456 + iosPositionYAdjust);
								break;
							default:
							    starTotalLabel[i].Position = new Vector2(82,530 + iosPositionYAdjust);
								break;
						}
					}
					break;
				case 2:
					for(int i = 0; i < starTotalLabel.Length; i++)
					{
						switch(i)
						{
							case 0:
								starTotalLabel[i].Position = new Vector2(96,516 + iosPositionYAdjust);
								break;
							case 1:
							    starTotalLabel[i].Position = new Vector2(5,278 + iosPositionYAdjust);
								break;
                            case 2:
							    starTotalLabel[i].Position = new Vector2(191,149 + iosPositionYAdjust);
								break;
                            case 3:
							    starTotalLabel[i].Position = new Vector2(362,184 + iosPositionYAdjust);
								break;
							default:
							    starTotalLabel[i].Position = new Vector2(355,496 + iosPositionYAdjust);
								break;
						}
					}
					break;
				case 3:
					for(int i = 0; i < starTotalLabel.Length; i++)
					{
						switch(i)
						{
							case 0:
								starTotalLabel[i].Position = new Vector2(362,473 + iosPositionYAdjust);
								break;
							case 1:
							    starTotalLabel[i].Position = new Vector2(116,530 + iosPositionYAdjust);
								break;
                            case 2:
							    starTotalLabel[i].Position = new Vector2(2,297 + iosPositionYAdjust);
								break;
                            case 3:
							    starTotalLabel[i].Position = new Vector2(186,152 + iosPositionYAdjust);
								break;
							default:
							    starTotalLabel[i].Position = new Vector2(374,189 + iosPositionYAdjust);
								break;
						}
					}
					break;
				default:
					for(int i = 0; i < starTotalLabel.Length; i++)
					{
						switch(i)
						{
							case 0:
								starTotalLabel[i].Position = new Vector2(370,215 + iosPositionYAdjust);
								break;
							case 1:
							    starTotalLabel[i].Position = new Vector2(371,441 + iosPositionYAdjust);
								break;
                            case 2:
							    starTotalLabel[i].Position = new Vector2(78,490 + iosPositionYAdjust);
								break;
                            case 3:
							    starTotalLabel[i].Position = new Vector2(5,277 + iosPositionYAdjust);
								break;
							default:
							    starTotalLabel[i].Position = new Vector2(75,144 + iosPositionYAdjust);
								break;
						}
					}
					break;
			}
			for(int i = 0; i < starNumLabel.Length; i++)
			{
				if(starNumLabel[i] != null)
				    starNumLabel[i].Position = starTotalLabel[i].Position + new Vector2(60,14);
			}
		}
		
		public override void UnloadContent ()
		{
			// Releases every texture loaded through contentMnager before the base unload.
			contentMnager.Unload ();
			base.UnloadContent ();
		}
	}
}
