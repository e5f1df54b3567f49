/*
 * Shows the end-of-round result screen for level mode (modeNo 1) and for the other, endless, mode,
 * and keeps the saved progress that depends on that result. InitScreen saves the result and mode,
 * may show or queue an interstitial ad, and then builds a background layer and a layer of buttons
 * and labels from the current scene's saved level record or the endless record. On a level win it
 * also raises the scene's pass count and the PhysicalValues energy. Update retries a queued ad,
 * then grows the earned stars one after another with sound and particle bursts, and pops in the
 * new-record badge. In level mode it then checks once for the all-pass and scene-unlock tips. The
 * textures load through contentManager, which LoadContent creates and UnloadContent releases, so
 * it must exist before InitScreen builds the layout.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.XNA.Graphics;
using Bubble.Class;
using Bubble;
using MelraRel.Android.GameFramework.XNA.Ad.Helpers;
#endregion

namespace Bubble.Screens
{
	/// <summary>
	/// The fields declared near the top drive the layout built in InitScreen. The fields declared
	/// above Update hold the animation state that Update and PlayEffectOver share across frames.
	/// </summary>
	public class GameOverScreen : GameScreenObj
	{
		/// <summary>
		/// Holds only the background image at ZIndex 0. ButtonLayer sits above it at ZIndex 1 and
		/// holds every other control.
		/// </summary>
		Layer BackgrounLayer;
		Layer ButtonLayer;
		
		Button Button_Replay;
		Button Button_Menu;
		/// <summary>
		/// Only created after a win below the last level, and stays null otherwise. Its handlers
		/// can only fire in that case because they are attached only there.
		/// </summary>
		Button Button_Next;
        Button btn_recommend;
		
		Label TitleLabel;
		Label ScoreLabel;
		Background background;
        Label yourScoreLabel;
		Label highScoreLabel;
        Label moneyLabel;
        /// <summary>
        /// Stays null unless this run set a record. Update uses null to mean there is no badge to
        /// animate, and in level mode to wait for the stars instead.
        /// </summary>
        Label NewRecord;

		/// <summary>
		/// Chooses the layout, the failure sound, and whether the level progress and energy are
		/// raised.
		/// </summary>
		bool hasWon;

        /// <summary>
        /// A separate field from moneyLabel. Only the endless branch creates it.
        /// </summary>
        Label MoneyLabel;

        /// <summary>
        /// Set once the first earned star is created, so it stays false when no stars were earned.
        /// Update animates nothing without it.
        /// </summary>
        bool playStarEffect = false;

        /// <summary>
        /// The number of earned stars to animate. It is 0 on a loss because count is forced to 0
        /// there.
        /// </summary>
        int setStarNum = 0;

        List<Texture2D> texturelist;

        /// <summary>
        /// The prefix for every per-scene StateManager key. Only the level branch sets it, and
        /// Button_Next and Update reuse it.
        /// </summary>
        string backgroundName = "";

        /// <summary>
        /// Set to 1 to 5 by scene and passed as tipsIndex. The unlock check in Update requires 4 or
        /// less, so the fifth case never triggers the unlock tip.
        /// </summary>
        int unlockIndex = 0;

        /// <summary>
        /// InitScreen treats 1 as level mode and any other value as endless. The endless record
        /// sound in Update checks for 2 exactly.
        /// </summary>
        int modeNo = 0;

        /// <summary>
        /// These two labels exist only after a level-mode win. Every later use sits inside a hasWon
        /// check in that branch.
        /// </summary>
        Label GetMoneyLabel=null;
        Label GetPowLabel=null;

        /// <summary>
        /// The number of seconds delayTime must reach before the record badge starts growing.
        /// </summary>
        float delayShowTime;

        /// <summary>
        /// Added to every Y coordinate below. It stays 0 in this code, so positions are used
        /// exactly as written.
        /// </summary>
        int iosPositionYAdjust = 0;

        /// <summary>
        /// Zero means no ad retry is pending. InitScreen sets it to 1, and Update counts it up in
        /// milliseconds.
        /// </summary>
        int waitTime = 0;


		/// <summary>
		/// Only stores the result and mode and fixes the screen to landscape. All loading and
		/// layout happen in InitScreen.
		/// </summary>
		public GameOverScreen (bool win, int ModeNo)
		{
            hasWon = win;
            modeNo = ModeNo;
			Name = "GameOverScreen";
            Orientation = Microsoft.Xna.Framework.DisplayOrientation.LandscapeLeft;
		}

		protected override void InitScreen ()
		{
            // The result and mode are written and saved before any ad or layout work.
            StateManager.Shared.Set<bool>("GameOverResult", hasWon);
            StateManager.Shared.Set<int>("GameModel", modeNo);
            StateManager.Shared.Save();

            // The activity flag is shared across screens. After one interstitial is shown through
            // either path here, later game-over screens skip the whole ad block until something
            // else clears the flag.
            if (!(Game.Activity as BubbleActivity).isIsAdShowd)
            {
                // Requests a new interstitial when none is loaded, so that the retry in Update can
                // find one ready later.
                if (!AdmobHelper.IsAdIsReady())
                {
                    BubbleActivity.createInterstitialAd();
                }
                // Both branches of this check share one roll: Next(10) returns 0 to 9, which is
                // always below 11, so when no interstitial has been shown this session the ad path
                // is always taken.
                System.Random random = new System.Random();
                if (random.Next(10) < 11)
                {
                    if (AdmobHelper.IsAdIsReady())
                    {
                        (Game.Activity as BubbleActivity).isIsAdShowd = true;
                        AdmobHelper.showIsAd();
                    }
                    else
                    {
                        // A non-zero waitTime makes Update retry the ad. It starts at 1, so the
                        // retry needs about one second of frame time, and the retry ends once the
                        // count passes 2000.
                        waitTime = 1;
                    }
                }
            }

			// Both layers are only registered at the end of this method, after everything has been
			// added to them.
			BackgrounLayer = new Layer ();
			BackgrounLayer.ZIndex=0;

            ButtonLayer = new Layer();
            ButtonLayer.ZIndex = 1;

            // Level mode. Every other modeNo takes the endless branch below.
            if (modeNo == 1)
            {
                delayShowTime = 1;
            #region=============1通关模式===============
                if (!hasWon)
                {
                    // A win plays no sound here. Its star sounds come later from Update.
                    AudioManager.Current.PlaySoundEffect("LevelFailed_Sound", false);
                }
           
            #region=====背景======
                // Starts with the generic "di" image. A matching scene case replaces it, and if
                // none matches "di" stays.
                background = new MelraRel.Android.GameFramework.UI.Control.Background();
                background.Image = contentManager.Load<Texture2D>("Textures\\Gameover\\di");
                BackgrounLayer.AddChild(background);

                // If SelectSence matches none of the cases, backgroundName stays empty and
                // unlockIndex stays 0. All the keys below then get built from bare suffixes such
                // as "_Level".
                backgroundName = string.Empty;
                switch (StateManager.Shared.Get<Sence>("SelectSence"))
                {
                    case Sence.Farm:
                        background.Image = contentManager.Load<Texture2D>("Textures\\Choose_level\\nongchang");
                        // SenceName indexes 0 to 4 pair with unlockIndex 1 to 5. This is the same
                        // name list the all-pass loop in Update walks.
                        backgroundName = Config.SenceName[0];
                        unlockIndex = 1;
                        break;
                    case Sence.IsLand:
                        background.Image = contentManager.Load<Texture2D>("Textures\\Choose_level\\xiaodao");
                        backgroundName = Config.SenceName[1];
                        unlockIndex = 2;
                        break;
                    case Sence.YanShi:
                        background.Image = contentManager.Load<Texture2D>("Textures\\Choose_level\\yanshi");
                        backgroundName = Config.SenceName[2];
                        unlockIndex = 3;
                        break;
                    case Sence.Sea:
                        background.Image = contentManager.Load<Texture2D>("Textures\\Choose_level\\haidi");
                        backgroundName =  Config.SenceName[3];
                        unlockIndex = 4;
                        break;
                    case Sence.Forest:
                        background.Image = contentManager.Load<Texture2D>("Textures\\Choose_level\\senlin");
                        backgroundName =  Config.SenceName[4];
                        unlockIndex = 5;
                        break;
                }


                bool lastLevel = false;
                // Reaching level 80 in the current scene counts as the last level. This is read
                // before PassMaxLevel is raised below, so the win that first reaches 80 still
                // shows the Next button.
                if (StateManager.Shared.Get<int>(backgroundName + "PassMaxLevel") >= 80)lastLevel=true;
                //关卡升级
                if (hasWon && StateManager.Shared.Get<int>(backgroundName + "_Level") + 1 > StateManager.Shared.Get<int>(backgroundName + "PassMaxLevel"))
                {
                    // Raises PassMaxLevel only when the level just won is past it. For example,
                    // _Level 5 with PassMaxLevel 5 gives 6 > 5, so it becomes 6. _Level 4 with
                    // PassMaxLevel 5 gives 5 > 5, which is false, so replaying an earlier level
                    // leaves it unchanged.
                    StateManager.Shared.Set<int>(backgroundName + "PassMaxLevel", StateManager.Shared.Get<int>(backgroundName + "PassMaxLevel") + 1);
                }



            #endregion
            #region====按钮start/replay/menu=====
                Button_Replay = new Button();
                Button_Replay.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\btn_replay");
                
                // With a Next button shown, Menu and Next share the row at Y 558 and Replay drops
                // to Y 654. Otherwise Menu and Replay share one row at Y 618.
                if (hasWon && !lastLevel)
                {
                    Button_Replay.Position = new Vector2(236, 654 + iosPositionYAdjust);

                }
                else
                {
                    Button_Replay.Position = new Vector2(341, 618 + iosPositionYAdjust);
                }
                // A centred origin makes Position the button's centre, so the 0.9 press scale
                // shrinks it in place.
                Button_Replay.Origin = new Vector2(Button_Replay.Width / 2, Button_Replay.Height / 2);
                // Pressed plays the click and shrinks the button. Released restores scale 1 and
                // navigates.
                Button_Replay.Pressed += new EventHandler<TouchEventArgs>(Button_Replay_Pressed);

                Button_Replay.Released += new EventHandler<TouchEventArgs>(Button_Replay_Released);

                ButtonLayer.AddChild(Button_Replay);


                Button_Menu = new Button();
                Button_Menu.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\btn_menu");
                Button_Menu.Origin = new Vector2(Button_Menu.Width / 2, Button_Menu.Height / 2);
                Button_Menu.Pressed += new EventHandler<TouchEventArgs>(Button_Menu_Pressed);
                Button_Menu.Released += new EventHandler<TouchEventArgs>(Button_Menu_Released);
                ButtonLayer.AddChild(Button_Menu);

                if (hasWon && !lastLevel)
                {
                    Button_Menu.Position = new Vector2(129, 558+ iosPositionYAdjust);
                }
                else
                {
                    Button_Menu.Position = new Vector2(128, 618 + iosPositionYAdjust);
                }


                // The condition matches the one used for the button positions above, so the freed
                // spot at (341, 558) is exactly where Next goes.
                if (hasWon && !lastLevel)
                {
                Button_Next = new Button();
                Button_Next.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\btn_next");
                Button_Next.Position = new Vector2(341, 558 + iosPositionYAdjust);
                Button_Next.Origin = new Vector2(Button_Next.Width / 2, Button_Next.Height / 2);
                Button_Next.Pressed += new EventHandler<TouchEventArgs>(Button_Next_Pressed);

                Button_Next.Released += new EventHandler<TouchEventArgs>(Button_Next_Released);
                ButtonLayer.AddChild(Button_Next);
                }


                ScoreLabel = new Label();
                if (hasWon)
                {
                    // Config.isChinese is appended to the asset name, so the language variant of
                    // each image is picked by name.
                    ScoreLabel.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\score"+Config.isChinese);
                    ScoreLabel.Position = new Vector2(32, 269 + iosPositionYAdjust);

                }
                else
                {
                    ScoreLabel.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\failscore"+Config.isChinese);
                    // The loss layout sits about 58 pixels lower than the win layout, and the
                    // score labels below shift the same way.
                    ScoreLabel.Position = new Vector2(32, 327 + iosPositionYAdjust);
                }
                ButtonLayer.AddChild(ScoreLabel);

                #endregion
            #region=======分数标签======
                yourScoreLabel = new Label();
                yourScoreLabel.Font = Get<SpriteFont>("Shared", "LargeMoneyFont");

                yourScoreLabel.Color = new Color(255, 230, 0);

                yourScoreLabel.TextStrokeColor = Color.Black;
                yourScoreLabel.TextStrokeWidth = 1f;
                ButtonLayer.AddChild(yourScoreLabel);

                highScoreLabel = new Label();
                highScoreLabel.Font = Get<SpriteFont>("Shared", "MiddleMoneyFont");
                highScoreLabel.Color = new Color(255, 230, 0);
                highScoreLabel.TextStrokeColor = Color.Black;
                highScoreLabel.TextStrokeWidth = 1f;
                ButtonLayer.AddChild(highScoreLabel);

                moneyLabel = new Label();
                moneyLabel.Font = Get<SpriteFont>("Shared", "LargeMoneyFont");

                moneyLabel.Color = new Color(255, 230, 0);
                moneyLabel.ZIndex = 1;
                // Text is set before Origin is computed from Width and Height, so the centre is
                // taken from the measured text.
                moneyLabel.Text = StateManager.Shared.Get<int>("GetMoney").ToString();
                moneyLabel.Origin = new Vector2(moneyLabel.Width / 2, moneyLabel.Height / 2);

                moneyLabel.TextStrokeColor = Color.Black;
                moneyLabel.TextStrokeWidth = 1f;
                ButtonLayer.AddChild(moneyLabel);


                // The coin gain and energy labels are only built on a win, because a loss grants
                // neither.
                if (hasWon)
                {
                    GetMoneyLabel = new Label();
                    GetMoneyLabel.Font = Get<SpriteFont>("Shared", "LargeMoneyFont");

                    GetMoneyLabel.Color = new Color(255, 230, 0);
                    GetMoneyLabel.ZIndex = 1;

                    GetMoneyLabel.TextStrokeColor = Color.Black;
                    GetMoneyLabel.TextStrokeWidth = 1f;
                    ButtonLayer.AddChild(GetMoneyLabel);



                    GetPowLabel = new Label();
                    GetPowLabel.Font = Get<SpriteFont>("Shared", "LargeMoneyFont");

                    GetPowLabel.Color = new Color(255, 230, 0);
                    GetPowLabel.ZIndex = 1;

                    GetPowLabel.TextStrokeColor = Color.Black;
                    GetPowLabel.TextStrokeWidth = 1f;
                    ButtonLayer.AddChild(GetPowLabel);

                }


                if (hasWon)
                {
                    yourScoreLabel.Position = new Vector2(214, 338 + iosPositionYAdjust);
                    highScoreLabel.Position = new Vector2(214, 406 + iosPositionYAdjust);
                    moneyLabel.Position = new Vector2(264, 288 + iosPositionYAdjust);

                    GetMoneyLabel.Position = new Vector2(244, 460 + iosPositionYAdjust);

                    // The fixed "+1" matches the one-unit PhysicalValues step below.
                    GetPowLabel.Text = "+1";
                    GetPowLabel.Position = new Vector2(394, 460 + iosPositionYAdjust);

                    int powVal = StateManager.Shared.Get<int>("PhysicalValues");
                    // A win adds one unit of PhysicalValues, capped at 5. For example, 4 becomes 5
                    // and 5 stays 5. This runs on every visit to this screen after a win.
                    StateManager.Shared.Set<int>("PhysicalValues", powVal + 1 > 5 ? 5 : powVal + 1);
                }
                else
                {
                    // These match the lower failscore image on a loss. No coin or energy labels
                    // exist in this case.
                    yourScoreLabel.Position = new Vector2(213, 395 + iosPositionYAdjust);
                    highScoreLabel.Position = new Vector2(213, 463 + iosPositionYAdjust);
                    moneyLabel.Position = new Vector2(263, 346 + iosPositionYAdjust);
                }

            #endregion
            #region=====大标题=======

                TitleLabel = new Label();
                // The win title sits at Y 34 and the failure title at Y 27, both spanning from X
                // 0.
                if (hasWon)
                {
                    TitleLabel.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\youwin"+Config.isChinese);
                    TitleLabel.Position = new Vector2(0, 34 + iosPositionYAdjust);
                }
                else
                {
                    TitleLabel.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\levelfailed"+Config.isChinese);
                    TitleLabel.Position = new Vector2(0, 27 + iosPositionYAdjust);
                }
                ButtonLayer.AddChild(TitleLabel);

            #endregion
            #region======射击得星======
                int count = 0;
                // The same _Level index the game screen used. Button_Next raises it only when the
                // player moves on.
                int levelIndex = StateManager.Shared.Get<int>(backgroundName + "_Level");
                // The per-level record key is the scene name, then "_Level", then the index. For
                // example, level 7 of a scene uses "<scene>_Level7". SenceLevelData is used
                // without a null check.
                SenceLevelData saveData = StateManager.Shared.Get<SenceLevelData>(backgroundName + "_Level" + levelIndex.ToString());
                if (hasWon)
                {
                    // A loss shows no earned stars, whatever StarNum holds.
                    count = saveData.StarNum;
                }
                else
                {
                    count = 0;
                }
                // This screen only reads Score, HighScore, StarNum and GetCoin, so the level
                // record must already be saved when it opens.
                highScoreLabel.Text = saveData.HighScore.ToString();
                yourScoreLabel.Text = saveData.Score.ToString();
                if (hasWon)
                {
                    GetMoneyLabel.Text = saveData.GetCoin.ToString();
                }

                // This also sizes the flag arrays below, so setStarNum, firstSet, starEffectSet
                // and the getStar entries all share one bound.
                setStarNum = count;

                // Both flag arrays have one entry per earned star. Update walks them up to
                // setStarNum and indexes getStar with the same bound, so StarNum must be between 0
                // and 3.
                firstSet = new bool[setStarNum];
                starEffectSet = new bool[setStarNum];

                for (int i = 0; i < setStarNum; i++)
                {
                    // An entry that is true means that star's grow animation has not finished.
                    // PlayEffectOver clears it, and the next star waits until the previous one is
                    // cleared.
                    firstSet[i] = true;
                }

                for (int i = 0; i < setStarNum; i++)
                {
                    // An entry that is true means that star's sound and particle burst have not
                    // fired yet. Each burst fires once.
                    starEffectSet[i] = true;
                }

                // A score equal to the stored best also counts as a new record, because the saved
                // high score may already hold this run's score.
                if (hasWon && (saveData.Score >= saveData.HighScore))
                {

                    NewRecord = new Label();
                    NewRecord.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\newrecord" + Config.isChinese);

                    // The origin is the badge's centre and the position adds half its size, so at
                    // scale 1 its top-left corner lands on (299, 90). Growing and shrinking then
                    // stay centred.
                    NewRecord.Origin = new Vector2(NewRecord.Width / 2, NewRecord.Height / 2);
                    NewRecord.Position = new Vector2(299, 90+ iosPositionYAdjust) + new Vector2(NewRecord.Width / 2, NewRecord.Height / 2);
                    // Hidden at scale 0 until Update starts the pop-in after delayShowTime.
                    NewRecord.Scale = 0;
                    // ZIndex 10 keeps the badge above the earned stars, which use 5.
                    NewRecord.ZIndex = 10;
                    ButtonLayer.AddChild(NewRecord);
                }

                // Earned stars begin hidden at scale 0 and sit over the grey star1 outlines drawn
                // below at the same spots. Update shows them and scales them up.
                for (int i = 0; i < count; i++)
                {
                    if (!playStarEffect)
                    {
                        playStarEffect = true;
                    }

                    // getStar has three slots, and the positions below cover only indexes 0, 1 and
                    // 2.
                    getStar[i] = new Label();
                    getStar[i].Background = contentManager.Load<Texture2D>("Textures\\Gameover\\star2");

                    if (hasWon)
                    {
                        if (i == 0)
                        {
                            getStar[i].Position = new Vector2(130, 224 + iosPositionYAdjust);
                        }
                        else if (i == 1)
                        {
                            getStar[i].Position = new Vector2(241, 191 + iosPositionYAdjust);
                        }
                        else if (i == 2)
                        {
                            getStar[i].Position = new Vector2(350, 224 + iosPositionYAdjust);
                        }
                    }
                    else
                    {
                        if (i == 0)
                        {
                            getStar[i].Position = new Vector2(130, 276 + iosPositionYAdjust);
                        }
                        else if (i == 1)
                        {
                            getStar[i].Position = new Vector2(241, 242 + iosPositionYAdjust);
                        }
                        else if (i == 2)
                        {
                            getStar[i].Position = new Vector2(350, 276);
                        }
                    }

                    // A centred origin lets PlayEffectOver's scale changes grow the star from its
                    // middle.
                    getStar[i].Origin = new Vector2(getStar[i].Width / 2, getStar[i].Height / 2);
                    // Earned stars start invisible and at scale 0. Update makes them visible, and
                    // a star still waiting its turn stays at scale 0.
                    getStar[i].Visible = false;
                    getStar[i].Scale = 0;

                    // The getStarOff outlines below do not set ZIndex, while these stars use 5 to
                    // draw over them.
                    getStar[i].ZIndex = 5;
                    ButtonLayer.AddChild(getStar[i]);
                }





                // All three empty star outlines are always placed, whatever the count, so stars
                // that were not earned still show their slot.
                for (int i = 0; i < 3; i++)
                {
                    getStarOff[i] = new Label();
                    getStarOff[i].Background = contentManager.Load<Texture2D>("Textures\\Gameover\\star1");



                    if (hasWon)
                    {
                        if (i == 0)
                        {
                            getStarOff[i].Position = new Vector2(130, 224 + iosPositionYAdjust);
                        }
                        else if (i == 1)
                        {
                            getStarOff[i].Position = new Vector2(241, 191 + iosPositionYAdjust);
                        }
                        else if (i == 2)
                        {
                            getStarOff[i].Position = new Vector2(350, 224 + iosPositionYAdjust);
                        }
                    }
                    else
                    {
                        if (i == 0)
                        {
                            getStarOff[i].Position = new Vector2(130, 276 + iosPositionYAdjust);
                        }
                        else if (i == 1)
                        {
                            getStarOff[i].Position = new Vector2(241, 242 + iosPositionYAdjust);
                        }
                        else if (i == 2)
                        {
                            getStarOff[i].Position = new Vector2(350, 276 + iosPositionYAdjust);
                        }
                    }

                    getStarOff[i].Origin = new Vector2(getStarOff[i].Width / 2, getStarOff[i].Height / 2);
                    // Outlines are fully visible from the start. Update never touches them.
                    getStarOff[i].Visible = true;
                    getStarOff[i].Scale = 1;


                    ButtonLayer.AddChild(getStarOff[i]);
                }

                // This single star texture feeds every FeverTimeParticle burst created in Update.
                texturelist = new List<Texture2D>();

                texturelist.Add(contentManager.Load<Texture2D>("Textures\\star"));

            #endregion


            #endregion
            }
            else
            {
                // Endless mode uses the same one-second delay for the record badge.
                delayShowTime = 1;
            #region==============无尽模式==============
            #region======背景======
                background = new MelraRel.Android.GameFramework.UI.Control.Background();
                background.Image = contentManager.Load<Texture2D>("Textures\\Gameover\\di");
                BackgrounLayer.AddChild(background);

            #endregion
            #region======按钮======
                // Endless mode has no Next button, so Button_Next stays null here. Replay and Menu
                // share the row at Y 495.
                Button_Replay = new Button();
                Button_Replay.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\btn_replay");
                Button_Replay.Position = new Vector2(343, 495+iosPositionYAdjust);
                Button_Replay.Origin = new Vector2(Button_Replay.Width / 2, Button_Replay.Height / 2);
                Button_Replay.Pressed += new EventHandler<TouchEventArgs>(Button_Replay_Pressed);
                Button_Replay.Released += new EventHandler<TouchEventArgs>(Button_Replay_Released);
                ButtonLayer.AddChild(Button_Replay);

                Button_Menu = new Button();
                Button_Menu.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\btn_menu");
                Button_Menu.Position = new Vector2(130, 495+iosPositionYAdjust);
                Button_Menu.Origin = new Vector2(Button_Menu.Width / 2, Button_Menu.Height / 2);
                Button_Menu.Pressed += new EventHandler<TouchEventArgs>(Button_Menu_Pressed);
                Button_Menu.Released += new EventHandler<TouchEventArgs>(Button_Menu_Released);
                ButtonLayer.AddChild(Button_Menu);

            #endregion
            #region=====分数及结算标题图片=======
                // Without Chinese, a separate failscore image and the gameover_endless title are
                // used. With Chinese, the single endless_chn title is used and ScoreLabel is never
                // created.
                if (!Config.needChinese)
                {
                    ScoreLabel = new Label();
                    ScoreLabel.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\failscore");
                    ScoreLabel.Position = new Vector2(73, 218+iosPositionYAdjust);
                    ButtonLayer.AddChild(ScoreLabel);

                    TitleLabel = new Label();
                    TitleLabel.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\gameover_endless");
                    TitleLabel.Position = new Vector2(0, 59+iosPositionYAdjust);
                    ButtonLayer.AddChild(TitleLabel);
                }
                else
                {
                    TitleLabel = new Label();
                    TitleLabel.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\endless_chn");
                    TitleLabel.Position = new Vector2(0, 59 + iosPositionYAdjust);
                    ButtonLayer.AddChild(TitleLabel);
                }



            #endregion
            #region========分数标签======
                yourScoreLabel = new Label();
                yourScoreLabel.Font = Get<SpriteFont>("Shared", "LargeMoneyFont");
                yourScoreLabel.Color = new Color(255, 230, 0);
                yourScoreLabel.Position = new Vector2(300, 302+iosPositionYAdjust);
                yourScoreLabel.TextStrokeColor = Color.Black;
                yourScoreLabel.TextStrokeWidth = 1f;
                ButtonLayer.AddChild(yourScoreLabel);

                highScoreLabel = new Label();
                highScoreLabel.Font = Get<SpriteFont>("Shared", "MiddleMoneyFont");
                highScoreLabel.Color = new Color(255, 230, 0);

                highScoreLabel.Position = new Vector2(300, 367+iosPositionYAdjust);

                highScoreLabel.TextStrokeColor = Color.Black;
                highScoreLabel.TextStrokeWidth = 1f;
                ButtonLayer.AddChild(highScoreLabel);

                MoneyLabel = new Label();
                MoneyLabel.Font = Get<SpriteFont>("Shared", "LargeMoneyFont");

                // Text is set first, so the centred origin below is taken from the measured money
                // text.
                MoneyLabel.Text = StateManager.Shared.Get<int>("GetMoney").ToString();
                MoneyLabel.Origin = new Vector2(MoneyLabel.Width / 2, MoneyLabel.Height / 2);

                // The money position differs by layout because the two title images differ.
                if (Config.needChinese)
                {
                    MoneyLabel.Position = new Vector2(275, 234+iosPositionYAdjust);
                }
                else
                {
                    MoneyLabel.Position = new Vector2(295, 238 + iosPositionYAdjust);
                }

                MoneyLabel.Color = new Color(255, 230, 0);
                MoneyLabel.TextStrokeColor = Color.Black;
                MoneyLabel.TextStrokeWidth = 1f;
                ButtonLayer.AddChild(MoneyLabel);








                //赋值

                SenceLevelData saveData = StateManager.Shared.Get<SenceLevelData>("EndLessSaveData");

                // Endless results come from the one fixed "EndLessSaveData" key rather than from a
                // scene and level key. Each label's origin is recomputed after its text so the
                // number stays centred on its position.
                highScoreLabel.Text = saveData.HighScore.ToString();
                highScoreLabel.Origin = new Vector2(highScoreLabel.Width / 2, highScoreLabel.Height / 2);

                yourScoreLabel.Text = saveData.Score.ToString();
                yourScoreLabel.Origin = new Vector2(yourScoreLabel.Width / 2, yourScoreLabel.Height / 2);


                // In endless mode the failure sound plays only when no record was set. A record
                // plays EndlessOver_Sound instead, once the badge settles.
                if (saveData.Score >= saveData.HighScore)
                {
                    // The badge uses the same size, placement and pop-in as in level mode.
                    NewRecord = new Label();
                    NewRecord.Background = contentManager.Load<Texture2D>("Textures\\Gameover\\newrecord"+Config.isChinese);

                    NewRecord.Origin = new Vector2(NewRecord.Width / 2, NewRecord.Height / 2);
                    NewRecord.Position = new Vector2(299, 90 + iosPositionYAdjust) + new Vector2(NewRecord.Width / 2, NewRecord.Height / 2);
                    NewRecord.Scale = 0;
                    NewRecord.ZIndex = 10;
                    ButtonLayer.AddChild(NewRecord);
                }
                else
                {
                    AudioManager.Current.PlaySoundEffect("LevelFailed_Sound", false);
                }
            #endregion
            #endregion
            }






		    // The background layer is added first and the button layer second, matching their
		    // ZIndex 0 and 1.
		    AddLayer(BackgrounLayer);
            AddLayer(ButtonLayer);

            // A second save writes the level progress and energy changes made above. The first
            // save only covered the result and mode.
            StateManager.Shared.Save();

			// The base call comes last, after both layers are registered.
			base.InitScreen ();
		}

		/// <summary>
		/// A ContentManager owned by this screen. Every texture loaded through it is released
		/// together in UnloadContent.
		/// </summary>
		ContentManager contentManager;

		protected override void LoadContent ()
		{
			// The ContentManager uses the game's service provider and the "Content" root, which
			// all the texture paths above are relative to.
			contentManager = new ContentManager((Context as BubbleGame).Services, "Content");

            // The back key leads to the same places as the Menu button.
            BackKeyPressed+=new EventHandler<System.ComponentModel.CancelEventArgs>(GameOverScreen_BackKeyPressed);

			base.LoadContent ();
            // intInitScreen is called here after base.LoadContent, so contentManager already
            // exists when the textures get loaded.
            intInitScreen();
		}

        /// <summary>
        /// Level mode returns to level selection, and any other mode returns to the home page. The
        /// CancelEventArgs is left untouched.
        /// </summary>
        void GameOverScreen_BackKeyPressed(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (modeNo == 1)
            {
                Navigate(new ChooseLevelScreen());
            }
            else
            {
                Navigate(new HomePageScreen());
            }
		}

        private void Current_Refreshed(RecommendApp recommend)
        {
            btn_recommend.Background = recommend.IconTexture;
        }

        private void recommendMenuEntry_Released(object sender, TouchEventArgs e)
        {
        }

        /// <summary>
        /// Replay leaves the _Level index unchanged, so PropertyChooseScreen starts the same level
        /// again.
        /// </summary>
        private void Button_Replay_Released(object sender, TouchEventArgs e)
        {
            Button_Replay.Scale = 1f;
            Navigate(new PropertyChooseScreen());
        }

        /// <summary>
        /// Shrinks the button to 0.9 for press feedback. The Released handler restores scale 1.
        /// </summary>
        private void Button_Replay_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");

            Button_Replay.Scale = 0.9f;
        }

        /// <summary>
        /// Goes to the same destinations as the back key, by modeNo.
        /// </summary>
        private void Button_Menu_Released(object sender, TouchEventArgs e)
        {
            Button_Menu.Scale = 1f;

            if (modeNo == 1)
            {
                Navigate(new ChooseLevelScreen());
            }
            else
            {
                Navigate(new HomePageScreen());
            }


        }

        private void Button_Menu_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");

            Button_Menu.Scale = 0.9f;
        }




        /// <summary>
        /// Only reachable after a level-mode win below the last level, which is the only case where
        /// this button exists.
        /// </summary>
        private void Button_Next_Released(object sender, TouchEventArgs e)
        {
            Button_Next.Scale = 1f;

            // Moving on raises the current level index before navigating, so the next screen reads
            // the new level from StateManager.
            StateManager.Shared.Set<int>(backgroundName + "_Level", StateManager.Shared.Get<int>(backgroundName + "_Level") + 1);
            Navigate(new PropertyChooseScreen());
        }

        /// <summary>
        /// Same press feedback as the other buttons: a click sound and a 0.9 scale.
        /// </summary>
        private void Button_Next_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");

            Button_Next.Scale = 0.9f;
        }




        /// <summary>
        /// Seconds since the screen's first Update, summed from each frame's millisecond part.
        /// </summary>
        float delayTime = 0;

        /// <summary>
        /// Set once delayTime reaches 2.5 seconds.
        /// </summary>
        bool hasShowAD = false;

        /// <summary>
        /// Seconds counter that holds the star animation back for 0.5 seconds.
        /// </summary>
        float delayPlayStarEffect = 0;

        /// <summary>
        /// A one-frame trigger. Update sets it and clears it in the same frame after running the
        /// tips and unlock checks.
        /// </summary>
        bool effectPlayOver = false;

        /// <summary>
        /// A latch so the completion check in Update sets effectPlayOver at most once.
        /// </summary>
        bool setOneTime = false;

	    /// <summary>
	    /// Becomes true once the record badge has settled at scale 1. In level mode this is what
	    /// ends the waiting.
	    /// </summary>
	    bool newRecordShow = false;

        /// <summary>
        /// One slot per star position. Only the first setStarNum slots are filled.
        /// </summary>
        Label[] getStar = new Label[3];

        /// <summary>
        /// The three outline stars, which are always filled.
        /// </summary>
        Label[] getStarOff = new Label[3];

        /// <summary>
        /// True while the record badge grows toward 2, and false after it snaps back to 1.
        /// </summary>
        bool addScale = true;

        /// <summary>
        /// One burst per star slot. A slot stays null until that star's burst fires, and Update and
        /// Draw skip null slots.
        /// </summary>
        FeverTimeParticle[] starTimeParticle = new FeverTimeParticle[3];

        //一定要播放动画
        bool[] firstSet;

        //星星音效
        bool[] starEffectSet;

		/// <summary>
		/// Runs every frame in this order: the ad retry, the star sequence, the one-time level-mode
		/// checks, the record badge, then the particle updates before the base update.
		/// </summary>
		public override void Update (TimeSpan elapsedTime, TimeSpan totalTime)
		{
            if (waitTime > 0)
            {
                // TimeSpan.Milliseconds is only the millisecond part (0 to 999) of the frame time,
                // not the total, so a frame longer than a second adds less than its real length.
                waitTime += elapsedTime.Milliseconds;
                // When the ad is ready it is shown and the retry stops. When it is not, the retry
                // continues until the count passes 2000, then gives up.
                if (waitTime > 1000)
                {
                    if (AdmobHelper.IsAdIsReady())
                    {
                        (Game.Activity as BubbleActivity).isIsAdShowd = true;
                        AdmobHelper.showIsAd();
                        waitTime = 0;
                    }
                    else if (waitTime>2000)
                    {
                        waitTime = 0;
                    }
                }
            }
            


            // With 0.001 per millisecond this counts seconds. For example, 60 frames of 16 ms add
            // up to 0.96 s, so the stars start after about 32 such frames.
            delayPlayStarEffect += ((float)elapsedTime.Milliseconds) * 0.001f;

            
            if(playStarEffect && delayPlayStarEffect>=0.5f)
            {


                // Star i starts animating only after star i-1 finishes, which gives the staggered
                // sequence. The first star plays "StarGive_Sound", and later stars play
                // "StarGive2_Sound" and "StarGive3_Sound".
                for (int i = 0; i < setStarNum; i++)
                {
                    // Every earned star is set visible each frame, but a star waiting its turn
                    // stays at scale 0 until it starts growing.
                    getStar[i].Visible = true;
                    
                    if (i == 0)
                    {
                        
                        // The first call both advances the star and tests whether it has finished.
                        // While it has not, the burst and sound fire once, on the star's first
                        // growing frame.
                        if (!PlayEffectOver(getStar[i], i))
                        {
                            if (starEffectSet[i])
                            {
                                AudioManager.Current.PlaySoundEffect("StarGive_Sound",false);
                                starEffectSet[i] = false;
                                starTimeParticle[i] =new FeverTimeParticle(new Vector2(getStar[i].Position.X, getStar[i].Position.Y), 20, texturelist, 1f);
                            }
                            // This is a second step in the same frame, so each star grows by about
                            // 0.12 per frame while it animates.
                            PlayEffectOver(getStar[i], i);
                        }
                    }
                    else
                    {
                        // Star i waits until star i-1's firstSet flag has been cleared by
                        // PlayEffectOver.
                        if (!firstSet[i - 1])
                        {
                            if (!PlayEffectOver(getStar[i], i))
                            {
                                if (starEffectSet[i])
                                {
                                    // The sound name is built from the index. For example, i = 1
                                    // gives "StarGive2_Sound".
                                    AudioManager.Current.PlaySoundEffect("StarGive" + (i + 1).ToString() + "_Sound", false);
                                    starEffectSet[i] = false;
                                    starTimeParticle[i] = new FeverTimeParticle(new Vector2(getStar[i].Position.X, getStar[i].Position.Y), 20, texturelist, 1f);
                                }
                                PlayEffectOver(getStar[i], i);
                            }
                        }
                    }

                }

            }

            // This runs only in level mode. Once every earned star has reached scale 1, or the
            // record badge has settled, effectPlayOver fires once for the tips and unlock checks
            // below.
            if (!setOneTime)
            {
                if (modeNo == 1)
                {
                    // Without a badge, completion means all earned stars have settled. With a
                    // badge, only the badge is awaited and the stars are not checked.
                    if (NewRecord == null)
                    {
                        bool startEffectOver = false;

                        // With zero stars the loop never runs and startEffectOver stays false, so
                        // a loss without a record never triggers the unlock and tips checks.
                        for (int i = 0; i < setStarNum; i++)
                        {
                            startEffectOver = true;

                            // PlayEffectOver sets scale 1 and clears firstSet together, so both
                            // must show that it has finished for each star.
                            if (getStar[i].Scale != 1 || firstSet[i])
                            {
                                startEffectOver = false;
                                break;
                            }
                        }

                        if (startEffectOver)
                        {
                            setOneTime = true;
                            effectPlayOver = true;
                        }
                    }
                    else
                    {
                        if (newRecordShow)
                        {
                            setOneTime = true;
                            effectPlayOver = true;
                        }
                    }
                }
            }

            if (effectPlayOver)
            {
                effectPlayOver = false;


                bool lastLevel = false;
                // This is recomputed from PassMaxLevel after InitScreen may have raised it. For
                // example, a win that lifts PassMaxLevel from 79 to 80 showed the Next button in
                // InitScreen, but counts as the last level here.
                if (StateManager.Shared.Get<int>(backgroundName + "PassMaxLevel") >= 80)lastLevel=true;


                bool lastLevelAllPass = false;
                // This requires every scene to be above 80, which is strictly past the >= 80 used
                // for lastLevel. It stops at the first scene that is not.
                for (int i = 0; i < Config.SenceName.Length;i++ )
                {
                    if (StateManager.Shared.Get<int>(Config.SenceName[i] + "PassMaxLevel") > 80)
                    {
                        lastLevelAllPass = true;
                    }
                    else
                    {
                        lastLevelAllPass = false;
                        break;
                    }
                }


                if (hasWon)
                {
                    // AllPassTipsShow is set before the popup, so the all-pass tip appears at most
                    // once.
                    if (lastLevel && !StateManager.Shared.Get<bool>("AllPassTipsShow"))
                    {
                        if (lastLevelAllPass)
                        {
                            StateManager.Shared.Set<bool>("AllPassTipsShow", true);
                            Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -2));
                        }
                    }
                }


                //关卡解锁
                if (StateManager.Shared.Get<int>(backgroundName + "_TotalStarNum") >= 120
            && !StateManager.Shared.Get<bool>(backgroundName + "_UnLoackTipsShow") && unlockIndex <= 4)
                {
                    // The per-scene flag is set first, so each scene's unlock tip shows once.
                    StateManager.Shared.Set<bool>(backgroundName + "_UnLoackTipsShow", true);

                    // Each unlock tip raises MaxChooseProNum by one, up to 3. For example, 2
                    // becomes 3 and 3 stays 3.
                    if (StateManager.Shared.Get<int>("MaxChooseProNum") < 3)
                    {
                        StateManager.Shared.Set<int>("MaxChooseProNum", StateManager.Shared.Get<int>("MaxChooseProNum") + 1);
                    }

                    // tipsIndex is the scene's unlockIndex, which is 1 to 4 here. The all-pass tip
                    // uses -2.
                    Popup(new TipsScreen(), new NavigationParameter("tipsIndex", unlockIndex));
                }
            }



            // This timer gates the new-record pop-in against delayShowTime (1 second in both
            // modes) and sets hasShowAD after 2.5 seconds.
            delayTime += ((float)elapsedTime.Milliseconds) * 0.001f;

            // The badge grows from 0 by 0.1 per frame to 2, then snaps to 1. The next frame sees
            // scale <= 1 with addScale false and marks it shown.
            if (!newRecordShow && delayTime >= delayShowTime && NewRecord != null)
            {
                if (NewRecord.Scale <= 1 && !addScale)
                {
                    newRecordShow = true;
                    NewRecord.Scale = 1;
                    // Only modeNo 2 plays the endless record sound when the badge settles.
                    if (modeNo == 2)
                    {
                        AudioManager.Current.PlaySoundEffect("EndlessOver_Sound",false);
                    }
                }

                // The badge reaches 2 from 0 after about 20 frames at 0.1 each.
                if (NewRecord.Scale < 2 && addScale)
                {
                    NewRecord.Scale += 0.1f;
                }

                // Snapping back to 1 and clearing addScale makes the next frame's first check mark
                // the badge as shown.
                if (NewRecord.Scale >= 2)
                {
                    addScale = false;
                    NewRecord.Scale = 1;
                }




            }

            // Latches once, 2.5 seconds after the screen's first Update.
            if (delayTime >= 2.5f && !hasShowAD)
            {
                hasShowAD = true;
            }




            // Bursts keep updating every frame after their star has settled, because slots are
            // never cleared.
            for (int i = 0; i < starTimeParticle.Length; i++)
            {
                if (starTimeParticle[i] != null)
                {
                    starTimeParticle[i].Update(elapsedTime);
                }
            }

			base.Update (elapsedTime, totalTime);
		}

		public override void Draw (AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
		{
			// Particles are drawn after the base layers, so the bursts show above the buttons and
			// stars.
			base.Draw (spriteBatch, elapsedTime, totalTime);

            for (int i = 0; i < starTimeParticle.Length; i++)
            {
                if (starTimeParticle[i] != null)
                {
                    starTimeParticle[i].Draw(spriteBatch);
                }
            }
		}

        /// <summary>
        /// Returns false while the star is still growing and true once it has settled. The firstSet
        /// flag it clears lets the next star start and lets the level-mode completion check pass.
        /// </summary>
        bool PlayEffectOver(Label effectLabel, int index)
        {
            // Scale goes up by 0.06 per frame until it passes 2 (about 34 steps from 0), then
            // snaps back to 1 and clears the flag. Once cleared, every later call returns true.
            if (effectLabel.Scale <= 2 && firstSet[index])
            {
                // Steps of 0.06 from 0 pass 2 after 34 calls. Update makes two calls per frame, so
                // this takes about 17 frames.
                effectLabel.Scale += 0.06f;
            }
            else
            {
                // The snap to 1 is the finished state. Later calls land here again, because
                // firstSet is now false, and keep returning true.
                effectLabel.Scale = 1;
                firstSet[index] = false;

                return true;
            }

            return false;
        }

		public override void UnloadContent ()
		{
			// This unloads everything loaded through this screen's own ContentManager, including
			// the particle texture list and the star sprites.
			contentManager.Unload();

			// The base unload runs after this screen's own content has been released.
			base.UnloadContent ();
		}

    }
}
