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
        void Touch(TouchLocationState st, Vector2 p) { addEvent.Invoke(null, new object[] { 7, st, p }); fixture.Frames(1); File.AppendAllText("/tmp/h10/fce.log", $"touch {st} {p} g={InputState.Current.Gestures.Count} t={InputState.Current.TouchState.Count}\n"); }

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
                var pick = win ? cells.Where(b => b.kind == kind).OrderByDescending(b => b.gridX).FirstOrDefault()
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
        public void Explore()
        {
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
