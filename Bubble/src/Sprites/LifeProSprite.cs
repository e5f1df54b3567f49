/*
 * Shows a centred time icon at (240, 550), with a particle effect built from the time_star
 * texture, whenever other code sets Visible to true. While visible, Update pops the icon up, holds
 * it at full size and then fades it out. Once the fade ends, the sprite hides itself and resets
 * its animation state, so the next show replays everything. The particle effect is created on the
 * first show and reused afterwards.
 */
using System;
using System.Collections.Generic;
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
    public class LifeProSprite : UserSprite
    {
        /// <summary>
        /// 管理內容
        /// </summary>
        private ContentManager contentManager;

        /// <summary>
        /// 粒子效果
        /// </summary>
        private FeverTimeParticle ps;

        /// <summary>
        /// 貼圖
        /// </summary>
        private List<Texture2D> imageList;

        /// <summary>
        /// 停留時間
        /// </summary>
        private float stayTime;

        /// <summary>
        /// 增加?
        /// </summary>
        private bool addScale = true;

        public LifeProSprite(ContentManager ContentManager)
        {
            contentManager = ContentManager;

            // 使用圖檔
            Texture = contentManager.Load<Texture2D>("Textures\\time");

            // 圖片大小
            FrameSize = new Point(Texture.Width, Texture.Height);

            // 目前圖片
            CurrentFrame = new Point(0, 0);

            // 圖片張數
            SheetSize = new Point(1, 1);

            // 是否重新循環
            IsFrameLoop = false;

            //中心位置
            Origin = new Vector2(Texture.Width / 2, Texture.Height / 2);

            // 設定初始位置
            Position = new Vector2(240, 550);

            // 初始為影藏
            Visible = false;

            //粒子
            imageList = new List<Texture2D>() { contentManager.Load<Texture2D>("Textures\\time_star")};

            // Starting at 0 makes the first visible update grow the icon from nothing. The centred
            // Origin keeps that growth around Position.
            Scale = 0f;

            Opacity = 1f;
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // stayTime adds elapsedTime.Milliseconds, the 0 to 999 ms part of the span, converted
            // to seconds. Fading starts after 0.2 s at scale 1 and drops 0.05 per update, so
            // hiding takes about 20 more updates.
            if (Visible)
            {
                // 若是產生陣列為null(也同時取設為可顯示)
                if (ps == null)
                {
                    // Vector2 is a struct, so the effect gets the Position as it was at the first
                    // show. Moving the sprite later does not move the effect's start point.
                    ps = new FeverTimeParticle(Position, 20, imageList, 1f);
                }

                // Scale rises in 0.05 steps until it is just above 1.4, and then addScale turns
                // false. It then drops by 0.1 while the result stays above 1, for example 1.45,
                // 1.35, 1.25, 1.15, 1.05. The last step sets exactly 1, which the equality test
                // below depends on.
                if (Scale <= 1.4f && addScale)
                {
                    Scale += 0.05f;
                }
                else if ((Scale - 0.1) > 1)
                    Scale -= 0.1f;
                else
                    Scale = 1;

                if (Scale > 1.4f)
                {
                    addScale = false;
                }

                // 當縮放值等於1時(並且不是增加時)
                if (Scale == 1 && !addScale)
                {
                    // 加總停留時間
                    stayTime += (float)elapsedTime.Milliseconds * 0.001f;

                    // 若停留時間超過0.2秒時
                    if (stayTime >= 0.2f)
                    {
                        // 若可透明值大於等於0時
                        if (Opacity - 0.05f >= 0)
                        {
                            // 遞減透明值
                            Opacity -= 0.05f;
                        }
                        // 否則   
                        else
                        {
                            // Resetting all four values lets the next Visible = true replay the
                            // full pop, hold and fade. The particle object itself is not reset.
                            Visible = false;
                            Opacity = 1f;
                            Scale = 0;
                            addScale = true;
                            stayTime = 0;
                        }
                    }
                }
            }

            if (ps != null && Visible)
            {
                // This runs after the visibility logic, so the particles are not advanced on the
                // update that hides the sprite.
                ps.Update(elapsedTime);
            }

            base.Update(elapsedTime, totalTime);
        }

        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // The sprite is drawn first and the particles after, so the particles appear over the
            // icon.
            base.Draw(spriteBatch, elapsedTime, totalTime);

            if (ps != null && Visible)
            {
                ps.Draw(spriteBatch);
            }

        }
    }
}
