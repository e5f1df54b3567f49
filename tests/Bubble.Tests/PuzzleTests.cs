using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Bubble.Screens;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;
using Xunit.Abstractions;

namespace Bubble.Tests
{
    [Collection("game")]
    public class PuzzleTests
    {
        readonly GameFixture fixture;
        readonly ITestOutputHelper log;
        public PuzzleTests(GameFixture f, ITestOutputHelper o) { fixture = f; log = o; }

        GameScreen Focus => fixture.Game.Screens.FocusScreen;

        void Until(Func<bool> done, int max = 1500)
        {
            for (int i = 0; i < max && !done(); i++) fixture.Frames(1);
            Assert.True(done(), "timed out on " + Focus?.GetType().Name);
        }

        static T F<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);

        static Vector2 At(Element c) => At(c, ((MelraRel.Android.GameFramework.Interface.IDrawable)c).ParentMatrixDisabled);
        static Vector2 At(Element c, bool pmd)
        {
            Rectangle r = c is Button b && b.ClickBounds != Rectangle.Empty ? b.ClickBounds : c.Bounds;
            Vector2 t = r.Center.ToVector2();
            if (!pmd) return Vector2.Transform(t, c.Layer != null ? c.Layer.TransformMatrix : c.Screen.TransformMatrix);
            return c.Layer != null && !c.Layer.ParentMatrixDisabled ? t : Vector2.Transform(t, c.Screen.TransformMatrix);
        }

        void Tap(Element c)
        {
            var s = c.Screen; var p = At(c);
            s.CheckInput(p, InputType.Pressed, 1, out _);
            fixture.Frames(1);
            s.CheckInput(p, InputType.Released, 1, out _);
            fixture.Frames(1);
        }

