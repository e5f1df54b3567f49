/*
 * Animates a character at a fixed spot, (0, 567), using a sprite sheet chosen by the current
 * RoundySprite.roundyStyle. ChangeStyle records the style and reloads the texture, frame layout,
 * frame duration and looping for it. The constructor sets up the Breath look, which matches
 * nowStyle's default. In the Normal and Serious styles, one looping cycle plays only on request:
 * ChangePlayEffect turns looping on, and Update stops it after one pass. Callers therefore switch
 * the style first and then call ChangePlayEffect.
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
using Bubble.Class;

namespace Bubble.Sprites
{
    public class HandSprite : UserSprite
    {
        /// <summary>
        /// 播放特效
        /// </summary>
        private bool playEffect;
        public bool PlayEffect
        {
            get { return playEffect; }
            set { playEffect = value; }
        }

        /// <summary>
        /// 管理内容
        /// </summary>
        private ContentManager contentManager;

        /// <summary>
        /// 是否播過一次?
        /// </summary>
        private bool hasPlayOneTime;

        /// <summary>
        /// 當前狀態
        /// </summary>
        public RoundySprite.roundyStyle nowStyle = RoundySprite.roundyStyle.Breath;


        /// <summary>
        /// Starts in the Breath look: three frames of 2,000,000 ticks (0.2 s) each, looping.
        /// </summary>
        public HandSprite(ContentManager ContentManager)
        {
            // The manager is kept because ChangeStyle loads textures later. XNA's ContentManager
            // caches assets by name, so returning to a style reuses its texture.
            contentManager = ContentManager;
            // 使用圖檔
            Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Roundy\\roundy_huxi_2");
            // 更換時間
            TimeSpanPerFrame = TimeSpan.FromTicks(2000000);
            // 圖片大小
            FrameSize = new Point(Texture.Width / 3, Texture.Height);
            // 目前圖片
            CurrentFrame = new Point(0, 0);
            // 圖片張數
            SheetSize = new Point(3, 1);
            // 是否重新循環
            IsFrameLoop = true;
            // 設定初始位置
            Position = new Vector2(0, 567);
        }

        /// <summary>
        /// Only Normal and Serious react to PlayEffect. The frame-0 test comes before the frame-1
        /// test, so the start of a cycle (frame 0 with hasPlayOneTime false) passes through.
        /// Reaching frame 1 sets the flag. The next return to frame 0 clears PlayEffect and looping
        /// and pins the frame at 0.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // base.Update runs first, so the checks below read CurrentFrame as base.Update leaves
            // it.
            base.Update(elapsedTime, totalTime);

            // 若是在Normal或是Serious的狀態下
            if (nowStyle == RoundySprite.roundyStyle.Normal || nowStyle == RoundySprite.roundyStyle.Serious)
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
        /// Adds nothing to the base drawing.
        /// </summary>
        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
        }

        /// <summary>
        /// 更改當前樣式
        /// </summary>
        public void ChangeStyle(RoundySprite.roundyStyle style)
        {
            // nowStyle is set before the switch, so a style with no case below changes nowStyle
            // but keeps the current texture and timing.
            nowStyle = style;

            switch (style)
            {
                // A tick is 100 ns, so 833,333 ticks is about 0.083 s per frame, and this
                // two-frame sheet loops at roughly 12 frames a second.
                case RoundySprite.roundyStyle.Dangious:
                    this.Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Roundy\\roundy_dangerous_2");
                    this.TimeSpanPerFrame = TimeSpan.FromTicks(833333);
                    // Width / 2 is integer division, so a 301-pixel sheet gives 150-pixel frames.
                    this.FrameSize = new Point(Texture.Width / 2, Texture.Height);
                    this.CurrentFrame = new Point(0, 0);
                    this.SheetSize = new Microsoft.Xna.Framework.Point(2, 1);
                    this.IsFrameLoop = true;
                    this.Position = new Vector2(0, 567);
                    break;

                // 1,250,000 ticks is 0.125 s per frame. Looping starts off here and is turned on
                // by ChangePlayEffect.
                case RoundySprite.roundyStyle.Normal:
                    this.Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Roundy\\roundy1_1");
                    this.TimeSpanPerFrame = TimeSpan.FromTicks(1250000);
                    this.FrameSize = new Point(Texture.Width / 2, Texture.Height);
                    this.CurrentFrame = new Point(0, 0);
                    this.SheetSize = new Microsoft.Xna.Framework.Point(2, 1);
                    this.IsFrameLoop = false;
                    this.Position = new Vector2(0, 567);
                    break;

                // Same settings as the constructor, restoring the default look.
                case RoundySprite.roundyStyle.Breath:
                    this.Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Roundy\\roundy_huxi_2");
                    this.TimeSpanPerFrame = TimeSpan.FromTicks(2000000);
                    this.FrameSize = new Point(Texture.Width / 3, Texture.Height);
                    this.CurrentFrame = new Point(0, 0);
                    this.SheetSize = new Microsoft.Xna.Framework.Point(3, 1);
                    this.IsFrameLoop = true;
                    this.Position = new Vector2(0, 567);
                    break;

                // Uses the same timing and layout as Normal, but also clears hasPlayOneTime.
                // Normal leaves the flag unchanged, and ChangePlayEffect clears it in both styles.
                case RoundySprite.roundyStyle.Serious:
                    this.Texture = contentManager.Load<Texture2D>("Textures\\PlayScreen\\Roundy\\roundy2_dangerous_1");
                    this.CurrentFrame = new Point(0, 0);
                    this.FrameSize = new Point(Texture.Width / 2, Texture.Height);
                    this.IsFrameLoop = false;
                    this.SheetSize = new Microsoft.Xna.Framework.Point(2, 1);
                    this.TimeSpanPerFrame = TimeSpan.FromTicks(1250000);
                    this.Position = new Vector2(0, 567);

                    // 表示未播放過
                    hasPlayOneTime = false;
                    break;
            }

        }
    }
}
