/*
 * Drives the game's puzzle mode end to end through the shared GameFixture and checks both the
 * screens' private fields and the values in StateManager.Shared. Each test starts at the home
 * screen and walks from screen to screen by tapping named controls or sending pointer touches. The
 * constructor registers the state keys the tests change with a Kept object, and Dispose returns to
 * the home screen before disposing it. OpenFarm, PlayFarmLevel and Play build on one another: open
 * the Farm level list, tap a level, press play, then shoot until the level screen loses focus. The
 * rules section builds LevelGameScreen objects off-screen from text rows and calls their private
 * methods by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Bubble.Screens;
using Bubble.Sprites;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Microsoft.Xna.Framework;
using Xunit;
using static Bubble.Tests.GameFixture;

namespace Bubble.Tests
{
    /// <summary>The puzzle chain from the home page, one test per job, then the rules under it. Input goes
    /// through each screen's own path: CheckInput at a control's position, or TouchPanel for gestures.</summary>
    [Collection("game")]
    public sealed class PuzzleTests : IDisposable
    {
        /// <summary>
        /// Shared by every test in the "game" collection, which xUnit runs one after another, so
        /// screens and state left by one test meet the next unless Dispose puts them back.
        /// </summary>
        readonly GameFixture fixture;
        readonly Kept kept;
        /// <summary>
        /// Scene prefixes for the per-scene state keys, such as "FarmPassMaxLevel" and
        /// "Farm_TotalStarNum".
        /// </summary>
        static readonly string[] Scenes = { "Farm", "Island", "YanShi", "Sea", "Forest" };
        /// <summary>
        /// Every test reads and writes game state through this one shared manager, the same one the
        /// screens use.
        /// </summary>
        static StateManager Sm => StateManager.Shared;
        BubbleGame Game => fixture.Game;

        public PuzzleTests(GameFixture fixture)
        {
            this.fixture = fixture;
            // Go home before taking the snapshot, so the values the Kept object holds are the ones
            // in force once no level screen is running.
            fixture.ToHome();
            var bank = Game.variableBank;
            var (take, mode) = (bank.puzzleTakePro, Game.CurrentGameMode);
            // The boost list and game mode live on the game object rather than in the state
            // manager, so they are put back by a Then action instead of by Keep.
            kept = new Kept().Then(() => { bank.puzzleTakePro = take; Game.CurrentGameMode = mode; });
            // Each test starts with an empty list here, so boosts taken in an earlier test cannot
            // reach the level screen.
            bank.puzzleTakePro = new List<int>();
            // Four int keys and two bool keys for each of the five scenes, thirty keys in all.
            foreach (var s in Scenes)
                kept.Keep<int>(s + "PassMaxLevel", s + "_TotalStarNum", s + "_Level", s + "LastPlayLevel").Keep<bool>(s + "_CoinUnlock", s + "_UnLoackTipsShow");
            kept.Keep<SenceLevelData>("Farm_Level1", "Farm_Level2", "Farm_Level3")
                .Keep<int>("GetMoney", "PhysicalValues", "MaxChooseProNum", "Score", "Combo", "TipsIndex", "LastPlayLevel", "EarthPressdIndex", "GameModel")
                .Keep<bool>("IsPlayMusics", "IsPlaySounds", "AllPassTipsShow", "ChooseLifePro", "LevelUp", "LevelComplete", "TurnToGameOver", "GameOverResult", "ShowHelpScreen")
                .Keep<float>("EarthRotation").Keep<GameState>("GameState").Keep<Sence>("SelectSence").Keep<DateTime>("BonusTimeStart");
            // Marks all five help lessons as seen so that lesson layers stay hidden; the
            // level-load test sets TipsHelp1 back to false to see the Farm level 1 lesson.
            for (int i = 1; i <= 5; i++) kept.Set("TipsHelp" + i, true);
            // ShootType 1 is the mode in which releasing the pointer fires; the pause test
            // switches to type 2, where releasing only aims.
            kept.Set("HasShowHelpScreen", true).Set("ShootType", 1).Set("FarmLastPlayLevel", 0).Set("Farm_UnLoackTipsShow", true)
                .Set("SetStartRecordTime", false);   // the stamina clock starts afresh
        }

        /// <summary>
        /// The finally block hands the state back even when ToHome throws, and it runs only after
        /// the screens have been left, so no screen writes over the restored values.
        /// </summary>
        public void Dispose() { try { fixture.ToHome(); } finally { kept.Dispose(); } }


        /// <summary>
        /// Finds a non-public instance method from the runtime types of the arguments, so no
        /// argument may be null and a bool is matched as bool. With no arguments the type array is
        /// empty and the parameterless overload is picked. If no method matches, GetMethod returns
        /// null and the call throws a NullReferenceException.
        /// </summary>
        static object Call(object o, string name, params object[] args) => o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, args.Select(a => a.GetType()).ToArray()).Invoke(o, args);

        /// <summary>
        /// The button's position lies in the scrolling ButtonLayer, so the layer's current offset
        /// is added and the sum is put through the screen's TransformMatrix to get the point Finger
        /// presses. Levels are 1-based: level 1 is btn_Back[0].
        /// </summary>
        Vector2 LevelButton(ChooseLevelScreen cl, int level) =>
            Vector2.Transform(Field<Button[]>(cl, "btn_Back")[level - 1].Position + Field<Layer>(cl, "ButtonLayer").Position, cl.TransformMatrix);

        /// <summary>
        /// Each On&lt;T&gt; call is made before the tap, so the tap goes to the screen that must be
        /// in front at that step.
        /// </summary>
        ChooseLevelScreen OpenFarm()
        {
            fixture.Tap(fixture.On<HomePageScreen>(), "btn_puzzle");
            fixture.Tap(fixture.On<SceneChooseScreen>(), "btn_nongchang");
            return fixture.On<ChooseLevelScreen>();
        }

        /// <summary>
        /// Finger with the same start and end point is a press and release without movement, which
        /// the list takes as a tap rather than a scroll. Pressing PlayButton costs one stamina
        /// point, as the boost test shows going from 3 to 2.
        /// </summary>
        LevelGameScreen PlayFarmLevel(int level)
        {
            var cl = OpenFarm();
            var at = LevelButton(cl, level);
            fixture.Finger(at, at);
            fixture.Tap(fixture.On<PropertyChooseScreen>(), "PlayButton");
            return fixture.On<LevelGameScreen>();
        }

        /// <summary>
        /// ExsitBubble is a jagged grid with null for empty cells; this returns only the bubbles
        /// that are present, in row order.
        /// </summary>
        static List<BubbleSprite> Board(LevelGameScreen lg) => Field<BubbleSprite[][]>(lg, "ExsitBubble").SelectMany(r => r).Where(b => b != null).ToList();

        /// <summary>Shoots with the pointer until the level leaves the screen: at a bubble of the shooter's colour
        /// that is in plain sight to win, or at another colour to lose.</summary>
        bool Play(LevelGameScreen lg, bool win, int shots = 80)
        {
            // Set once the second danger line label has been seen after any shot, and never
            // cleared, so the caller learns whether the board ever came close to the bottom.
            bool danger = false;
            // The shooter's position, used as the origin for the line-of-sight test below.
            var from = new Vector2(245, 670);
            // The loop stops when the shots run out or when the level loses focus to the game-over
            // screen or the save-me notice.
            for (int n = 0; n < shots && fixture.Focus == lg; n++)
            {
                // Waits up to 600 until either the level has left the front or the last shot has
                // landed and a new player bubble is loaded.
                Assert.True(fixture.WaitFor(() => fixture.Focus != lg || (!Field<bool>(lg, "fire") && Field<BubbleSprite>(lg, "playerSprite") != null), 600));
                var cells = Board(lg);
                if (fixture.Focus != lg || cells.Count == 0) break;
                var kind = Field<BubbleSprite>(lg, "playerSprite").kind;
                var offset = Field<Layer>(lg, "BubbleLayer").Position;
                // A target is in plain sight when every other bubble lies either beyond it along
                // the aim direction or more than 40 pixels from the line to it. Example: aiming
                // from (245,670) at (245,270), the length is 400 and the direction is (0,-1). A
                // bubble at (265,470) gives v=(20,-200), a dot product of 200 and a cross product
                // of 20, so it blocks the shot.
                bool Seen(BubbleSprite t)
                {
                    var d = t.Position + offset - from; var u = Vector2.Normalize(d);
                    return cells.All(o => { var v = o.Position + offset - from; return o == t || Vector2.Dot(v, u) > d.Length() || Math.Abs(u.X * v.Y - u.Y * v.X) > 40; });
                }
                // gridX is the row (BareLevel passes the row first), so the lowest visible rows
                // come first, and within a row the bubble nearest the shooter's x of 245 comes
                // first.
                var low = cells.Where(Seen).OrderByDescending(b => b.gridX).ThenBy(b => Math.Abs(b.Position.X - 245));
                // to win, a bubble of the shooter's colour that has one of its colour beside it, so that the shot takes three:
                // a lone one makes a pair that can grow into a chain down to the line
                var pick = (win ? low.Where(b => b.kind == kind).OrderByDescending(b => cells.Count(o => o.kind == kind && Vector2.Distance(o.Position, b.Position) < 50)).FirstOrDefault()
                    : low.FirstOrDefault(b => b.kind != kind)) ?? low.FirstOrDefault() ?? cells[0];
                var aim = pick.Position + offset;
                aim.Y = Math.Max(aim.Y, 76);
                // Under shoot type 1, the press, move and release make up one aimed shot that
                // fires on release.
                fixture.Touch(lg, aim, InputType.Pressed, InputType.Moved, InputType.Released);
                danger |= Field<Label[]>(lg, "linelabel")[1].Visible;
            }
            return danger;
        }

        // ---- one test per job ----

        [Fact]
        public void SceneChooseShowsStarsAndOpensALockedSceneForCoins()
        {
            // Farm has 100 stars and Island none; the coin flag starts false and 1500 coins is
            // less than the 2000 the unlock asks for.
            kept.Set("Farm_TotalStarNum", 100).Set("Island_TotalStarNum", 0).Set("Farm_CoinUnlock", false).Set("GetMoney", 1500).Set("MaxChooseProNum", 1);
            fixture.Tap(fixture.On<HomePageScreen>(), "btn_puzzle");
            var sc = fixture.On<SceneChooseScreen>();
            Assert.Equal("100/240", Field<Label[]>(sc, "starNumLabel")[0].Text);
            // A scene that is still locked has no star label at all.
            Assert.Null(Field<Label[]>(sc, "starNumLabel")[1]);

            fixture.Tap(sc, "btn_xiaodao");
            Assert.True(Field<Layer>(sc, "UnlockLayer").Visible);
            Assert.Equal("2000", Field<Label>(sc, "needCoin").Text);
            fixture.Tap(sc, "UnlockButton");
            var tips = fixture.On<TipsScreen>();
            // -3 is the not-enough-coins notice, also seen for a refill and for a boost in the
            // coin-notice test.
            Assert.Equal(-3, Field<int>(tips, "tipsIndex"));
            fixture.Tap(tips, "Button_Cancel");
            Assert.Same(sc, fixture.On<SceneChooseScreen>());
            // Cancelling the notice leaves the same scene screen in front and charges nothing.
            Assert.Equal(1500, Sm.Get<int>("GetMoney"));

            Sm.Set("GetMoney", 2600);
            fixture.Tap(sc, "UnlockButton");
            // 2600 - 2000 = 600, and the purchase is stored under Farm_CoinUnlock, which then
            // gives Island a star label.
            Assert.Equal(600, Sm.Get<int>("GetMoney"));
            Assert.True(Sm.Get<bool>("Farm_CoinUnlock"));
            Assert.Equal("0/240", Field<Label[]>(sc, "starNumLabel")[1].Text);
            fixture.Tap(sc, "btn_xiaodao");
            fixture.On<ChooseLevelScreen>();
            // With the scene open, the same button that asked for coins now leads into the level
            // list and selects Sence.IsLand.
            Assert.Equal(Sence.IsLand, Sm.Get<Sence>("SelectSence"));
        }

        [Fact]
        public void ChooseLevelShowsLevelsAndStarsScrollsAndRefillsStamina()
        {
            // FarmPassMaxLevel 3 opens levels 1 to 3. Only level 2 keeps a record, with two stars,
            // because levels 1 and 3 are removed next.
            kept.Set("FarmPassMaxLevel", 3).Set("Farm_Level2", new SenceLevelData { StarNum = 2, MaxStarNum = 2 }).Set("PhysicalValues", 2).Set("GetMoney", 300);
            Sm.Remove("Farm_Level1"); Sm.Remove("Farm_Level3");
            var cl = OpenFarm();
            var buttons = Field<Button[]>(cl, "btn_Back");
            Assert.Equal(80, buttons.Length);
            // Open levels are named Button_N and closed ones Button_N_Locked; level 4 is the first
            // closed one here.
            Assert.Equal(new[] { "Button_3", "Button_4_Locked", "Button_80_Locked" }, new[] { buttons[2].Name, buttons[3].Name, buttons[79].Name });
            Assert.Equal(80 + 2, Field<Layer>(cl, "ButtonBackLayer").Children.Length);   // 80 numbers and level 2's two stars
            Assert.Equal("2", Field<Label>(cl, "PhysincValuesLabel").Text);

            var list = Field<Layer>(cl, "ButtonLayer");
            // A drag upward from y 600 to 240 in ten 40-pixel steps. After 60 frames the list must
            // have moved more than 200 up.
            fixture.Finger(Enumerable.Range(0, 10).Select(i => new Vector2(240, 600 - 40 * i)).ToArray());
            fixture.Frames(60);
            Assert.True(list.Position.Y < -200, "scrolled to " + list.Position.Y);
            fixture.Finger(Enumerable.Range(0, 10).Select(i => new Vector2(240, 240 + 40 * i)).ToArray());
            fixture.Frames(60);
            // Dragging back down brings the list to its top and no further; the small range allows
            // for the settle motion.
            Assert.InRange(list.Position.Y, -5, 0.5);

            fixture.Tap(cl, "AddButton");
            var tips = fixture.On<TipsScreen>();
            // Index 0 is the stamina refill notice.
            Assert.Equal(0, Field<int>(tips, "tipsIndex"));
            fixture.Tap(tips, "PayCoinButton");
            fixture.On<ChooseLevelScreen>();
            fixture.Frames(2);
            // The refill costs 100 coins (300 to 200) and fills stamina from 2 to 5. The Frames(2)
            // before this lets the closed notice's effect reach the shared state.
            Assert.Equal((200, 5), (Sm.Get<int>("GetMoney"), Sm.Get<int>("PhysicalValues")));
            // With stamina full, the add button turns off.
            Assert.False(Field<Button>(cl, "AddButton").Enabled);

            var at = LevelButton(cl, 2);
            fixture.Finger(at, at);
            fixture.On<PropertyChooseScreen>();
            // Choosing a level stores its number under Farm_Level, which the following screens
            // read.
            Assert.Equal(2, Sm.Get<int>("Farm_Level"));
        }

        [Fact]
        public void PropertyChooseChargesBoostsAndPlayTakesOneStaminaThenTheBoostsWork()
        {
            // With stamina 0, pressing play must offer the refill instead of starting the level.
            kept.Set("FarmPassMaxLevel", 1).Set("MaxChooseProNum", 2).Set("GetMoney", 200).Set("PhysicalValues", 0);
            var cl = OpenFarm();
            var at = LevelButton(cl, 1);
            fixture.Finger(at, at);
            var pc = fixture.On<PropertyChooseScreen>();
            fixture.Tap(pc, "PlayButton");
            var tips = fixture.On<TipsScreen>();
            Assert.Equal(0, Field<int>(tips, "tipsIndex"));
            fixture.Tap(tips, "Button_Cancel");
            fixture.On<PropertyChooseScreen>();

            Sm.Set("PhysicalValues", 3);
            fixture.Tap(pc, "BomboButton"); fixture.Tap(pc, "LineButton"); fixture.Tap(pc, "BaidaButton");
            // MaxChooseProNum 2 gives two slots. The bomb and the aim line fill them for a total
            // of 70, so the third pick is refused.
            Assert.Equal("70", Field<Label>(pc, "CostMoneyLabel").Text);   // two slots: the wildcard finds none free
            fixture.Tap(pc, "ProLabel1");                           // gives the aim line back
            fixture.Tap(pc, "BaidaButton");
            // With the aim line dropped, the bomb and the wildcard together cost 50.
            Assert.Equal("50", Field<Label>(pc, "CostMoneyLabel").Text);
            fixture.Tap(pc, "PlayButton");
            var lg = fixture.On<LevelGameScreen>();
            // Starting the level charges the boosts (200 - 50 = 150) and one stamina point (3 - 1
            // = 2).
            Assert.Equal((150, 2), (Sm.Get<int>("GetMoney"), Sm.Get<int>("PhysicalValues")));

            foreach (var (boost, kind) in new[] { ("bomboSprite", BubbleKind.Bomb), ("baidaSprite", BubbleKind.Special) })
            {
                Assert.True(fixture.WaitFor(() => !Field<bool>(lg, "fire") && Field<BubbleSprite>(lg, "playerSprite") != null));
                // Tapping a boost's sprite loads it as the next shot, and since only one of each
                // was bought, its sprite field becomes null.
                fixture.Tap(lg, Field<BubbleSprite>(lg, boost));
                Assert.Equal(kind, Field<BubbleSprite>(lg, "playerSprite").kind);
                Assert.Null(Field<BubbleSprite>(lg, boost));
                int before = Board(lg).Count;
                // Aims at the lowest bubble nearest the middle, in the same order Play uses, so
                // the boosted shot has a clear path.
                var target = Board(lg).OrderByDescending(b => b.gridX).ThenBy(b => Math.Abs(b.Position.X - 245)).First().Position + Field<Layer>(lg, "BubbleLayer").Position;
                fixture.Touch(lg, target, InputType.Pressed, InputType.Released);
                Assert.True(fixture.WaitFor(() => !Field<bool>(lg, "fire") && Field<BubbleSprite>(lg, "playerSprite") != null));
                Assert.True(Board(lg).Count < before, boost + " burst nothing");
            }
        }

        [Fact]
        public void LevelLoadsFromItsFileAimsShootsSwapsTeachesAndIsWonByClearingTheBoard()
        {
            // Every scene is marked past level 80, so winning has no next level and brings the
            // all-cleared notice. TipsHelp1 false brings back the Farm level 1 lesson.
            kept.Set("FarmPassMaxLevel", 81).Set("TipsHelp1", false).Set("GetMoney", 100).Set("PhysicalValues", 5);
            foreach (var s in Scenes) Sm.Set(s + "PassMaxLevel", 81);
            kept.Set("AllPassTipsShow", false); Sm.Remove("Farm_Level1");
            var lg = PlayFarmLevel(1);

            // The first Item element of the Farm level file holds level 1, and its Row1 to Row3
            // strings are read by character position, one character per column.
            var rows = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Content", "SenceFarmLevelData.xml")).Root.Elements("Item").First();
            var codes = new Dictionary<char, BubbleKind> { ['Y'] = BubbleKind.Yellow, ['R'] = BubbleKind.Red, ['B'] = BubbleKind.Blue };
            var grid = Field<BubbleSprite[][]>(lg, "ExsitBubble");
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 10; c++)
                {
                    char code = rows.Element("Row" + (r + 1)).Value[c];
                    // Y, R and B map to the three colours; any other character must leave its cell
                    // empty.
                    Assert.Equal(codes.ContainsKey(code) ? codes[code] : (BubbleKind?)null, grid[r][c]?.kind);
                }

            Assert.True(Field<Layer>(lg, "StudyLayer").Visible);   // the Farm level 1 lesson
            var player = Field<BubbleSprite>(lg, "playerSprite").kind;
            var next = Field<BubbleSprite>(lg, "nextSprite").kind;
            // A touch at the next-bubble spot swaps the player and next bubbles instead of
            // shooting, and it hides the lesson's hand label.
            fixture.Touch(lg, new Vector2(125, 678), InputType.Pressed, InputType.Released);
            Assert.Equal((next, player), (Field<BubbleSprite>(lg, "playerSprite").kind, Field<BubbleSprite>(lg, "nextSprite").kind));
            Assert.False(Field<Label>(lg, "HandLable").Visible);

            fixture.Touch(lg, new Vector2(100, 300), InputType.Pressed, InputType.Moved);
            // From the shooter at (245,670) to (100,300) the offset is (-145,-370). angle is the
            // acos of 145 over the length of about 397.4, roughly 1.197 radians, checked to three
            // decimals.
            Assert.Equal(Math.Acos(145 / Math.Sqrt(145 * 145 + 370 * 370)), Field<double>(lg, "angle"), 3);
            // Pressing and moving only aims; the shot goes on release.
            Assert.False(Field<bool>(lg, "fire"));
            fixture.Touch(lg, new Vector2(100, 300), InputType.Released);
            Assert.True(Field<bool>(lg, "fire"));

            Play(lg, win: true);
            var over = fixture.On<GameOverScreen>();
            Assert.True(Field<bool>(over, "hasWon"));
            // No next-level button is made once every scene is past level 80.
            Assert.Null(Field<Button>(over, "Button_Next"));               // every scene is past level 80
            Assert.Equal(-2, Field<int>(fixture.On<TipsScreen>(), "tipsIndex"));   // the all-cleared notice
            Assert.True(Sm.Get<bool>("AllPassTipsShow"));
        }

        [Fact]
        public void DangerLineSaveMeDoublesItsPriceAndAFullBoardLosesTheLevel()
        {
            // 250 coins covers the first save at 100 but not the second at 200.
            kept.Set("FarmPassMaxLevel", 1).Set("GetMoney", 250).Set("PhysicalValues", 5);
            var lg = PlayFarmLevel(1);
            // Up to 200 losing shots must fill the board far enough to show the danger line before
            // the save-me notice appears.
            Assert.True(Play(lg, win: false, shots: 200), "no danger line");
            var saveMe = fixture.On<TipsScreen>();
            // -4 is the save-me notice; its first price is 100.
            Assert.Equal(-4, Field<int>(saveMe, "tipsIndex"));
            Assert.Equal("100", Field<Label>(saveMe, "SaveCostMoney").Text);
            var board = Field<Layer>(lg, "BubbleLayer");
            float low = board.Position.Y;
            fixture.Tap(saveMe, "SaveMeButton");
            fixture.On<LevelGameScreen>();
            Assert.Equal(150, Sm.Get<int>("GetMoney"));
            // Paying 100 leaves 150 coins, and the bubble layer moves up by 120 pixels from where
            // it was.
            Assert.True(fixture.WaitFor(() => Math.Abs(board.Position.Y - (low - 120)) < 0.5f, 200));   // the board is lifted

            Play(lg, win: false, shots: 200);
            saveMe = fixture.On<TipsScreen>();
            // The second save costs twice as much, 200.
            Assert.Equal("200", Field<Label>(saveMe, "SaveCostMoney").Text);
            fixture.Tap(saveMe, "SaveMeButton");
            var shortTips = fixture.On<TipsScreen>();
            Assert.Equal(-5, Field<int>(shortTips, "tipsIndex"));
            // -5 is the short-of-coins notice; it shows the 50 missing from 200 - 150.
            Assert.Equal("50", Field<Label>(shortTips, "Label_Tips4").Text);
            fixture.Tap(shortTips, "Button_Cancel");
            var over = fixture.On<GameOverScreen>();   // the save-me countdown runs out
            Assert.False(Field<bool>(over, "hasWon"));
            // The loss charges no more coins; stamina is down from 5 to 4 for the one play, and
            // the level records no stars.
            Assert.Equal((150, 4), (Sm.Get<int>("GetMoney"), Sm.Get<int>("PhysicalValues")));
            Assert.Equal(0, Sm.Get<SenceLevelData>("Farm_Level1").StarNum);
        }

        [Fact]
        public void PauseResumesSwitchesMusicSoundAndShootTypeReplaysAndGoesToTheMenu()
        {
            kept.Set("FarmPassMaxLevel", 1).Set("PhysicalValues", 5).Set("IsPlayMusics", true).Set("IsPlaySounds", true);
            var lg = PlayFarmLevel(1);
            fixture.Tap(lg, "PauseButton");
            var pause = fixture.On<PauseScreen>();
            // While the pause screen is up, the level screen is disabled, so it takes no input and
            // does not update.
            Assert.False(lg.Enabled);
            fixture.Tap(pause, "Button_Music"); fixture.Tap(pause, "Button_Sound"); fixture.Tap(pause, "Button_Shoot2");
            // Each button toggles its setting, and Button_Shoot2 stores ShootType 2; the next two
            // taps turn music and sound back on.
            Assert.Equal((false, false, 2), (Sm.Get<bool>("IsPlayMusics"), Sm.Get<bool>("IsPlaySounds"), Sm.Get<int>("ShootType")));
            fixture.Tap(pause, "Button_Music"); fixture.Tap(pause, "Button_Sound");
            Assert.True(Sm.Get<bool>("IsPlayMusics") && Sm.Get<bool>("IsPlaySounds"));
            fixture.Tap(pause, "Button_Play");
            Assert.Same(lg, fixture.On<LevelGameScreen>());
            Assert.True(lg.Enabled);
            // Two frames let the resumed level show the shoot button that type 2 uses.
            fixture.Frames(2);

            var shoot = Field<MelraRel.Android.GameFramework.Sprite.UserSprite>(lg, "shootSprite");
            Assert.True(shoot.Visible);
            fixture.Touch(lg, new Vector2(150, 300), InputType.Pressed, InputType.Moved, InputType.Released);
            Assert.False(Field<bool>(lg, "fire"));   // shoot type 2: releasing only aims
            fixture.Tap(lg, shoot);
            // Under type 2, tapping the shoot sprite fires at the last aim.
            Assert.True(Field<bool>(lg, "fire"));

            fixture.Tap(lg, "PauseButton");
            // Replay goes back through the boost screen, so PlayButton has to be pressed there
            // again before the level restarts.
            fixture.Tap(fixture.On<PauseScreen>(), "Button_Replay");
            fixture.Tap(fixture.On<PropertyChooseScreen>(), "PlayButton");
            fixture.Tap(fixture.On<LevelGameScreen>(), "PauseButton");
            fixture.Tap(fixture.On<PauseScreen>(), "Button_Menu");
            fixture.On<ChooseLevelScreen>();
        }

        [Fact]
        public void GameOverAfterAWinShowsStarsCoinsStaminaAndTheUnlockNoticeKeepsThemAfterARestartAndGoesOn()
        {
            // Stamina starts at 4 and play takes one. The assertions below find it back at 4 after
            // the win.
            kept.Set("FarmPassMaxLevel", 1).Set("GetMoney", 100).Set("PhysicalValues", 4).Set("MaxChooseProNum", 1); Sm.Remove("Farm_Level1");
            var lg = PlayFarmLevel(1);
            // Set after the level has started, so the win adds this level's stars to 120 and the
            // scene unlock notice has not been shown yet.
            Sm.Set("Farm_TotalStarNum", 120); Sm.Set("Farm_UnLoackTipsShow", false);
            Play(lg, win: true);
            var over = fixture.On<GameOverScreen>();
            var record = Sm.Get<SenceLevelData>("Farm_Level1");
            Assert.True(Field<bool>(over, "hasWon"));
            // A win pays 10 coins per star earned.
            Assert.Equal(record.StarNum * 10, record.GetCoin);
            Assert.Equal(record.GetCoin.ToString(), Field<Label>(over, "GetMoneyLabel").Text);
            Assert.Equal(record.Score.ToString(), Field<Label>(over, "yourScoreLabel").Text);
            Assert.Equal(record.StarNum, Field<Label[]>(over, "getStar").Count(s => s != null));
            // Coins rise by the reward, stamina returns to 4, and FarmPassMaxLevel moves from 1 to
            // 2.
            Assert.Equal((100 + record.GetCoin, 4, 2), (Sm.Get<int>("GetMoney"), Sm.Get<int>("PhysicalValues"), Sm.Get<int>("FarmPassMaxLevel")));

            // A second StateManager is built afresh; it must read the same values, which shows
            // they were stored and not just held by StateManager.Shared.
            var afterRestart = new StateManager("__Shared");
            Assert.Equal(100 + record.GetCoin, afterRestart.Get<int>("GetMoney"));
            Assert.Equal(4, afterRestart.Get<int>("PhysicalValues"));
            Assert.Equal(120 + record.StarNum, afterRestart.Get<int>("Farm_TotalStarNum"));
            Assert.Equal((record.StarNum, record.HighScore), (afterRestart.Get<SenceLevelData>("Farm_Level1").StarNum, afterRestart.Get<SenceLevelData>("Farm_Level1").HighScore));

            var notice = fixture.On<TipsScreen>();
            // Index 1 is the scene unlock notice. The same win also raises MaxChooseProNum from 1
            // to 2.
            Assert.Equal(1, Field<int>(notice, "tipsIndex"));   // the island is open now
            Assert.Equal(2, Sm.Get<int>("MaxChooseProNum"));
            fixture.Tap(notice, "Button_OK");
            fixture.Tap(fixture.On<GameOverScreen>(), "Button_Next");
            fixture.On<PropertyChooseScreen>();
            // Next skips the level list and goes straight to the boost screen for level 2.
            Assert.Equal(2, Sm.Get<int>("Farm_Level"));
        }

        // ---- the rules ----

        static LevelGameScreen BareLevel(params string[] rows)
        {
            // A screen that is never shown: only the grid is filled in, so only private methods
            // that work on the grid alone can be called on it.
            var lg = new LevelGameScreen();
            var grid = Enumerable.Range(0, LevelGameScreen.GRID_Y_SIZE).Select(_ => new BubbleSprite[LevelGameScreen.GRID_X_SIZE]).ToArray();
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    if (rows[r][c] != '.') grid[r][c] = new BubbleSprite(null, rows[r][c] == 'R' ? BubbleKind.Red : rows[r][c] == 'B' ? BubbleKind.Blue : BubbleKind.Special, r, c);
            Put(lg, "ExsitBubble", grid);
            return lg;
        }

        [Fact]
        public void MatchingTakesTouchingBubblesOfOneColourOrWildcardsAndWhatIsLeftHangingFalls()
        {
            // Odd rows sit half a cell to the right: (1,0) touches (0,0) and (0,1).
            var lg = BareLevel("RR.B", "R..B", "...BB", "...R");
            var grid = Field<BubbleSprite[][]>(lg, "ExsitBubble");
            // From (0,0) the matching spreads only through touching reds: (0,1) in its own row and
            // (1,0) below it.
            var reds = (List<BubbleSprite>)Call(lg, "GetSameKindNeighbors", grid[0][0]);
            Assert.Equal(new[] { (0, 0), (0, 1), (1, 0) }, reds.Select(b => (b.gridX, b.gridY)).OrderBy(p => p));
            // (0,3), (1,3), (2,3) and (2,4) form one chain down the right side.
            Assert.Equal(4, ((List<BubbleSprite>)Call(lg, "GetSameKindNeighbors", grid[0][3])).Count);   // the blues
            // The result includes the starting bubble, so a bubble with no match returns a list of
            // one.
            Assert.Single((List<BubbleSprite>)Call(lg, "GetSameKindNeighbors", grid[3][3]));              // a lone red
            // Every bubble hangs from the top row through some chain, so nothing falls.
            Assert.Empty((List<BubbleSprite>)Call(lg, "CheckFallBobble"));

            grid[0][3] = null;   // the blue that held the rest goes
            var falling = (List<BubbleSprite>)Call(lg, "CheckFallBobble");
            // Falling ignores colour: the red at (3,3) hangs only from the blues, so it falls with
            // them.
            Assert.Equal(new[] { (1, 3), (2, 3), (2, 4), (3, 3) }, falling.Select(b => (b.gridX, b.gridY)).OrderBy(p => p));

            lg = BareLevel("RAR", "B..");
            grid = Field<BubbleSprite[][]>(lg, "ExsitBubble");
            Assert.Equal(3, ((List<BubbleSprite>)Call(lg, "GetSameKindNeighbors", grid[0][0])).Count);   // a wildcard joins the reds
            // The blue at (1,0) touches (0,0), which is in the top row, so it stays.
            Assert.Empty((List<BubbleSprite>)Call(lg, "CheckFallBobble"));
        }

        [Fact]
        public void AShotStoppedAtTheTopTakesTheNearestFreeCellAndLeavesTheTakenOnes()
        {
            // Between two taken cells the search once went back and forth for ever; at the edge it overwrote a bubble.
            foreach (var (row, x, free) in new[] { ("...RR", 45 + 3.6f * 44, 5), ("RR", 45f, 2) })
            {
                var lg = BareLevel(row);
                // AddLeaveBubble needs these layers to exist; empty ones are enough here.
                Put(lg, "BubbleLayer", new Layer()); Put(lg, "MaskLayer", new Layer());
                Put(lg, "checkBubble", new BubbleSprite(null, BubbleKind.Bomb, 0, 0) { Position = new Vector2(x, 40) });
                var top = Field<BubbleSprite[][]>(lg, "ExsitBubble")[0];
                var taken = top.Where(b => b != null).ToArray();
                // Running the call on a task with a 10-second wait turns an endless search into a
                // failed assertion instead of a hung test run.
                Assert.True(System.Threading.Tasks.Task.Run(() => Call(lg, "AddLeaveBubble")).Wait(TimeSpan.FromSeconds(10)), "no cell found");
                Assert.Equal(BubbleKind.Bomb, top[free]?.kind);   // a bomb stays off the layer, so no art is loaded
                // Each bubble that was in the top row beforehand must still be there.
                Assert.All(taken, b => Assert.Contains(b, top));
            }
        }

        [Fact]
        public void StarsComeFromTheScoreAgainstTheTargetAndOnlyABetterResultPays()
        {
            kept.Set("Farm_Level", 3).Set("Farm_TotalStarNum", 10).Set("GetMoney", 0); Sm.Remove("Farm_Level3");
            var lg = new LevelGameScreen();
            Put(lg, "backgroundName", "Farm");
            // Star thresholds below are fractions of this target: 1000 gives one star, 2500 gives
            // two and 4000 gives three.
            Put(lg, "totalBubbleScore", 4000f);   // 10 bubbles at 400
            // Each case lists win, score, stars, best stars, coins paid and scene total. Coins and
            // total rise only when the best rises, by 10 coins and one star per step. For example,
            // 2500 after a best of 1 gives 2 stars, 10 coins and a total of 12, and a loss gives 0
            // stars.
            foreach (var (win, score, stars, best, coin, total) in new[] {
                (true, 999, 0, 0, 0, 10), (true, 1000, 1, 1, 10, 11), (true, 999, 0, 1, 0, 11), (true, 2499, 1, 1, 0, 11),
                (true, 2500, 2, 2, 10, 12), (true, 3999, 2, 2, 0, 12), (true, 4000, 3, 3, 10, 13), (false, 5000, 0, 3, 0, 13) })
            {
                Sm.Set("Score", score);
                Call(lg, "SetLevelStarNum", win);
                var record = Sm.Get<SenceLevelData>("Farm_Level3");
                Assert.Equal((stars, best, coin, total), (record.StarNum, record.MaxStarNum, record.GetCoin, Sm.Get<int>("Farm_TotalStarNum")));
            }
            var last = Sm.Get<SenceLevelData>("Farm_Level3");
            // Score and HighScore follow the last score of 5000 even though it was a loss; the 30
            // coins are the three 10-coin steps.
            Assert.Equal((5000, 5000, 30), (last.Score, last.HighScore, Sm.Get<int>("GetMoney")));
        }

        [Fact]
        public void TooFewCoinsForARefillOrABoostBringTheCoinNoticeThatCoinsBoughtElsewhereClose()
        {
            kept.Set("GetMoney", 50).Set("PhysicalValues", 1).Set("MaxChooseProNum", 1);
            var home = fixture.On<HomePageScreen>();
            var tips = new TipsScreen();
            // Index 0 is the refill notice. With 50 coins the refill of 100 cannot be paid.
            fixture.Open(tips, () => home.Popup(tips, new NavigationParameter("tipsIndex", 0)));
            var refill = fixture.On<TipsScreen>();
            fixture.Tap(refill, "PayCoinButton");
            var noCoins = fixture.On<TipsScreen>();
            // needCoins holds the price that was asked for, and nothing is charged or filled.
            Assert.Equal((-3, 100), (Field<int>(noCoins, "tipsIndex"), Game.variableBank.needCoins));
            Assert.Equal((50, 1), (Sm.Get<int>("GetMoney"), Sm.Get<int>("PhysicalValues")));
            Sm.Set("GetMoney", 100);
            // Once there are enough coins, the coin notice closes without a tap and the refill
            // notice is in front and active again.
            Assert.True(fixture.WaitFor(() => fixture.Focus == refill && refill.IsActive));
            fixture.Tap(refill, "Button_Cancel");
            fixture.On<HomePageScreen>();

            // The boost screen is opened straight from home, so the game mode is set here instead
            // of through the scene and level screens.
            Game.CurrentGameMode = Game.GameModes[0];
            var choose = new PropertyChooseScreen();
            fixture.Open(choose, () => home.Navigate(choose));
            var pc = fixture.On<PropertyChooseScreen>();
            Sm.Set("GetMoney", 20);
            fixture.Tap(pc, "BomboButton");
            // With 20 coins the bomb is refused with the coin notice and a needCoins of 40, and
            // the cost shown stays 0.
            Assert.Equal((-3, 40), (Field<int>(fixture.On<TipsScreen>(), "tipsIndex"), Game.variableBank.needCoins));
            Assert.Equal("0", Field<Label>(pc, "CostMoneyLabel").Text);
        }

        [Fact]
        public void ASaveMeRetriedOnTheReturnFromAFailurePaysOnceAndUsesUpTheReturn()
        {
            kept.Set("GetMoney", 250);
            var bank = Game.variableBank;
            var (times, back) = (bank.useSaveTime, bank.failedBack);
            kept.Then(() => { bank.useSaveTime = times; bank.failedBack = back; });
            // After one save the price is 100, the same as the first save in the danger-line test.
            bank.useSaveTime = 1;
            bank.failedBack = true;   // as the return to the level after buying coins leaves it
            var home = fixture.On<HomePageScreen>();
            var saveMe = new TipsScreen();
            fixture.Open(saveMe, () => home.Popup(saveMe, new NavigationParameter("tipsIndex", -4)));
            fixture.On<HomePageScreen>();
            // The notice pays at once and closes by itself: 250 - 100 = 150. The save count rises
            // to 2 and failedBack is cleared, so the return can't be used twice.
            Assert.Equal((150, 2), (Sm.Get<int>("GetMoney"), bank.useSaveTime));
            Assert.False(bank.failedBack);
        }

        [Fact]
        public void TheReturnFromAFailureRebuildsTheBoardWithTheBoostsLeft()
        {
            kept.Set("FarmPassMaxLevel", 1).Set("MaxChooseProNum", 3).Set("GetMoney", 200).Set("PhysicalValues", 5);
            var bank = Game.variableBank;
            var back = bank.failedBack;
            kept.Then(() => bank.failedBack = back);
            var cl = OpenFarm();
            var at = LevelButton(cl, 1);
            fixture.Finger(at, at);
            var pc = fixture.On<PropertyChooseScreen>();
            // MaxChooseProNum 3 lets the boost list hold two bombs and a wildcard.
            fixture.Tap(pc, "BomboButton"); fixture.Tap(pc, "BomboButton"); fixture.Tap(pc, "BaidaButton");
            fixture.Tap(pc, "PlayButton");
            var lg = fixture.On<LevelGameScreen>();
            Assert.True(fixture.WaitFor(() => !Field<bool>(lg, "fire") && Field<BubbleSprite>(lg, "playerSprite") != null));
            int cells = Board(lg).Count;

            bank.failedBack = true;   // as BackLoadingScreen sets it on the way back into the failed level
            var again = new LevelGameScreen();
            fixture.Open(again, () => lg.Navigate(again));
            fixture.On<LevelGameScreen>();
            // The rebuilt level has as many bubbles as the one it replaces instead of loading a
            // fresh board.
            Assert.Equal(cells, Board(again).Count);
            Assert.Equal(("2", "1"), (Field<Label>(again, "BomboNumLabel").Text, Field<Label>(again, "BaidaNumLabel").Text));
            Assert.True(fixture.WaitFor(() => !Field<bool>(again, "fire") && Field<BubbleSprite>(again, "playerSprite") != null));
            fixture.Tap(again, Field<BubbleSprite>(again, "bomboSprite"));
            // With two bombs bought, the sprite stays after one is used and the count drops to 1.
            Assert.Equal("1", Field<Label>(again, "BomboNumLabel").Text);   // one bomb is left
            Assert.NotNull(Field<BubbleSprite>(again, "bomboSprite"));
        }

        [Fact]
        public void ASceneOpensWithHundredTwentyStarsInTheOneBefore()
        {
            kept.Set("Island_TotalStarNum", 0).Set("Farm_CoinUnlock", false).Set("Island_CoinUnlock", false).Set("YanShi_CoinUnlock", false).Set("Sea_CoinUnlock", false);
            // (Farm's stars, Island bought with coins, Island's stars): the last opens YanShi through an Island bought for coins
            foreach (var (farm, bought, island, open) in new[] { (120, false, 0, new[] { true, false, false, false }),
                (119, false, 0, new[] { false, false, false, false }), (0, true, 120, new[] { true, true, false, false }) })
            {
                // Each case sets Farm's stars, whether Island was bought, and Island's stars. The
                // expected array gives hasUnlocked for four entries.
                Sm.Set("Farm_TotalStarNum", farm); Sm.Set("Farm_CoinUnlock", bought); Sm.Set("Island_TotalStarNum", island);
                var sc = new SceneChooseScreen();
                // A new scene screen is opened for each case so that it reads the state just set;
                // 120 stars opens the next scene and 119 does not.
                fixture.Open(sc, () => fixture.Focus.Navigate(sc));
                Assert.True(fixture.WaitFor(() => sc.IsActive));
                Assert.Equal(open, Field<bool[]>(sc, "hasUnlocked"));
            }
        }
    }
}
