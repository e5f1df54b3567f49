using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.Input;
using MelraRel.Android.GameFramework.Sprite;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;
using MelraRel.Android.GameFramework.XNA.Effects;
using MelraRel.Android.GameFramework.XNA.Graphics;
using MelraRel.Android.GameFramework.XNA.Graphics.Graphic2D;
using MelraRel.Android.GameFramework.XNA.Log;
using MelraRel.Android.GameFramework.XNA.Networking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Bubble.Tests
{
    /// <summary>
    /// The collection hands the one GameFixture to each test class in it, and the tests run one at
    /// a time, so the game is never driven from two tests at once.
    /// </summary>
    [Collection("game")]
    public class FrameworkTests
    {
        readonly GameFixture fixture;
        /// <summary>
        /// Passed as the total time wherever the code under test reads only the elapsed step.
        /// </summary>
        static readonly TimeSpan Zero = TimeSpan.Zero;

        public FrameworkTests(GameFixture fixture) { this.fixture = fixture; }

        // --- Logger, network probe, background loader, unzip, main assembly ---

        [Fact]
        public void LoggerWritesEachLevelAndReadLastFiltersByLevel()
        {
            // Clear first, so that ReadLast sees only the three lines written here.
            Logger.Clear();
            Logger.Debug = true;
            try
            {
                Logger.Info("Net", "probe started");
                Logger.Warning("Net", "slow reply");
                Logger.Error("Net", "no reply");

                string errors = Logger.ReadLast(LogLevel.Error);
                Assert.StartsWith("[Error Net ", errors);
                Assert.Contains("] no reply", errors);
                Assert.DoesNotContain("slow reply", errors);
                // The error filter drops the Info and Warning lines, but ReadLast with no level
                // returns all three.
                Assert.Equal(3, Logger.ReadLast().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
            }
            finally
            {
                Logger.Clear();
                Logger.Debug = false;
            }
        }

        [Fact]
        public void NetworkProbeAsksTheServerStandInAndCachesItsAnswer()
        {
            var routes = fixture.Server.Routes;
            var serve = routes["ncsi.txt"];
            int asked = 0;
            routes["ncsi.txt"] = p => { Interlocked.Increment(ref asked); return serve(p); };
            try
            {
                // Started off the test thread, so the reply does not wait on the test's context.
                AENetworkStatus? probed = null, cached = null;
                using var answered = new ManualResetEventSlim();
                // Probing from a pool thread means the reply never has to reach the test thread's
                // SynchronizationContext, which the test is blocking on.
                ThreadPool.QueueUserWorkItem(_ => AENetworkTesting.NetworkStatusAsync(s => { probed = s; answered.Set(); }));
                Assert.True(answered.Wait(TimeSpan.FromSeconds(20)));
                Assert.Equal(AENetworkStatus.Available, probed);

                // The cached status is set before this call returns, so it can be checked at once,
                // and asked stays 1 because no second request went out.
                AENetworkTesting.NetworkStatusAsync(s => cached = s);
                Assert.Equal(AENetworkStatus.Available, cached);
                Assert.Equal(1, asked);
            }
            finally
            {
                routes["ncsi.txt"] = serve;
            }
        }

        /// <summary>
        /// Registers two sounds through Load and counts its updates, to show that the screen runs
        /// while its assets load.
        /// </summary>
        sealed class WaitingScreen : GameScreen
        {
            public int Updates;
            protected override void LoadContent()
            {
                Load<SoundEffect>("bombo", "Sound/bombo");
                Load<SoundEffect>("combo", "Sound/bubble_combo");
                base.LoadContent();
            }
            public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
            {
                Updates++;
                base.Update(elapsedTime, totalTime);
            }
        }

        [Fact]
        public void AssetsRegisteredWithLoadAreLoadedInTheBackgroundAndTheScreenGoesOn()
        {
            var content = fixture.Game.BackgroundContent;
            var screen = new WaitingScreen();
            var seen = new System.Collections.Concurrent.ConcurrentQueue<(float Progress, bool Loading)>();
            screen.ProgressChanged += (s, e) => seen.Enqueue((e.Progress, content.IsLoading));
            fixture.Popup(screen);
            // Popup returns before the registered assets are loaded.
            Assert.False(screen.IsLoaded);

            try
            {
                fixture.WaitFor(() => screen.Updates > 0 && !content.IsLoading);
                Assert.True(screen.Updates > 0);
                Assert.NotNull(screen.Get<SoundEffect>("combo"));
                Assert.False(content.IsLoading);
                // Two progress events for two assets, both raised while loading was still under
                // way: the first below 1, the last exactly 1.
                Assert.Equal(2, seen.Count);
                Assert.All(seen, p => Assert.True(p.Loading));
                Assert.True(seen.First().Progress < 1);
                Assert.Equal(1f, seen.Last().Progress);
                Assert.Equal(1f, content.Progress);
            }
            finally
            {
                screen.ExitScreen();
            }
        }

        [Fact]
        public void UnzipWritesTheEntriesUnderTheDestinationFolderOnly()
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                archive.CreateEntry("levels/");
                using (var w = new StreamWriter(archive.CreateEntry("levels/one.txt").Open())) w.Write("level one");
                // An entry that climbs out with "../" must not be written beside the destination
                // folder, under the sd card root.
                using (var w = new StreamWriter(archive.CreateEntry("../outside.txt").Open())) w.Write("no");
            }
            // A fresh folder name for each run, so that leftovers from an earlier run cannot make
            // the assertions pass.
            string destination = "unzip_" + Guid.NewGuid().ToString("N");
            string root = Path.Combine(Java.IO.File.SdCardRoot, destination);
            Directory.CreateDirectory(root);
            try
            {
                Compress.Unzip(zip.ToArray(), destination);
                Assert.Equal("level one", File.ReadAllText(Path.Combine(root, "levels", "one.txt")));
                Assert.False(File.Exists(Path.Combine(Java.IO.File.SdCardRoot, "outside.txt")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void KnownTypesLeaveOutGameDataItself()
        {
            Assert.DoesNotContain(typeof(GameData), GameData.GetKnownType());
        }

        // --- Parts offered to callers ---

        [Fact]
        public void InputBoxTakesTheKeyboardTextThatPassesItsFilter()
        {
            var box = new InputBox { Name = "nick", TextFilter = "^[a-z]+$" };
            try
            {
                // Pressing the box opens the keyboard dialog, and the test answers it in place of
                // the player.
                box.CheckInput(new Vector2(5, 5), InputType.Pressed, 1, out _);
                Assert.True(Guide.IsVisible);
                Guide.CompleteKeyboardInput("melra");
                Assert.Equal("melra", box.Text);

                box.CheckInput(new Vector2(5, 5), InputType.Pressed, 1, out _);
                // "12 34" fails the ^[a-z]+$ filter, so the earlier text stays.
                Guide.CompleteKeyboardInput("12 34");
                Assert.Equal("melra", box.Text);
            }
            finally { if (Guide.IsVisible) Guide.CompleteKeyboardInput(null); }
        }

        [Fact]
        public void MessageFadesInStaysAndEndsAfterItsTimes()
        {
            var message = new Message { Text = "Level up", Animation = MessageAnimation.Fade, StayTime = TimeSpan.FromSeconds(1), TransitionOffTime = TimeSpan.FromSeconds(0.5) };
            int ended = 0;
            message.End += (s, e) => ended++;
            var step = TimeSpan.FromSeconds(0.1);

            // Steps of 0.1 s: opacity is 1 after the first step and still 1 after twelve (1.2 s).
            // After fifteen (1.5 s) it is 0.6, and End has fired once by nineteen (1.9 s).
            message.InternalUpdate(step, Zero);
            Assert.True(message.Visible);
            Assert.Equal(1f, message.Opacity);
            for (int i = 1; i < 12; i++) message.InternalUpdate(step, Zero);
            Assert.Equal(1f, message.Opacity);
            for (int i = 0; i < 3; i++) message.InternalUpdate(step, Zero);
            Assert.Equal(0.6f, message.Opacity, 3);
            Assert.Equal(0, ended);
            for (int i = 0; i < 4; i++) message.InternalUpdate(step, Zero);
            Assert.Equal(1, ended);
        }

        [Fact]
        public void SingleAutomaticSpriteMovesBySpeedAndCollides()
        {
            var mover = new SingleAutomaticSprite { FrameSize = new Point(10, 10), SheetSize = new Point(1, 1), Speed = new Vector2(40, -20) };
            var wall = new SingleAutomaticSprite { FrameSize = new Point(10, 10), Position = new Vector2(25, -15) };
            Assert.False(mover.DetectCollision(wall));
            // (40, -20) × 0.5 s = (20, -10). The mover then spans x 20–30 and y -10–0, and the
            // wall spans x 25–35 and y -15 to -5, so they overlap. At the start the mover spans x
            // 0–10 and does not.
            mover.Update(TimeSpan.FromSeconds(0.5), Zero);
            Assert.Equal(new Vector2(20, -10), mover.Position);
            Assert.True(mover.DetectCollision(wall));
        }

        [Fact]
        public void PreciseCollisionPixelsFollowTheTextureAndGoWithIt()
        {
            using var texture = new Texture2D(fixture.Game.GraphicsDevice, 3, 2);
            var sprite = new SingleAutomaticSprite(true) { Texture = texture };
            var strip = new FrameStrip(true) { Texture = texture };
            // A 3×2 texture gives 6 pixels to each sprite's collision data, and setting Texture to
            // null clears that data.
            Assert.Equal((6, 6), (sprite.TextureData.Length, strip.TextureData.Length));
            sprite.Texture = null;
            strip.Texture = null;
            Assert.Equal((null, null), (sprite.TextureData, strip.TextureData));
        }

        sealed class Stage : GameScreen { }

        [Fact]
        public void ALayerInALayerIsTouchedWhereItStandsOnAMovedScreen()
        {
            // The screen is moved 100 down, so the window point (10, 150) is (10, 50) on the
            // screen, inside the inner layer's 100-pixel height.
            var stage = new Stage { TransformMatrix = Matrix.CreateTranslation(0, 100, 0) };
            var outer = new Layer { Width = 480, Height = 800 };
            var inner = new Layer { Width = 480, Height = 100, Inputable = true };
            stage.AddLayer(outer);
            outer.AddChild(inner);
            int pressed = 0;
            inner.Pressed += (s, e) => pressed++;
            outer.CheckInput(new Vector2(10, 150), InputType.Pressed, 1, out _);   // 50 down on the screen
            Assert.Equal(1, pressed);
        }

        [Fact]
        public void ResumeMusicStartsNoMusicThatWasStoppedOrHasPlayedItsCount()
        {
            var audio = AudioManager.Current;
            bool music = audio.IsPlayMusic;
            // 4410 bytes of 16-bit mono audio at 22050 Hz is 2205 samples, a tenth of a second.
            var tenth = new SoundEffect(new byte[4410], 22050, AudioChannels.Mono);
            try
            {
                audio.IsPlayMusic = true;
                audio.AddMusic("test_counted", tenth);
                audio.AddMusic("test_stopped", tenth);
                // Played once, so it stops by itself. The other track is stopped by hand, and
                // ResumeMusic must restart neither of them.
                audio.PlayMusic("test_counted", 1, null);
                audio.PlayMusic("test_stopped", true);
                audio.StopMusic("test_stopped");
                Assert.True(fixture.WaitFor(() => audio.GetMusicState("test_counted") == SoundState.Stopped, 100));
                audio.ResumeMusic();
                Assert.Equal((SoundState.Stopped, SoundState.Stopped), (audio.GetMusicState("test_counted"), audio.GetMusicState("test_stopped")));
            }
            finally
            {
                audio.RemoveMusic("test_counted");
                audio.RemoveMusic("test_stopped");
                audio.IsPlayMusic = music;
            }
        }

        /// <summary>
        /// A plain DynamicSprite subclass with both constructors, used here and by the
        /// precise-collision test.
        /// </summary>
        sealed class FrameStrip : DynamicSprite
        {
            public FrameStrip() { }
            public FrameStrip(bool preciseCollision) : base(preciseCollision) { }
        }

        [Fact]
        public void DynamicSpriteStepsOneFramePerThirtiethOfASecond()
        {
            var strip = new FrameStrip
            {
                FramesRectangle = new[] { new Rectangle(0, 0, 10, 8), new Rectangle(10, 0, 20, 8), new Rectangle(30, 0, 30, 8) },
                FramesOrigin = new Vector2[3]
            };
            // 166667 ticks is about 1/60 s. Four steps make about 2/30 s, after which the test
            // expects frame index 1 and the second rectangle's width of 20.
            var sixtieth = TimeSpan.FromTicks(166667);
            for (int i = 0; i < 4; i++) strip.Update(sixtieth, Zero);
            Assert.Equal(1u, strip.CurrentFrame);
            Assert.Equal(20, strip.Width);
        }

        [Fact]
        public void MultipleAutomaticSpriteMovesEveryPositionAndDropsThoseThatLeave()
        {
            var layer = new Layer { Width = 480, Height = 800 };
            var sprites = new MultipleAutomaticSprite { FrameSize = new Point(10, 10), SheetSize = new Point(1, 1), Speed = new Vector2(100, 0) };
            layer.AddChild(sprites);
            sprites.AddPosition(new Vector2(0, 0), new Vector2(470, 50));
            // 100 × 0.5 s = 50 to the right: (0, 0) becomes (50, 0), which stays. (470, 50)
            // becomes (520, 50), past the layer's width of 480, and is dropped from both lists.
            sprites.Update(TimeSpan.FromSeconds(0.5), Zero);
            Assert.Equal(new Vector2(50, 0), Assert.Single(sprites.Positions).Value);
            Assert.Equal(new Vector2(50, 0), Assert.Single(sprites.VisiblePositions).Value);
        }

        /// <summary>
        /// Draws into an offscreen target cleared to transparent and returns its pixels row by row,
        /// so pixel (x, y) is at y × width + x. The target is unset before GetData so that it can
        /// be read back.
        /// </summary>
        Color[] Render(int width, int height, Action<AESpriteBatch> draw)
        {
            var device = fixture.Game.GraphicsDevice;
            using var target = new RenderTarget2D(device, width, height);
            using var batch = new AESpriteBatch(device);
            device.SetRenderTarget(target);
            device.Clear(Color.Transparent);
            draw(batch);
            device.SetRenderTarget(null);
            var data = new Color[width * height];
            target.GetData(data);
            return data;
        }

        [Fact]
        public void LineDrawsABarOfItsWidthBetweenThePoints()
        {
            var data = Render(40, 40, b =>
            {
                b.Begin();
                Line.DrawLine(b, BrushType.SolidSquare, Color.Red, 4, new Vector2(5, 20), new Vector2(35, 20));
                b.End();
            });
            // The pixels inside the 4-wide bar along y = 20, including x = 36 just past its end
            // point, are red. Pixels at y = 24 and at x = 38 are left clear.
            Assert.Equal(Color.Red, data[19 * 40 + 20]);
            Assert.Equal(Color.Red, data[20 * 40 + 36]);
            Assert.Equal(Color.Transparent, data[24 * 40 + 20]);
            Assert.Equal(Color.Transparent, data[20 * 40 + 38]);
        }

        /// <summary>
        /// A fresh 10×10 sprite for each effect test.
        /// </summary>
        static SingleAutomaticSprite Target() => new SingleAutomaticSprite { FrameSize = new Point(10, 10) };

        /// <summary>
        /// Each value is one separate Update of that many seconds.
        /// </summary>
        static void Run(AEBaseEffect effect, params double[] seconds)
        {
            foreach (double s in seconds) effect.Update(TimeSpan.FromSeconds(s), Zero);
        }

        [Fact]
        public void FadeEffectEasesTheOpacityAndEndsOnTheTarget()
        {
            var sprite = Target();
            sprite.Opacity = 0;
            var fade = new AEFadeEffect(TimeSpan.FromSeconds(2), 1);
            bool done = false;
            fade.Completed = () => done = true;
            new EffectsManager(fixture.Game).AddEffect(fade, sprite);
            Run(fade, 0.5);
            // A quarter of the 2 s gives 0.15625, which is 3t² − 2t³ at t = 0.25. The later steps
            // run past the duration, to 2.12 s, and the opacity ends exactly on 1 with Completed
            // called.
            Assert.Equal(0.15625f, sprite.Opacity, 4);
            Run(fade, 1.6, 0.02);
            Assert.Equal(1f, sprite.Opacity);
            Assert.True(done);
        }

        [Fact]
        public void ScaleEffectEasesTheScale()
        {
            var sprite = Target();
            var scale = new AEScaleEffect(TimeSpan.FromSeconds(1), 2);
            new EffectsManager(fixture.Game).AddEffect(scale, sprite);
            Run(scale, 0.5);
            // Scale from 1 to 2 over 1 s. At t = 0.5 it is 1.5, and at t = 0.75 it is 1 + 0.84375,
            // again 3t² − 2t³.
            Assert.Equal(1.5f, sprite.Scale, 4);
            Run(scale, 0.25);
            Assert.Equal(1.84375f, sprite.Scale, 4);
        }

        [Fact]
        public void RotationEffectAtAnAngularSpeedTakesTheTimeTheTurnNeeds()
        {
            var sprite = Target();
            sprite.Rotation = 1;
            var turn = new AERotationEffect(2f, 5f);
            new EffectsManager(fixture.Game).AddEffect(turn, sprite);
            // The turn from 1 to 5 is 4 at 2 per second, so 2 seconds. After one second the
            // rotation is 3, halfway.
            Assert.Equal(TimeSpan.FromSeconds(2), turn.Duration);
            Run(turn, 1);
            Assert.Equal(3f, sprite.Rotation, 4);
        }

        /// <summary>
        /// Hands the request a callback that stores the texture, then runs frames until the
        /// callback has fired.
        /// </summary>
        Texture2D Capture(Action<Action<Texture2D>> request)
        {
            Texture2D picture = null;
            request(t => picture = t);
            Assert.True(fixture.WaitFor(() => picture != null));
            return picture;
        }

        [Fact]
        public void PrintScreenCapturesARectangleInGrey()
        {
            Texture2D picture = Capture(done => fixture.Game.PrintScreen(Color.Orange, new Rectangle(10, 20, 30, 40), true, done));
            Assert.Equal(new Point(30, 40), new Point(picture.Width, picture.Height));
            var data = new Color[30 * 40];
            picture.GetData(data);
            // Grey means equal red, green and blue in every pixel, and at least one pixel that is
            // not black.
            Assert.All(data, c => Assert.True(c.R == c.G && c.G == c.B));
            Assert.Contains(data, c => c.R > 0);
        }

        [Fact]
        public void FrameRateCounterCountsTheFramesDrawnInASecond()
        {
            var counter = new FrameRateCounter(fixture.Game);
            counter.Initialize();
            var frame = new GameTime(Zero, TimeSpan.FromSeconds(1 / 30.0));
            Render(100, 40, b =>
            {
                // 31 update and draw pairs of 1/30 s each, drawn into a render target so that the
                // counter has somewhere to draw.
                for (int i = 0; i < 31; i++) { counter.Update(frame); counter.Draw(frame); }
            });
            // The counted rate is only held in the private frameRate field, so it is read by
            // reflection.
            var rate = typeof(FrameRateCounter).GetField("frameRate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.Equal(30, rate.GetValue(counter));
        }

        [Fact]
        public void DebuggerShowsTheMessagesWrittenSinceTheLastDraw()
        {
            var debugger = Debugger.Current;
            var time = new GameTime();
            try
            {
                debugger.Write(new Vector2(0, 0), Color.Red, "HELLO");
                var first = Render(200, 100, b => debugger.Draw(time));
                debugger.Write(new Vector2(100, 60), Color.Red, "WORLD");
                var second = Render(200, 100, b => debugger.Draw(time));

                // Looks for any red pixel in the 100×40 block at (x0, y0) of a 200-wide picture.
                static bool Lit(Color[] data, int x0, int y0) => Enumerable.Range(0, 40 * 100).Any(i => data[(y0 + i / 100) * 200 + x0 + i % 100].R > 0);
                Assert.True(Lit(first, 0, 0));
                Assert.False(Lit(first, 100, 60));
                // The second draw no longer shows HELLO, so each draw shows only what was written
                // since the one before.
                Assert.False(Lit(second, 0, 0));
                Assert.True(Lit(second, 100, 60));
            }
            finally { debugger.Write(""); }
        }
    }
}
