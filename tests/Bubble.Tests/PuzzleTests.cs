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
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Bubble.Tests
{
    /// <summary>The puzzle chain from the home page, one test per job, then the rules under it. Input goes
    /// through each screen's own path: CheckInput at a control's position, or TouchPanel for gestures.</summary>
    [Collection("game")]
    public sealed class PuzzleTests : IDisposable
    {
        readonly GameFixture fixture;
        readonly List<Action> restore = new List<Action>();
        static readonly string[] Scenes = { "Farm", "Island", "YanShi", "Sea", "Forest" };
        static StateManager Sm => StateManager.Shared;
        BubbleGame Game => fixture.Game;
        GameScreen Focus => Game.Screens.FocusScreen;

        public PuzzleTests(GameFixture fixture)
        {
            this.fixture = fixture;
            ToHome();
            var bank = Game.variableBank;
            var take = bank.puzzleTakePro;
            restore.Add(() => bank.puzzleTakePro = take);
            bank.puzzleTakePro = new List<int>();
            foreach (var s in Scenes)
            {
                Keep<int>(s + "PassMaxLevel"); Keep<int>(s + "_TotalStarNum"); Keep<bool>(s + "_CoinUnlock");
                Keep<bool>(s + "_UnLoackTipsShow"); Keep<int>(s + "_Level"); Keep<int>(s + "LastPlayLevel");
            }
            for (int i = 1; i <= 3; i++) Keep<SenceLevelData>("Farm_Level" + i);
            foreach (var k in new[] { "GetMoney", "PhysicalValues", "MaxChooseProNum", "Score", "Combo", "TipsIndex", "LastPlayLevel", "EarthPressdIndex", "GameModel" }) Keep<int>(k);
            foreach (var k in new[] { "IsPlayMusics", "IsPlaySounds", "AllPassTipsShow", "ChooseLifePro", "LevelUp", "LevelComplete", "TurnToGameOver", "GameOverResult", "ShowHelpScreen" }) Keep<bool>(k);
            Keep<float>("EarthRotation"); Keep<GameState>("GameState"); Keep<Sence>("SelectSence");
            for (int i = 1; i <= 5; i++) Set("TipsHelp" + i, true);
            Set("HasShowHelpScreen", true); Set("ShootType", 1); Set("FarmLastPlayLevel", 0); Set("Farm_UnLoackTipsShow", true);
            Keep<DateTime>("BonusTimeStart"); Set("SetStartRecordTime", false);   // the stamina clock starts afresh
        }

        public void Dispose()
        {
            ToHome();
            for (int i = restore.Count - 1; i >= 0; i--) restore[i]();
            Sm.Save();
        }

        // ---- helpers ----

        void Keep<T>(string key)
        {
            bool had = Sm.Contains(key);
            T old = Sm.Get<T>(key);
            restore.Add(() => { if (had) Sm.Set(key, old); else Sm.Remove(key); });
        }

        void Set<T>(string key, T value) { Keep<T>(key); Sm.Set(key, value); }

        void Until(Func<bool> done, int frames = 1500)
        {
            for (int i = 0; i < frames && !done(); i++) fixture.Frames(1);
            Assert.True(done(), "still on " + Focus?.GetType().Name);
        }

        T On<T>() where T : GameScreen
        {
            Until(() => Focus is T && Focus.IsActive);
            return (T)Focus;
        }

        void ToHome()
        {
            Until(() => !(Focus is SplashScreen) && Focus.IsActive);
            if (!(Focus is HomePageScreen)) Focus.Navigate(new HomePageScreen());
            Until(() => { if (Focus is RatingScreen r && r.IsActive) Tap(Get<Button>(r, "button_no")); return Focus is HomePageScreen && Focus.IsActive; });
        }

        static T Get<T>(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        static void Put(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

        static object Call(object o, string name, params object[] args) => o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, args.Select(a => a.GetType()).ToArray()).Invoke(o, args);

        /// <summary>The screen point that lands on the middle of a control, undoing what its CheckInput does.</summary>
        static Vector2 At(Element c)
        {
            Rectangle r = (c as Button)?.ClickBounds ?? Rectangle.Empty;
            Vector2 t = (r != Rectangle.Empty ? r : c.Bounds).Center.ToVector2();
            if (((MelraRel.Android.GameFramework.Interface.IDrawable)c).ParentMatrixDisabled) return t;
            return Vector2.Transform(t, c.Layer != null ? c.Layer.TransformMatrix : c.Screen.TransformMatrix);
        }

        void Press(GameScreen s, Vector2 p, InputType type) { s.CheckInput(Vector2.Transform(p, s.TransformMatrix), type, 1, out _); fixture.Frames(1); }

        void Tap(Element c)
        {
            var s = c.Screen;
            var p = At(c);
            s.CheckInput(p, InputType.Pressed, 1, out _); fixture.Frames(1);
            s.CheckInput(p, InputType.Released, 1, out _); fixture.Frames(1);
        }

        /// <summary>A finger on the touch panel, for the screens that read gestures.</summary>
        static readonly MethodInfo touch = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) });

        void Finger(params Vector2[] path)
        {
            fixture.Frames(10);
            for (int i = 0; i < path.Length; i++)
            {
                touch.Invoke(null, new object[] { 3, i == 0 ? TouchLocationState.Pressed : i == path.Length - 1 ? TouchLocationState.Released : TouchLocationState.Moved, path[i] });
                fixture.Frames(1);
            }
        }

        Vector2 LevelButton(ChooseLevelScreen cl, int level) =>
            Vector2.Transform(Get<Button[]>(cl, "btn_Back")[level - 1].Position + Get<Layer>(cl, "ButtonLayer").Position, cl.TransformMatrix);

        ChooseLevelScreen OpenFarm()
        {
            Tap(Get<Button>(On<HomePageScreen>(), "btn_puzzle"));
            Tap(Get<Button>(On<SceneChooseScreen>(), "btn_nongchang"));
            return On<ChooseLevelScreen>();
        }

        LevelGameScreen PlayFarmLevel(int level)
        {
            var cl = OpenFarm();
            var at = LevelButton(cl, level);
            Finger(at, at);
            Tap(Get<Button>(On<PropertyChooseScreen>(), "PlayButton"));
            return On<LevelGameScreen>();
        }

        static List<BubbleSprite> Board(LevelGameScreen lg) => Get<BubbleSprite[][]>(lg, "ExsitBubble").SelectMany(r => r).Where(b => b != null).ToList();

        /// <summary>Shoots with the pointer until the level leaves the screen: at a bubble of the shooter's colour
        /// that is in plain sight to win, or at another colour to lose.</summary>
        bool Play(LevelGameScreen lg, bool win, int shots = 80)
        {
            bool danger = false;
            var from = new Vector2(245, 670);
            for (int n = 0; n < shots && Focus == lg; n++)
            {
                Until(() => Focus != lg || (!Get<bool>(lg, "fire") && Get<BubbleSprite>(lg, "playerSprite") != null), 600);
                var cells = Board(lg);
                if (Focus != lg || cells.Count == 0) break;
                var kind = Get<BubbleSprite>(lg, "playerSprite").kind;
                var offset = Get<Layer>(lg, "BubbleLayer").Position;
                bool Seen(BubbleSprite t)
                {
                    var d = t.Position + offset - from; var u = Vector2.Normalize(d);
                    return cells.All(o => { var v = o.Position + offset - from; return o == t || Vector2.Dot(v, u) > d.Length() || Math.Abs(u.X * v.Y - u.Y * v.X) > 40; });
                }
                var low = cells.Where(Seen).OrderByDescending(b => b.gridX).ThenBy(b => Math.Abs(b.Position.X - 245));
                var pick = (win ? low.FirstOrDefault(b => b.kind == kind) : low.FirstOrDefault(b => b.kind != kind)) ?? low.FirstOrDefault() ?? cells[0];
                var aim = pick.Position + offset;
                aim.Y = Math.Max(aim.Y, 76);
                Press(lg, aim, InputType.Pressed); Press(lg, aim, InputType.Moved); Press(lg, aim, InputType.Released);
                danger |= Get<Label[]>(lg, "linelabel")[1].Visible;
            }
            return danger;
        }

        // ---- one test per job ----

        [Fact]
        public void SceneChooseShowsStarsAndOpensALockedSceneForCoins()
        {
            Set("Farm_TotalStarNum", 100); Set("Island_TotalStarNum", 0); Set("Farm_CoinUnlock", false); Set("GetMoney", 1500); Set("MaxChooseProNum", 1);
            Tap(Get<Button>(On<HomePageScreen>(), "btn_puzzle"));
            var sc = On<SceneChooseScreen>();
            Assert.Equal("100/240", Get<Label[]>(sc, "starNumLabel")[0].Text);
            Assert.Null(Get<Label[]>(sc, "starNumLabel")[1]);

            Tap(Get<Button>(sc, "btn_xiaodao"));
            Assert.True(Get<Layer>(sc, "UnlockLayer").Visible);
            Assert.Equal("2000", Get<Label>(sc, "needCoin").Text);
            Tap(Get<Button>(sc, "UnlockButton"));
            var tips = On<TipsScreen>();
            Assert.Equal(-3, Get<int>(tips, "tipsIndex"));
            Tap(Get<Button>(tips, "Button_Cancel"));
            Assert.Same(sc, On<SceneChooseScreen>());
            Assert.Equal(1500, Sm.Get<int>("GetMoney"));

            Sm.Set("GetMoney", 2600);
            Tap(Get<Button>(sc, "UnlockButton"));
            Assert.Equal(600, Sm.Get<int>("GetMoney"));
            Assert.True(Sm.Get<bool>("Farm_CoinUnlock"));
            Assert.Equal("0/240", Get<Label[]>(sc, "starNumLabel")[1].Text);
            Tap(Get<Button>(sc, "btn_xiaodao"));
            On<ChooseLevelScreen>();
            Assert.Equal(Sence.IsLand, Sm.Get<Sence>("SelectSence"));
        }

        [Fact]
        public void ChooseLevelShowsLevelsAndStarsScrollsAndRefillsStamina()
        {
            Set("FarmPassMaxLevel", 3); Set("Farm_Level2", new SenceLevelData { StarNum = 2, MaxStarNum = 2 }); Set("PhysicalValues", 2); Set("GetMoney", 300);
            Sm.Remove("Farm_Level1"); Sm.Remove("Farm_Level3");
            var cl = OpenFarm();
            var buttons = Get<Button[]>(cl, "btn_Back");
            Assert.Equal(80, buttons.Length);
            Assert.Equal(new[] { "Button_3", "Button_4_Locked", "Button_80_Locked" }, new[] { buttons[2].Name, buttons[3].Name, buttons[79].Name });
            Assert.Equal(80 + 2, Get<Layer>(cl, "ButtonBackLayer").Children.Length);   // 80 numbers and level 2's two stars
            Assert.Equal("2", Get<Label>(cl, "PhysincValuesLabel").Text);

            var list = Get<Layer>(cl, "ButtonLayer");
            Finger(Enumerable.Range(0, 10).Select(i => new Vector2(240, 600 - 40 * i)).ToArray());
            fixture.Frames(60);
            Assert.True(list.Position.Y < -200, "scrolled to " + list.Position.Y);
            Finger(Enumerable.Range(0, 10).Select(i => new Vector2(240, 240 + 40 * i)).ToArray());
            fixture.Frames(60);
            Assert.InRange(list.Position.Y, -5, 0.5);

            Tap(Get<Button>(cl, "AddButton"));
            var tips = On<TipsScreen>();
            Assert.Equal(0, Get<int>(tips, "tipsIndex"));
            Tap(Get<Button>(tips, "PayCoinButton"));
            On<ChooseLevelScreen>();
            fixture.Frames(2);
            Assert.Equal((200, 5), (Sm.Get<int>("GetMoney"), Sm.Get<int>("PhysicalValues")));
            Assert.False(Get<Button>(cl, "AddButton").Enabled);

            var at = LevelButton(cl, 2);
            Finger(at, at);
            On<PropertyChooseScreen>();
            Assert.Equal(2, Sm.Get<int>("Farm_Level"));
        }

        [Fact]
        public void PropertyChooseChargesBoostsAndPlayTakesOneStaminaThenTheBoostsWork()
        {
            Set("FarmPassMaxLevel", 1); Set("MaxChooseProNum", 2); Set("GetMoney", 200); Set("PhysicalValues", 0);
            var cl = OpenFarm();
            var at = LevelButton(cl, 1);
            Finger(at, at);
            var pc = On<PropertyChooseScreen>();
            Tap(Get<Button>(pc, "PlayButton"));
            var tips = On<TipsScreen>();
            Assert.Equal(0, Get<int>(tips, "tipsIndex"));
            Tap(Get<Button>(tips, "Button_Cancel"));
            On<PropertyChooseScreen>();

            Sm.Set("PhysicalValues", 3);
            Tap(Get<Button>(pc, "BomboButton")); Tap(Get<Button>(pc, "LineButton")); Tap(Get<Button>(pc, "BaidaButton"));
            Assert.Equal("70", Get<Label>(pc, "CostMoneyLabel").Text);   // two slots: the wildcard finds none free
            Tap(Get<Button>(pc, "ProLabel1"));                           // gives the aim line back
            Tap(Get<Button>(pc, "BaidaButton"));
            Assert.Equal("50", Get<Label>(pc, "CostMoneyLabel").Text);
            Tap(Get<Button>(pc, "PlayButton"));
            var lg = On<LevelGameScreen>();
            Assert.Equal((150, 2), (Sm.Get<int>("GetMoney"), Sm.Get<int>("PhysicalValues")));

            foreach (var (boost, kind) in new[] { ("bomboSprite", BubbleKind.Bomb), ("baidaSprite", BubbleKind.Special) })
            {
                Until(() => !Get<bool>(lg, "fire") && Get<BubbleSprite>(lg, "playerSprite") != null);
                Tap(Get<BubbleSprite>(lg, boost));
                Assert.Equal(kind, Get<BubbleSprite>(lg, "playerSprite").kind);
                Assert.Null(Get<BubbleSprite>(lg, boost));
                int before = Board(lg).Count;
                var target = Board(lg).OrderByDescending(b => b.gridX).ThenBy(b => Math.Abs(b.Position.X - 245)).First().Position + Get<Layer>(lg, "BubbleLayer").Position;
                Press(lg, target, InputType.Pressed); Press(lg, target, InputType.Released);
                Until(() => !Get<bool>(lg, "fire") && Get<BubbleSprite>(lg, "playerSprite") != null);
                Assert.True(Board(lg).Count < before, boost + " burst nothing");
            }
        }

        [Fact]
        public void LevelLoadsFromItsFileAimsShootsSwapsTeachesAndIsWonByClearingTheBoard()
        {
            Set("FarmPassMaxLevel", 81); Set("TipsHelp1", false); Set("GetMoney", 100); Set("PhysicalValues", 5);
            foreach (var s in Scenes) Sm.Set(s + "PassMaxLevel", 81);
            Set("AllPassTipsShow", false); Sm.Remove("Farm_Level1");
            var lg = PlayFarmLevel(1);

            var rows = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Content", "SenceFarmLevelData.xml")).Root.Elements("Item").First();
            var codes = new Dictionary<char, BubbleKind> { ['Y'] = BubbleKind.Yellow, ['R'] = BubbleKind.Red, ['B'] = BubbleKind.Blue };
            var grid = Get<BubbleSprite[][]>(lg, "ExsitBubble");
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 10; c++)
                {
                    char code = rows.Element("Row" + (r + 1)).Value[c];
                    Assert.Equal(codes.ContainsKey(code) ? codes[code] : (BubbleKind?)null, grid[r][c]?.kind);
                }

            Assert.True(Get<Layer>(lg, "StudyLayer").Visible);   // the Farm level 1 lesson
            var player = Get<BubbleSprite>(lg, "playerSprite").kind;
            var next = Get<BubbleSprite>(lg, "nextSprite").kind;
            Press(lg, new Vector2(125, 678), InputType.Pressed); Press(lg, new Vector2(125, 678), InputType.Released);
            Assert.Equal((next, player), (Get<BubbleSprite>(lg, "playerSprite").kind, Get<BubbleSprite>(lg, "nextSprite").kind));
            Assert.False(Get<Label>(lg, "HandLable").Visible);

            Press(lg, new Vector2(100, 300), InputType.Pressed); Press(lg, new Vector2(100, 300), InputType.Moved);
            Assert.Equal(Math.Acos(145 / Math.Sqrt(145 * 145 + 370 * 370)), Get<double>(lg, "angle"), 3);
            Assert.False(Get<bool>(lg, "fire"));
            Press(lg, new Vector2(100, 300), InputType.Released);
            Assert.True(Get<bool>(lg, "fire"));

            Play(lg, win: true);
            var over = On<GameOverScreen>();
            Assert.True(Get<bool>(over, "hasWon"));
            Assert.Null(Get<Button>(over, "Button_Next"));               // every scene is past level 80
            Assert.Equal(-2, Get<int>(On<TipsScreen>(), "tipsIndex"));   // the all-cleared notice
            Assert.True(Sm.Get<bool>("AllPassTipsShow"));
        }

        [Fact]
        public void DangerLineSaveMeDoublesItsPriceAndAFullBoardLosesTheLevel()
        {
            Set("FarmPassMaxLevel", 1); Set("GetMoney", 250); Set("PhysicalValues", 5);
            var lg = PlayFarmLevel(1);
            Assert.True(Play(lg, win: false, shots: 200), "no danger line");
            var saveMe = On<TipsScreen>();
            Assert.Equal(-4, Get<int>(saveMe, "tipsIndex"));
            Assert.Equal("100", Get<Label>(saveMe, "SaveCostMoney").Text);
            var board = Get<Layer>(lg, "BubbleLayer");
            float low = board.Position.Y;
            Tap(Get<Button>(saveMe, "SaveMeButton"));
            On<LevelGameScreen>();
            Assert.Equal(150, Sm.Get<int>("GetMoney"));
            Until(() => Math.Abs(board.Position.Y - (low - 120)) < 0.5f, 200);   // the board is lifted

            Play(lg, win: false, shots: 200);
            saveMe = On<TipsScreen>();
            Assert.Equal("200", Get<Label>(saveMe, "SaveCostMoney").Text);
            Tap(Get<Button>(saveMe, "SaveMeButton"));
            var shortTips = On<TipsScreen>();
            Assert.Equal(-5, Get<int>(shortTips, "tipsIndex"));
            Assert.Equal("50", Get<Label>(shortTips, "Label_Tips4").Text);
            Tap(Get<Button>(shortTips, "Button_Cancel"));
            var over = On<GameOverScreen>();   // the save-me countdown runs out
            Assert.False(Get<bool>(over, "hasWon"));
            Assert.Equal((150, 4), (Sm.Get<int>("GetMoney"), Sm.Get<int>("PhysicalValues")));
            Assert.Equal(0, Sm.Get<SenceLevelData>("Farm_Level1").StarNum);
        }

        [Fact]
        public void PauseResumesSwitchesMusicSoundAndShootTypeReplaysAndGoesToTheMenu()
        {
            Set("FarmPassMaxLevel", 1); Set("PhysicalValues", 5); Set("IsPlayMusics", true); Set("IsPlaySounds", true);
            var lg = PlayFarmLevel(1);
            Tap(Get<Button>(lg, "PauseButton"));
            var pause = On<PauseScreen>();
            Assert.False(lg.Enabled);
            Tap(Get<Button>(pause, "Button_Music")); Tap(Get<Button>(pause, "Button_Sound")); Tap(Get<Button>(pause, "Button_Shoot2"));
            Assert.Equal((false, false, 2), (Sm.Get<bool>("IsPlayMusics"), Sm.Get<bool>("IsPlaySounds"), Sm.Get<int>("ShootType")));
            Tap(Get<Button>(pause, "Button_Music")); Tap(Get<Button>(pause, "Button_Sound"));
            Assert.True(Sm.Get<bool>("IsPlayMusics") && Sm.Get<bool>("IsPlaySounds"));
            Tap(Get<Button>(pause, "Button_Play"));
            Assert.Same(lg, On<LevelGameScreen>());
            Assert.True(lg.Enabled);
            fixture.Frames(2);

            var shoot = Get<MelraRel.Android.GameFramework.Sprite.UserSprite>(lg, "shootSprite");
            Assert.True(shoot.Visible);
            Press(lg, new Vector2(150, 300), InputType.Pressed); Press(lg, new Vector2(150, 300), InputType.Moved); Press(lg, new Vector2(150, 300), InputType.Released);
            Assert.False(Get<bool>(lg, "fire"));   // shoot type 2: releasing only aims
            Tap(shoot);
            Assert.True(Get<bool>(lg, "fire"));

            Tap(Get<Button>(lg, "PauseButton"));
            Tap(Get<Button>(On<PauseScreen>(), "Button_Replay"));
            Tap(Get<Button>(On<PropertyChooseScreen>(), "PlayButton"));
            Tap(Get<Button>(On<LevelGameScreen>(), "PauseButton"));
            Tap(Get<Button>(On<PauseScreen>(), "Button_Menu"));
            On<ChooseLevelScreen>();
        }

        [Fact]
        public void GameOverAfterAWinShowsStarsCoinsStaminaAndTheUnlockNoticeKeepsThemAfterARestartAndGoesOn()
        {
            Set("FarmPassMaxLevel", 1); Set("GetMoney", 100); Set("PhysicalValues", 4); Set("MaxChooseProNum", 1); Sm.Remove("Farm_Level1");
            var lg = PlayFarmLevel(1);
            Sm.Set("Farm_TotalStarNum", 120); Sm.Set("Farm_UnLoackTipsShow", false);
            Play(lg, win: true);
            var over = On<GameOverScreen>();
            var record = Sm.Get<SenceLevelData>("Farm_Level1");
            Assert.True(Get<bool>(over, "hasWon"));
            Assert.Equal(record.StarNum * 10, record.GetCoin);
            Assert.Equal(record.GetCoin.ToString(), Get<Label>(over, "GetMoneyLabel").Text);
            Assert.Equal(record.Score.ToString(), Get<Label>(over, "yourScoreLabel").Text);
            Assert.Equal(record.StarNum, Get<Label[]>(over, "getStar").Count(s => s != null));
            Assert.Equal((100 + record.GetCoin, 4, 2), (Sm.Get<int>("GetMoney"), Sm.Get<int>("PhysicalValues"), Sm.Get<int>("FarmPassMaxLevel")));

            var afterRestart = new StateManager("__Shared");
            Assert.Equal(100 + record.GetCoin, afterRestart.Get<int>("GetMoney"));
            Assert.Equal(4, afterRestart.Get<int>("PhysicalValues"));
            Assert.Equal(120 + record.StarNum, afterRestart.Get<int>("Farm_TotalStarNum"));
            Assert.Equal((record.StarNum, record.HighScore), (afterRestart.Get<SenceLevelData>("Farm_Level1").StarNum, afterRestart.Get<SenceLevelData>("Farm_Level1").HighScore));

            var notice = On<TipsScreen>();
            Assert.Equal(1, Get<int>(notice, "tipsIndex"));   // the island is open now
            Assert.Equal(2, Sm.Get<int>("MaxChooseProNum"));
            Tap(Get<Button>(notice, "Button_OK"));
            Tap(Get<Button>(On<GameOverScreen>(), "Button_Next"));
            On<PropertyChooseScreen>();
            Assert.Equal(2, Sm.Get<int>("Farm_Level"));
        }

        // ---- the rules ----

        static LevelGameScreen BareLevel(params string[] rows)
        {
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
            var grid = Get<BubbleSprite[][]>(lg, "ExsitBubble");
            var reds = (List<BubbleSprite>)Call(lg, "GetSameKindNeighbors", grid[0][0]);
            Assert.Equal(new[] { (0, 0), (0, 1), (1, 0) }, reds.Select(b => (b.gridX, b.gridY)).OrderBy(p => p));
            Assert.Equal(4, ((List<BubbleSprite>)Call(lg, "GetSameKindNeighbors", grid[0][3])).Count);   // the blues
            Assert.Single((List<BubbleSprite>)Call(lg, "GetSameKindNeighbors", grid[3][3]));              // a lone red
            Assert.Empty((List<BubbleSprite>)Call(lg, "CheckFallBobble"));

            grid[0][3] = null;   // the blue that held the rest goes
            var falling = (List<BubbleSprite>)Call(lg, "CheckFallBobble");
            Assert.Equal(new[] { (1, 3), (2, 3), (2, 4), (3, 3) }, falling.Select(b => (b.gridX, b.gridY)).OrderBy(p => p));

            lg = BareLevel("RAR", "B..");
            grid = Get<BubbleSprite[][]>(lg, "ExsitBubble");
            Assert.Equal(3, ((List<BubbleSprite>)Call(lg, "GetSameKindNeighbors", grid[0][0])).Count);   // a wildcard joins the reds
            Assert.Empty((List<BubbleSprite>)Call(lg, "CheckFallBobble"));
        }

        [Fact]
        public void LevelFilesHoldEightyLevelsNineBubblesInOddRowsAndTheSpecialBubblesTheLessonsTellOf()
        {
            foreach (var scene in Scenes)
            {
                var items = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Content", "Sence" + scene + "LevelData.xml")).Root.Elements("Item").ToList();
                Assert.Equal(80, items.Count);
                foreach (var item in items)
                    for (int r = 2; r <= 14; r += 2)
                        Assert.True(item.Element("Row" + r).Value is var row && (row == "" || row[9] == '-'), scene + " " + item.Element("Level").Value);
            }
            var farm = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Content", "SenceFarmLevelData.xml")).Root.Elements("Item").ToList();
            Assert.Equal(new[] { true, true, true, true }, new[] { ('I', 3), ('W', 4), ('C', 5), ('E', 6) }.Select(p => farm[p.Item2 - 1].Value.Contains(p.Item1)));
        }

        [Fact]
        public void StarsComeFromTheScoreAgainstTheTargetAndOnlyABetterResultPays()
        {
            Set("Farm_Level", 3); Set("Farm_TotalStarNum", 10); Set("GetMoney", 0); Sm.Remove("Farm_Level3");
            var lg = new LevelGameScreen();
            Put(lg, "backgroundName", "Farm");
            Put(lg, "totalBubbleScore", 4000f);   // 10 bubbles at 400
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
            Assert.Equal((5000, 5000, 30), (last.Score, last.HighScore, Sm.Get<int>("GetMoney")));
        }

        [Fact]
        public void StaminaRefillCostsHundredCoinsAndBoostsCostTheirPriceInTheirSlots()
        {
            Set("GetMoney", 150); Set("PhysicalValues", 1); Set("MaxChooseProNum", 1);
            var home = On<HomePageScreen>();
            home.Popup(new TipsScreen(), new NavigationParameter("tipsIndex", 0));
            Tap(Get<Button>(On<TipsScreen>(), "PayCoinButton"));
            On<HomePageScreen>();
            Assert.Equal((50, 5), (Sm.Get<int>("GetMoney"), Sm.Get<int>("PhysicalValues")));
            Sm.Set("PhysicalValues", 1);
            home.Popup(new TipsScreen(), new NavigationParameter("tipsIndex", 0));
            var refill = On<TipsScreen>();
            Tap(Get<Button>(refill, "PayCoinButton"));
            var noCoins = On<TipsScreen>();
            Assert.Equal((-3, 100), (Get<int>(noCoins, "tipsIndex"), Game.variableBank.needCoins));
            Assert.Equal((50, 1), (Sm.Get<int>("GetMoney"), Sm.Get<int>("PhysicalValues")));
            Sm.Set("GetMoney", 100);   // coins bought elsewhere close the notice by themselves
            Until(() => Focus == refill && refill.IsActive);
            Tap(Get<Button>(refill, "Button_Cancel"));
            On<HomePageScreen>();

            Game.CurrentGameMode = Game.GameModes[0];
            home.Navigate(new PropertyChooseScreen());
            var pc = On<PropertyChooseScreen>();
            var cost = Get<Label>(pc, "CostMoneyLabel");
            Tap(Get<Button>(pc, "BomboButton"));
            Assert.Equal("40", cost.Text);
            Tap(Get<Button>(pc, "LineButton"));   // one slot, and it is taken
            Assert.Equal("40", cost.Text);
            Tap(Get<Button>(pc, "ProLabel2"));    // a tap on the slot gives the boost back
            Assert.Equal("0", cost.Text);
            Sm.Set("GetMoney", 20);
            Tap(Get<Button>(pc, "BomboButton"));
            Assert.Equal((-3, 40), (Get<int>(On<TipsScreen>(), "tipsIndex"), Game.variableBank.needCoins));
            Assert.Equal("0", cost.Text);
        }

        [Fact]
        public void ASceneOpensWithHundredTwentyStarsInTheOneBeforeOrForHundredCoinsPerMissingStar()
        {
            Set("Farm_TotalStarNum", 120); Set("Island_TotalStarNum", 30); Set("YanShi_TotalStarNum", 0); Set("Farm_CoinUnlock", false); Set("Island_CoinUnlock", false);
            Set("YanShi_CoinUnlock", false); Set("Sea_CoinUnlock", false); Set("GetMoney", 9000); Set("MaxChooseProNum", 1);
            On<HomePageScreen>().Navigate(new SceneChooseScreen());
            var sc = On<SceneChooseScreen>();
            Assert.Equal(new[] { true, false, false, false }, Get<bool[]>(sc, "hasUnlocked"));
            Tap(Get<Button>(sc, "btn_yanshi"));
            Assert.Equal("9000", Get<Label>(sc, "needCoin").Text);   // (120 - 30) x 100
            Tap(Get<Button>(sc, "UnlockButton"));
            Assert.Equal((0, true, 3), (Sm.Get<int>("GetMoney"), Sm.Get<bool>("Island_CoinUnlock"), Sm.Get<int>("MaxChooseProNum")));
            Assert.True(Get<bool[]>(sc, "hasUnlocked")[1]);

            Sm.Set("Farm_TotalStarNum", 119); Sm.Set("Island_CoinUnlock", false);
            sc.Navigate(new SceneChooseScreen());
            Assert.Equal(new[] { false, false, false, false }, Get<bool[]>(On<SceneChooseScreen>(), "hasUnlocked"));
        }

        [Fact]
        public void SaveMeCostsHundredCoinsAndDoublesEachTime()
        {
            Set("GetMoney", 350);
            var home = On<HomePageScreen>();
            var bank = Game.variableBank;
            int time = bank.useSaveTime;
            restore.Add(() => bank.useSaveTime = time);
            bank.useSaveTime = 1;
            foreach (var (price, left) in new[] { (100, 250), (200, 50) })
            {
                home.Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -4));
                var saveMe = On<TipsScreen>();
                Assert.Equal(price.ToString(), Get<Label>(saveMe, "SaveCostMoney").Text);
                Tap(Get<Button>(saveMe, "SaveMeButton"));
                On<HomePageScreen>();
                Assert.Equal((left, price, GameState.Playing), (Sm.Get<int>("GetMoney"), bank.useSaveTime * 50, Sm.Get<GameState>("GameState")));
            }
            home.Popup(new TipsScreen(), new NavigationParameter("tipsIndex", -4));
            var last = On<TipsScreen>();
            Assert.Equal("400", Get<Label>(last, "SaveCostMoney").Text);
            Tap(Get<Button>(last, "SaveMeButton"));
            var shortTips = On<TipsScreen>();
            Assert.Equal(-5, Get<int>(shortTips, "tipsIndex"));
            Assert.Equal("350", Get<Label>(shortTips, "Label_Tips4").Text);
            Assert.Equal((50, 4), (Sm.Get<int>("GetMoney"), bank.useSaveTime));
        }
    }
}