        static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) });
        void Touch(TouchLocationState st, Vector2 p) { fixture.Frames(10); var eg = TouchPanel.EnabledGestures; addEvent.Invoke(null, new object[] { 7, st, p }); fixture.Frames(1); File.AppendAllText("/tmp/h10/fce.log", $"touch {st} {p} g={InputState.Current.Gestures.Count} t={InputState.Current.TouchState.Count} eg={eg} focus={Focus.GetType().Name} {Focus.ScreenState} {Focus.EnabledGestures}\n"); }

        void Shot(string name)
        {
            var gd = fixture.Game.GraphicsDevice;
            var rt = new RenderTarget2D(gd, 480, 800);
            gd.SetRenderTarget(rt); gd.Clear(Color.Black);
            fixture.Game.Screens.Draw(new GameTime());
            gd.SetRenderTarget(null);
            using var f = File.Create("/tmp/h10/" + name + ".png"); rt.SaveAsPng(f, 480, 800);
        }

        void Log(string m) => File.AppendAllText("/tmp/h10/fce.log", m + "\n");
        void Play(bool win, int max = 60)
        {
            var sm = StateManager.Shared;
            var lg = (LevelGameScreen)Focus;
            for (int shot = 0; shot < max && Focus == lg; shot++)
            {
                Until(() => Focus != lg || (!F<bool>(lg, "fire") && F<Bubble.Sprites.BubbleSprite>(lg, "playerSprite") != null), 600);
                if (Focus != lg) break;
                var grid = F<Bubble.Sprites.BubbleSprite[][]>(lg, "ExsitBubble");
                var kind = F<Bubble.Sprites.BubbleSprite>(lg, "playerSprite").kind;
                var cells = grid.SelectMany(r => r).Where(b => b != null).ToList();
                if (cells.Count == 0) break;
                var lp = F<Layer>(lg, "BubbleLayer").Position;
                bool Clear(Bubble.Sprites.BubbleSprite t) { var a = new Vector2(245, 670); var d = t.Position + lp - a; var u = Vector2.Normalize(d); return cells.All(o => o == t || Vector2.Dot(o.Position + lp - a, u) > d.Length() || Math.Abs(u.X * (o.Position + lp - a).Y - u.Y * (o.Position + lp - a).X) > 40); }
                var pick = win ? cells.Where(b => b.kind == kind && Clear(b)).OrderByDescending(b => b.gridX).FirstOrDefault() ?? cells.Where(Clear).OrderByDescending(b => b.gridX).FirstOrDefault()
                               : cells.Where(b => b.kind != kind).OrderByDescending(b => b.gridX).ThenBy(b => Math.Abs(b.Position.X - 245)).FirstOrDefault();
                pick ??= cells.OrderByDescending(b => b.gridX).First();
                var target = pick.Position + F<Layer>(lg, "BubbleLayer").Position;
                if (target.Y < 76) target.Y = 76;
                var sp = Vector2.Transform(target, lg.TransformMatrix);
                lg.CheckInput(sp, InputType.Pressed, 1, out _); fixture.Frames(1);
                lg.CheckInput(sp, InputType.Moved, 1, out _); fixture.Frames(1);
                lg.CheckInput(sp, InputType.Released, 1, out _); fixture.Frames(1);
                Log($"shot {shot} {kind} at {target} cells {cells.Count} score {sm.Get<int>("Score")} state {sm.Get<GameState>("GameState")} focus {Focus.GetType().Name} layer {F<Layer>(lg, "BubbleLayer").Position.Y}");
            }
        }

        [Fact]
        public void Explore6()
        {
            if (Environment.GetEnvironmentVariable("H10") == null) return;
            AppDomain.CurrentDomain.FirstChanceException += (s, e) => { var st = new System.Diagnostics.StackTrace(1, true).ToString(); if ((st.Contains("Bubble.Screens") || st.Contains("Bubble.Sprites")) && !(e.Exception is FileNotFoundException) && !(e.Exception is Microsoft.Xna.Framework.Content.ContentLoadException)) File.AppendAllText("/tmp/h10/fce.log", "FCE " + e.Exception.GetType().Name + ": " + e.Exception.Message + "\n" + string.Join("\n", st.Split('\n').Take(8)) + "\n"); };
            Until(() => { if (Focus is RatingScreen r && r.IsActive) Tap(F<Button>(r, "button_no")); return Focus is HomePageScreen && Focus.IsActive; });
            var sm = StateManager.Shared;
            sm.Set("GetMoney", 500); sm.Set("MaxChooseProNum", 1); sm.Set("PhysicalValues", 5); sm.Set("FarmPassMaxLevel", 40); sm.Set("ShootType", 1); sm.Set("FarmLastPlayLevel", 1); sm.Set("Farm_UnLoackTipsShow", true);
            (fixture.Game as BubbleGame).variableBank.puzzleTakePro = new System.Collections.Generic.List<int>();
            Tap(F<Button>(Focus, "btn_puzzle"));
            Until(() => Focus is SceneChooseScreen && Focus.IsActive);
            Tap(F<Button>(Focus, "btn_nongchang"));
            Until(() => Focus is ChooseLevelScreen && Focus.IsActive);
            foreach (var (lv, kind) in new[] { (3, Bubble.BubbleKind.Money), (6, Bubble.BubbleKind.ElectricEffect), (5, Bubble.BubbleKind.Air) })
            {
                var cl = Focus;
                var b1 = F<Button[]>(cl, "btn_Back")[lv - 1];
                var p = Vector2.Transform(b1.Position + F<Layer>(cl, "ButtonLayer").Position, cl.TransformMatrix);
                Touch(TouchLocationState.Pressed, p); Touch(TouchLocationState.Released, p);
                Until(() => Focus is PropertyChooseScreen && Focus.IsActive);
                Tap(F<Button>(Focus, "PlayButton"));
                Until(() => Focus is LevelGameScreen && Focus.IsActive);
                var lg = (LevelGameScreen)Focus;
                fixture.Frames(10);
                var grid = F<Bubble.Sprites.BubbleSprite[][]>(lg, "ExsitBubble");
                var t = grid.SelectMany(r => r).Where(b => b != null && b.kind == kind).OrderByDescending(b => b.gridX).First();
                int m0 = sm.Get<int>("GetMoney"), c0 = grid.SelectMany(r => r).Count(b => b != null);
                Log($"lv {lv} target {t.kind} row {t.gridX} col {t.gridY}");
                var sp = t.Position + F<Layer>(lg, "BubbleLayer").Position;
                lg.CheckInput(sp, InputType.Pressed, 1, out _); fixture.Frames(1); lg.CheckInput(sp, InputType.Released, 1, out _);
                fixture.Frames(120);
                Log($"money {m0} -> {sm.Get<int>("GetMoney")} cells {c0} -> {grid.SelectMany(r => r).Count(b => b != null)} target still {grid[t.gridX][t.gridY]?.kind}");
                Shot("special" + lv);
                Tap(F<Button>(lg, "PauseButton"));
                Until(() => Focus is PauseScreen && Focus.IsActive);
                Tap(F<Button>(Focus, "Button_Menu"));
                Until(() => Focus is ChooseLevelScreen && Focus.IsActive);
            }
        }

        [Fact]
        public void Explore5()
        {
            if (Environment.GetEnvironmentVariable("H10") == null) return;
            AppDomain.CurrentDomain.FirstChanceException += (s, e) => { var st = new System.Diagnostics.StackTrace(1, true).ToString(); if ((st.Contains("Bubble.Screens") || st.Contains("Bubble.Sprites")) && !(e.Exception is FileNotFoundException) && !(e.Exception is Microsoft.Xna.Framework.Content.ContentLoadException)) File.AppendAllText("/tmp/h10/fce.log", "FCE " + e.Exception.GetType().Name + ": " + e.Exception.Message + "\n" + string.Join("\n", st.Split('\n').Take(8)) + "\n"); };
            Until(() => { if (Focus is RatingScreen r && r.IsActive) Tap(F<Button>(r, "button_no")); return Focus is HomePageScreen && Focus.IsActive; });
            var sm = StateManager.Shared;
            sm.Set("GetMoney", 500); sm.Set("MaxChooseProNum", 1); sm.Set("PhysicalValues", 5); sm.Set("FarmPassMaxLevel", 40); sm.Set("ShootType", 1); sm.Set("FarmLastPlayLevel", 1);
            (fixture.Game as BubbleGame).variableBank.puzzleTakePro = new System.Collections.Generic.List<int>();
            Tap(F<Button>(Focus, "btn_puzzle"));
            Until(() => Focus is SceneChooseScreen && Focus.IsActive);
            Tap(F<Button>(Focus, "btn_nongchang"));
            Until(() => Focus is ChooseLevelScreen && Focus.IsActive);
            var cl = Focus;
            var b1 = F<Button[]>(cl, "btn_Back")[2];
            var p = Vector2.Transform(b1.Position + F<Layer>(cl, "ButtonLayer").Position, cl.TransformMatrix);
            Touch(TouchLocationState.Pressed, p); Touch(TouchLocationState.Released, p);
            for (int lv = 3; lv <= 7; lv++)
            {
                Until(() => Focus is PropertyChooseScreen && Focus.IsActive);
                sm.Set("PhysicalValues", 5);
                Tap(F<Button>(Focus, "PlayButton"));
                Until(() => { if (Focus is TipsScreen t && t.IsActive) { Log($"tips {F<int>(t, "tipsIndex")}"); Tap(F<Button>(t, "Button_OK")); } return Focus is LevelGameScreen && Focus.IsActive; });
                var lg = Focus;
                var kinds = string.Join(",", F<Bubble.Sprites.BubbleSprite[][]>(lg, "ExsitBubble").SelectMany(r => r).Where(b => b != null).GroupBy(b => b.kind).Select(g => g.Key + ":" + g.Count()));
                int m0 = sm.Get<int>("GetMoney");
                Log($"level {sm.Get<int>("Farm_Level")} kinds {kinds} money {m0}");
                Play(true, 80);
                Until(() => Focus is GameOverScreen, 3000);
                fixture.Frames(150);
                var d = sm.Get<SenceLevelData>("Farm_Level" + lv);
                Log($"over win={F<bool>(Focus, "hasWon")} stars {d.StarNum} coin {d.GetCoin} score {d.Score} money {m0} -> {sm.Get<int>("GetMoney")}");
                if (lv == 3) Shot("over3");
                if (!F<bool>(Focus, "hasWon")) break;
                Tap(F<Button>(Focus, "Button_Next"));
            }
        }

        [Fact]
        public void Explore4()
        {
            if (Environment.GetEnvironmentVariable("H10") == null) return;
            AppDomain.CurrentDomain.FirstChanceException += (s, e) => { var st = new System.Diagnostics.StackTrace(1, true).ToString(); if ((st.Contains("Bubble.Screens") || st.Contains("Bubble.Sprites")) && !(e.Exception is FileNotFoundException) && !(e.Exception is Microsoft.Xna.Framework.Content.ContentLoadException)) File.AppendAllText("/tmp/h10/fce.log", "FCE " + e.Exception.GetType().Name + ": " + e.Exception.Message + "\n" + string.Join("\n", st.Split('\n').Take(8)) + "\n"); };
            Until(() => { if (Focus is RatingScreen r && r.IsActive) Tap(F<Button>(r, "button_no")); return Focus is HomePageScreen && Focus.IsActive; });
            var sm = StateManager.Shared;
            sm.Set("GetMoney", 500); sm.Set("MaxChooseProNum", 1); sm.Set("PhysicalValues", 3); sm.Set("FarmPassMaxLevel", 40); sm.Set("ShootType", 1); sm.Set("FarmLastPlayLevel", 1);
            sm.Set("Farm_TotalStarNum", 119); sm.Set("Farm_UnLoackTipsShow", false); sm.Set("TipsHelp2", false); sm.Set("TipsHelp3", false); sm.Remove("Farm_Level2");
            (fixture.Game as BubbleGame).variableBank.puzzleTakePro = new System.Collections.Generic.List<int>();
            Tap(F<Button>(Focus, "btn_puzzle"));
            Until(() => Focus is SceneChooseScreen && Focus.IsActive);
            Tap(F<Button>(Focus, "btn_nongchang"));
            Until(() => Focus is ChooseLevelScreen && Focus.IsActive);
            var cl = Focus;
            fixture.Frames(10);
            var bl = F<Layer>(cl, "ButtonLayer");
            Log($"list before {bl.Position}");
            Touch(TouchLocationState.Pressed, new Vector2(240, 600));
            for (int i = 1; i <= 10; i++) { addEvent.Invoke(null, new object[] { 7, TouchLocationState.Moved, new Vector2(240, 600 - 40 * i) }); fixture.Frames(1); }
            addEvent.Invoke(null, new object[] { 7, TouchLocationState.Released, new Vector2(240, 200) }); fixture.Frames(60);
            Log($"list after drag {bl.Position}");
            Shot("scrolled");
            Touch(TouchLocationState.Pressed, new Vector2(240, 200));
            for (int i = 1; i <= 10; i++) { addEvent.Invoke(null, new object[] { 7, TouchLocationState.Moved, new Vector2(240, 200 + 40 * i) }); fixture.Frames(1); }
            addEvent.Invoke(null, new object[] { 7, TouchLocationState.Released, new Vector2(240, 600) }); fixture.Frames(60);
            Log($"list after drag back {bl.Position}");
            var b1 = F<Button[]>(cl, "btn_Back")[1];
            var p = Vector2.Transform(b1.Position + bl.Position, cl.TransformMatrix);
            Touch(TouchLocationState.Pressed, p); Touch(TouchLocationState.Released, p);
            Until(() => Focus is PropertyChooseScreen && Focus.IsActive);
            Tap(F<Button>(Focus, "PlayButton"));
            Until(() => Focus is LevelGameScreen && Focus.IsActive);
            var lg = (LevelGameScreen)Focus;
            fixture.Frames(20);
            Shot("tut2");
            Log($"study {F<Layer>(lg, "StudyLayer").Visible} hand {F<bool>(lg, "playRoationHand")}");
            Play(true);
            Until(() => Focus is GameOverScreen || Focus is TipsScreen, 3000);
            fixture.Frames(300);
            Log($"over focus {Focus.GetType().Name} total {sm.Get<int>("Farm_TotalStarNum")} max {sm.Get<int>("MaxChooseProNum")} shown {sm.Get<bool>("Farm_UnLoackTipsShow")}");
            Shot("unlocknotice");
            if (Focus is TipsScreen t) { Tap(F<Button>(t, "Button_OK")); Until(() => Focus is GameOverScreen && Focus.IsActive); }
            Tap(F<Button>(Focus, "Button_Next"));
            Until(() => Focus is PropertyChooseScreen && Focus.IsActive);
            Log($"next level {sm.Get<int>("Farm_Level")}");
            Tap(F<Button>(Focus, "PlayButton"));
            Until(() => Focus is LevelGameScreen && Focus.IsActive);
            fixture.Frames(20);
            Shot("tut3");
            Tap(F<Button>(Focus, "PauseButton"));
            Until(() => Focus is PauseScreen && Focus.IsActive);
            Tap(F<Button>(Focus, "Button_Menu"));
            Until(() => Focus is ChooseLevelScreen && Focus.IsActive);
            Log("done4");
        }

        [Fact]
        public void Explore3()
        {
            if (Environment.GetEnvironmentVariable("H10") == null) return;
            AppDomain.CurrentDomain.FirstChanceException += (s, e) => { var st = new System.Diagnostics.StackTrace(1, true).ToString(); if ((st.Contains("Bubble.Screens") || st.Contains("Bubble.Sprites")) && !(e.Exception is FileNotFoundException) && !(e.Exception is Microsoft.Xna.Framework.Content.ContentLoadException)) File.AppendAllText("/tmp/h10/fce.log", "FCE " + e.Exception.GetType().Name + ": " + e.Exception.Message + "\n" + string.Join("\n", st.Split('\n').Take(8)) + "\n"); };
            Until(() => { if (Focus is RatingScreen r && r.IsActive) Tap(F<Button>(r, "button_no")); return Focus is HomePageScreen && Focus.IsActive; });
            var sm = StateManager.Shared;
            sm.Set("GetMoney", 500); sm.Set("MaxChooseProNum", 3); sm.Set("PhysicalValues", 3); sm.Set("FarmPassMaxLevel", 8); sm.Set("ShootType", 2); sm.Set("FarmLastPlayLevel", 1);
            Tap(F<Button>(Focus, "btn_puzzle"));
            Until(() => Focus is SceneChooseScreen && Focus.IsActive);
            Tap(F<Button>(Focus, "btn_nongchang"));
            Until(() => Focus is ChooseLevelScreen && Focus.IsActive);
            var cl = Focus;
            var b1 = F<Button[]>(cl, "btn_Back")[5];
            var p = Vector2.Transform(b1.Position + F<Layer>(cl, "ButtonLayer").Position, cl.TransformMatrix);
            Touch(TouchLocationState.Pressed, p); Touch(TouchLocationState.Released, p);
            Until(() => Focus is PropertyChooseScreen && Focus.IsActive);
            var pc = Focus;
            Tap(F<Button>(pc, "BaidaButton")); Tap(F<Button>(pc, "BomboButton")); Tap(F<Button>(pc, "LineButton"));
            Log($"level {sm.Get<int>("Farm_Level")} cost {F<Label>(pc, "CostMoneyLabel").Text}");
            Tap(F<Button>(pc, "PlayButton"));
            Until(() => Focus is LevelGameScreen && Focus.IsActive);
            var lg = (LevelGameScreen)Focus;
            fixture.Frames(30);
            Shot("g3a");
            var shoot = F<MelraRel.Android.GameFramework.Sprite.UserSprite>(lg, "shootSprite");
            Log($"shoot visible {shoot.Visible} bounds {shoot.Bounds} line {F<bool>(lg, "drawLineOfSight")}");
            Bubble.Sprites.BubbleSprite P() => F<Bubble.Sprites.BubbleSprite>(lg, "playerSprite");
            Bubble.Sprites.BubbleSprite N() => F<Bubble.Sprites.BubbleSprite>(lg, "nextSprite");
            Log($"player {P()?.kind} next {N()?.kind}");
            var sw = new Vector2(125, 678);
            lg.CheckInput(sw, InputType.Pressed, 1, out _); fixture.Frames(1); lg.CheckInput(sw, InputType.Released, 1, out _); fixture.Frames(2);
            Log($"swapped player {P()?.kind} next {N()?.kind}");
            var aim = new Vector2(150, 300);
            lg.CheckInput(aim, InputType.Pressed, 1, out _); fixture.Frames(1); lg.CheckInput(aim, InputType.Moved, 1, out _); fixture.Frames(1); lg.CheckInput(aim, InputType.Released, 1, out _); fixture.Frames(1);
            Log($"after release fire {F<bool>(lg, "fire")} angle {F<double>(lg, "angle")}");
            Shot("g3aim");
            Tap(shoot);
            Log($"after shoot tap fire {F<bool>(lg, "fire")}");
            Until(() => !F<bool>(lg, "fire") && P() != null);
            Tap(F<Bubble.Sprites.BubbleSprite>(lg, "bomboSprite"));
            Log($"bomb player {P()?.kind}");
            var cells = () => F<Bubble.Sprites.BubbleSprite[][]>(lg, "ExsitBubble").SelectMany(r => r).Count(b => b != null);
            int before = cells();
            lg.CheckInput(new Vector2(245, 200), InputType.Pressed, 1, out _); lg.CheckInput(new Vector2(245, 200), InputType.Moved, 1, out _); fixture.Frames(1); Tap(shoot);
            Until(() => !F<bool>(lg, "fire") && P() != null);
            Log($"bomb cells {before} -> {cells()}");
            Tap(F<Bubble.Sprites.BubbleSprite>(lg, "baidaSprite"));
            Log($"wild player {P()?.kind}");
            before = cells();
            Tap(shoot);
            Until(() => !F<bool>(lg, "fire") && P() != null);
            Log($"wild cells {before} -> {cells()}");
            Tap(F<Button>(lg, "PauseButton"));
            Until(() => Focus is PauseScreen && Focus.IsActive);
            var ps = Focus;
            Log($"lg enabled {lg.Enabled}");
            Tap(F<Button>(ps, "Button_Shoot1")); Tap(F<Button>(ps, "Button_Music")); Tap(F<Button>(ps, "Button_Sound"));
            Log($"shoottype {sm.Get<int>("ShootType")} music {sm.Get<bool>("IsPlayMusics")} sound {sm.Get<bool>("IsPlaySounds")}");
            Tap(F<Button>(ps, "Button_Music")); Tap(F<Button>(ps, "Button_Sound"));
            Tap(F<Button>(ps, "Button_Play"));
            Until(() => Focus == lg && lg.IsActive);
            fixture.Frames(2);
            Log($"resumed enabled {lg.Enabled} shoot visible {shoot.Visible} music {sm.Get<bool>("IsPlayMusics")}");
            Tap(F<Button>(lg, "PauseButton"));
            Until(() => Focus is PauseScreen && Focus.IsActive);
            Tap(F<Button>(Focus, "Button_Menu"));
            Until(() => Focus is ChooseLevelScreen && Focus.IsActive);
            Log("menu ok");
        }

        [Fact]
        public void Explore2()
        {
            if (Environment.GetEnvironmentVariable("H10") == null) return;
            AppDomain.CurrentDomain.FirstChanceException += (s, e) => { var st = new System.Diagnostics.StackTrace(1, true).ToString(); if ((st.Contains("Bubble.Screens") || st.Contains("Bubble.Sprites")) && !(e.Exception is FileNotFoundException) && !(e.Exception is Microsoft.Xna.Framework.Content.ContentLoadException)) File.AppendAllText("/tmp/h10/fce.log", "FCE " + e.Exception.GetType().Name + ": " + e.Exception.Message + "\n" + string.Join("\n", st.Split('\n').Take(8)) + "\n"); };
            Until(() => { if (Focus is RatingScreen r && r.IsActive) Tap(F<Button>(r, "button_no")); return Focus is HomePageScreen && Focus.IsActive; });
            var sm = StateManager.Shared;
            sm.Set("Farm_TotalStarNum", 100); sm.Set("Farm_CoinUnlock", false); sm.Set("GetMoney", 500); sm.Set("MaxChooseProNum", 1); sm.Set("PhysicalValues", 3);
            Tap(F<Button>(Focus, "btn_puzzle"));
            Until(() => Focus is SceneChooseScreen && Focus.IsActive);
            var sc = Focus;
            Tap(F<Button>(sc, "btn_xiaodao"));
            Log($"unlock layer {F<Layer>(sc, "UnlockLayer").Visible} need {F<Label>(sc, "needCoin").Text}");
            Shot("unlock");
            Tap(F<Button>(sc, "UnlockButton"));
            fixture.Frames(30);
            Log($"after unlock tap focus {Focus.GetType().Name} money {sm.Get<int>("GetMoney")}");
            Shot("tips3");
            if (Focus is TipsScreen t3) { Tap(F<Button>(t3, "Button_Cancel")); Until(() => Focus == sc && sc.IsActive); }
            Log($"back {Focus.GetType().Name} enabled {sc.Enabled} layer {F<Layer>(sc, "UnlockLayer").Visible}");
            sm.Set("GetMoney", 5000);
            Tap(F<Button>(sc, "UnlockButton"));
            fixture.Frames(10);
            Log($"after unlock2 money {sm.Get<int>("GetMoney")} coinunlock {sm.Get<bool>("Farm_CoinUnlock")} max {sm.Get<int>("MaxChooseProNum")} layer {F<Layer>(sc, "UnlockLayer").Visible}");
            Tap(F<Button>(sc, "btn_xiaodao"));
            Until(() => Focus is ChooseLevelScreen && Focus.IsActive);
            Log($"scene {sm.Get<Sence>("SelectSence")}");
            fixture.Frames(20);
            Shot("island");
            var cl = Focus;
            Tap(F<Button>(cl, "AddButton"));
            fixture.Frames(20);
            Log($"after + focus {Focus.GetType().Name}");
            Shot("tips0");
            if (Focus is TipsScreen t0) { Tap(F<Button>(t0, "PayCoinButton")); Until(() => Focus == cl && cl.IsActive); }
            Log($"after pay money {sm.Get<int>("GetMoney")} stamina {sm.Get<int>("PhysicalValues")}");
            sm.Set("PhysicalValues", 0);
            var b1 = F<Button[]>(cl, "btn_Back")[0];
            var p = Vector2.Transform(b1.Position + F<Layer>(cl, "ButtonLayer").Position, cl.TransformMatrix);
            Touch(TouchLocationState.Pressed, p); Touch(TouchLocationState.Released, p);
            Until(() => Focus is PropertyChooseScreen && Focus.IsActive);
            var pc = Focus;
            Tap(F<Button>(pc, "PlayButton"));
            fixture.Frames(20);
            Log($"play with 0 stamina focus {Focus.GetType().Name}");
            if (Focus is TipsScreen t02) { Tap(F<Button>(t02, "Button_Cancel")); Until(() => Focus == pc && pc.IsActive); }
            sm.Set("PhysicalValues", 2);
            Tap(F<Button>(pc, "BaidaButton"));
            Tap(F<Button>(pc, "BomboButton"));
            Log($"cost {F<Label>(pc, "CostMoneyLabel").Text}");
            Tap(F<Button>(pc, "PlayButton"));
            Until(() => Focus is LevelGameScreen && Focus.IsActive);
            Log($"in game money {sm.Get<int>("GetMoney")} stamina {sm.Get<int>("PhysicalValues")}");
            fixture.Frames(60);
            Shot("game2");
        }

        [Fact]
        public void Explore()
        {
            if (Environment.GetEnvironmentVariable("H10") == null) return;
            AppDomain.CurrentDomain.FirstChanceException += (s, e) => { var st = new System.Diagnostics.StackTrace(1, true).ToString(); if ((st.Contains("Bubble.Screens") || st.Contains("Bubble.Sprites")) && !(e.Exception is FileNotFoundException) && !(e.Exception is Microsoft.Xna.Framework.Content.ContentLoadException)) File.AppendAllText("/tmp/h10/fce.log", "FCE " + e.Exception.GetType().Name + ": " + e.Exception.Message + "\n" + string.Join("\n", st.Split('\n').Take(8)) + "\n"); };
            Until(() => { if (Focus is RatingScreen r && r.IsActive) Tap(F<Button>(r, "button_no")); return Focus is HomePageScreen && Focus.IsActive; });
            var sm = StateManager.Shared;
            File.AppendAllText("/tmp/h10/fce.log", $"money {sm.Get<int>("GetMoney")} stamina {sm.Get<int>("PhysicalValues")} size {fixture.Game.GraphicsDevice.PresentationParameters.BackBufferWidth} {AEGame.ScreenMatrix}\n");
            Shot("home");
            Tap(F<Button>(Focus, "btn_puzzle"));
            Until(() => Focus is SceneChooseScreen && Focus.IsActive);
            Shot("scene");
            Tap(F<Button>(Focus, "btn_nongchang"));
            Until(() => Focus is ChooseLevelScreen && Focus.IsActive);
            fixture.Frames(20);
            Shot("level");
            var cl = (ChooseLevelScreen)Focus;
            var b1 = F<Button[]>(cl, "btn_Back")[0];
            File.AppendAllText("/tmp/h10/fce.log", $"maxpassed {F<int>(cl, "maxpassedlevel")} pos {b1.Position} layer {F<Layer>(cl, "ButtonLayer").Position} gest {cl.EnabledGestures}\n");
            var p = Vector2.Transform(b1.Position + F<Layer>(cl, "ButtonLayer").Position, cl.TransformMatrix);
            Touch(TouchLocationState.Pressed, p); Touch(TouchLocationState.Released, p);
            Until(() => Focus is PropertyChooseScreen && Focus.IsActive);
            Shot("prop");
            File.AppendAllText("/tmp/h10/fce.log", $"level {sm.Get<int>("Farm_Level")}\n");
            var pc = Focus;
            Tap(F<Button>(pc, "BomboButton"));
            Tap(F<Button>(pc, "PlayButton"));
            Until(() => fixture.Game.Screens.GetScreen("LevelGameScreen") != null && Focus.IsActive);
            if (Focus is HelpScreen) { Shot("help"); var hs = Focus; hs.CheckInput(new Vector2(240, 400), InputType.Pressed, 1, out _); hs.CheckInput(new Vector2(240, 400), InputType.Released, 1, out _); }
            Until(() => Focus is LevelGameScreen && Focus.IsActive);
            File.AppendAllText("/tmp/h10/fce.log", $"money {sm.Get<int>("GetMoney")} stamina {sm.Get<int>("PhysicalValues")}\n");
            fixture.Frames(100);
            Shot("game");
            Play(true);
            Until(() => Focus is GameOverScreen || Focus is TipsScreen, 3000);
            fixture.Frames(300);
            Shot("over");
            Tap(F<Button>(Focus, "Button_Replay"));
            Until(() => Focus is PropertyChooseScreen && Focus.IsActive);
            Tap(F<Button>(Focus, "PlayButton"));
            Until(() => Focus is LevelGameScreen && Focus.IsActive);
            Play(false, 200);
            Log($"after lose-play {Focus.GetType().Name} money {sm.Get<int>("GetMoney")}");
            Shot("saveme");
            if (Focus is TipsScreen ts) { Tap(F<Button>(ts, "SaveMeButton")); fixture.Frames(5); Log($"saved: {Focus.GetType().Name} money {sm.Get<int>("GetMoney")} state {sm.Get<GameState>("GameState")}"); }
            fixture.Frames(100);
            Play(false, 200);
            Log($"after lose-play2 {Focus.GetType().Name} money {sm.Get<int>("GetMoney")}");
            Shot("saveme2");
            Until(() => Focus is GameOverScreen, 3000);
            fixture.Frames(200);
            Shot("fail");
            Log($"end2 {Focus.GetType().Name} money {sm.Get<int>("GetMoney")} stamina {sm.Get<int>("PhysicalValues")} total {sm.Get<int>("Farm_TotalStarNum")} pass {sm.Get<int>("FarmPassMaxLevel")}");
            File.AppendAllText("/tmp/h10/fce.log", $"end {Focus.GetType().Name} money {sm.Get<int>("GetMoney")} stamina {sm.Get<int>("PhysicalValues")} total {sm.Get<int>("Farm_TotalStarNum")} pass {sm.Get<int>("FarmPassMaxLevel")}\n");
        }
    }
}
