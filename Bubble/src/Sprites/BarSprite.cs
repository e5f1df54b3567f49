/*
 * Draws a bar built from three stacked textures, TextureBack[0] as the base, [1] as a clipped body
 * and [2] as a cap. The visible length of the body follows Proportion along the direction given by
 * BarDirection. Update can advance Proportion by RoSpeed on every call, then wrap it to 0 or hold
 * it at 1. Setting ShowOrDis fades the bar out over two seconds. When DrawPan is true, an extra
 * TexturePan marker appears after a short delay near the end of the filled part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelraRel.Android.GameFramework.Sprite;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Bubble.Sprites
{
    /// <summary>
    /// Proportion, BarDirection and TextureBack must all be set for the bar part to draw. With
    /// fewer than three back textures, only the main Texture is drawn.
    /// </summary>
    public class BarSprite : MelraRel.Android.GameFramework.Sprite.UserSprite
    {
        /// <summary>
        ///  是否自动前进
        /// </summary>
        bool autoMove = false;

        public bool AutoMove
        {
            get { return autoMove; }
            set { autoMove = value; }
        }

        /// <summary>
        ///  自动前进后是否是回退
        /// </summary>
        bool back = true;

        public bool Back
        {
            get { return back; }
            set { back = value; }
        }

        /// <summary>
        ///  运动速度
        /// </summary>
        float speed = 0.1f;

        public float RoSpeed
        {
            get { return speed; }
            set { speed = value; }
        }

        /// <summary>
        ///  自动移动方向
        /// </summary>
        public BarDirection BarDirection
        { get; set; }


        /// <summary>
        ///   0:左边  ； 1： 底 ； 2：上边
        /// </summary>
        public List<Texture2D> TextureBack
        { get; set; }

        bool drawPan=false;
        /// <summary>
        /// 是否显示pan
        /// </summary>
        public bool DrawPan
        {
            // Reading DrawPan has no side effects. Writing it, even with the same value, also
            // resets the pan animation.
            get { return drawPan; }
            set {
                drawPan = value;
                // Restarting at state 0 with t = 0 means the pan shows again only after the 0.4 s
                // wait in Draw.
                panState = 0;
                t = 0;
            }
        }


        /// <summary>
        /// Pan的纹理
        /// </summary>
        public Texture2D TexturePan
        { get; set; }


        /// <summary>
        /// panState 0 waits without drawing and 1 draws the pan. t counts seconds spent in the
        /// current state.
        /// </summary>
        int panState = 0;
        float t = 0;
        /// <summary>
        /// 用来控制下沉效果
        /// </summary>
        float showT = 0;


        /// <summary>
        /// Pan的初始化的位置
        /// </summary>
        public Vector2 InitPanPosition
        { get; set; }

        /// <summary>
        ///  显示的比例  1：整个大小 0：没有
        /// </summary>
        public float Proportion
        { get; set; }

        /// <summary>
        /// 绘制
        /// </summary>
        public override void Draw(MelraRel.Android.GameFramework.XNA.Graphics.AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (Texture != null)
            {
                // Layer depth is ZIndex * 0.0001 clamped to [0, 1], so ZIndex 50 gives depth
                // 0.005, and anything at or above 10000 gives 1.
                spriteBatch.Draw(Texture, Position, null, Color.White, Rotation, Origin, Scale, SpriteEffects.None, MathHelper.Clamp(ZIndex * 0.0001f, 0f, 1f));
            }

            Rectangle sourceRectangle = new Rectangle();
            Vector2 TexturePosition = Position ;
              Vector2 TextPanPosition = Position - new Vector2(10, -5);
              Vector2 TexturePanPosition = Vector2.Zero;
            // Drawing stops here when the back textures are missing or fewer than three, since
            // indices 0 to 2 are read below.
            if (TextureBack == null || TextureBack.Count < 3)
            { return; }

            switch (BarDirection)
            {
                case BarDirection.Left:
                    // For Left, the body width is cut to Proportion. For example, a 200-pixel body
                    // at 0.35 keeps 70 pixels, and the pan sits 20 pixels before that cut, at
                    // Position + (50, 0).
                    sourceRectangle = new Rectangle(0, 0, (int)(TextureBack[1].Width * Proportion), TextureBack[1].Height);
                    TextPanPosition = Position + new Vector2((int)(TextureBack[1].Width * Proportion - 20), 0);
                    TexturePanPosition = new Vector2(21, 0);
                    break;
                case BarDirection.Top:
                   // For Top, the body height is cut to Proportion. The pan offset here is still
                   // computed from the body's Width times Proportion, minus 20.
                   sourceRectangle = new Rectangle(0, 0, (int)(TextureBack[1].Width), (int)(TextureBack[1].Height * Proportion));
                    TextPanPosition = Position + new Vector2(0, (int)(TextureBack[1].Width * Proportion - 20));
                    TexturePanPosition = new Vector2(0, 21);
                    break;
                case BarDirection.Right:
                    // For Right, the kept width is 1 - Proportion, so 0.25 keeps 75% of the body.
                    sourceRectangle = new Rectangle(0, 0, (int)(TextureBack[1].Width * (1 - Proportion)), TextureBack[1].Height);
                    TextPanPosition = Position + new Vector2((int)(TextureBack[1].Width * (1 - Proportion-10)), 0);
                    TexturePanPosition = new Vector2(21, 0);
                    break;
            }
            if (TextureBack != null)
            {
                if (Proportion > 0)
                {
                    // The base and cap are skipped at zero or negative Proportion. The cap sits
                    // above the body, offset by the clipped height plus its own height: a 70-pixel
                    // clip and a 12-pixel cap put it 82 pixels above Position.
                    spriteBatch.Draw(TextureBack[0], TexturePosition, null, Color.White, Rotation, Origin, Scale, SpriteEffects.None, MathHelper.Clamp(ZIndex * 0.0001f, 0f, 1f));
                    spriteBatch.Draw(TextureBack[2], TexturePosition - new Vector2(0, sourceRectangle.Height + TextureBack[2].Height), null, Color.White, Rotation, Origin, Scale, SpriteEffects.None, MathHelper.Clamp(ZIndex * 0.0001f, 0f, 1f));
                }
                // The body is always drawn. It is shifted up by its clipped height, so it grows
                // upward from Position as the clip gets taller.
                spriteBatch.Draw(TextureBack[1], TexturePosition - new Vector2(0, sourceRectangle.Height), sourceRectangle, Color.White, Rotation, Origin, Scale, SpriteEffects.None, MathHelper.Clamp(ZIndex * 0.0001f, 0f, 1f));
            }

           if (DrawPan && TexturePan != null)
           {
               // State 0 waits out 0.4 s. From then on, state 1 draws the pan every frame. t wraps
               // every 2 s there, but nothing else depends on it, so the pan stays visible until
               // DrawPan is set again.
               if (panState == 0)
               {
                   t += (float)elapsedTime.TotalSeconds;
                   if (t > 0.4f)
                   {
                       panState = 1;
                       t = 0;
                   }
               }
               if (panState == 1)
               {
                   t += (float)elapsedTime.TotalSeconds;
                   if (t > 2)
                   {
                       t = 0;
                   }
                   // This uses the short Draw overload, so the pan ignores Rotation, Origin, Scale
                   // and the ZIndex depth used for the bar.
                   spriteBatch.Draw(TexturePan, TextPanPosition, Color.White);
               }
           }
        }


        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (ShowOrDis)
            {
                // Only the Milliseconds component of elapsedTime is added, which is 0 to 999, so a
                // frame longer than a second loses its whole seconds. Opacity is clamped at 0 once
                // showT passes 2.
                showT += elapsedTime.Milliseconds * 0.001f;
                Opacity = 1 - showT/2;
                if (Opacity<=0)
                {
                    Opacity = 0;
                }
            }
            base.Update(elapsedTime, totalTime);
            if (AutoMove)
            {
                // RoSpeed is added per Update call, not per second. At the default 0.1, Proportion
                // climbs from 0 past 1 in about ten calls.
                Proportion += RoSpeed;
                if (Proportion>1)
                {
                    // If Back is true, the bar restarts from empty, giving a looping fill. If
                    // false, it stops full at 1.
                    if (Back)
                    {
                        Proportion = 0;
                    }
                    else
                    {
                        Proportion = 1;
                    }
                }
            }
        }

       public bool freezing=false;
       /// <summary>
       /// Once set true, Update keeps fading the bar through showT. Setting it back to false stops
       /// the fade but does not restore Opacity.
       /// </summary>
       public bool ShowOrDis=false;
    }
}
