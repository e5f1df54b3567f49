/*
 * Plays the Roundy mascot's animation sheets and switches between them by style. ChangeStyle loads
 * one style's texture, sets its frame layout, timing, looping and position, and stores the style
 * in nowStyle. Update reads nowStyle after base.Update has moved the frame on. In Normal and
 * Serious, ChangePlayEffect turns looping on, and Update turns it off again once the sheet has
 * reached frame 1 and come back to frame 0, which gives one pass. In Happy, Update counts passes
 * by their frame-1 ticks and, back at frame 0 after the third, sets the shared "TurnToGameOver"
 * flag and stops looping.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using MelraRel.Android.GameFramework.XNA;
using MelraRel.Android.GameFramework.Sprite;
using static MelraRel.Android.GameFramework.StateManager;
using MelraRel.Android.GameFramework.XNA.Graphics;


namespace Bubble.Sprites
{
    /// <summary>
    /// Roundy角色的各種狀態
    /// </summary>
    public class RoundySprite : UserSprite
    {
        /// <summary>
        /// 播放特效
        /// </summary>
        private bool playEffect;
        /// <summary>
        /// Setting PlayEffect to true on its own neither clears hasPlayOneTime nor turns looping
        /// on, so the pass may end early or never run. ChangePlayEffect sets all three together.
        /// </summary>
        public bool PlayEffect
        {
            get { return playEffect; }
            set { playEffect = value; }
        }

        /// <summary>
        /// 管理內容
        /// </summary>
        private ContentManager contentManager;

        /// <summary>
        /// 是否播過一次?
        /// </summary>
        private bool hasPlayOneTime;

        /// <summary>
        /// 開心週期加總
        /// </summary>
        private bool addHappyTime;

        /// <summary>
        /// 當前狀態
        /// </summary>
        public roundyStyle nowStyle = roundyStyle.Breath;

        /// <summary>
        /// 開心時候播放的次數
        /// </summary>
        private int happyPlayTime;

        /// <summary>
        /// Starts in Breath: three frames at 0.2 s each, looping.
        /// </summary>
        public RoundySprite(ContentManager ContentManager)
        {
            // The manager is kept because every ChangeStyle call loads its sheet from it, and not
            // only the constructor.
            contentManager = ContentManager;

            // 使用圖檔
            Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Roundy\\roundy_huxi_1");

            // 目前圖片
            CurrentFrame = new Point(0, 0);

            // 圖片大小
            FrameSize = new Point(Texture.Width / 3, Texture.Height);

            // 是否重新循環
            IsFrameLoop = true;
            
            // 圖片張數
            SheetSize = new Point(3, 1);

            // 更換時間
            TimeSpanPerFrame = TimeSpan.FromTicks(2000000);

            // 設定初始位置
            Position = new Vector2(0, 567);
        }

        /// <summary>
        /// Normal and Serious play one pass when an effect is requested. Happy counts its loops and
        /// raises TurnToGameOver after three.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // The frame is advanced before the checks below. Their resets of CurrentFrame and
            // IsFrameLoop therefore act on the frame the base has just chosen, and they take
            // effect from the next tick.
            base.Update(elapsedTime, totalTime);

            // 若是在Normal或是Serious的狀態下
            if (nowStyle == roundyStyle.Normal || nowStyle == roundyStyle.Serious)
            {
                // 若是正在播放特效的話
                if (PlayEffect)
                {
                    // 若是當前播放位置是於起始位置 & 有播過效果
                    if (CurrentFrame.X == 0 && hasPlayOneTime)
                    {
                        // 關閉動作
                        PlayEffect = false;

                        // 不要循環
                        IsFrameLoop = false;

                        // 立即回到起始輪播秒數
                        CurrentFrame = new Point(0, 0);
                    }

                    // 若是當前圖片播放秒數為always播放 & 未播過一次 & 
                    if (CurrentFrame.X == 1 && !hasPlayOneTime)
                    {
                        // 更改已經播放一次
                        hasPlayOneTime = true;
                    }
                }
            }
            else if (nowStyle == roundyStyle.Happy)
            {
                // 若是為1時
                if (CurrentFrame.X == 1)
                {
                    // 而且沒有被加過
                    if (!addHappyTime)
                    {
                        // 更改時間已打過
                        addHappyTime = true;

                        // 播放時間加總
                        happyPlayTime++;
                    }
                }

                // 若為0時
                else if (CurrentFrame.X == 0)
                {
                    // 代表可以打下一波加總秒數
                    addHappyTime = false;
                }

                // 若是開心播放次數達3次時
                if (happyPlayTime >= 3 && CurrentFrame.X == 0)
                {
                    // 立即歸零
                    happyPlayTime = 0;
                    // 則把狀態切換為遊戲結束
                    Shared.Set<bool>("TurnToGameOver", true);

                    // 立即回到起始輪播秒數
                    CurrentFrame = new Point(0, 0);

                    // 不要重複播放
                    IsFrameLoop = false;
                }
            }
        }

        /// <summary>
        /// 更改為可播放效果
        /// </summary>
        public void ChangePlayEffect()
        {
            // 開啟
            PlayEffect = true;
            // 重複
            IsFrameLoop = true;
            // 沒有播過
            hasPlayOneTime = false;
        }

        /// <summary>
        /// Adds nothing to the base draw. The frame shown is whatever Update and ChangeStyle last
        /// left in the frame fields.
        /// </summary>
        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
        }

        /// <summary>
        /// 更改當前樣式
        /// </summary>
        public void ChangeStyle(roundyStyle style)
        {
            // Each case sets the full set of frame fields, because the sheets differ in frame
            // count and frame width.
            nowStyle = style;

            // Bombing has no case. Choosing it changes nowStyle but leaves the previous texture,
            // timing and looping in place, and Update has no branch for it.
            switch (style)
            {
                // Cry uses four frames at 0.25 s each, so one loop takes 1 s.
                case roundyStyle.Cry:
                    this.Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Roundy\\roundy_cry");
                    this.CurrentFrame = new Point(0, 0);
                    // Frame width is texture width divided by the frame count, so it must agree
                    // with SheetSize. For example, a 400 px wide sheet gives four 100 px frames.
                    this.FrameSize = new Point(Texture.Width / 4, Texture.Height);
                    this.IsFrameLoop = true;
                    this.SheetSize = new Microsoft.Xna.Framework.Point(4, 1);
                    this.TimeSpanPerFrame = TimeSpan.FromTicks(2500000);
                    // Every style, and the constructor as well, uses Position (0, 567), so
                    // switching styles never moves the sprite.
                    this.Position = new Vector2(0, 567);
                    break;

                case roundyStyle.Dangious:
                    this.Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Roundy\\roundy_dangerous_1");
                    this.CurrentFrame = new Point(0, 0);
                    this.FrameSize = new Point(Texture.Width / 2, Texture.Height);
                    this.IsFrameLoop = true;
                    this.SheetSize = new Microsoft.Xna.Framework.Point(2, 1);
                    // 833,333 ticks is about 0.083 s per frame, so this two-frame loop repeats
                    // roughly every 0.17 s. Nothing in Update stops it.
                    this.TimeSpanPerFrame = TimeSpan.FromTicks(833333);
                    this.Position = new Vector2(0, 567);
                    break;

                // Normal starts with looping off and waits for ChangePlayEffect. At 1,250,000
                // ticks (0.125 s) per frame, one two-frame pass takes 0.25 s before Update ends it
                // at frame 0.
                case roundyStyle.Normal:
                    this.Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Roundy\\roundy1_2");
                    this.CurrentFrame = new Point(0, 0);
                    this.FrameSize = new Point(Texture.Width / 2, Texture.Height);
                    this.IsFrameLoop = false;
                    this.SheetSize = new Microsoft.Xna.Framework.Point(2, 1);
                    this.TimeSpanPerFrame = TimeSpan.FromTicks(1250000);
                    this.Position = new Vector2(0, 567);

                    // 表示未播放過
                    hasPlayOneTime = false;
                    break;

                // Resetting the counter here lets every new Happy style run its three passes from
                // zero. addHappyTime is not reset.
                case roundyStyle.Happy:
                    // 2,500,000 ticks is 0.25 s per frame, so one pass takes 0.5 s. Traced from
                    // frame 0, the counter reaches 1, 2 and 3 on the frame-1 ticks near 0.25, 0.75
                    // and 1.25 s. The flag is then raised back at frame 0, near 1.5 s.
                    this.Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Roundy\\roundy1_happy");
                    this.CurrentFrame = new Point(0, 0);
                    this.FrameSize = new Point(Texture.Width / 2, Texture.Height);
                    this.IsFrameLoop = true;
                    this.SheetSize = new Microsoft.Xna.Framework.Point(2, 1);
                    this.TimeSpanPerFrame = TimeSpan.FromTicks(2500000);
                    this.Position = new Vector2(0, 567);

                    // 表示未播放過
                    happyPlayTime = 0;
                    break;

                case roundyStyle.Breath:
                    // This is the same sheet and timing as the constructor: three frames at
                    // 2,000,000 ticks (0.2 s), so one loop takes 0.6 s.
                    this.Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Roundy\\roundy_huxi_1");
                    this.CurrentFrame = new Point(0, 0);
                    this.FrameSize = new Point(Texture.Width / 3, Texture.Height);
                    this.IsFrameLoop = true;
                    this.SheetSize = new Microsoft.Xna.Framework.Point(3, 1);
                    this.TimeSpanPerFrame = TimeSpan.FromTicks(2000000);
                    this.Position = new Vector2(0, 567);
                    break;

                // Unlike in HandSprite, Serious loops here from the start.
                case roundyStyle.Serious:
                    // With PlayEffect off this loops without end. If PlayEffect is already on,
                    // Update ends the loop after one pass through frame 1.
                    this.Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Roundy\\roundy2_dangerous_2");
                    this.CurrentFrame = new Point(0, 0);
                    this.FrameSize = new Point(Texture.Width / 2, Texture.Height);
                    this.IsFrameLoop = true;
                    this.SheetSize = new Microsoft.Xna.Framework.Point(2, 1);
                    this.TimeSpanPerFrame = TimeSpan.FromTicks(1250000);
                    this.Position = new Vector2(0, 567);

                    // 表示未播放過
                    hasPlayOneTime = false;
                    break;
            }

        }
        /// <summary>
        /// The values are fixed from Breath = 0 upward. Reordering them changes the integer each
        /// name stands for.
        /// </summary>
        public enum roundyStyle : int
        {
            Breath = 0,
            Normal,
            Cry,
            Dangious,
            Happy,
            Serious,
            Bombing
        }

    }
}
